/*
 * Models a for-style loop node in the lite syntax tree, with single slots for a condition, a to
 * expression, a step expression and an implicit variable, plus lists of initializers,
 * incrementors, next expressions and body children. Single slots are assigned through Set methods
 * that call SetParent on any non-null value. Lists are created lazily by private helper properties
 * when the first element is added, and the public properties fall back to shared empty collections
 * instead of null. Cloning, replacement and binary (de)serialization cover all eight slots, and
 * ReadData must consume them in the order WriteData emits them.
 */
namespace DevExpress.CodeRush.StructuralParser {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.ComponentModel;

  [Serializable]
  class LiteForStatement : LiteConditionalStatement, IForStatement {
    #region Memebers

    /// <summary>
    /// Null when absent; every method below checks it before use.
    /// </summary>
    private LiteExpression _Condition;
    private IElementCollection _Initializers;
    private LiteExpressionCollection _Incrementors;
    private LiteExpression _ToExpression;
    private LiteExpression _StepExpression;
    private LiteExpressionCollection _NextExpressions;
    /// <summary>
    /// Held as a plain element rather than an expression, and stored, replaced and restored through
    /// SetImplicitVariable.
    /// </summary>
    private LiteElement _ImplicitVariable;

    /// <summary>
    /// Body statements, filled by AddChild and exposed as CodeChildren.
    /// </summary>
    private IElementCollection _ChildrenList;

    #endregion

    #region Constructors and Destructors
    
    /// <summary>
    /// Leaves every slot null; Clone relies on this before CloneDataFrom fills the copy.
    /// </summary>
    public LiteForStatement() {
    }

    /// <summary>
    /// Goes through the setters so each part is parented to this node; because SetInitializers and
    /// SetIncrementors clear their lists through the lazy helpers, both lists are allocated here
    /// even when the arguments are null.
    /// </summary>
    public LiteForStatement(IElementCollection initializers, LiteExpression condition, LiteExpressionCollection incrementors) {
      SetInitializers(initializers);
      SetCondition(condition);
      SetIncrementors(incrementors);
    }

