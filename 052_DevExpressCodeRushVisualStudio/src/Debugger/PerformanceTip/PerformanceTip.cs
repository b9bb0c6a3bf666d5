/*
 * Wraps a performance tip control in a text view. The constructor reaches the tip's TextBlock
 * through a fixed Canvas, Grid and Label layout, watches its ActualWidth and raises Changed on
 * each change. GetRect gives the tip's bounds relative to the viewport, and Dispose detaches the
 * watcher.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Foundation.Debugger;
using System.Windows;
using DevExpress.CodeRush.TextEditor;
using System.Windows.Controls;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.VisualStudio.Debugger.PerformanceTip
{
    public class PerformanceTip : IPerformanceTip, IDisposable
    {
        public ITextView TextView { get; }
        public ContentControl Visual { get; }
        DependencyPropertyDescriptor descriptor;
        TextBlock textBlock;
        public Rect GetRect() {
            // Canvas coordinates are in view space, so subtracting the viewport offsets makes them
            // viewport-relative: a tip at left 500 with ViewportLeft 120 gives 380.
            var top = Canvas.GetTop(Visual) - TextView.ViewportTop;
            var left = Canvas.GetLeft(Visual) - TextView.ViewportLeft;
            var grid = (Grid) ((Canvas) Visual.Content).Children[0];
            var height = grid.ActualHeight;
            var width = grid.ActualWidth;
            return new Rect(left, top, width, height);
        }
        public PerformanceTip(ContentControl performanceTipControl, ITextView view)
        {
            this.TextView = view;
            this.Visual = performanceTipControl;
            // Any other control layout throws an invalid cast or index exception here.
            textBlock = (TextBlock) (((Label) ((Grid) ((Canvas) performanceTipControl.Content).Children[0]).Children[0]).Content);
            descriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(FrameworkElement));
            descriptor.AddValueChanged(textBlock, TextChanged);
        }

        public void Dispose()
        {
            // Dispose must run only once: a second call finds descriptor null.
            descriptor.RemoveValueChanged(textBlock, TextChanged);
            descriptor = null;
            textBlock = null;
        }
        private void TextChanged(object sender, EventArgs e)
        {
            try
            {
                OnChanged(e);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        internal void OnChanged(EventArgs e) => Changed?.Invoke(this, e);

        public event EventHandler<EventArgs> Changed;
    }
}
