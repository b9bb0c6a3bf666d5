using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    /// <summary>
    /// The value of an expression that the debugger didn't evaluate for its side effects (ValueModel shows it in place of
    /// the value): refresh arrows; hovering marks the model's state like the other value views.
    /// </summary>
    public partial class RefreshArrows : UserControl {
        public RefreshArrows() {
            InitializeComponent();
        }

        protected override void OnMouseEnter(MouseEventArgs e) {
            try {
                if(DataContext is ValueModel model)
                    model.State.IsMouseOver = true;
                base.OnMouseEnter(e);
            } catch(Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            try {
                if(DataContext is ValueModel model)
                    model.State.IsMouseOver = false;
                base.OnMouseLeave(e);
            } catch(Exception exc) {
                Platform.Diagnostics.Log.SendException(exc);
            }
        }
    }
}
