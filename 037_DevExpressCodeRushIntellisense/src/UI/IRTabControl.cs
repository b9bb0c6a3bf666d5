/*
 * Tab control whose generated item containers are IRTabItem instances instead of plain TabItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class IRTabControl : TabControl {
        protected override DependencyObject GetContainerForItemOverride() {
            return new IRTabItem();
        }
    }
}
