/*
 * A WPF control for a metric icon adornment: the given model becomes its DataContext, its look
 * comes from the default style keyed by its own type, and a mouse press calls the model's OnClick
 * with the control.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Foundation.Adornments;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace DevExpress.CodeRush.CodeMetric {
    public class CodeMetricIconVisual : Control, IMouseSensitive {
        /// <summary>
        /// Set to true once a press reached a model; nothing here resets it.
        /// </summary>
        public bool MouseDownWasProcessed {
            get;
            set;
        }
        
        public CodeMetricIconVisual(IMetricIconAdornmentModel model)
            : base() {
            DefaultStyleKey = typeof(CodeMetricIconVisual);
            DataContext = model;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
        }

        internal void HandleMouseDown(MouseButtonEventArgs e) {
            OnMouseDown(e);
        }

        /// <summary>
        /// Exceptions from the click handling or the base handler are logged and swallowed.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e) {
            try {
                IMetricIconAdornmentModel model = DataContext as IMetricIconAdornmentModel;
                if (model != null) {
                    model.OnClick(this);
                    MouseDownWasProcessed = true;
                }
                base.OnMouseDown(e);
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
