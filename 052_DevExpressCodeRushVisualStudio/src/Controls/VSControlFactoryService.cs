/*
 * Provides popup menus through MEF: each CreatePopupMenu call builds a new VSThemedPopupMenu wired
 * to the imported Visual Studio event source.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Controls;
using DevExpress.Xpf.Bars;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Controls {
    [Export(typeof(IControlFactoryService))]
    public class VSControlFactoryService : IControlFactoryService {
        [Import] IVSEvents VSEvents { get; set; }
        public PopupMenu CreatePopupMenu() {
            return new VSThemedPopupMenu(VSEvents);
        }
    }
}
