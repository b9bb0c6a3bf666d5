namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>The first element of the list (child or detail nodes) that holds this one.</summary>
		public LanguageElement FirstSibling { get { return GetSiblingAt(true); } }
		/// <summary>The last element of the list (child or detail nodes) that holds this one.</summary>
		public LanguageElement LastSibling { get { return GetSiblingAt(false); } }
		LanguageElement GetSiblingAt(bool first)
		{
			if (_Parent == null)
				return null;
			NodeList list = IsDetailNode ? _Parent.DetailNodes : _Parent.Nodes;
			if (list.Count == 0)
				return null;
			return list[first ? 0 : list.Count - 1] as LanguageElement;
		}
		/// <summary>How many ancestors the element has: 0 for a root.</summary>
		public int LevelsDeep
		{
			get
			{
				int result = 0;
				for (LanguageElement parent = _Parent; parent != null; parent = parent.Parent)
					result++;
				return result;
			}
		}
		/// <summary>The nearest previous sibling that is code (no comment); null when none.</summary>
		public LanguageElement GetPreviousCodeElementSibling()
		{
			LanguageElement sibling = PreviousSibling;
			while (sibling != null && !IsCode(sibling))
				sibling = sibling.PreviousSibling;
			return sibling;
		}
		/// <summary>The nearest next sibling that is code (no comment); null when none.</summary>
		public LanguageElement GetNextCodeElementSibling()
		{
			LanguageElement sibling = NextSibling;
			while (sibling != null && !IsCode(sibling))
				sibling = sibling.NextSibling;
			return sibling;
		}
		/// <summary>The last child node that is code (no comment); null when none.</summary>
		public LanguageElement GetLastCodeChild()
		{
			LanguageElement child = LastChild;
			while (child != null && !IsCode(child))
				child = child.PreviousSibling;
			return child;
		}
		/// <summary>The document that holds this element (this element itself when it is one); null when detached.</summary>
		public VisualStudioDocument GetParentDocument()
		{
			LanguageElement element = this;
			while (element != null && !(element is VisualStudioDocument))
				element = element.Parent;
			return element as VisualStudioDocument;
		}
		public void SetRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			SetRange(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		/// <summary>
		/// The first and last nodes of GetFullBlockRange(): the earliest comment written just
		/// before the element (or the element itself), and the element.
		/// </summary>
		public void GetFullBlockNodes(out LanguageElement first, out LanguageElement last)
		{
			first = this;
			for (LanguageElement sibling = PreviousSibling; sibling != null && !IsCode(sibling); sibling = sibling.PreviousSibling)
				first = sibling;
			last = this;
		}
		/// <summary>The start and end of GetFullBlockRange(blocks), as lines and offsets.</summary>
		public void GetFullBlockCoordinates(out int startLine, out int startOffset, out int endLine, out int endOffset, BlockElements blocks)
		{
			SourceRange range = GetFullBlockRange(blocks);
			startLine = range.Start.Line;
			startOffset = range.Start.Offset;
			endLine = range.End.Line;
			endOffset = range.End.Offset;
		}
		/// <summary>The element's range widened by what the flags ask for (see BlockElements).</summary>
		public SourceRange GetFullBlockRange(BlockElements blocks)
		{
			SourceRange result = (blocks & BlockElements.Documentation) != 0 ? GetFullBlockRange() : Range;
			if ((blocks & BlockElements.RightMost) != 0)
				for (LanguageElement sibling = NextSibling; sibling != null && !IsCode(sibling) && sibling.Range.Start.Line == Range.End.Line; sibling = sibling.NextSibling)
					result = SourceRange.Union(result, sibling.Range);
			if ((blocks & BlockElements.Regions) != 0)
				result = WidenToWrappingRegions(result);
			return result;
		}
		/// <summary>
		/// Widens the range to each region that holds it and stands between the previous and the
		/// next code sibling, so it wraps this element alone.
		/// </summary>
		SourceRange WidenToWrappingRegions(SourceRange range)
		{
			SourceFile file = FileNode;
			if (file == null)
				return range;
			LanguageElement previous = GetPreviousCodeElementSibling();
			LanguageElement next = NextSibling;
			while (next != null && !IsCode(next))
				next = next.NextSibling;
			SourceRange result = range;
			foreach (RegionDirective region in file.Regions)
			{
				SourceRange regionRange = region.Range;
				if (!regionRange.Contains(result.Top) || !regionRange.Contains(result.Bottom))
					continue;
				if (previous != null && previous.Range.Bottom > regionRange.Top)
					continue;
				if (next != null && next.Range.Top < regionRange.Bottom)
					continue;
				result = SourceRange.Union(result, regionRange);
			}
			return result;
		}
	}
}
