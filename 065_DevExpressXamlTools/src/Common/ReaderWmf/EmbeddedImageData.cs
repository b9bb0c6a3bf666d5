/*
 * Wraps an image either as raw bytes or as a bitmap that is encoded to PNG the first time Data is
 * read, then cached. The bitmap constructor sets the format to PNG so the reported extension
 * matches those bytes, and disposal releases the bitmap and drops the cache.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class EmbeddedImageData : IDisposable {
		private Byte[] _data;
		/// <summary>
		/// Encodes the bitmap into a memory stream, rewinds it and copies every byte into the cache
		/// field as well as returning it.
		/// </summary>
		private Byte[] GetDataFromBitmap() {
			Byte[] result;
			using(MemoryStream stream = new MemoryStream()) {
				_originalBitmap.Save(stream, ImageFormat.Png);
				stream.Seek(0L, SeekOrigin.Begin);
				_data = new Byte[stream.Length];
				stream.Read(_data, 0, Convert.ToInt32(stream.Length));
				result = _data;
			}
			return result;
		}
		public Byte[] Data {
			get {
				if(_data == null && _originalBitmap != null) {
					_data = GetDataFromBitmap();
				}
				return _data;
			}
			set {
				_data = value;
			}
		}
		/// <summary>
		/// Maps the four recognized formats to an extension and falls back to "png" for any other
		/// format or for null.
		/// </summary>
		public String ImageFileExtention {
			get {
				if(ImageFormat == ImageFormat.Png) {
					return "png";
				}
				if(ImageFormat == ImageFormat.Jpeg) {
					return "jpg";
				}
				if(ImageFormat == ImageFormat.Gif) {
					return "gif";
				}
				if(ImageFormat == ImageFormat.Bmp) {
					return "bmp";
				}
				return "png";
			}
		}
		public ImageFormat ImageFormat { get; set; }
		private Bitmap _originalBitmap;
		public EmbeddedImageData() {
			_originalBitmap = null;
			_data = null;
		}
		internal EmbeddedImageData(Bitmap originalBitmap) {
			_originalBitmap = originalBitmap;
			this.ImageFormat = ImageFormat.Png;
		}
		#region IDisposable Members
		~EmbeddedImageData() {
			this.Dispose(false);
		}
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected void Dispose(Boolean disposing) {
			if(_originalBitmap != null) {
				_originalBitmap.Dispose();
				_originalBitmap = null;
			}
			_data = null;
		}
		#endregion
	}
}
