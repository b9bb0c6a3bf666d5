/*
 * Abstract base for searchers that return structural highlighting infos for a text document and
 * spans, tied to one language.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
	abstract class StructuralHighlightingSearcher : IStructuralHighlightingSearcher {
		public abstract string Language { get; }
		public abstract IReadOnlyList<StructuralHighlightingInfo> GetInfos(ITextDocument document, IReadOnlyList<TextSpan> spans);
		/// <summary>
		/// One zero-length array shared by all subclasses, so an empty result needs no new
		/// allocation.
		/// </summary>
		protected static StructuralHighlightingInfo[] EmptyResult { get; } = new StructuralHighlightingInfo[0];
	}
}
