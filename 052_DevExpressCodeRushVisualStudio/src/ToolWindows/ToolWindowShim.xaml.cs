/*
 * A WPF user control that hosts other controls by adding them to, or removing them from, its root
 * panel's children.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows {
    public partial class ToolWindowShim : UserControl {
        public ToolWindowShim() {
            // Builds the XAML tree and assigns the root field, which AddControl and RemoveControl
            // depend on.
            InitializeComponent();
        }
        public void AddControl(Control control) {
            root.Children.Add(control);
        }
        public void RemoveControl(Control control) {
            root.Children.Remove(control);
        }
    }
}
