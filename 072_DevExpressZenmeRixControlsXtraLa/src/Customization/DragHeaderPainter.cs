/*
 * Draws one layout item as a look-and-feel header with a 16-pixel icon at its left. The
 * constructor resolves the painter set once; Paint picks the icon, lets that painter lay out the
 * header, shifts the caption past the icon, draws the header and then the icon.
 */
namespace DevExpress.ZenmeRix.Controls.XtraLayout.Customization {
	using System.Windows.Forms;
	using System.Drawing;
	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.LookAndFeel;
	using DevExpress.ZenmeRix.Controls.Utils.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraLayout.Utils;
	
	public class DragHeaderPainter  {
		#region Attributes
		
		BaseLookAndFeelPainters painters;

		#endregion
		
		#region Constructors
		
		public DragHeaderPainter(UserLookAndFeel owner, ActiveLookAndFeelStyle activeStyle) {
			painters = LookAndFeelPainterHelper.GetPainter(owner, activeStyle);
		}

		#endregion
		
		#region Methods
		
		public void Paint(Graphics g, BaseLayoutItem item, ObjectState itemState, Rectangle bounds, AppearanceObject appearance) {
			if(item == null || g == null) return;
			GraphicsCache cache = new GraphicsCache(g);
			Image groupImage = null;
			LayoutClassificationArgs args = LayoutClassifier.Default.Classify(item);
			if(args.IsGroup) {
				groupImage = LayoutControlImageStorage.Default.DragHeaderPainter.Images[1];
			}
			else if(args.IsTabbedGroup) {
				groupImage = LayoutControlImageStorage.Default.DragHeaderPainter.Images[2];
			}
			// Fixed items replace the group or tab image with their own, which may be null and
			// then falls back to Images[0].
			if(item is IFixedLayoutControlItem) {
				groupImage = (item as IFixedLayoutControlItem).CustomizationImage;
			}
			if(groupImage == null) {
				groupImage = LayoutControlImageStorage.Default.DragHeaderPainter.Images[0];
			}
			int groupImageSize = 16;
			// Centers the icon vertically and reuses that inset horizontally: height 24 gives padX
			// 4.
			int padX = (bounds.Height - groupImageSize) / 2;
			HeaderObjectInfoArgs info = new HeaderObjectInfoArgs();
			info.Bounds = bounds;
			if(item is IFixedLayoutControlItem) {
				info.Caption = (item as IFixedLayoutControlItem).CustomizationName;
			}
			else
				info.Caption = item.CustomizationFormText;
			info.Graphics = g;
			info.State = itemState;
			if(appearance != null)
				info.SetAppearance(appearance);
			info.Appearance.TextOptions.HotkeyPrefix = HKeyPrefix.Show;
			painters.Header.CalcObjectBounds(info);
			// Shifts the caption right and narrows it by icon plus both insets, 24 pixels when
			// padX is 4.
			info.CaptionRect = new Rectangle(new Point(info.CaptionRect.X + groupImageSize + 2 * padX, info.CaptionRect.Y), new Size(info.CaptionRect.Width - groupImageSize - 2 * padX, info.CaptionRect.Height));
			painters.Header.DrawObject(info);
			// Drawn after the header so the icon stays on top; the whole source image is scaled
			// into the 16x16 box.
			cache.Graphics.DrawImage(groupImage, new Rectangle(bounds.X + padX, bounds.Y + padX, groupImageSize, groupImageSize), 0, 0, groupImage.Size.Width, groupImage.Size.Height, GraphicsUnit.Pixel);
			groupImage = null;
		}
		
		#endregion
	}
}
