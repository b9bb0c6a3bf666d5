using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TextRangeCollection : ISerializableCollection
	{
		public TextRangeCollection(int capacity)
			: base(capacity)
		{
		}

		/// <summary>A new collection with copies of the ranges.</summary>
		public TextRangeCollection DeepClone(ElementCloneOptions options)
		{
			TextRangeCollection result = new TextRangeCollection(Count);
			foreach (TextRange range in this)
				result.Add(range.Clone());
			return result;
		}
		public CollectionType CollectionType { get { return CollectionType.TextRangeCollection; } }
	}

	public partial class IElementCollection : ISerializableCollection
	{
		public CollectionType CollectionType { get { return CollectionType.ElementCollection; } }
	}
}
