using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Holds the state icons of the SCC hint rows, one per SCCHintRowKind in its order: a checked,
	/// an unchecked and a disabled check box, drawn once when the container is built.
	/// </summary>
	internal class SCCImagesContainer {
		const int ImageSide = 13;
		readonly ImageList _ImageList;

		public SCCImagesContainer() {
			_ImageList = new ImageList();
			_ImageList.ColorDepth = ColorDepth.Depth32Bit;
			_ImageList.ImageSize = new Size(ImageSide, ImageSide);
			_ImageList.Images.Add(CreateImage(ButtonState.Checked | ButtonState.Flat));
			_ImageList.Images.Add(CreateImage(ButtonState.Normal | ButtonState.Flat));
			_ImageList.Images.Add(CreateImage(ButtonState.Inactive | ButtonState.Flat));
		}
		static Image CreateImage(ButtonState state) {
			Bitmap bitmap = new Bitmap(ImageSide, ImageSide);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				ControlPaint.DrawCheckBox(graphics, 0, 0, ImageSide, ImageSide, state);
			return bitmap;
		}
		public ImageList.ImageCollection Images {
			get { return _ImageList.Images; }
		}
		public int ImagesCount {
			get { return _ImageList.Images.Count; }
		}
		public Size ImageSize {
			get { return _ImageList.ImageSize; }
		}
	}
}
