/*
 * Supplies the colors and the sub-group name for a navigation popup menu by overriding a base
 * smart-tag menu color class. A single shared instance is created on first access. Its Light and
 * Dark color sets are each built once, on first read, and then reused. The static builders return
 * a new ColorSet on every call.
 */
using System.Drawing;

namespace CR_Navigation {
	internal class NavigatePopupMenuColors : DevExpress.CodeRush.Core.SmartTagPopupMenuColors {
		static NavigatePopupMenuColors _Instance;
		ColorSet _Light;
		ColorSet _Dark;
		/// <summary>
		/// Returned by GetSubGroupName; as a public const, its value is compiled into any code that
		/// references it.
		/// </summary>
		public const string STR_SubGroupName = "Jump to";

		/// <summary>
		/// The first get creates the shared instance, and later gets return that same object.
		/// </summary>
		public static NavigatePopupMenuColors Instance {
			get {
				if(_Instance == null)
					_Instance = new NavigatePopupMenuColors();
				return _Instance;
			}
		}
		protected override string GetSubGroupName() {
			return STR_SubGroupName;
		}
		/// <summary>
		/// Built on first read and cached in _Light, so later reads return the same ColorSet object
		/// without calling GetLightColorSet again.
		/// </summary>
		protected override ColorSet Light {
			get {
				if(_Light == null)
					_Light = GetLightColorSet();
				return _Light;
			}
		}
		/// <summary>
		/// Same caching as Light, using _Dark.
		/// </summary>
		protected override ColorSet Dark {
			get {
				if(_Dark == null)
					_Dark = GetDarkColorSet();
				return _Dark;
			}
		}
		/// <summary>
		/// Public, so callers can get a fresh, uncached set; changing a returned set does not alter
		/// the cached one.
		/// </summary>
		public static ColorSet GetLightColorSet() {
			return new ColorSet {
				_MenuTextColor = Color.FromArgb(85, 113, 96),
				_MenuBackgroundColor = Color.FromArgb(249, 251, 250),
				_MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
				_MenuSelectedBackgroundColor = Color.FromArgb(132, 199, 135),
				_MenuSelectedBorderColor = Color.FromArgb(46, 88, 71),
				_MenuBorderRightOuterColor = Color.FromArgb(125, 215, 156),
				_MenuBorderRightInnerColor = Color.FromArgb(178, 232, 196),
				_MenuBorderLeftOuterColor = Color.FromArgb(195, 240, 212),
				_MenuBorderLeftInnerColor = Color.FromArgb(186, 238, 206),
				_MenuBorderTopColor = Color.FromArgb(186, 238, 206),
				_MenuBorderBottomColor = Color.FromArgb(125, 215, 156),
				_TitleTextColor = Color.FromArgb(136, 224, 171),
				_TitleBackgroundColor = Color.FromArgb(241, 255, 246),
				_TitleActiveTextColor = Color.FromArgb(136, 224, 171),
				_TitleActiveBackgroundColor = Color.FromArgb(241, 255, 246),
			};
		}
		/// <summary>
		/// Builds the set behind the Dark property and, like the light builder, returns a new
		/// object on each call.
		/// </summary>
		public static ColorSet GetDarkColorSet() {
			return new ColorSet {
				_MenuTextColor = Color.FromArgb(85, 113, 96),
				_MenuBackgroundColor = Color.FromArgb(249, 251, 250),
				_MenuSelectedTextColor = Color.FromArgb(255, 255, 255),
				_MenuSelectedBackgroundColor = Color.FromArgb(132, 199, 135),
				_MenuSelectedBorderColor = Color.FromArgb(46, 88, 71),
				_MenuBorderRightOuterColor = Color.FromArgb(125, 215, 156),
				_MenuBorderRightInnerColor = Color.FromArgb(178, 232, 196),
				_MenuBorderLeftOuterColor = Color.FromArgb(195, 240, 212),
				_MenuBorderLeftInnerColor = Color.FromArgb(186, 238, 206),
				_MenuBorderTopColor = Color.FromArgb(186, 238, 206),
				_MenuBorderBottomColor = Color.FromArgb(125, 215, 156),
				_TitleTextColor = Color.FromArgb(136, 224, 171),
				_TitleBackgroundColor = Color.FromArgb(241, 255, 246),
				_TitleActiveTextColor = Color.FromArgb(136, 224, 171),
				_TitleActiveBackgroundColor = Color.FromArgb(241, 255, 246),
			};
		}
	}
}
