/*
 * WPF user control for an expanded region adornment. The parameterized constructor first runs the
 * parameterless one so the XAML elements exist. It then stretches the control and its start and
 * end elements to the text view's width and sets both elements to the height of the region's start
 * rectangle. Finally it binds everything to a RegionAdornmentNewViewModel built from the same
 * inputs.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Adornments
{
    /// <summary>
    /// Interaction logic for RegionAdornment.xaml
    /// </summary>
    public partial class RegionAdornmentNew : UserControl
    {
        public RegionAdornmentNew()
        {
            InitializeComponent();
        }

        internal RegionAdornmentNew(RegionInfo info, RegionDrawingOptions options, TextSpanFrameGeometry geometry, ITextView textView, RegionAdornmentModelRoles role)
            : this()
        {
            Width = textView.Width;
            end.Width = start.Width = textView.Width;
            start.Height = end.Height = geometry.StartRect.Height;
            DataContext = new RegionAdornmentNewViewModel(info, options, geometry, textView, role);
        }
    }
}
