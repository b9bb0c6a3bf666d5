/*
 * Draws a small cell in the margin with one icon for the document's overall issue state, and shows
 * a summary hint when the mouse enters the cell. The constructor fixes the cell size from the
 * margin width and stores the document. Render passes that fixed rectangle to Paint, which fills
 * the background, picks an icon from the check state and the worst issue, and adds separator lines
 * only when _IsBelow is false. OnMouseEnter first records which text view the mouse is over, then
 * asks the hint service to show a hint. ShowHint and CloseHint create and dispose the SummaryHint
 * against that recorded view.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Margins;
using DevExpress.ZenmeRix.Platform;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Callback signature that carries a selected code issue together with the document it belongs
    /// to.
    /// </summary>
    public delegate void DocumentIssueSelected(DevExpress.CodeRush.Core.CodeIssue selectedIssue, DevExpress.CodeRush.Core.TextDocument document);

    public class DocumentSummaryAdornment : IssuesAdornmentBase, IEditorHintContainer
    {
        /// <summary>
        /// Set only in the constructor, so the cell keeps its first size even if the margin is
        /// resized later.
        /// </summary>
        private Size _Size;
        private IComplexMarginPart _Margin = null;
        /// <summary>
        /// View chosen by UpdateTextViewIfNeeded and read by ShowHint; it is null until the mouse
        /// first enters, and then ShowHint declines.
        /// </summary>
        private DevExpress.CodeRush.Core.TextView _TextView;
        /// <summary>
        /// Always (0,0): the cell is painted at this local origin rather than at the geometry's
        /// start rectangle.
        /// </summary>
        private Point _TopLeft;
        /// <summary>
        /// May be null, in which case Paint draws only the background fill.
        /// </summary>
        readonly DevExpress.CodeRush.Core.TextDocument _Document;
        /// <summary>
        /// When true, Paint stops after the icon and draws neither separator line.
        /// </summary>
        readonly bool _IsBelow;

        public DocumentSummaryAdornment(string feature, IElementFrame binding, IComplexMarginPart margin,
            DevExpress.CodeRush.Core.TextDocument document, bool isBelow) : base(feature, binding)
        {
            _Margin = margin;
            // Width is one pixel less than the margin width, and height is the margin width plus
            // two, so a 16-pixel margin gives a 15 x 18 cell.
            int width = margin.Size.Width - 1;
            int height = margin.Size.Width + 2;
            int x = 0;
            int y = 0;

            _Size = new Size(width, height);
            _TopLeft = new Point(x, y);

            _Document = document;
            _IsBelow = isBelow;
        }

        private void Paint(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, System.Drawing.Rectangle rect, bool isBelow)
        {
            // The fill uses the indicator margin's background color, converted from System.Drawing
            // into the platform color type.
            DevExpress.ZenmeRix.Platform.Drawing.Color color = (DevExpress.ZenmeRix.Platform.Drawing.Color)PlatformEngine.Convert<System.Drawing.Color>(CodeRush.VSSettings.IndicatorMargin.BackgroundColor);
            DevExpress.ZenmeRix.Platform.Drawing.Rect rect2 = DevExpress.ZenmeRix.Platform.Drawing.Rect.ConvertFrom(rect);
            context.DrawRectangle(color, null, rect2);
            if (_Document == null)
                return;

            DevExpress.ZenmeRix.Platform.Drawing.Image state = null;

            // Until the document's issues have been checked, the "checking" icon is shown,
            // whatever issues may already be known.
            if (!ErrorHighlightingPlugIn.HasIssuesChecked(_Document))
                state = WpfDocumentPainter._FileIsChecking;
            else
            {
                // The switch maps Error to one icon, Warning to another, and Custom or Hint to a
                // third; every other result falls to the good icon.
                switch (CodeRush.Issues.GetWorst(_Document, CodeIssueType.CodeSmell))
                {
                    case CodeIssueType.Error:
                        state = WpfDocumentPainter._FileHasErrors;
                        break;
                    case CodeIssueType.Warning:
                        state = WpfDocumentPainter._FileHasWarnings;
                        break;
                    case CodeIssueType.Custom:
                    case CodeIssueType.Hint:
                        state = WpfDocumentPainter._FileHasHints;
                        break;
                    default:
                        state = WpfDocumentPainter._FileIsGood;
                        break;
                }
            }

            // Centres a 16 x 16 icon. For the 15 x 18 cell at (0,0), x = (15-15)/2 = 0 and y =
            // (18-16)/2 = 1, so the icon is drawn at (0,1).
            DevExpress.ZenmeRix.Platform.Drawing.Rect rect3 = DevExpress.ZenmeRix.Platform.Drawing.Rect.ConvertFrom(new Rectangle(new Point(rect.X + (rect.Width - 15) / 2, rect.Y + (rect.Height - 16) / 2), new Size(16, 16)));
            context.DrawImage(state, rect3);

            if (isBelow)
                return;

            // Left separator: a vertical line down the left edge, in a colour blended from the
            // margin background and ControlDark with weight 75.
            DevExpress.ZenmeRix.Platform.Drawing.ColorProperty pen = new DevExpress.ZenmeRix.Platform.Drawing.ColorProperty(DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(CodeRush.Color.Blend(CodeRush.VSSettings.IndicatorMargin.BackgroundColor, SystemColors.ControlDark, (byte)75)));
            DevExpress.ZenmeRix.Platform.Drawing.Point point = new DevExpress.ZenmeRix.Platform.Drawing.Point(rect.X, rect.Top);
            DevExpress.ZenmeRix.Platform.Drawing.Point point2 = new DevExpress.ZenmeRix.Platform.Drawing.Point(rect.X, rect.Bottom);
            context.DrawLine(pen, point, point2);

            DevExpress.ZenmeRix.Platform.Drawing.ColorProperty pen2 = new DevExpress.ZenmeRix.Platform.Drawing.ColorProperty(DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(CodeRush.Color.Blend(SystemColors.ControlDark, CodeRush.VSSettings.IndicatorMargin.BackgroundColor)));
            // Bottom is exclusive in System.Drawing.Rectangle (Y + Height), so the line is drawn
            // on the last row inside the cell.
            DevExpress.ZenmeRix.Platform.Drawing.Point point3 = new DevExpress.ZenmeRix.Platform.Drawing.Point(rect.X, rect.Bottom - 1);
            DevExpress.ZenmeRix.Platform.Drawing.Point point4 = new DevExpress.ZenmeRix.Platform.Drawing.Point(rect.Right, rect.Bottom - 1);
            context.DrawLine(pen2, point3, point4);

        }

        /// <summary>
        /// Picks the view the hint will attach to. With no view in the event, the active view is
        /// used; with an unsplit view, that view is used. With a split view, the first view whose
        /// bounds contain the mouse wins. If no view is taken, _TextView keeps its previous value,
        /// which may be null.
        /// </summary>
        private void UpdateTextViewIfNeeded(EditorMouseEventArgs ea)
        {
            DevExpress.CodeRush.Core.TextView textView = ea.TextView;
            if (textView == null)
            {
                _TextView = CodeRush.TextViews.Active;
                return;
            }

            if (!textView.IsSplit)
            {
                _TextView = textView;
                return;
            }

            // Which half of the split raised the event decides how the loop below falls back.
            bool isSecondary = textView.IsSecondaryView;
            Point mousePoint = new Point(ea.X, ea.Y);
            foreach (DevExpress.CodeRush.Core.TextView view in CodeRush.TextViews)
            {
                if (view.Bounds.Contains(mousePoint))
                {
                    _TextView = view;
                    break;
                }

                // From the secondary view, the loop always stops at the first view that does not
                // contain the point, and takes that view only if it is the primary view.
                if (isSecondary)
                {
                    if (view.IsPrimaryView)
                        _TextView = view;
                    break;
                }

                // From the primary view, views that do not contain the point are skipped until a
                // secondary view is found.
                if (view.IsSecondaryView)
                {
                    _TextView = view;
                    break;
                }
            }
        }

        #region EditorHint

        bool IEditorHintContainer.HasDelayIntervalBeforeClose { get { return false; } }
        int IEditorHintContainer.DelayIntervalBeforeClose { get { return 100; } }
        bool IEditorHintContainer.ExtendAvailabilityBoundsToCursor { get { return true; } }

        #endregion

        /// <summary>
        /// A hint is requested only when a solution is open and the ShowSummaryHint option is on.
        /// The view is updated first because ShowHint reads _TextView. Cancel is set on every path,
        /// even when no hint is shown.
        /// </summary>
        public override void OnMouseEnter(EditorMouseEventArgs ea)
        {
            if (CodeRush.Source.ActiveSolution != null)
            {
                if (CodeIssueUIOptionsImpl.Instance.ShowSummaryHint)
                {
                    UpdateTextViewIfNeeded(ea);
                    CodeRush.Hints.ShowEditorHint(this);
                }
            }

            ea.Cancel = true;
        }

        /// <summary>
        /// Leaving the cell only sets Cancel; the hint is not closed here.
        /// </summary>
        public override void OnMouseLeave(EditorMouseEventArgs ea)
        {
            ea.Cancel = true;
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            // The geometry is used only for the null check; painting uses the stored _TopLeft and
            // _Size.
            DevExpress.ZenmeRix.Adornments.ElementFrameGeometry geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            if (context == null || geometry == null) return;

            Size size = _Size;
            Point point = _TopLeft;

            Rectangle topBar = new Rectangle(point.X, point.Y, size.Width, size.Height);
            Paint(context, topBar, _IsBelow);
        }

        /// <summary>
        /// Set by ShowHint and cleared by CloseHint; HintIsActive only tests this field for null.
        /// </summary>
        private SummaryHint _SummaryHint;

        /// <summary>
        /// Overrides the base property to read this class's own _TextView, so a view passed to the
        /// base SetTextView is not used here.
        /// </summary>
        public override DevExpress.CodeRush.Core.TextView TextView
        {
            get
            {
                if (_TextView == null)
                    return CodeRush.TextViews.Active;
                else
                    return _TextView;
            }
        }

        #region IEditorHintContainer Members
        public event EventHandler HintLocationChanged;

        /// <summary>
        /// Declines when no view or document has been recorded. UpdateIssueMessage is given the
        /// document before the hint is created and shown. The result is IsActive, while the
        /// instance is kept even when it is false.
        /// </summary>
        bool IEditorHintContainer.ShowHint()
        {
            if (_TextView == null || _TextView.TextDocument == null)
                return false;

            SummaryHint.UpdateIssueMessage(_TextView.TextDocument);
            _SummaryHint = new SummaryHint();
            _SummaryHint.ShowHint(_TextView, true, false, true);
            return _SummaryHint.IsActive;
        }

        /// <summary>
        /// The field is cleared after closing, so a second call returns at the null check.
        /// </summary>
        void IEditorHintContainer.CloseHint()
        {
            if (_SummaryHint == null)
                return;

            _SummaryHint.Close();
            _SummaryHint = null;
        }

        public event EventHandler LocationChanged;

        public bool HintIsActive { get { return _SummaryHint != null; } }
        /// <summary>
        /// Returns an empty rectangle while no hint instance exists.
        /// </summary>
        public Rectangle HintBounds { get { return _SummaryHint == null ? Rectangle.Empty : _SummaryHint.Bounds; } }

        /// <summary>
        /// The hint's target is the active solution object, not this document.
        /// </summary>
        public object HintTarget { get { return CodeRush.Source.ActiveSolution; } }

        /// <summary>
        /// While no hint exists, reading gives 0.0 and writes are dropped.
        /// </summary>
        public double HintOpacity
        {
            get
            {
                if (_SummaryHint != null)
                    return _SummaryHint.Opacity;

                return 0.0;
            }
            set
            {
                if (_SummaryHint != null)
                    _SummaryHint.Opacity = value;
            }
        }

        bool IEditorHintContainer.ExtendAvailabilityBoundsToTarget { get { return false; } }
        Rectangle IEditorHintContainer.HintTargetBounds { get { return Rectangle.Empty; } }
        public bool CursorTrackingEnabled { get { return true; } }

        #endregion

    }
}
