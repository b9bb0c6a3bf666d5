/*
 * Code-behind for a WPF user control; the constructor only runs InitializeComponent to load the
 * XAML-defined content, with no further logic.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for InitializerExpressionOptionView.xaml
    /// </summary>
    public partial class InitializerExpressionOptionView : UserControl {
        public InitializerExpressionOptionView() {
            InitializeComponent();
        }
    }
}
