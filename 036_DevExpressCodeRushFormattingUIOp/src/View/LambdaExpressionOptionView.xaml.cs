/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout through
 * InitializeComponent and adds nothing else.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for LambdaExpressionOptionView.xaml
    /// </summary>
    public partial class LambdaExpressionOptionView : UserControl {
        public LambdaExpressionOptionView() {
            InitializeComponent();
        }
    }
}
