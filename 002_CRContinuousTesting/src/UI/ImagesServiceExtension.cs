/*
 * Supplies an image from XAML: the path and ThemeImage go to ImageHelper.CreateImage, and the
 * result is returned as it is or wrapped in an Image control, depending on the target property.
 */
using System.Windows.Markup;
using System.Windows.Controls;
namespace CR_ContinuousTesting.UI {
  public class ImagesServiceExtension : MarkupExtension {
    private string path;
    public ImagesServiceExtension(string path) {
      this.path = path;
      ThemeImage = true;
    }

    public override object ProvideValue(System.IServiceProvider serviceProvider) {
      IProvideValueTarget target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

      System.Windows.Media.ImageSource img = ImageHelper.CreateImage(path, ThemeImage);

      System.Windows.DependencyProperty dp = target.TargetProperty as System.Windows.DependencyProperty;
      // Only a dependency property of type ImageSource gets the raw source; any other target gets
      // an unstretched Image element.
      if(dp != null && dp.PropertyType == typeof(System.Windows.Media.ImageSource)) {
        return img;
      } else {
        return new Image(){ Stretch = System.Windows.Media.Stretch.None, Source =  img};
      }
    }

    public bool ThemeImage { get; set; }
  }
}
