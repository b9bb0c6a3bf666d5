/*
 * Code-behind for a WPF control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
    public partial class EvaluatedExpressionLine : UserControl
    {
        public EvaluatedExpressionLine()
        {
            InitializeComponent();
        }
    }
}
