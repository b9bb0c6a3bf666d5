using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
	/// <summary>
	/// Finds the structures to connect in one language's documents; the service imports every searcher and picks one by
	/// the document's language.
	/// </summary>
	public interface IStructuralHighlightingSearcher {
		string Language { get; }
		IReadOnlyList<StructuralHighlightingInfo> GetInfos(ITextDocument document, IReadOnlyList<TextSpan> spans);
	}
	/// <summary>
	/// Where the connecting line runs relative to the two ends it joins: inside or outside the braces, through their
	/// middles, or under the tags (XAML elements).
	/// </summary>
	public enum ConnectionStyle { Inside, Outside, Middle, Bottom }
	/// <summary>
	/// How a connection is drawn: one vertical line, a horizontal and a vertical segment, or a diagonal.
	/// </summary>
	public enum DrawingMode { SingleVertical, HorizontalAndVertical, Diagonal }
}
