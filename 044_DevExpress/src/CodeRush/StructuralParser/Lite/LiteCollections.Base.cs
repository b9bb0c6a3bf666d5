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
		static readonly IElementCollection _Empty = new IElementCollection();

		/// <summary>The shared empty collection; never written to.</summary>
		public static new IElementCollection Empty { get { return _Empty; } }
		/// <summary>A new collection with clones of the elements.</summary>
		public new IElementCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		public new IElementCollection DeepClone(ElementCloneOptions options)
		{
			return (IElementCollection)base.DeepClone(options);
		}
		/// <summary>The elements as a lazily walked sequence.</summary>
		public IEnumerable<IElement> GetEnumerable()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		public CollectionType CollectionType { get { return CollectionType.ElementCollection; } }
	}
}
