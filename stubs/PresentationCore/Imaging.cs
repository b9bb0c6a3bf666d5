// Stand-in for WPF's brushes and bitmaps (WPF can't run here): the names the parameter selector's picture code uses, so
// that it loads under Mono. Nothing renders: no bitmap can be made or decoded here.
using System.Collections.ObjectModel;
using System.IO;

namespace System.Windows.Media
{
	public abstract class Brush
	{
	}

	public sealed class SolidColorBrush : Brush
	{
		public SolidColorBrush(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public struct PixelFormat
	{
		public int BitsPerPixel { get; }
	}
}

namespace System.Windows.Media.Imaging
{
	public sealed class BitmapPalette
	{
	}

	public enum BitmapCreateOptions { None, PreservePixelFormat }

	public enum BitmapCacheOption { Default, OnDemand, OnLoad, None }

	public abstract class BitmapSource : ImageSource
	{
		public PixelFormat Format { get; protected set; }
		public double DpiX { get; protected set; }
		public double DpiY { get; protected set; }

		public static BitmapSource Create(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, Array pixels, int stride)
		{
			throw new NotSupportedException("WPF's bitmaps can't be made here.");
		}
	}

	public abstract class BitmapFrame : BitmapSource
	{
	}

	public sealed class RenderTargetBitmap : BitmapSource
	{
		RenderTargetBitmap() { }
	}

	public abstract class BitmapDecoder
	{
		public ReadOnlyCollection<BitmapFrame> Frames { get; protected set; }
	}

	public sealed class PngBitmapDecoder : BitmapDecoder
	{
		public PngBitmapDecoder(Stream bitmapStream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
		{
			throw new NotSupportedException("WPF's bitmaps can't be decoded here.");
		}
	}
}
