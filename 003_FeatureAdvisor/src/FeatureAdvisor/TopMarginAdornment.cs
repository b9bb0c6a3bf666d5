/*
 * Draws and handles clicks on a one-line banner in the editor's top margin: a bordered background,
 * an icon at the left, a close (X) button at the right, and a bold header followed by a message,
 * both clipped so they stop before the X area. Render draws the icon first, then the X button,
 * then the header and the message; the X button step must come before the text because it computes
 * the clip edge and the X rectangle. OnMouseMove hit-tests the pointer against the X rectangle
 * stored by the last render, and the result controls the X border opacity. OnMouseDown hides the
 * margin and marks it closed by the user; unless the pointer was over the X, it also opens the
 * history window. All colours are read from TopMarginManager.Instance.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Diagnostics;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using System;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;

namespace FeatureAdvisor {
    public class TopMarginAdornment : VisualObjectAdornment, IMouseSensitive, ILocationProvider {
        /// <summary>
        /// Drawn and measured as is, so its measured width, including the trailing space, is how
        /// far the message is pushed right.
        /// </summary>
        private const string STR_FeatureAdvisor = "Feature Advisor ";
        private const string STR_Message = "New suggestions are available...";
        private TextView _TextView;
        /// <summary>
        /// True while the last mouse move was inside _XButtonRect; OnMouseDown reads it to tell a
        /// close-only click from a click that also opens the history window.
        /// </summary>
        private bool _XButtonHighlighted;
        /// <summary>
        /// Reassigned on every Render by DrawXButton, so hit tests use the geometry of the previous
        /// paint; before the first paint it is the default Rect.
        /// </summary>
        private Rect _XButtonRect;
        /// <summary>
        /// Both images are created on first use and shared by every instance.
        /// </summary>
        private static Image _Icon;
        private static Image _XButton;

        public bool XButtonHighlighted {
            get {
                return _XButtonHighlighted;
            }
            // Unchanged values return early; otherwise the border opacity becomes 1 or 0, and
            // DrawXButton passes it as the opacity of the X outline.
            set {
                if(_XButtonHighlighted == value)
                    return;
                _XButtonHighlighted = value;
                _XButtonBorderOpacity.Value = _XButtonHighlighted ? 1 : 0;
            }
        }
        private static Image GetIcon() {
            if(_Icon == null) {
                _Icon = new Image(SharedImages.Images16x16.Images[137]);
            }
            return _Icon;
        }
        private static Image GetXButton() {
            if(_XButton == null) {
                _XButton = new Image(SharedImages.Images16x16.Images[108]);
            }
            return _XButton;
        }

        DoubleProperty _XButtonBorderOpacity = new DoubleProperty(0);

        /// <summary>
        /// A null view makes Render, DrawHeader and DrawMessage draw nothing and stops OnMouseDown
        /// from removing the margin.
        /// </summary>
        public TopMarginAdornment(string feature, TextView view, IElementFrame binding) : base(feature, binding) {
            _TextView = view;
        }
        /// <summary>
        /// These parameterless raisers pass null or empty args; the IMouseSensitive handlers below
        /// are separate overloads and do not call them.
        /// </summary>
        protected virtual void OnCursorGetter() {
            if(CursorGetter != null)
                CursorGetter(new CursorEventArgs());
        }
        protected virtual void OnCursorSetter() {
            if(CursorSetter != null)
                CursorSetter(new CursorEventArgs());
        }

        protected virtual void OnMouseDoubleClick() {
            if(MouseDoubleClick != null)
                MouseDoubleClick(null);
        }
        protected virtual void OnMouseDown() {
            if(MouseDown != null)
                MouseDown(null);

            // Only this raiser also takes the top margin off the stored view, after subscribers
            // have run.
            if(_TextView != null) CodeRush.Margins.RemoveTopMargin(_TextView);
        }
        protected virtual void OnMouseEnter() {
            if(MouseEnter != null)
                MouseEnter(null);
        }
        protected virtual void OnMouseLeave() {
            if(MouseLeave != null)
                MouseLeave(null);
        }
        protected virtual void OnMouseMove() {
            if(MouseMove != null)
                MouseMove(null);
        }
        protected virtual void OnMouseUp() {
            if(MouseUp != null)
                MouseUp(null);
        }

        // ILocationProvider
        public Point GetLocation() {
            // Always the origin, whatever the bounds.
            return new Point(0, 0);
        }

        // IMouseSensitive
        public void OnDoubleClick(EditorMouseEventArgs ea) {}
        public void OnMouseDown(EditorMouseEventArgs ea) {
            // Hiding and flagging ClosedByUser happen before the X check, so a click on the X
            // closes the banner and a click anywhere else closes it and also shows the history
            // window.
            TopMarginManager.Instance.HideMargin();
            TopMarginManager.Instance.ClosedByUser = true;
            if(XButtonHighlighted) return;
            FeatureAdvisorHistoryWindow.Instance.Show();
        }
        public void OnMouseEnter(EditorMouseEventArgs ea) { }
        public void OnMouseLeave(EditorMouseEventArgs ea) {
            // Clears the highlight so the X outline becomes transparent once the pointer is gone.
            XButtonHighlighted = false;
        }
        public void OnMouseMove(EditorMouseEventArgs ea) {
            XButtonHighlighted = _XButtonRect.Contains(ea.ClientPoint.X, ea.ClientPoint.Y);
        }
        public void OnMouseUp(EditorMouseEventArgs ea) {
        }

        public event CursorEventHandler CursorGetter;
        public event CursorEventHandler CursorSetter;
        public event EditorMouseEventHandler MouseDoubleClick;
        public event EditorMouseEventHandler MouseDown;
        public event EditorMouseEventHandler MouseEnter;
        public event EditorMouseEventHandler MouseLeave;
        public event EditorMouseEventHandler MouseMove;
        public event EditorMouseEventHandler MouseUp;
        public Cursor Cursor {
            get {
                // The hand cursor applies over the whole adornment, not just the X.
                return Cursor.Hand;
            }
        }

        private void DrawIcon(IDrawingSurface context, ref double x, Rect bounds) {
            Image icon = GetIcon();
            if(icon == null) return;
            // Scaling only shrinks, leaving 2 px above and below: with a 16 px icon, a 20 px bar
            // gives scale 1 and natural size, and a 12 px bar gives 8/16 = 0.5, so 8×8.
            double scale = (bounds.Height - 4) / icon.Height;
            double w = scale < 1 ? icon.Width * scale : icon.Width;
            double h = scale < 1 ? icon.Height * scale : icon.Height;
            // The cast applies to the difference, so the division is integer: a 5 px gap gives y =
            // 2.
            double y = (int)(bounds.Height - h) / 2;
            context.DrawImage(icon, new Rect(x, y, w, h));
            // Advances the shared x cursor past the icon for the header.
            x = (x + w);
        }
        private Rect CorrectPixelCoordinatesIfNeed(Rect rect) {
            // Newer versions keep fractional coordinates; older ones get each value rounded by
            // adding 0.5 and truncating, so 3.4 becomes 3 and 3.6 becomes 4.
            if(CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
                return rect;
            return new Rect((int)(rect.Left + 0.5), (int)(rect.Top + 0.5),
                            (int)(rect.Width + 0.5), (int)(rect.Height + 0.5));
        }
        private void DrawXButton(IDrawingSurface context, out double clipX, Rect bounds) {
            clipX = 0;
            Image xButton = GetXButton();
            if(xButton == null) return;
            // The X is drawn at 70% of its image size, so 16 px gives 11.2 px.
            double w = xButton.Width * 0.7;
            double h = xButton.Height * 0.7;
            double y = (bounds.Height - h) / 2;
            // The right gap equals the top gap y, so the button sits equally far from the top and
            // right edges; for a 20 px bar, y = 4.4.
            double x = bounds.Width - w - y;
            _XButtonRect = new Rect(x, y, w, h);
            _XButtonRect = CorrectPixelCoordinatesIfNeed(_XButtonRect);
            // clipX is 4 px left of the unrounded x; it stays 0 if the image is missing.
            clipX = (x - 4);
            // Fills the strip from clipX to the right edge with background, covering any text that
            // reached it, then draws the image and its outline with the highlight opacity.
            context.DrawRectangle(TopMarginManager.Instance._Background, 1, TopMarginManager.Instance._Foreground,
                0, 0, new Rect(clipX, 1, bounds.Width - clipX, bounds.Height - 2));
            context.DrawImage(xButton, _XButtonRect);
            context.DrawRectangle(TopMarginManager.Instance._Background, 0, TopMarginManager.Instance._Foreground,
                _XButtonBorderOpacity, 1, _XButtonRect);
        }
        private void DrawHeader(IDrawingSurface context,
                                ref double x, double clipX, Rect bounds) {
            if(_TextView == null) return;
            x = (x + 4);
            // A System.Drawing font is created only for measuring and disposed right away; drawing
            // is by font name and size.
            var headerFont = new System.Drawing.Font("Arial Black", 12);
            var size = _TextView.MeasureString(STR_FeatureAdvisor, headerFont);
            headerFont.Dispose();
            // The extra -1 raises the header 1 px above true vertical centring.
            double y = ((bounds.Height - size.Height) / 2) - 1;
            context.DrawString(STR_FeatureAdvisor, "Arial Black", 12, FontStyle.Normal,
                               TopMarginManager.Instance._Title, new Rect(x, y, clipX - x, size.Height));
            // x moves by the measured width, not by the clipped width actually drawn.
            x = (x + size.Width);
        }
        private void DrawMessage(IDrawingSurface context,
                                ref double x, double clipX, Rect bounds) {
            if(_TextView == null) return;
            // Leaves a 20 px gap between header and message.
            x = (x + 20);
            var messageFont = new System.Drawing.Font("Arial", 8);
            var size = _TextView.MeasureString(STR_Message, messageFont);
            messageFont.Dispose();
            double y = (bounds.Height - size.Height) / 2;
            context.DrawString(STR_Message, "Arial", 8, FontStyle.Normal,
                TopMarginManager.Instance._Foreground, new Rect(x, y, clipX > x ? clipX - x : 1, size.Height));
            x = (x + size.Width);
        }
        public override void Render(IDrawingSurface context) {
            try {
                if(_TextView == null) return;

                // All later drawing uses y offsets from 0 and x from 4, relative to these bounds.
                Rect bounds = CalculateGeometry().ToLocation().Bounds;
                // On newer versions the border is drawn 2 px narrower and 1 px shorter than the
                // bounds; older versions use the full bounds.
                if(CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2008))
                    context.DrawRectangle(TopMarginManager.Instance._Background, 1,
                    TopMarginManager.Instance._Border, 1, 1, new Rect(bounds.Left, bounds.Top, bounds.Width - 2, bounds.Height - 1));
                else
                    context.DrawRectangle(TopMarginManager.Instance._Background, 1,
                        TopMarginManager.Instance._Border, 1, 1, new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height));

                double x = 4;
                DrawIcon(context, ref x, bounds);
                double clipX;
                DrawXButton(context, out clipX, bounds);
                DrawHeader(context, ref x, clipX, bounds);
                DrawMessage(context, ref x, clipX, bounds);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
