/*
 * Immutable description of one highlighted structure: its connection style, the text span it
 * covers, its name, and whether it spans several lines.
 */
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
	public sealed class StructuralHighlightingInfo {
		public StructuralHighlightingInfo(ConnectionStyle style, TextSpan span, string name, bool isMultiLine = false) {
			Style = style;
			Span = span;
			Name = name;
			IsMultiLine = isMultiLine;
		}
		public override bool Equals(object obj) {
			StructuralHighlightingInfo info = obj as StructuralHighlightingInfo;
			if(info == null)
				return false;
			// IsMultiLine takes no part in equality, so two infos that differ only in that flag
			// are equal, which matches the hash below.
			return info.Style == Style && info.Span == Span && info.Name == Name;
		}
		public override int GetHashCode() {
			return (Span.GetHashCode() ^ Name.GetHashCode()) + (int)Style;
		}
		public override string ToString() {
			return $"Style: {Style}; Span: {Span}; Name: {Name}";
		}
		public ConnectionStyle Style { get; }
		public TextSpan Span { get; }
		public string Name { get; }
		public bool IsMultiLine { get; }
	}
}
