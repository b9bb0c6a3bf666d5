/*
 * Represents the literal true as a primitive expression that keeps no fields. Value and
 * PrimitiveType are fixed getters, so the node's class alone carries the boolean.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
  [System.Serializable]
  class LiteMetaDataTruePrimitiveExpression : LiteMetaDataPrimitiveExpressionBase
  {
    public LiteMetaDataTruePrimitiveExpression()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteMetaDataTruePrimitiveExpression result = new LiteMetaDataTruePrimitiveExpression();
      // This class adds nothing for CloneDataFrom to copy, so the clone's true value comes only
      // from creating this exact type.
      result.CloneDataFrom(this, options);
      return result;
    }

    /// <summary>
    /// Only the base data is written and nothing is added for the value, because the fixed Value
    /// getter supplies true.
    /// </summary>
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);
    }

    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);
    }

    /// <summary>
    /// Boxes a fresh true on every call, so callers should compare values rather than references.
    /// </summary>
    public override object Value
    {
      get { return true; }
    }

        public override PrimitiveType PrimitiveType
    {
      // Reporting Bool makes the inherited IsBooleanLiteral return true.
      get { return PrimitiveType.Bool; }
    }
  }
}
