using System;
using System.Drawing.Imaging;
using System.IO;
using DevExpress.XamlTools.Metafile;
using Xunit;

namespace DevExpress.XamlTools.Tests {
	/// <summary>
	/// An EMF+ metafile carries its bitmaps in EMF+ object records inside GDI comments; the reader takes the
	/// image out of them for the blit record that draws it.
	/// </summary>
	public class EmfPlusImageTests {
		[Fact]
		public void TakesThePngOfAnEmfPlusImageObject() {
			byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 2, 0, 0, 0, 2, 8, 2, 0, 0, 0, 253, 212, 154, 115 };
			var comment = new MemoryStream();
			var w = new BinaryWriter(comment);
			int dataSize = 8 + 20 + png.Length;
			w.Write((ushort)0x4008); w.Write((ushort)0x0500); w.Write((uint)(12 + dataSize)); w.Write((uint)dataSize);
			w.Write(0xDBC01002u); w.Write(1u);                 // graphics version, bitmap image
			w.Write(2); w.Write(2); w.Write(0); w.Write(0); w.Write(1); // width, height, stride, pixel format, compressed
			w.Write(png);

			var reader = new EmfPlusRecordsReader();
			reader.ProcessEmfPlusComment(comment.ToArray());

			Assert.NotNull(reader.LastImageData);
			Assert.Equal(ImageFormat.Png, reader.LastImageData.ImageFormat);
			Assert.Equal(png, reader.LastImageData.Data);
		}
	}
}
