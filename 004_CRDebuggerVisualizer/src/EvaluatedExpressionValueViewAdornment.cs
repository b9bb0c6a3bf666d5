/*
 * Draws an evaluated expression value as an inline editor adornment and handles mouse input on it:
 * double-click focuses and toggles the node, and right-click opens a popup menu to copy the value
 * or run a custom-expression command. Each Render call recomputes the tooltip anchor, which
 * OnMouseEnter clears. GetTooltipPoint uses the anchor only while both coordinates are set and
 * otherwise falls back to the cursor. The _ContextMenuShown flag links the popup menu to tooltip
 * display, so no tooltip shows while the menu is open.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using System;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraBars;
namespace CR_DebuggerVisualizer
{
    class EvaluatedExpressionValueViewAdornment : ExpressionValueViewAdornment
    {
        readonly IExpressionResult _Result;
        readonly IEnumerable<FormattedString> _FormattedValue;
        private bool _Cropped;
        /// <summary>
        /// Screen position for the tooltip, set by UpdateTooltipPosition only while the node is
        /// focused; null means use the cursor position.
        /// </summary>
        private double? _TooltipX;
        private double? _TooltipY;
        private EvaluatedExpressionPopupMenu ctxValue;
        /// <summary>
        /// Set when the popup opens and cleared by either menu handler; while true, ShowToolTipCore
        /// does nothing.
        /// </summary>
        private bool _ContextMenuShown;
        /// <summary>
        /// Valid only because the constructor always passes an EvaluatedValuePainter to the base
        /// class.
        /// </summary>
        private EvaluatedValuePainter Painter { get { return (EvaluatedValuePainter)base.Painter; } }

        public EvaluatedExpressionValueViewAdornment(string feature, IElementFrame frame, ValueAdornmentRect location, IExpressionResult result, IEnumerable<FormattedString> formattedValue, ExpressionTreeNodeState state) : base(feature, frame, new EvaluatedValuePainter(), location, state)
        {
            _Result = result;
            _FormattedValue = formattedValue;
        }
        public override void Render(IDrawingSurface context, ElementFrameGeometry geometry)
        {
            if (View == null || !Location.DrawValue)
                return; // The Annotation has no size or the Annotation (as a whole) is off-screen

            // Bounds must be refreshed before the border and text rectangles are computed from the
            // view.
            Location.UpdateBounds(View);

            // Adornment needs to draw for adorned results
            Painter.DrawEvaluatedValue(context, Location.CalculateBorderRect(View), Location.CalculateTextRect(View), _FormattedValue,
              Location.IsExpandedLeft, !Location.HasLeftAlignedChild, Location.IsExpandedRight, !Location.HasRightAlignedChild);

            // Runs after drawing so the anchor matches the border rectangle just used.
            UpdateTooltipPosition();
        }

        public override void OnDoubleClick(EditorMouseEventArgs ea)
        {
            if ((ea.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                DebuggerVisualizerPlugIn.ExpressionVisualizerEngine.Focus(Location.ElementLocation);
                DebuggerVisualizerPlugIn.ExpressionVisualizerEngine.Toggle(Location.ElementLocation);
                // Marks the double-click as handled after the node has been focused and toggled.
                ea.Cancel = true;
            }
        }
        public override void OnMouseUp(EditorMouseEventArgs ea)
        {
            if (ea.Button.HasFlag(MouseButtons.Right))
            {
                // The menu is created lazily once and reused for later right-clicks.
                if (ctxValue == null)
                    ctxValue = EvaluatedExpressionPopupMenu.CreateInstance(this);
                // Handlers are attached on every show, and both handlers detach them, so they do
                // not pile up across repeated menus.
                ctxValue.ItemAccepted += ctxValue_ItemAccepted;
                ctxValue.MenuClosed += ctxValue_MenuClosed;
                ctxValue.ShowPopup(ea.TextView.ToScreenPoint(new System.Drawing.Point(ea.X, ea.Y)));
                ea.Cancel = true;
                _ContextMenuShown = true;
            }
            else 
                base.OnMouseUp(ea);
        }

        private void ctxValue_MenuClosed(object sender, EventArgs e)
        {
            ctxValue.ItemAccepted -= ctxValue_ItemAccepted;
            ctxValue.MenuClosed -= ctxValue_MenuClosed;
            _ContextMenuShown = false;
        }

        public override void OnMouseEnter(EditorMouseEventArgs ea)
        {
            // Dropping the cached anchor makes the tooltip follow the cursor until the next
            // focused render sets it again.
            _TooltipX = null;
            _TooltipY = null;
            base.OnMouseEnter(ea);
        }

        protected override string GetTooltipText()
        {
            if (_Result.Value == null)
                return null;
            // Tooltip text is limited to 1000 characters, and escaped newlines are turned into
            // real ones only for values longer than 50 characters.
            return GetDisplayText(1000, _Result.Value.Length > 50);
        }

        protected override Point GetTooltipPoint()
        {
            if (_TooltipX.HasValue && _TooltipY.HasValue)
                return new Point((Coordinate)_TooltipX.Value, (Coordinate)_TooltipY.Value);
            System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
            // Fallback: 5 units up and left of the current cursor position.
            return new Point(point.X - 5, point.Y - 5);
        }

        // ITooltipProvider
        protected override void ShowToolTipCore(Point point, string text)
        {
            if (_ContextMenuShown)
                return;

            bool isMouseInsideThisAnnotation = MouseOver;

            var engine = DebuggerVisualizerPlugIn.Engine;

            // A data tip from the engine takes priority, but only while the mouse is over this
            // adornment.
            if (isMouseInsideThisAnnotation && engine.ShowDataTip(_Result, point))
                return;

            // Hide the native annotation tooltip,
            // Only if it's not YET visible - otherwise it may get stuck forever.
            if (!_Cropped)
                return;

            base.ShowToolTipCore(point, text);
        }
        private void UpdateTooltipPosition()
        {
            if (CodeRush.Hints == null)
                return;

            var bottomLeft = Location.CalculateBorderRect(View).BottomLeft;
            // A zero bottom-left corner is treated as having no usable layout, so the anchor is
            // cleared instead.
            if (Focus == ExpressionTreeNodeFocus.Focused && !bottomLeft.IsZero)
            {
                var screenPoint = View.GetScreenPoint(Location.PreferredRange.Start);
                _TooltipX = (double)bottomLeft.X + screenPoint.X; // These values are interchangable here, but much more performant (mega saving in CPU)
                _TooltipY = (double)bottomLeft.Y + screenPoint.Y;

                // Registering this adornment's Tooltip Provider ONLY WHEN NODE IS FOCUSED,
                // because otherwise the tooltip provider hijacks all tooltips while browsing code,
                // which would lead to a bad UX (text copy would never even flicker)
                CodeRush.Hints.SetLastTooltipControlUnderMouse(this, Control);
            }
            else
            { 
                _TooltipX = null;
                _TooltipY = null;
            } 
        }
        private void ctxValue_ItemAccepted(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Tags that match neither case are ignored; a failed cast or failed action is
                // logged by the catch below.
                switch ((EvaluatedExpressionPopupMenu.Items)e.Item.Tag)
                {
                    case EvaluatedExpressionPopupMenu.Items.UseCustomExpression:
                        ShowCustomexpressionForm();
                        break;
                    case EvaluatedExpressionPopupMenu.Items.CopyValue:
                        CopyValueToClipboard();
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                // Runs even on failure, so the menu handlers are detached and tooltips are allowed
                // again.
                ctxValue.ItemAccepted -= ctxValue_ItemAccepted;
                ctxValue.MenuClosed -= ctxValue_MenuClosed;
                _ContextMenuShown = false;
            }

        }
        private void ShowCustomexpressionForm()
        {
            CodeRush.Command.Execute("UseCustomExpression", _Result.ClrType);
        }
        private void CopyValueToClipboard()
        {
            // int.MaxValue means no truncation marker, and escaped newline sequences are kept as
            // they are.
            Clipboard.SetText(GetDisplayText(int.MaxValue, false), TextDataFormat.UnicodeText);
        }
        /// <summary>
        /// Joins the formatted segments up to maxLength. Example: with maxLength 1000, segments of
        /// 3 and 1000 characters give the first whole and the first 997 of the second, followed by
        /// " (...)".
        /// </summary>
        private string GetDisplayText(int maxLength, bool correctNewLines)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (FormattedString fs in _FormattedValue)
            {
                int remaining = maxLength - sb.Length;
                // Reached when earlier segments filled the limit exactly and another segment
                // follows. If the last segment fills it exactly, no marker is added.
                if (remaining == 0)
                {
                    sb.Append(" (...)");
                    break;
                }
                else if (fs.Value == null || remaining >= fs.Value.Length)
                    sb.Append(fs.Value);
                else
                {
                    sb.Append(fs.Value.Substring(0, maxLength - sb.Length));
                    sb.Append(" (...)");
                    break;
                }
            }
            // Replaces literal backslash-r and backslash-n pairs in the text with real
            // carriage-return and line-feed characters.
            if (correctNewLines)
                sb.Replace(@"\r", "\r").Replace(@"\n", "\n");

            return sb.ToString();
        }

    }
}
