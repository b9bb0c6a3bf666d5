using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CodeIssues;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Defines the kind of visualizer which displays differences between old and new code.
	/// </summary>
	public interface ICodeDiffVisualizer {
		/// <summary>
		/// Shows a visualizer at the active editor view.
		/// </summary>
		/// <param name="view">Active text editor</param>
		/// <param name="range">A range of the new code tha matches the behavior of the old code snippet.</param>
		/// <param name="oldCode">Old code</param>
		void Show(TextView view, SourceRange range, string oldCode);
	}
}
