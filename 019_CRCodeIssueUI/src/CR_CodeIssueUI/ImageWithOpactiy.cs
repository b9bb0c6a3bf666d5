using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace CR_CodeIssueUI
{
	///<summary>
	/// Displays an image with specified transparency (100% - completely transparent, 0% - not transparent).
	///</summary>
	public class ImageWithOpactiy : Panel
	{
		private const int WS_EX_TRANSPARENT = 0x20;

		private float _Opacity;
		private Image _Image;
		private ImageAttributes _ImageAttributes;

		///<summary>
		/// Creates an instance of ImageWithOpacity.
		///</summary>
		public ImageWithOpactiy(Image image)
		{
			_Image = image;
			SetStyle(ControlStyles.Opaque, true);
			// Set through the property so the cached attributes are rebuilt and the parent
			// repaints.
			Opacity = 1.0f;
		}
	
		void InvalidateImageAttributes()
		{
			if (_ImageAttributes != null)
				_ImageAttributes.Dispose();
			_ImageAttributes = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				InvalidateImageAttributes();
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds the alpha-scaling attributes once and caches them until Opacity changes. Matrix33
		/// multiplies alpha, so opacity 0.5 turns a pixel with alpha 255 into about 128.
		/// </summary>
		private ImageAttributes GetImageAttributes()
		{
			if (_ImageAttributes != null)
				return _ImageAttributes;
			float opacity = this.Opacity;
			// mask the alpha
			ColorMatrix colorMatrix = new ColorMatrix();
			colorMatrix.Matrix33 = opacity;
			_ImageAttributes = new ImageAttributes();
			_ImageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default,ColorAdjustType.Bitmap);
			return _ImageAttributes;
		}

		/// <summary>
		/// With a parent, repaints the area this control covers so the see-through background is
		/// redrawn; without one, repaints only itself.
		/// </summary>
		void ParentInvalidateOfRefresh()
		{
			const bool invalidateChildren = true;
			if (Parent != null)
				Parent.Invalidate(Bounds, invalidateChildren);
			else
				Refresh();
		}
				
		///<summary>
		/// Paint opaque control.
		///</summary>
		protected override CreateParams CreateParams
		{
			// WS_EX_TRANSPARENT, together with the Opaque style, makes the parent paint first so
			// the faded image blends over it.
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= WS_EX_TRANSPARENT;
				return cp;
			}
		}

		///<summary>
		/// Paint the bmp in transparent mode.
		///</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// With no image nothing is painted, and because of the Opaque style no background is
			// painted either.
			if (_Image == null)
				return;
			ImageAttributes attributes = GetImageAttributes();
			e.Graphics.DrawImage(_Image, ClientRectangle,
								 0, 0, _Image.Width, _Image.Height, GraphicsUnit.Pixel, attributes);
		}

		///<summary>
		/// Invalidate Parent after the control was moved.
		///</summary>
		protected override void OnMove(EventArgs e)
		{
			// We must redraw the parent because form is painted opaque. 
			base.OnMove(e);
			ParentInvalidateOfRefresh();
		}

		///<summary>
		/// Gets or sets image opacity.
		///</summary>
		public float Opacity
		{
			get { return _Opacity; }
			set 
			{
				// Any change drops the cached attributes and repaints; no range check is made.
				_Opacity = value;
				InvalidateImageAttributes();
				ParentInvalidateOfRefresh();
			}
		}
	}
}
