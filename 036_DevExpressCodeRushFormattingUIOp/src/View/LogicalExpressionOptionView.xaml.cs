/*
 * WPF user control code-behind: the constructor only calls InitializeComponent to load the
 * markup-defined content, with no other logic.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for LogicalExpressionOptionView.xaml
    /// </summary>
    public partial class LogicalExpressionOptionView : UserControl {
        public LogicalExpressionOptionView() {
            InitializeComponent();
        }
    }
}
