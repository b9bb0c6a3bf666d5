/*
 * WPF user control code-behind whose sole work is the constructor calling InitializeComponent to
 * load the markup-defined layout and elements.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for DeclarationParameterListOptionView.xaml
    /// </summary>
    public partial class DeclarationParameterListOptionView : UserControl {
        public DeclarationParameterListOptionView() {
            InitializeComponent();
        }
    }
}
