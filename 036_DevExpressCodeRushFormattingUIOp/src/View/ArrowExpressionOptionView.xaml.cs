/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent, adding no logic.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for ArrowExpressionOptionView.xaml
    /// </summary>
    public partial class ArrowExpressionOptionView : UserControl {
        public ArrowExpressionOptionView() {
            InitializeComponent();
        }
    }
}
