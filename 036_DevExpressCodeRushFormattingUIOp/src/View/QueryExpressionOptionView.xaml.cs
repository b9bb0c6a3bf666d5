/*
 * Code-behind for a WPF user control whose constructor only runs InitializeComponent to load its
 * XAML-defined layout, adding no behavior.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for QueryExpressionOptionView.xaml
    /// </summary>
    public partial class QueryExpressionOptionView : UserControl {
        public QueryExpressionOptionView() {
            InitializeComponent();
        }
    }
}
