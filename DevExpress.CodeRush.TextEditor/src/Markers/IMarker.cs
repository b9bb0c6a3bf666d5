using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Markers {
	/// <summary>A place in a file that the user can return to: dropped, then collected (the caret goes back there).</summary>
	public interface IMarker {
		string FilePath { get; }
		/// <summary>The place; the marker engine moves it as lines are inserted or deleted above it.</summary>
		LinePosition LinePosition { get; set; }
	}
}
