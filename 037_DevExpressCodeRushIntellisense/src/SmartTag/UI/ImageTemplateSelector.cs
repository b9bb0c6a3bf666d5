/*
 * Selects how a menu icon is drawn, checking in this order. Anything but a menu item view model
 * gets ThemedImageTemplate, and an item with a moniker gets VsCrispImage. A BitmapSource icon gets
 * ThemedImageTemplate, and every other icon gets DXImageTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class ImageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ThemedImageTemplate { get; set; }

        public DataTemplate DXImageTemplate { get; set; }

        public DataTemplate VsCrispImage { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var menuItem = item as SmartTagMenuItemViewModel;
            if (menuItem == null)
                return ThemedImageTemplate;
            if (menuItem.HasMoniker)
                return VsCrispImage;
            if (menuItem.IconSource is System.Windows.Media.Imaging.BitmapSource)
                return ThemedImageTemplate;
            return DXImageTemplate;
        }
    }
}
