/*
 * Immutable pair of a chosen ArgbColor and the name that goes with it.
 */
namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
	sealed class ColorDialogResult {
		public ColorDialogResult(ArgbColor color, string colorName) {
			Color = color;
			ColorName = colorName;
		}
		public ArgbColor Color { get; }
		public string ColorName { get; }
	}
}
