/*
 * Exposes ViewPaneBase as a public, COM-visible class kept out of the toolbox, adding only a
 * parameterless constructor.
 */
namespace DevExpress.CodeRush.PlugInCore
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using DevExpress.CodeRush.Core;

    [ToolboxItem(false)]
    [ComVisible(true)]
    public class ViewPane : ViewPaneBase
    {
        public ViewPane() {}
    }
}
