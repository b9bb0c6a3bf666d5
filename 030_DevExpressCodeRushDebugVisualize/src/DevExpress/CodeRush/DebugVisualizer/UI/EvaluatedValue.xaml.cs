/*
 * Code-behind for a WPF control that displays one evaluated value bound through DataContext to a
 * ValueModel. Hover is written into the model's shared State on enter and cleared on leave. Left
 * clicks focus the value's element location in the ExpressionVisualizerEngine singleton, and
 * double clicks toggle it as well. When a tooltip is about to open, the debugger's data tip is
 * tried first, and the control's tooltip appears only for trimmed text. Exceptions in each handler
 * are logged and swallowed.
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
    public partial class EvaluatedValue : UserControl
    {
        public EvaluatedValue()
        {
            InitializeComponent();
        }
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            try
            {
                // The as-cast gives null when DataContext is not a ValueModel, in which case only
                // the base handler runs.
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
                // Clears the hover flag set in OnMouseEnter; nothing happens to State when there
                // is no model.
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
                // Right and middle clicks skip focusing and reach the base handler unhandled.
                if (e.ChangedButton == MouseButton.Left)
                {
                    var model = DataContext as ValueModel;
                    // A missing model yields a null location that is passed on to the engine as
                    // is.
                    var location = model?.Location.ElementLocation;
                    ExpressionVisualizerEngine.Instance.Focus(location);
                    // The second MouseDown of a double click carries ClickCount 2, so Focus has
                    // already run once for the first click.
                    if (e.ClickCount == 2)
                        ExpressionVisualizerEngine.Instance.Toggle(location);

                    // Handled before base is called, so ancestors listening only for unhandled
                    // events don't also process the click.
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
                // Pointer position is taken relative to this control and converted to screen
                // coordinates; no data tip is tried if the control is hidden or not under the
                // mouse.
                if (IsMouseOver && IsVisible)
                {
                    Point pos = PointToScreen(Mouse.GetPosition(this));
                    // A shown data tip replaces the control's tooltip: handling the event stops
                    // WPF from opening it.
                    if (DebugVisualizerEngine.Instance.ShowDataTip(model?.EvaluationInfo.GetSourceCode(), pos))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                // Without a model, or when the text is not trimmed, the tooltip is cancelled; only
                // trimmed text lets the base tooltip open.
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
