using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The ranges of an element (or of its name), one for each place it is declared in.</summary>
	public interface ITextRangeCollection : IEnumerable<TextRange>
	{
		int Count { get; }
		TextRange this[int index] { get; }
		int IndexOf(TextRange range);
	}

	[Serializable]
	public partial class TextRangeCollection : List<TextRange>, ITextRangeCollection
	{
		public TextRangeCollection()
		{
		}
		public TextRangeCollection(IEnumerable<TextRange> ranges)
			: base(ranges)
		{
		}
	}
}
