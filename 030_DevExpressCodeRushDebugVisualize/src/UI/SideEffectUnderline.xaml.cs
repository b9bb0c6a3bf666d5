/*
 * Draws a one-pixel line along the top edge of its area whenever its SideEffectCallModel reports
 * IsVisible. Assigning Model sets the DataContext and subscribes to the model's changes. An
 * IsVisible change invalidates the control, and OnRender then reads IsVisible and either draws or
 * returns early.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    public partial class SideEffectUnderline : UserControl {

        /// <summary>
        /// Shared by all instances; it lifts the line one unit, so it is drawn at y -0.5.
        /// </summary>
        static Transform transform = new TranslateTransform(0, -1);

        public SideEffectUnderline() {
            InitializeComponent();
        }

        internal SideEffectCallModel Model {
            get { return (SideEffectCallModel)DataContext; }
            set {
                DataContext = value;
                // The handler is added on each assignment; no unsubscription is made here.
                value.PropertyChanged += Value_PropertyChanged;
            }
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            try {
                // Only IsVisible changes force a redraw; other property names are ignored.
                if(e.PropertyName == nameof(Model.IsVisible))
                    InvalidateVisual();
            } catch(Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
            }
        }

        protected override void OnRender(DrawingContext drawingContext) {
            if(!Model.IsVisible)
                return;
            drawingContext.PushTransform(transform);
            var pen = new Pen(Model.Color, 1);
            // The 0.5 y centres the one-unit pen on a pixel row, and the line spans the full
            // ActualWidth.
            drawingContext.DrawLine(pen, new Point(0, 0.5), new Point(ActualWidth, 0.5));
            drawingContext.Pop();
        }
    }

}
