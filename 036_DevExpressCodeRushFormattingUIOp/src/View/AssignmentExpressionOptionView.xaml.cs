/*
 * WPF user control code-behind: the constructor calls InitializeComponent to build the
 * markup-defined tree, and the class holds no other behavior.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for AssignmentExpressionOptionView.xaml
    /// </summary>
    public partial class AssignmentExpressionOptionView : UserControl {
        public AssignmentExpressionOptionView() {
            InitializeComponent();
        }
    }
}
