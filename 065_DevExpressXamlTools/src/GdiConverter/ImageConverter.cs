/*
 * Turns a GDI+ bitmap into a WPF BitmapImage by saving it as PNG into a memory stream and decoding
 * that stream, choosing decode dimensions so the result takes the requested aspect ratio.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace DevExpress.XamlTools.GdiConverter {
	internal class ImageConverter
	{
		public static System.Windows.Media.Imaging.BitmapImage ConvertToWpfBitmapImage(System.Drawing.Bitmap gdiBitmap, double width, double height)
		{
			var bi = new System.Windows.Media.Imaging.BitmapImage();
			if (gdiBitmap == null)
			{
				// A null bitmap yields a BitmapImage that was never initialised.
				return bi;
			}

			// A zero width or height falls back to the bitmap's own dimension.
			if (width == 0)
				width = gdiBitmap.Width;
			if (height == 0)
				height = gdiBitmap.Height;

			double originalAspectRatio = (double)gdiBitmap.Width / (double)gdiBitmap.Height;
			double actualAspectRatio = width / height;

			Stream stream = new MemoryStream();
			gdiBitmap.Save(stream, ImageFormat.Png);

			bi.BeginInit();
			// OnLoad makes EndInit decode the whole stream, which is what allows the stream to be
			// disposed right after it.
			bi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			if (Common.DoubleUtil.IsSame(actualAspectRatio, originalAspectRatio))
			{
				bi.DecodePixelWidth = gdiBitmap.Width;
				bi.DecodePixelHeight = gdiBitmap.Height;
			}
			else if (actualAspectRatio > originalAspectRatio)
			{
				bi.DecodePixelWidth = System.Convert.ToInt32(gdiBitmap.Height * actualAspectRatio);
				bi.DecodePixelHeight = gdiBitmap.Height;
			}
			else
			{
				bi.DecodePixelWidth = gdiBitmap.Width;
				bi.DecodePixelHeight = System.Convert.ToInt32(gdiBitmap.Width / actualAspectRatio);
			}
			bi.StreamSource = stream;
			bi.EndInit();
			// 暗黙にStreamSource.Dispose(); が呼ばれないとstreamがcloseされないので手動でDiposeする
			bi.StreamSource.Dispose();
			return bi;
		}
	}
}
