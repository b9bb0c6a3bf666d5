/*
 * Models a using statement in the lite syntax tree with two lazily allocated lists, one of
 * initializers and one of body children. AddInitializer and AddChild skip null and allocate their
 * list on first use, while the public getters fall back to shared empty collections. Visiting,
 * enumeration, cloning, replacement and binary (de)serialization all cover both lists, and
 * ReadData must read them in the order WriteData writes them.
 */
namespace DevExpress.CodeRush.StructuralParser {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.ComponentModel;

  [Serializable]
  class LiteUsingStatement : LiteStatement, IUsingStatement {
    #region Memebers

    private IElementCollection _InitializersList;

    private IElementCollection _ChildrenList;

    #endregion

    #region Constructors and Destructors
    
    public LiteUsingStatement() {
    }

    #endregion
    /// <summary>
    /// Visits initializers before body children, skipping a list that was never created.
    /// </summary>
    protected override void Accept(IElementVisitor visitor) {
      if (_InitializersList != null)
        LiteModelUtils.VisitNodeList(_InitializersList, visitor);
      if (_ChildrenList != null)
        LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
    }
    /// <summary>
    /// Lazily yields initializers, then body children; a statement with neither yields nothing.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_InitializersList != null)
        foreach (IElement i in _InitializersList)
          yield return i;
      if (_ChildrenList != null)
        foreach (IElement i in _ChildrenList)
          yield return i;
    }
    #region CloneDataFrom
    /// <summary>
    /// A null source copies nothing, not even base data, and a source of another type copies only
    /// base data; each present list is deep-cloned and the copy handed to SetParent.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source,  ElementCloneOptions options) {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteUsingStatement))
        return;
      LiteUsingStatement src = (LiteUsingStatement)source;
      if (src._InitializersList != null) {
        _InitializersList = src._InitializersList.DeepClone(options);
        SetParent(_InitializersList);
      }
      if (src._ChildrenList != null) {
        _ChildrenList = src._ChildrenList.DeepClone(options);
        SetParent(_ChildrenList);
      }
    }
    #endregion
    #region AddChild
    public override void AddChild(LiteElement element) {
      if (element == null)
        return;
      LiteElementHelper.AddElement(this, ChildrenList, element);
    }
    #endregion
    #region ReplaceChild
    /// <summary>
    /// Searches initializers before children and replaces only in the first list that holds
    /// oldElement; if neither holds it, nothing changes.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (LiteElementHelper.Contains(_InitializersList, oldElement)) {
        LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
        return;
      }
      if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
        LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        return;
      }
    }
    #endregion
    #region AddInitializers
    public void AddInitializer(LiteElement initializer) {
      if (initializer == null)
        return;
      LiteElementHelper.AddElement(this, InitializersList, initializer);
    }
    #endregion
    #region RemoveInitializer
    /// <summary>
    /// Uses the field directly, so removing never allocates the list.
    /// </summary>
    public void RemoveInitializer(LiteElement initializer) {
      LiteElementHelper.RemoveElement(_InitializersList, initializer);
    }
    #endregion
    #region Clone
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteUsingStatement result = new LiteUsingStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    #endregion

    #region (De)serialization

    /// <summary>
    /// Children come before initializers in the stream, the reverse of the property order; ReadData
    /// and WriteData must keep this same sequence or the two lists would be swapped on reading.
    /// </summary>
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      ReadElements(ref _ChildrenList, reader, FirstSourceFile);
      ReadElements(ref _InitializersList, reader, FirstSourceFile);
    }

    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      LiteElement.Write(writer, _ChildrenList);
      LiteElement.Write(writer, _InitializersList);
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Allocates on first access; only the add methods use these helpers, so an untouched statement
    /// keeps null fields and the getters below return the shared empty collections.
    /// </summary>
    private IElementCollection ChildrenList {
      get {
        if (_ChildrenList == null)
          _ChildrenList = new IElementCollection();
        return _ChildrenList;
      }
    }
    private IElementCollection InitializersList {
      get {
        if (_InitializersList == null)
          _InitializersList = new IElementCollection();
        return _InitializersList;
      }
    }
    #endregion
    #region Properties

    public override IElementCollection CodeChildren {
      get { return _ChildrenList ?? EmptyLiteElements.EmptyIElementCollection; ; }
    }
    /// <summary>
    /// Read-only; initializers change only through AddInitializer and RemoveInitializer.
    /// </summary>
    public IElementCollection Initializers {
      get { return _InitializersList ?? EmptyLiteElements.EmptyIElementCollection; ; }
    }
    #endregion
    #region Overriden Properties

    public override LanguageElementType ElementType {
      get { return LanguageElementType.UsingStatement; }
    }
    public override int ImageIndex {
      get { return (int)ElementImageIndex.UsingStatement; }
    }
    #endregion
  }
}
