/*
 * Tab item that, when left-clicked while unselected and unfocusable, sets its owning tab control's
 * SelectedItem to its DataContext.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class IRTabItem : TabItem {
        TabControl parentTabControl;
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            if(!IsSelected && !Focusable && ParentTabControl != null)
                ParentTabControl.SelectedItem = DataContext;
            base.OnMouseLeftButtonDown(e);
        }
        TabControl ParentTabControl {
            get {
                // The owner is looked up lazily and cached, and a null result is retried on the
                // next access.
                if(parentTabControl == null)
                    parentTabControl = ItemsControl.ItemsControlFromItemContainer(this) as TabControl;
                return parentTabControl;
            }
        }
    }
}
