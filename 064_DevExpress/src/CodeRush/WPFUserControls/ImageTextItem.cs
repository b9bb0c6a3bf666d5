using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.WPFUserControls {
    /// <summary>
    /// A list entry with a caption and an icon (achievements, categories, levels); the item's template
    /// shows them.
    /// </summary>
    public class ImageTextItem : Control {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageTextItem), null);
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(BitmapSource), typeof(ImageTextItem), null);

        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public BitmapSource Image {
            get { return (BitmapSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }

    /// <summary>A level entry; ToInfo and ToItem turn it into a LevelInfo and back.</summary>
    public class LevelItem : ImageTextItem {
    }
}
