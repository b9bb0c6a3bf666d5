/*
 * A lightweight tree node carrying a name, an element type, parent and sibling links, child and
 * range collections, and the StartPoint and EndPoint that ContainsPoint uses from SequencePoint.
 * Children are appended through Add, the parent is assigned through SetParent, and siblings are
 * linked in pairs through SetSibling so Previous and Next agree on both nodes. The five range
 * collections keep separate lists for name, read, write, call and implementation positions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Utils;
namespace DevExpress.CodeRush.StructuralParser {
  [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  [Serializable]
  internal class CommonElement : SequencePoint, IBaseElement, IElementSetter {
    private CommonElementCollection _Elements;
    private string _Name;
    private LanguageElementType _ElementType;
    /// <summary>
    /// Links are stored as ILanguageElement, but Parent, Next and Previous return them cast with
    /// as, so a linked object that is not an IElement reads as null.
    /// </summary>
    private ILanguageElement _Parent;
    private ILanguageElement _Next;
    private ILanguageElement _Previous;
    private DocumentRangeCollection _NameRanges;
    private DocumentRangeCollection _ReadRanges;
    private DocumentRangeCollection _WriteRanges;
    private DocumentRangeCollection _CallRanges;
    private DocumentRangeCollection _ImplementationRanges;
    public CommonElement(string name, LanguageElementType elementType) {
      _Name = name;
      _ElementType = elementType;
    }
    public void Clear() {
    }
    /// <summary>
    /// Returns the element it was given, so calls can be nested; it does not set the child's
    /// Parent, which stays whatever SetParent last assigned.
    /// </summary>
    public IElement Add(IElement element) {
      if (_Elements == null)
        _Elements = new CommonElementCollection(); ;
      _Elements.Add(element);
      return element;
    }
    /// <summary>
    /// Elements stays null until Add is called, so these report no children until then.
    /// </summary>
    public bool HasChildren {
      get { return _Elements != null && _Elements.Count > 0; }
    }
    public int ChildCount {
      get { return _Elements == null ? 0 : _Elements.Count; }
    }
    #region IBaseElement Members
    public string Name {
      get { return _Name; }
    }
    public IElement Parent {
      get { return _Parent as IElement; }
    }
    public IElement Next {
      get { return _Next as IElement; }
    }
    public IElement Previous { get { return _Previous as IElement; } }
    public IElementCollection Elements { get { return _Elements; } }
    public LanguageElementType ElementType { get { return _ElementType; } }
    /// <summary>
    /// Tests both orderings of StartPoint and EndPoint, so a point inside the span counts whichever
    /// end comes first; both ends are inclusive.
    /// </summary>
    public bool ContainsPoint(DocumentPoint point) {
      return (((point >= StartPoint) && (point <= EndPoint)) || ((point >= EndPoint) && (point <= StartPoint)));
    }
    #endregion
    #region IElementSetter Members
    /// <summary>
    /// Only records the link; the parent's own Elements collection is not updated.
    /// </summary>
    public void SetParent(ILanguageElement parent) {
      _Parent = parent;
    }
    public void SetIndex(int index) {
    }
    /// <summary>
    /// North sets Previous and South sets Next. The sibling is linked back the other way, and that
    /// call stops once the link is already in place.
    /// </summary>
    public void SetSibling(CompassDirection direction, ILanguageElement sibling) {
      if (direction == CompassDirection.North) {
        if (_Previous == sibling)
          return;
        _Previous = sibling;
        if (sibling != null)
          sibling.SetSibling(CompassDirection.South, this);
      } else if (direction == CompassDirection.South) {
        if (_Next == sibling)
          return;
        _Next = sibling;
        if (sibling != null)
          sibling.SetSibling(CompassDirection.North, this);
      }
    }
    #endregion
    /// <summary>
    /// Each range getter allocates its collection on first read and returns the same instance
    /// afterwards, so reading never yields null but does create an empty list.
    /// </summary>
    public DocumentRangeCollection NameRanges {
      get {
        if (_NameRanges == null)
          _NameRanges = new DocumentRangeCollection();
        return _NameRanges;
      }
    }
    public DocumentRangeCollection ReadRanges {
      get {
        if (_ReadRanges == null)
          _ReadRanges = new DocumentRangeCollection();
        return _ReadRanges;
      }
    }
    public DocumentRangeCollection WriteRanges {
      get {
        if (_WriteRanges == null)
          _WriteRanges = new DocumentRangeCollection();
        return _WriteRanges;
      }
    }
    public DocumentRangeCollection CallRanges {
      get {
        if (_CallRanges == null)
          _CallRanges = new DocumentRangeCollection();
        return _CallRanges;
      }
    }
    public DocumentRangeCollection ImplementationRanges {
      get {
        if (_ImplementationRanges == null)
          _ImplementationRanges = new DocumentRangeCollection();
        return _ImplementationRanges;
      }
    }
  }
}
