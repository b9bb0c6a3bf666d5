using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.Regions {
	/// <summary>
	/// A region of a document: its name and where the name stands, its start and end directives (with their
	/// zero-based lines); the whole region runs from the start directive to the end of the end directive.
	/// </summary>
	public sealed class RegionInfo {
		public RegionInfo(string name, TextSpan nameSpan, TextSpan startSpan, int lineStart, TextSpan endSpan, int lineEnd) {
			Name = name;
			NameSpan = nameSpan;
			StartSpan = startSpan;
			LineStart = lineStart;
			EndSpan = endSpan;
			LineEnd = lineEnd;
		}
		public string Name { get; }
		public TextSpan NameSpan { get; }
		public TextSpan StartSpan { get; }
		public int LineStart { get; }
		public TextSpan EndSpan { get; }
		public int LineEnd { get; }
		public TextSpan FullSpan => TextSpan.FromBounds(StartSpan.Start, EndSpan.End);
	}
}
