/*
 * Holds shared System.Drawing colors as static fields on a class that cannot be instantiated.
 * Eight of the ten colors carry an explicit alpha below 255, so they draw semi-transparent.
 */
using System.Drawing;

namespace DevExpress.ZenmeRix.Constants
{
	public sealed class PreviewColors
	{
		private PreviewColors() { }

		/// <summary>
		/// MoveCode and CopyCode have identical values, so color alone cannot tell the two apart.
		/// </summary>
		public static Color MoveCode = Color.FromArgb(50, 29, 146, 255);
		public static Color CopyCode = Color.FromArgb(50, 29, 146, 255);
		public static Color ChangeCode = Color.FromArgb(50, 34, 255, 29);
		public static Color ArrowOutline = Color.FromArgb(200, 34, 87, 173);
		public static Color ArrowFill = Color.FromArgb(231, 238, 245);
		public static Color StrikeThrough = Color.FromArgb(166, 255, 19, 19);
		/// <summary>
		/// Three-argument FromArgb, used here and for ArrowFill, gives a fully opaque color (alpha
		/// 255).
		/// </summary>
		public static Color InsertSymbol = Color.FromArgb(1, 192, 255);
		public static Color Underline = Color.FromArgb(134, 19, 255, 19);
		public static Color ReverseArrowsFill = Color.FromArgb(100, 255, 227, 227);
		public static Color ReverseArrowsOutline = Color.FromArgb(211, 150, 0, 0);
	}
}
