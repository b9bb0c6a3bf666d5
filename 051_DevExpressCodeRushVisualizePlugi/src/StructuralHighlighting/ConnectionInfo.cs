/*
 * Immutable set of settings for drawing one structural connection: drawing mode, color, connection
 * style, thickness and four flags. The flags cover text before the start and end, multi-line
 * extent, and suppressing a single-line horizontal connection. All values are fixed at
 * construction and have no setters.
 */
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
	sealed class ConnectionInfo {
		public ConnectionInfo(DrawingMode drawingMode, Color color, ConnectionStyle style, int thickness, bool hasStartPrevText, bool hasEndPrevText, bool isMultiLine, bool suppressSingleLineHorisiontalConnection) {
			DrawingMode = drawingMode;
			Color = color;
			Style = style;
			Thickness = thickness;
			HasStartPrevText = hasStartPrevText;
			HasEndPrevText = hasEndPrevText;
			IsMultiLine = isMultiLine;
			SuppressSingleLineHorizontalConnection = suppressSingleLineHorisiontalConnection;
		}
		/// <summary>
		/// Shorter overload for the common case, where all four flags start as false.
		/// </summary>
		public ConnectionInfo(DrawingMode drawingMode, Color color, ConnectionStyle style, int thickness)
			: this(drawingMode, color, style, thickness, false, false, false, false) { }
		public DrawingMode DrawingMode { get; }
		public Color Color { get; }
		public ConnectionStyle Style { get; }
		public int Thickness { get; }
		public bool IsMultiLine { get; }
		public bool SuppressSingleLineHorizontalConnection { get; }
		public bool HasStartPrevText { get; }
		public bool HasEndPrevText { get; }
	}
}