    #endregion
    /// <summary>
    /// Visits the condition, initializers, incrementors, to and step expressions, next expressions
    /// and body children in that order, skipping whatever is null.
    /// </summary>
    protected override void Accept(IElementVisitor visitor) {
      if (_Condition != null)
        visitor.Visit(_Condition);
      if (_Initializers != null)
        LiteModelUtils.VisitNodeList(_Initializers, visitor);
      if (_Incrementors != null)
        LiteModelUtils.VisitNodeList(_Incrementors, visitor);
      if (_ToExpression != null)
        visitor.Visit(_ToExpression);
      if (_StepExpression != null)
        visitor.Visit(_StepExpression);
      if (_NextExpressions != null)
        LiteModelUtils.VisitNodeList(_NextExpressions, visitor);
      if (_ChildrenList != null)
        LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
    }
    /// <summary>
    /// Lazily yields initializers first, then the condition, incrementors, to and step expressions,
    /// next expressions and body children; null slots contribute nothing, so a default-constructed
    /// loop yields an empty sequence.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_Initializers != null)
        foreach (IElement i in _Initializers)
          yield return i;
      if (_Condition != null)
        yield return _Condition;      
      if (_Incrementors != null)
        foreach (IElement i in _Incrementors)
          yield return i;
      if (_ToExpression != null)
        yield return _ToExpression;
      if (_StepExpression != null)
        yield return _StepExpression;
      if (_NextExpressions != null)
        foreach (IElement i in _NextExpressions)
          yield return i;
      if (_ChildrenList != null)
        foreach (IElement i in _ChildrenList)
          yield return i;
    }
    #region CloneDataFrom
    /// <summary>
    /// A null source returns before even the base data is copied; a source of another type gets
    /// only the base data.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source,  ElementCloneOptions options) {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteForStatement))
        return;
      LiteForStatement src = (LiteForStatement)source;
      // Single slots are cloned one by one and stored through their setters so the copies get this
      // node as parent; a clone that is not a LiteExpression becomes null through the as cast.
      if (src._Condition != null)
        SetCondition(src._Condition.Clone(options) as LiteExpression);
      // Lists are deep-cloned and the copy is passed to SetParent, so this node does not share the
      // source's elements.
      if (src._Initializers != null) {
        _Initializers = src._Initializers.DeepClone(options);
        SetParent(_Initializers);
      }
      if (src._Incrementors != null) {
        _Incrementors = src._Incrementors.DeepClone(options) as LiteExpressionCollection;
        SetParent(_Incrementors);
      }
      if (src._ToExpression != null)
        SetToExpression(src._ToExpression.Clone(options) as LiteExpression);
      if (src._StepExpression != null)
        SetStepExpression(src._StepExpression.Clone(options) as LiteExpression);
      if (src._ImplicitVariable != null)
        SetImplicitVariable(src._ImplicitVariable.Clone(options));
      if (src._NextExpressions != null) {
        _NextExpressions = src._NextExpressions.DeepClone(options) as LiteExpressionCollection;
        SetParent(_NextExpressions);
      }
      if (src._ChildrenList != null) {
        _ChildrenList = src._ChildrenList.DeepClone(options);
        SetParent(_ChildrenList);
      }
    }
    #endregion
    #region AddChild
    /// <summary>
    /// Added elements become body statements; null is ignored, and the first call allocates the
    /// list.
    /// </summary>
    public override void AddChild(LiteElement element) {
      if (element == null)
        return;
      LiteElementHelper.AddElement(this, ChildrenList, element);
    }
    #endregion
    #region ReplaceChild
    /// <summary>
    /// Checks the slots in a fixed order and stops at the first that holds oldElement, comparing
    /// single slots by reference; if none holds it, nothing changes. For example, replacing the
    /// condition with an element that is not a LiteExpression leaves the condition null because of
    /// the as cast.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (_Condition == oldElement) {
        SetCondition(newElement as LiteExpression);
        return;
      }
      if (LiteElementHelper.Contains(_Initializers, oldElement)) {
        LiteElementHelper.Replace(_Initializers, oldElement, newElement);
        return;
      }
      if (LiteElementHelper.Contains(_Incrementors, oldElement)) {
        LiteElementHelper.Replace(_Incrementors, oldElement, newElement);
        return;
      }
      if (_ToExpression == oldElement) {
        SetToExpression(newElement as LiteExpression);
        return;
      }
      if (_StepExpression == oldElement) {
        SetStepExpression(newElement as LiteExpression);
        return;
      }
      if (_ImplicitVariable == oldElement) {
        SetImplicitVariable(newElement);
        return;
      }
      if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
        LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        return;
      }
      if (LiteElementHelper.Contains(_NextExpressions, oldElement)) {
        LiteElementHelper.Replace(_NextExpressions, oldElement, newElement);
        return;
      }
    }
    #endregion
    #region Setters
    /// <summary>
    /// Stores the value even when it is null, which clears the slot; only a non-null value is told
    /// its parent.
    /// </summary>
    public void SetCondition(LiteExpression condition) {
      _Condition = condition;
      if (_Condition != null)
        _Condition.SetParent(this);
    }
    public void SetToExpression(LiteExpression to) {
      _ToExpression = to;
      if (_ToExpression != null)
        _ToExpression.SetParent(this);
    }
    public void SetStepExpression(LiteExpression step) {      
      _StepExpression = step;
      if (_StepExpression != null)
        _StepExpression.SetParent(this);
    }
    public void SetImplicitVariable(LiteElement variable) {      
      _ImplicitVariable = variable;
      if (_ImplicitVariable != null)
        _ImplicitVariable.SetParent(this);
    }
    #endregion
    #region Initializers
    /// <summary>
    /// A null initializer is skipped, so a null argument never allocates the list.
    /// </summary>
    public void AddInitializer(LiteElement initializer) {
      if (initializer == null)
        return;
      LiteElementHelper.AddElement(this, InitializersList, initializer);
    }
    public void AddInitializers(IElementCollection initializers) {
      if (initializers == null)
        return;
      LiteElementHelper.AddElements(this, InitializersList, initializers);
    }
    /// <summary>
    /// Replaces the whole list: passing null leaves an allocated but empty list, because Clear runs
    /// through the lazy helper before AddInitializers checks for null.
    /// </summary>
    public void SetInitializers(IElementCollection initializers) {
      InitializersList.Clear();
      AddInitializers(initializers);
    }
    /// <summary>
    /// Passes the field itself rather than the lazy helper, so this method never creates a list
    /// just to remove from it.
    /// </summary>
    public void RemoveInitializer(LiteElement initializer) {
      LiteElementHelper.RemoveElement(_Initializers, initializer);
    }
    #endregion
    #region Incrementors
    public void AddIncrementor(LiteExpression incrementor) {
      if (incrementor == null)
        return;
      LiteElementHelper.AddElement(this, IncrementorsList, incrementor);
    }
    public void AddIncrementors(LiteExpressionCollection incrementors) {
      if (incrementors == null)
        return;
      LiteElementHelper.AddElements(this, IncrementorsList, incrementors);
    }
    /// <summary>
    /// Same clear-then-add pattern as SetInitializers: null leaves an empty, allocated incrementor
    /// list.
    /// </summary>
    public void SetIncrementors(LiteExpressionCollection incrementors) {
      IncrementorsList.Clear();
      AddIncrementors(incrementors);
    }
    public void RemoveIncrementor(LiteExpression incrementor) {
      LiteElementHelper.RemoveElement(_Incrementors, incrementor);
    }
    #endregion
    #region AdditionalExpressions
    public void AddNextExpression(LiteExpression next) {
      if (next == null)
        return;
      LiteElementHelper.AddElement(this, NextExpressionsList, next);
    }
    public void AddNextExpressions(LiteExpressionCollection expressions) {
      if (expressions == null)
        return;
      LiteElementHelper.AddElements(this, NextExpressionsList, expressions);
    }
    /// <summary>
    /// Same clear-then-add pattern for the next expressions; null leaves the list empty.
    /// </summary>
    public void SetNextExpressions(LiteExpressionCollection expressions) {
      NextExpressionsList.Clear();
      AddNextExpressions(expressions);
    }
    public void RemoveNextExpression(LiteExpression expression) {
      LiteElementHelper.RemoveElement(_NextExpressions, expression);
    }
    #endregion
    #region Clone
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      // Starts from an empty loop and lets CloneDataFrom copy the base data and every slot.
      LiteForStatement result = new LiteForStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    #endregion

    #region (De)serialization

    /// <summary>
    /// Reads the slots in exactly the order WriteData wrote them; reordering either side would
    /// misread the stream. Single slots pass through the setters so they get this node as parent,
    /// and the explicit LiteExpression casts throw if a stored element of another type appears
    /// where an expression is expected.
    /// </summary>
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
      SetCondition((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
      ReadElements(ref _Initializers, reader, FirstSourceFile);
      ReadElements(ref _Incrementors, reader, FirstSourceFile);
      SetToExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
      SetStepExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
      SetImplicitVariable(LiteElement.Read(reader, FirstSourceFile));
      ReadElements(ref _NextExpressions, reader, FirstSourceFile);
      ReadElements(ref _ChildrenList, reader, FirstSourceFile);
    }

    /// <summary>
    /// Writes the base data first, then the eight slots in a fixed order that ReadData mirrors;
    /// null slots are handed to LiteElement.Write unchanged.
    /// </summary>
    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
      LiteElement.Write(writer, _Condition);
      LiteElement.Write(writer, _Initializers);
      LiteElement.Write(writer, _Incrementors);
      LiteElement.Write(writer, _ToExpression);
      LiteElement.Write(writer, _StepExpression);
      LiteElement.Write(writer, _ImplicitVariable);
      LiteElement.Write(writer, _NextExpressions);
      LiteElement.Write(writer, _ChildrenList);
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Creates the list on first access so the add paths never meet null; the public Initializers
    /// getter reads the field directly and does not allocate.
    /// </summary>
    private IElementCollection InitializersList {
      get {
        if (_Initializers == null)
          _Initializers = new IElementCollection();
        return _Initializers;
      }
    }
    private LiteExpressionCollection IncrementorsList {
      get {
        if (_Incrementors == null)
          _Incrementors = new LiteExpressionCollection();
        return _Incrementors;
      }
    }
    private LiteExpressionCollection NextExpressionsList {
      get {
        if (_NextExpressions == null)
          _NextExpressions = new LiteExpressionCollection();
        return _NextExpressions;
      }
    }
    private IElementCollection ChildrenList {
      get {
        if (_ChildrenList == null)
          _ChildrenList = new IElementCollection();
        return _ChildrenList;
      }
    }
    #endregion
    #region Properties

    /// <summary>
    /// The setter uses an as cast, so an expression that is not a LiteExpression clears the
    /// condition instead of being stored.
    /// </summary>
    public IExpression Condition {
      get { return _Condition; }
      set { SetCondition(value as LiteExpression); }
    }
    public IElementCollection Initializers {
      get { return _Initializers ?? EmptyLiteElements.EmptyIElementCollection; }
      set { SetInitializers(value); }
    }
    /// <summary>
    /// For example, assigning an IExpressionCollection that is not a LiteExpressionCollection
    /// becomes null, so SetIncrementors clears the list and adds nothing, leaving zero
    /// incrementors.
    /// </summary>
    public IExpressionCollection Incrementors {
      get { return _Incrementors ?? EmptyLiteElements.EmptyIExpressionCollection; }
      set { SetIncrementors(value as LiteExpressionCollection); }
    }
    public IExpression ToExpression {
      get { return _ToExpression; }
      set { SetToExpression(value as LiteExpression); }
    }
    public IExpression StepExpression {
      get { return _StepExpression; }
      set { SetStepExpression(value as LiteExpression); }
    }
    public IElement ImplicitVariable {
      get { return _ImplicitVariable; }
      set { SetImplicitVariable(value as LiteElement); }
    }
    public IExpressionCollection NextExpressions {
      get { return _NextExpressions ?? EmptyLiteElements.EmptyIExpressionCollection; }
      set { SetNextExpressions(value as LiteExpressionCollection); }
    }
    #endregion
    #region Overriden Properties

    /// <summary>
    /// A loop without body statements returns the shared empty collection instead of null.
    /// </summary>
    public override IElementCollection CodeChildren {
      get { return _ChildrenList ?? EmptyLiteElements.EmptyIElementCollection; ; }
    }
    public override LanguageElementType ElementType {
      get { return LanguageElementType.ForStatement; }
    }
    public override int ImageIndex {
      get { return (int)ElementImageIndex.ForStatement; }
    }
    #endregion
  }
}
