/*
 * Holds fixed drawing colors for refactoring previews. The four-argument values carry an alpha
 * channel first, so 50 is mostly transparent, while the three-argument ones are opaque. MoveCode
 * and CopyCode share one value.
 */
using System.Drawing;

namespace DevExpress.Refactor.Core {
	public sealed class RefactorColors {
		private RefactorColors() { }

		public static Color MoveCode = Color.FromArgb(50, 29, 146, 255);
		public static Color CopyCode = Color.FromArgb(50, 29, 146, 255);		
		public static Color ChangeCode = Color.FromArgb(50, 34, 255, 29);
		public static Color ArrowOutline = Color.FromArgb(200, 34, 87, 173);
		public static Color ArrowFill = Color.FromArgb(231, 238, 245);
		public static Color StrikeThrough = Color.FromArgb(166, 255, 19, 19);
		public static Color InsertSymbol = Color.FromArgb(1, 192, 255);
	}
}
