using System.Windows;
using System.Windows.Controls;

namespace DevExpress.IntelliRush.Core {
    /// <summary>
    /// The container of one entry of an IRListBox. When its content wraps to more lines it asks the
    /// list to redraw the borders that separate it from its neighbours.
    /// </summary>
    public class IRListBoxItem : ListBoxItem {
        public static readonly DependencyProperty IsContentWrappedProperty =
            DependencyProperty.Register("IsContentWrapped", typeof(bool), typeof(IRListBoxItem), new PropertyMetadata(false, (d, e) => ((IRListBoxItem)d).OnIsContentWrappedChanged()));
        public static readonly DependencyProperty TopIsVisibleProperty =
            DependencyProperty.Register("TopIsVisible", typeof(bool), typeof(IRListBoxItem));
        public static readonly DependencyProperty BottomIsVisibleProperty =
            DependencyProperty.Register("BottomIsVisible", typeof(bool), typeof(IRListBoxItem));
        public bool IsContentWrapped {
            get { return (bool)GetValue(IsContentWrappedProperty); }
            set { SetValue(IsContentWrappedProperty, value); }
        }
        public bool TopIsVisible {
            get { return (bool)GetValue(TopIsVisibleProperty); }
            set { SetValue(TopIsVisibleProperty, value); }
        }
        public bool BottomIsVisible {
            get { return (bool)GetValue(BottomIsVisibleProperty); }
            set { SetValue(BottomIsVisibleProperty, value); }
        }
        void OnIsContentWrappedChanged() {
            IRListBox owner = ItemsControl.ItemsControlFromItemContainer(this) as IRListBox;
            if(owner != null)
                owner.ItemIsWrappedChanged(this);
        }
    }
}
