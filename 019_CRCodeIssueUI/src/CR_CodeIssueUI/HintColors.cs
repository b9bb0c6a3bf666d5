/*
 * Fixed blue shades for hint links: darker when active, paler when inactive.
 */
using System.Drawing;

namespace CR_CodeIssueUI {
	class HintColors {
		public static Color ActiveLinkColor {get { return Color.FromArgb(55, 55, 241);}}
		public static Color InactiveLinkColor {get { return Color.FromArgb(131, 133, 235);}}
	}
}
