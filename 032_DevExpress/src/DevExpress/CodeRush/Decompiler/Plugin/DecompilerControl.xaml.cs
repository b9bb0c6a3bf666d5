/*
 * WPF user control whose constructor loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.Decompiler.Plugin
{
    public partial class DecompilerControl : UserControl
    {
        public DecompilerControl()
        {
            InitializeComponent();
        }
    }
}
