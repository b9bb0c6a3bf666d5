// Stand-in for DevExpress.Xpf.Bars of the maker's WPF suite (not served by any registry): tool bar,
// bar items and popup menu, built on WPF's ToolBar, ContentControl and Menu. Clicking an
// item raises its ItemClick; a check item toggles IsChecked and raises CheckedChanged. The popup
// menu is a WPF Popup.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars {
    public interface IBarItem {
    }
    public class ItemClickEventArgs : RoutedEventArgs {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class CommonBarItemCollection : ObservableCollection<IBarItem> {
    }
    public abstract class BarItem : ContentControl, IBarItem {
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register(
            "Glyph", typeof(ImageSource), typeof(BarItem), new PropertyMetadata(null));
        public ImageSource Glyph {
            get { return (ImageSource)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }
        public event ItemClickEventHandler ItemClick;
        // Runs the item as a click would: nothing happens while the item is disabled.
        public void PerformClick() {
            if(!IsEnabled)
                return;
            OnClick();
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
        protected virtual void OnClick() { }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
            PerformClick();
            e.Handled = true;
        }
    }
    public class BarButtonItem : BarItem {
    }
    public class BarCheckItem : BarItem {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool?), typeof(BarCheckItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarCheckItem)d).RaiseCheckedChanged()));
        public bool? IsChecked {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        public event ItemClickEventHandler CheckedChanged;
        protected override void OnClick() {
            IsChecked = IsChecked != true;
        }
        void RaiseCheckedChanged() {
            CheckedChanged?.Invoke(this, new ItemClickEventArgs(this));
        }
    }
    public class BarStaticItem : BarItem {
    }
    [ContentProperty("Items")]
    public class BarSubItem : BarItem {
        public CommonBarItemCollection Items { get; } = new CommonBarItemCollection();
    }
    public class BarItemSeparator : Separator, IBarItem {
    }
    public class BarItemLinkSeparator : Separator, IBarItem {
    }
    public class ToolBarControl : ToolBar {
    }
    // A popup holding a vertical menu built from its bar items when it is shown; a menu entry runs
    // its item's click and closes the popup.
    public class PopupMenu : Popup {
        public PopupMenu() {
            StaysOpen = false;
            Placement = PlacementMode.MousePoint;
        }
        public CommonBarItemCollection Items { get; } = new CommonBarItemCollection();

        public void ShowPopup(UIElement placementTarget) {
            var menu = new Menu { ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel))) };
            foreach(IBarItem item in Items)
                menu.Items.Add(CreateMenuEntry(item));
            Child = new Border { Child = menu, Background = SystemColors.MenuBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) };
            PlacementTarget = placementTarget;
            SingleContextMenu.SetActive(this);
            IsOpen = true;
        }
        public void ClosePopup() {
            IsOpen = false;
        }
        object CreateMenuEntry(IBarItem item) {
            if(!(item is BarItem barItem))
                return new Separator();
            var entry = new MenuItem { Header = barItem.Content, IsEnabled = barItem.IsEnabled };
            if(barItem.Glyph != null)
                entry.Icon = new Image { Source = barItem.Glyph };
            if(barItem is BarSubItem subItem) {
                foreach(IBarItem child in subItem.Items)
                    entry.Items.Add(CreateMenuEntry(child));
            } else {
                entry.Click += (s, e) => { ClosePopup(); barItem.PerformClick(); };
            }
            return entry;
        }
    }
}
