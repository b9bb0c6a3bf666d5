// Stand-in for the backstage view of DevExpress.Xpf.Ribbon in the maker's WPF suite (not served by
// any registry), with the members that part 098 (BackstageViewItemsControl) calls: a backstage is an
// ItemsControl whose container style or style selector its items use.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon {
    public class BackstageViewControl : ItemsControl {
    }
    public abstract class BackstageItemBase : ContentControl {
    }
    public class BackstageItem : BackstageItemBase {
        public BackstageViewControl Backstage { get; set; }
    }
}
