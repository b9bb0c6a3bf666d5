using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.CodeRush.WPFUserControls {
    /// <summary>
    /// A text menu entry of the achievements host's filter bars: a separator before it when asked, shown
    /// bold while selected, and a Click when the left button is released over it.
    /// </summary>
    public class TextMenuItemUserControl : UserControl {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TextMenuItemUserControl), new PropertyMetadata(false, OnIsSelectedChanged));
        public static readonly DependencyProperty ShowSeparatorProperty = DependencyProperty.Register("ShowSeparator", typeof(bool), typeof(TextMenuItemUserControl), new PropertyMetadata(false, OnShowSeparatorChanged));

        readonly TextBlock _Separator = new TextBlock { Text = "|", Margin = new Thickness(4, 0, 4, 0), Visibility = Visibility.Collapsed };

        public event EventHandler Click;

        public TextMenuItemUserControl() {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_Separator);
            Content = panel;
            Cursor = Cursors.Hand;
            MouseLeftButtonUp += delegate { if (Click != null) Click(this, EventArgs.Empty); };
        }
        static void OnIsSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((TextMenuItemUserControl)obj).FontWeight = (bool)args.NewValue ? FontWeights.Bold : FontWeights.Normal;
        }
        static void OnShowSeparatorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            ((TextMenuItemUserControl)obj)._Separator.Visibility = (bool)args.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
        public bool IsSelected {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public bool ShowSeparator {
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { SetValue(ShowSeparatorProperty, value); }
        }
    }
}
