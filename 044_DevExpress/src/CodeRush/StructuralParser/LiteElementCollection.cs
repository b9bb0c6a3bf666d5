/*
 * Keeps lite elements in an ordered collection and hands them out as a freshly built
 * IElementCollection, through an implicit conversion, or as a lazy IElement sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.StructuralParser
{
  internal class LiteElementCollection : Collection<LiteElement>, ISerializableCollection
  {
    public IElementCollection ToIElementCollection()
    {
      IElementCollection Result = new IElementCollection();

      Result.AddRange(this);

      return Result;
    }

    /// <summary>
    /// Each conversion builds a new collection, so adding to or removing from the result leaves
    /// this one unchanged.
    /// </summary>
    public static implicit operator IElementCollection(LiteElementCollection collection)
    {
      return collection.ToIElementCollection();
    }

    public IEnumerable<IElement> GetEnumerable()
    {
      foreach (IElement element in this)
        yield return element;
    }

    public CollectionType CollectionType
    {
      get { return CollectionType.Default; }
    }
  }
}
