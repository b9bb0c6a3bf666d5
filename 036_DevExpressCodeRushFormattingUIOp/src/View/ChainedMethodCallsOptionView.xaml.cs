/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout via
 * InitializeComponent and adds no logic.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    /// <summary>
    /// Interaction logic for ChainedMethodCallsOptionView.xaml
    /// </summary>
    public partial class ChainedMethodCallsOptionView : UserControl {
        public ChainedMethodCallsOptionView() {
            InitializeComponent();
        }
    }
}
