/*
 * WPF user control code-behind whose constructor just calls InitializeComponent to build the
 * markup-defined tree, holding no other behavior.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for InvocationArgumentListOptionView.xaml
    /// </summary>
    public partial class InvocationArgumentListOptionView : UserControl {
        public InvocationArgumentListOptionView() {
            InitializeComponent();
        }
    }
}
