/*
 * Gives static access to one shared image container, built once in the static constructor. Paint
 * draws image imageIndex at the given point and does nothing when no Graphics is passed.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.CodeRush.Core {
	public class SCCImages {
		static SCCImagesContainer _Images;
		static SCCImages() {
			_Images = new SCCImagesContainer();
		}
		public static void Paint(Graphics gr,int left,int top,int imageIndex) {
			if(gr == null)
				return;
			gr.DrawImage(Images[imageIndex],left,top);
		}
		public static ImageList.ImageCollection Images {
			get { return _Images.Images; }
		}
		public static int ImagesCount {
			get { return _Images.ImagesCount; }
		}
		public static Size ImageSize {
			get { return _Images.ImageSize; }
		}
	}
}
