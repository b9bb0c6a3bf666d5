/*
 * Shows tooltips for the color items of a gallery. The constructor installs its own tooltip
 * controller on the gallery. Each Refresh call hit-tests the mouse and hides the hint when no item
 * is under it; for a newly hovered item it builds event args from the item's color, lets the
 * provider's handlers adjust them, then shows their text. The text comes from a nested format
 * class picked on each call from the provider's format.
 */
namespace DevExpress.ZenmeRix.Controls.XtraBars.ColorPick.Popup {
	using System;
	using System.Drawing;

	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.XtraBars.Ribbon;
	
	using DevExpress.ZenmeRix.Controls.XtraEditors;



	public class SuperTipManager : IDisposable {

		#region Init / ctor

		public SuperTipManager(GalleryControl gallery) {
			this.Gallery = gallery;
			// Refresh and FormatInfo dereference this, so they rely on the gallery implementing
			// the interface.
			this.TooltipFormatProvider = gallery as ITooltipFormatProvider;

			this.Controller = CreateToolTipController();
			this.Gallery.ToolTipController = Controller;

			this.ActiveItem = null;
		}
		~SuperTipManager() {
			Dispose(false);
		}
		protected virtual ToolTipController CreateToolTipController() {
			return new ToolTipController();
		}
		#endregion Init / ctor

		#region Properties

		protected GalleryControl Gallery { get; private set; }
		protected ToolTipController Controller { get; private set; }
		protected GalleryItem ActiveItem { get; private set; }
		protected ITooltipFormatProvider TooltipFormatProvider { get; private set; }

		#endregion Properties

		public virtual void Refresh() {
			GalleryItem overedItem = GalleryHelper.MouseHitTest(Gallery);
			// #1. Item not found - hide the tooltip and exit
			if(overedItem == null) {
				ActiveItem = null;
				Controller.HideHint();
				return;
			}
			// #2. Item is the same - nothing to do, exit
			if(object.ReferenceEquals(overedItem, ActiveItem))
				return;

			// Recording the item before showing makes later Refresh calls on the same item return
			// early instead of re-showing the hint.
			ActiveItem = overedItem;

			// #3. Item another - hide tooltips and init the tooltip showing
			Controller.HideHint();

			// The item's Tag must hold a boxed Color, or this cast throws.
			Color itemColor = (Color)overedItem.Tag;
			ColorPickEditTooltipShowingEventArgs ea = this.CreateColorPickEditTooltipShowingEventArgs(itemColor);

			// Handlers may replace the content and title text before it is shown.
			TooltipFormatProvider.RaiseTooltipShowing(ea);
			
			Controller.ShowHint(ea.ContentText, ea.TitleText);
		}
		protected virtual ColorPickEditTooltipShowingEventArgs CreateColorPickEditTooltipShowingEventArgs(Color color) {
			return new ColorPickEditTooltipShowingEventArgs(color, 
				FormatInfo.GetTitleText(color), FormatInfo.GetContentText(color), TooltipFormatProvider.TooltipFormat);
		}
		/// <summary>
		/// A new format object is built on each access, so a changed TooltipFormat applies from the
		/// next tooltip.
		/// </summary>
		protected TooltipFormatInfoBase FormatInfo { get { return TooltipFormatInfoBase.Create(TooltipFormatProvider); } }



		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) {
			if(disposing) {
				// The gallery's controller is cleared only while it is still this one, so a
				// controller set elsewhere stays.
				if(Gallery != null && Gallery.ToolTipController == Controller)
					Gallery.ToolTipController = null;
				if(Controller != null) {
					Controller.Dispose();
					Controller = null;
				}
			}
			// On the finalizer path (disposing false), references are only dropped.
			Gallery = null;
			ActiveItem = null;
		}

		#endregion IDisposable Members

		#region Nested

		public abstract class TooltipFormatInfoBase {
			protected static KnownColorsCache ColorsCache { get; private set; }
			static TooltipFormatInfoBase() {
				ColorsCache = new KnownColorsCache();
			}

			public static TooltipFormatInfoBase Create(ITooltipFormatProvider formatProvider) {
				// Any format other than Argb falls back to hex.
				if(formatProvider.TooltipFormat == ColorTooltipFormat.Argb)
					return new ArgbFormatInfo();

				return new HexFormatInfo();
			}
			public abstract string GetContentText(Color color);
			public virtual string GetTitleText(Color color) {
				if(!ColorsCache.IsKnownColor(color))
					return null;

				return ColorsCache.GetKnownColorName(color);
			}
		}
		class ArgbFormatInfo : TooltipFormatInfoBase {
			public override string GetContentText(Color color) {
				// Opaque colors omit alpha: R255 G128 B0 gives "255; 128; 0"; with A=128, "128;
				// 255; 128; 0".
				if(color.A == 255)
					return string.Format("{0}; {1}; {2}", color.R, color.G, color.B);
				return string.Format("{0}; {1}; {2}; {3}", color.A, color.R, color.G, color.B);
			}
		}
		class HexFormatInfo : TooltipFormatInfoBase {
			public override string GetContentText(Color color) {
				// Alpha comes first when present: R255 G128 B0 gives "#FF8000"; with A=128,
				// "#80FF8000".
				if(color.A == 255)
					return string.Format("#{0:X02}{1:X02}{2:X02}", color.R, color.G, color.B);
				return string.Format("#{0:X02}{1:X02}{2:X02}{3:X02}", color.A, color.R, color.G, color.B);
			}
		}

		#endregion Nested
	}
}
