using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The editing side of a document: its text changes, its queued edits, its views and regions,
	/// and the parse notifications the parser sends it.
	/// </summary>
	public partial interface IDocument : IDisposableEditPointFactory
	{
		IProjectElement ProjectElement { get; }
		IDXCoreTextView ActiveView { get; }
		IDXCoreTextView InactiveView { get; }
		/// <summary>The edits made to the document's text since its history was last cleared.</summary>
		DocumentHistory History { get; }

		/// <summary>Replaces the range's text and returns the range the new text takes up.</summary>
		SourceRange SetText(SourceRange range, string text);
		/// <summary>A reader of the range's text that reports positions as they are in the document.</summary>
		ISourceReader GetSourceReader(SourceRange range);
		/// <summary>The number of characters on the line (1-based), line break left out.</summary>
		int LengthOfLine(int line);
		SourceRange Format(SourceRange range);

		QueuedReplace QueueReplace(SourceRange range, string newCode);
		QueuedInsert QueueInsert(SourcePoint insertionPoint, string newCode);
		QueuedDelete QueueDelete(SourceRange range);

		ICollapsibleRegion GetCollapsibleRegion(RegionDirective region);
		ICollapsibleRegion GetCollapsibleRegion(SourceRange range);
		ICollapsibleRegion GetCollapsibleRegion(RegionDirective region, IDXCoreTextView textView);
		ICollapsibleRegion GetCollapsibleRegion(SourceRange range, IDXCoreTextView textView);

		LanguageElement Parse(ParserContext context);
		void OnBeforeParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes);
		void OnAfterParse(SourceRange range, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection invalidatedNodes, LanguageElement result, bool allChangesParsed);
	}

	public partial class LanguageElementCollection
	{
		/// <summary>
		/// Sorts the elements by where they start, the last first; of two that start together, the
		/// one that ends later comes first. Applied in this order, no edit moves the text another
		/// still has to change, and a deletion goes before an insertion at its start.
		/// </summary>
		public void SortReverse()
		{
			Sort(new ReverseRangeComparer());
		}

		class ReverseRangeComparer : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				SourceRange first = ((LanguageElement)x).Range, second = ((LanguageElement)y).Range;
				int result = second.Top.CompareTo(first.Top);
				return result != 0 ? result : second.Bottom.CompareTo(first.Bottom);
			}
		}
	}
}
