using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Win32
{
	public static partial class NativeMethods
	{
		/// <summary>
		/// The OLE picture (IPictureDisp) of an image, as command bar buttons take their face:
		/// Windows Forms' own conversion (OleCreatePictureIndirect underneath).
		/// </summary>
		public static object OleCreatePictureIndirect(Image image)
		{
			return PictureConverter.ToPicture(image);
		}

		class PictureConverter : AxHost
		{
			PictureConverter() : base(string.Empty)
			{
			}

			public static object ToPicture(Image image)
			{
				return GetIPictureDispFromPicture(image);
			}
		}
	}
}
