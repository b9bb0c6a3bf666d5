/*
 * Represents a continue statement as a leaf in the lite syntax tree: it has no children, so
 * visiting, child enumeration and child replacement do nothing, while cloning and binary
 * (de)serialization carry only the data handled by the base flow-break class.
 */
namespace DevExpress.CodeRush.StructuralParser {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.ComponentModel;

  [Serializable]
  class LiteContinueStatement : LiteFlowBreakStatement, IContinueStatement {
    #region Constructors and Destructors
    
    public LiteContinueStatement() {
    }

    #endregion
    protected override void Accept(IElementVisitor visitor) {
    }
    /// <summary>
    /// Yields no elements, so any walk over the tree treats this statement as a leaf.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren() {
      yield break;
    }
    #region ReplaceChild
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
    }
    #endregion
    #region Clone
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteContinueStatement result = new LiteContinueStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    #endregion

    #region (De)serialization

    /// <summary>
    /// No fields of its own are read or written, so the stream layout is exactly the base class's
    /// and ReadData and WriteData stay symmetric.
    /// </summary>
    public override void ReadData(BinaryReader reader) {
      base.ReadData(reader);
    }

    public override void WriteData(BinaryWriter writer) {
      base.WriteData(writer);
    }

    #endregion

    #region Overriden Properties

    public override LanguageElementType ElementType {
      get { return LanguageElementType.ContinueStatement; }
    }
    public override int ImageIndex {
      get { return (int)ElementImageIndex.ContinueStatement; }
    }
    #endregion
  }
}
