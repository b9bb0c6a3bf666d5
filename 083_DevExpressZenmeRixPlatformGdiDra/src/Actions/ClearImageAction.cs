/*
 * Fills a whole image with one colour. Draw ignores the Graphics it is given, opens a Graphics on
 * the image passed to the constructor, and clears that image instead.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Drawing;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions {
	internal class ClearImageAction: DrawingAction {
		private Image _Image;
		private ColorProperty _Color;
		public ClearImageAction(Image image, ColorProperty color) {
			_Image = image;
			_Color = color;
		}
		public override void Draw(Graphics g) {
			var target = _Image;
			// Without a colour property, the image is cleared to fully transparent.
			var color = Color.Transparent;
			if(_Color != null)
				color = GdiUtils.ToGdiColor(_Color.Value);
			using(var gself = Graphics.FromImage(target)) {
				if(gself == null)
					return;
				gself.Clear(color);
			}
		}
	}
}
