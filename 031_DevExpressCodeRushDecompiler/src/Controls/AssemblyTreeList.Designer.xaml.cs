/*
 * Code-behind for a WPF user control that builds its visual tree from XAML when constructed.
 */
namespace DevExpress.CodeRush.Decompiler.Controls {
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for AssemblyTreeList.xaml
    /// </summary>
    public partial class AssemblyTreeList : UserControl {
        
        public AssemblyTreeList() {
            // Loads the XAML markup; without this call the control has no content and named
            // elements stay null.
            InitializeComponent();
        }
    }
}
