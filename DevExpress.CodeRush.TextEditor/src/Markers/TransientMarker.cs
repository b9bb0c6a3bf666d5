using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Markers {
	/// <summary>A marker that lives until it is collected (as the one dropped before a jump).</summary>
	public class TransientMarker : IMarker {
		public TransientMarker(string filePath, LinePosition linePosition, bool hasAnchor) {
			FilePath = filePath;
			LinePosition = linePosition;
			HasAnchor = hasAnchor;
		}
		public string FilePath { get; }
		public LinePosition LinePosition { get; set; }
		/// <summary>Whether collecting selects from the marker to the caret, rather than only moving the caret.</summary>
		public bool HasAnchor { get; }
	}
}
