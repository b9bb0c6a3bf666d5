/*
 * Code-behind for a WPF control that shows one evaluated value, bound through DataContext to a
 * ValueModel. Mouse enter and leave copy hover into the model's shared State. A left click focuses
 * the value's element location in the ExpressionVisualizerEngine singleton, and a double click
 * also toggles it there. Tooltip opening first offers the debugger's data tip and falls back to
 * the control's own tooltip only for trimmed text. Each handler catches exceptions and logs them
 * rather than letting them propagate.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    public partial class EvaluatedColorValue : UserControl
    {
        public EvaluatedColorValue()
        {
            InitializeComponent();
        }
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            try
            {
                // DataContext may be unset or of another type; the as-cast then gives null and
                // hover state is left untouched, but the base handler still runs.
                ValueModel model = DataContext as ValueModel;
                if (model != null)
                    model.State.IsMouseOver = true;

                base.OnMouseEnter(e);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            try
            {
                // Mirrors OnMouseEnter, so State.IsMouseOver stays true only between an enter and
                // the matching leave.
                ValueModel model = DataContext as ValueModel;
                if (model != null)
                    model.State.IsMouseOver = false;

                base.OnMouseLeave(e);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            try
            {
                // Only the left button acts here; any other button goes straight to the base
                // handler without being marked handled.
                if (e.ChangedButton == MouseButton.Left)
                {
                    var model = DataContext as ValueModel;
                    // With no model the location is null, and that null is still passed to Focus
                    // and Toggle unchanged.
                    var location = model?.Location.ElementLocation;
                    ExpressionVisualizerEngine.Instance.Focus(location);
                    // WPF raises a second MouseDown with ClickCount 2 on a double click, so the
                    // first click has already focused the location before Toggle runs.
                    if (e.ClickCount == 2)
                        ExpressionVisualizerEngine.Instance.Toggle(location);

                    // Marked handled so routed-event listeners further up, unless registered for
                    // handled events, don't react to the same click; base still runs afterwards.
                    e.Handled = true;
                }
                base.OnMouseDown(e);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            try
            {
                ValueModel model = DataContext as ValueModel;
                // The data tip is tried only while the pointer is over the visible control, and
                // the mouse position is converted to screen coordinates for it.
                if (IsMouseOver && IsVisible)
                {
                    Point pos = PointToScreen(Mouse.GetPosition(this));
                    // When the debugger shows its own data tip, marking the event handled cancels
                    // this control's tooltip so the two don't both appear.
                    if (DebugVisualizerEngine.Instance.ShowDataTip(model?.EvaluationInfo.GetSourceCode(), pos))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                // Otherwise the control's tooltip opens only when the model reports its text as
                // trimmed; with no model or untrimmed text it is cancelled.
                if (model == null || !model.Location.IsTextTrimmed)
                {
                    e.Handled = true;
                    return;
                }
                base.OnToolTipOpening(e);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
    }
}
