/*
 * WPF user control for a collapsed region adornment; both constructors load the XAML-defined
 * content through InitializeComponent, since the overload taking region info, drawing options and
 * frame geometry chains to the parameterless one.
 */
using System.Windows.Controls;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Foundation.Adornments;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Adornments
{
    /// <summary>
    /// Interaction logic for CollapsedRegionAdornment.xaml
    /// </summary>
    public partial class CollapsedRegionAdornmentNew : UserControl
    {
        public CollapsedRegionAdornmentNew()
        {
            InitializeComponent();
        }

        internal CollapsedRegionAdornmentNew(RegionInfo info, RegionDrawingOptions options, TextSpanFrameGeometry geometry)
            : this()
        {

        }
    }
}
