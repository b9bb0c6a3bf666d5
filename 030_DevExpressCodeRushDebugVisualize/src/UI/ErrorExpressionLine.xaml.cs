/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    /// <summary>
    /// Interaction logic for ErrorExpressionLine.xaml
    /// </summary>
    public partial class ErrorExpressionLine : UserControl {

        public ErrorExpressionLine() {
            InitializeComponent();
        }
    }

}
