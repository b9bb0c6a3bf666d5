/*
 * WPF user control whose code-behind loads its XAML and exposes its DataContext as the typed view
 * model, or null when the DataContext is of another type.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Tests {
    public partial class TestSearchTextBoxControl : UserControl {
        public TestSearchTextBoxControl() {
            InitializeComponent();
        }
        public TestSearchTextBoxControlViewModel ViewModel => DataContext as TestSearchTextBoxControlViewModel;
    }
}
