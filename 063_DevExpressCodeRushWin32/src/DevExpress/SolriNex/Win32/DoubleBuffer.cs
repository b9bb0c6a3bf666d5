/*
 * Holds an offscreen bitmap and a Graphics that draws into it, sized to a target rectangle, so
 * painting can happen off screen and then be copied out. Create and Relocate store the rectangle
 * and build the bitmap only for positive sizes. Relocate rebuilds it only when the size changes.
 * Render copies the bitmap to a Graphics or into another buffer, and Clear disposes both objects.
 */
using System.Drawing;

namespace DevExpress.SolriNex.Win32 {
	/// <summary>
	/// Displays Graphics object re-use data.  Can handle re-sizeing
	/// </summary>
	public class DoubleBuffer {
		#region Members
		private Bitmap _MemoryBitmap;
		private Graphics _Graphics;
		private Rectangle _TargetRect;
		#endregion

		#region Methods

		/// <summary>
		/// Only width and height are compared, so moving to a new location with the same size keeps
		/// the existing bitmap and its contents.
		/// </summary>
		private bool SizeChanged(Size size) {
			return (size.Width != _TargetRect.Width) || (size.Height != _TargetRect.Height);
		}
		
		private void CreateBuffer(Rectangle rect) {
			_MemoryBitmap = new Bitmap(rect.Width, rect.Height);
			_Graphics = Graphics.FromImage(_MemoryBitmap);
		}
		
		private void CleanupFields() {
			if (_MemoryBitmap != null) {
				_MemoryBitmap.Dispose();
				_MemoryBitmap = null;
			}
			if (_Graphics != null) {
				_Graphics.Dispose();
				_Graphics = null;
			}
			// An empty rectangle makes IsValid false and makes any later positive size count as a
			// change in Relocate.
			_TargetRect = Rectangle.Empty;
		}

		public bool Relocate(Rectangle targetRect) {
			// For example, Relocate to 0x50 returns false and keeps the old bitmap, but still
			// stores the rectangle below, so Render and IsValid then see zero width and do
			// nothing.
			bool result = ((targetRect.Width > 0) && (targetRect.Height > 0));
			if (result && SizeChanged(targetRect.Size)) {
				CleanupFields();
				CreateBuffer(targetRect);
			}
			_TargetRect = targetRect;
			return result;
		}

		public void Render(Graphics graphics) {
			if ((_MemoryBitmap == null) || (_TargetRect.Width <= 0) || (_TargetRect.Height <= 0)) {
				return;
			}
			// A target of (10,20,100,50) copies source pixels 0,0 to 100,50 onto 10,20 at 100x50.
			graphics.DrawImage(_MemoryBitmap, _TargetRect, 0, 0, _TargetRect.Width, _TargetRect.Height, GraphicsUnit.Pixel);
		}
		
		/// <summary>
		/// The image lands at the other buffer's origin, ignoring this buffer's location. The other
		/// buffer's Graphics must be non-null, which its IsValid reports.
		/// </summary>
		public void Render(DoubleBuffer buffer) {
			if ((_MemoryBitmap == null) || (_TargetRect.Width <= 0) || (_TargetRect.Height <= 0)) {
				return;
			}
			Graphics graphics = buffer.Graphics;
			Rectangle targetRect = new Rectangle(0, 0, _TargetRect.Width, _TargetRect.Height);
			graphics.DrawImage(_MemoryBitmap, targetRect, 0, 0, _TargetRect.Width, _TargetRect.Height, GraphicsUnit.Pixel);
		}

		public static DoubleBuffer Create(Rectangle targetRect) {
			DoubleBuffer buffer = new DoubleBuffer();
			buffer._TargetRect = targetRect;
			// A zero or negative width or height leaves Graphics null, so callers should check
			// IsValid before drawing.
			if ((targetRect.Width > 0) && (targetRect.Height > 0)) {
				buffer.CreateBuffer(targetRect);
			}
			return buffer;
		}
		
		public void Clear() {
			CleanupFields();
		}

		#endregion

		#region Properties
		/// <summary>
		/// Always starts at 0,0, matching the coordinates of the bitmap behind Graphics.
		/// </summary>
		public Rectangle ClientRectangle {
			get { return new Rectangle(0, 0, _TargetRect.Width, _TargetRect.Height); }
		}

		public Graphics Graphics {
			get { return _Graphics; }
		}

		public bool IsValid {
			get { return ((_Graphics != null) && (_TargetRect.Width > 0) && (_TargetRect.Height > 0)); }
		}
		#endregion
	}
}
