/*
 * Fixed names of the editor adornment layers for values and their backgrounds, and for code
 * borders and backgrounds.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI
{
	public static class AdornmentLayers
	{
		public const string EditorValues = "DV - Editor Values";
		public const string EditorValuesBackground = "DV - Editor Values Background";
		public const string CodeBorder = "DV - Code Border";
		public const string CodeBackground = "DV - Code Background";
	}
}
