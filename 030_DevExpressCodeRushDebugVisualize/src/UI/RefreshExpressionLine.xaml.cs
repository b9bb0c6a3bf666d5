using System.Windows.Controls;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
    /// <summary>
    /// The line below an expression that isn't evaluated yet (ExpressionLineModel shows it while the value waits), faded.
    /// </summary>
    public partial class RefreshExpressionLine : UserControl {
        public RefreshExpressionLine() {
            InitializeComponent();
        }
    }
}
