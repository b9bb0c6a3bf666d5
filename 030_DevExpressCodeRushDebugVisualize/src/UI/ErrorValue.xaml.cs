/*
 * Marks a value model as hovered while the mouse is over this error display. Entering sets the
 * model state's IsMouseOver and leaving clears it. If the DataContext is not a ValueModel, nothing
 * is changed. Exceptions are logged instead of thrown into WPF's input handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    public partial class ErrorValue : UserControl {
        public ErrorValue() {
            InitializeComponent();
        }

        protected override void OnMouseEnter(MouseEventArgs e) {
            try {
                // Any other DataContext leaves state untouched, and the base handler still runs.
                var model = DataContext as ValueModel;
                if(model != null)
                    model.State.IsMouseOver = true;
                base.OnMouseEnter(e);
            } catch(Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            try {
                var model = DataContext as ValueModel;
                if(model != null)
                    model.State.IsMouseOver = false;
                base.OnMouseLeave(e);
            } catch(Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
            }
        }
    }

}
