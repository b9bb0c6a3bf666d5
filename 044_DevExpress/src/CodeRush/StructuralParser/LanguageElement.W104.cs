namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Where an element lies against a point or another element, as 011's selections compare the
	/// nodes at a selection's ends, and the last sibling before a point.
	/// </summary>
	public partial class LanguageElement
	{
		/// <summary>True when the element starts before the point.</summary>
		public bool StartsBefore(int line, int offset)
		{
			return StartsBefore(new SourcePoint(line, offset));
		}
		/// <summary>True when the element ends after the point.</summary>
		public bool EndsAfter(SourcePoint point)
		{
			return Range.End > point;
		}
		/// <summary>True when the element ends after the point.</summary>
		public bool EndsAfter(int line, int offset)
		{
			return EndsAfter(new SourcePoint(line, offset));
		}
		/// <summary>True when the element ends after the other one ends.</summary>
		public bool EndsAfter(LanguageElement element)
		{
			return element != null && EndsAfter(element.Range.End);
		}
		/// <summary>True when both elements start at the same point.</summary>
		public bool SameStartPoint(LanguageElement element)
		{
			return element != null && Range.Start == element.Range.Start;
		}
		/// <summary>True when both elements end at the same point.</summary>
		public bool SameEndPoint(LanguageElement element)
		{
			return element != null && Range.End == element.Range.End;
		}
		/// <summary>True when the element has more ancestors than the other one.</summary>
		public bool IsDeeperThan(LanguageElement element)
		{
			return element != null && LevelsDeep > element.LevelsDeep;
		}
		/// <summary>The last of the element's siblings (itself among them) that ends at or before the point; null when none does.</summary>
		public LanguageElement GetSiblingBefore(int line, int offset)
		{
			SourcePoint point = new SourcePoint(line, offset);
			LanguageElement result = null;
			for (LanguageElement sibling = FirstSibling; sibling != null; sibling = sibling.NextSibling)
				if (sibling.Range.End <= point)
					result = sibling;
			return result;
		}
	}
}
