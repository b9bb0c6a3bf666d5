using System.IO;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.WPFUserControls.ColorProcessing {
    /// <summary>Turns the PNG bytes the achievement settings store into images and back.</summary>
    public static class ImageProcessing {
        public static BitmapSource PngImageFromStream(byte[] data) {
            if (data == null || data.Length == 0)
                return null;
            using (MemoryStream stream = new MemoryStream(data)) {
                PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                return decoder.Frames[0];
            }
        }
        public static byte[] GetStream(BitmapSource image, BitmapEncoder encoder) {
            if (image == null)
                return null;
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (MemoryStream stream = new MemoryStream()) {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
