/*
 * Holds shared constants: the expansion character limits, line transformation heights, tile
 * opacity and the tag for temporary breakpoints.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core {
	internal sealed class Constants {
		#region Defaults
		public const int MinExpansionCharacter = 1;
		public const int MaxExpansionCharacter = 500;
		public const int MinLineTransformationHeight = 13;
		public const int LineTransformationFooterHeight = 3;
		public const int ExpressionLineHeight = 3;
		public const float TileOpacity = 1.0f;
		#endregion
		#region Breakpoints
		/// <summary>
		/// BreakpointsEngine sets this tag on the temporary breakpoints it creates and deletes them
		/// by it.
		/// </summary>
		public const string TempBreakpoint = "$CodeRushTempBreakpoint$";
		#endregion
	}
}
