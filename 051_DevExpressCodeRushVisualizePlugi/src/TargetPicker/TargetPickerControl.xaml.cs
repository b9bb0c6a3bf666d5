/*
 * A WPF control whose XAML parts load first, then an optional adornment model becomes the binding
 * source.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker
{
    public partial class TargetPickerControl : UserControl
    {
        public TargetPickerControl()
        {
            this.InitializeComponent();
        }

        public TargetPickerControl(TargetPickerAdornmentModel model)
            : this()
        {
            // Chaining to this() loads the XAML before this assignment, so its bindings resolve
            // against the model.
            this.DataContext = model;
        }
    }
}
