/*
 * Supplies the shared behaviour of leaf literal nodes, leaving the value and its primitive type to
 * subclasses. Having no children, it makes visiting, enumeration and replacement no-ops. It
 * resolves through the resolver's primitive-expression overload, and it derives the boolean,
 * string, char and null flags by comparing PrimitiveType with a single code each.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
  [System.Serializable]
  abstract class LiteMetaDataPrimitiveExpressionBase : LiteMetaDataExpression, IPrimitiveExpression
  {
	/// <summary>
	/// Abstract so each subclass decides where and how the literal value is stored.
	/// </summary>
	public abstract object Value { get; }

	public abstract PrimitiveType PrimitiveType { get; }

	protected override void Accept(IElementVisitor visitor)
	{
	}

	protected override IEnumerable<IElement> GetAllChildren()
	{
		yield break;
	}

	/// <summary>
	/// No-op, consistent with a leaf having no children.
	/// </summary>
	public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
	{
	}

	public override IElement Resolve(ISourceTreeResolver resolver)
	{
	  if (resolver == null)
		return null;
	  return resolver.Resolve((IPrimitiveExpression)this);
	}
	 
	/// <summary>
	/// Adds no data of its own; subclasses append their fields after this call.
	/// </summary>
	public override void ReadData(System.IO.BinaryReader reader)
	{
		base.ReadData(reader);
	}

	/// <summary>
	/// Overrides Write rather than WriteData and only forwards to the base.
	/// </summary>
	public override void Write(System.IO.BinaryWriter writer)
	{
		base.Write(writer);
	}

	public override int ImageIndex
	{
		get { return (int)ElementImageIndex.PrimitiveExpression; }
	}

	public override LanguageElementType ElementType
	{
	  get { return LanguageElementType.PrimitiveExpression; }
	}
		#region IPrimitiveExpression Members

        /// <summary>
        /// True only when the type code is Bool; the value itself is not inspected.
        /// </summary>
        public bool IsBooleanLiteral
        {
            get
            {
                return this.PrimitiveType == PrimitiveType.Bool;
            }
        }

		public bool IsStringLiteral
		{
		  get
		  {
			return PrimitiveType == PrimitiveType.String;
		  }
		}

        public bool IsCharLiteral
		{
          get
          {
            return PrimitiveType == PrimitiveType.Char;
          }
		}

        public bool IsNullLiteral
        {
          get
          {
            return PrimitiveType == PrimitiveType.Null;
          }
        }

        /// <summary>
        /// Always false here, whatever the stored string.
        /// </summary>
        public bool IsVerbatimString
        {
          get
          {
            return false;
          }
        }

        /// <summary>
        /// Always false, like IsVerbatimString.
        /// </summary>
        public bool IsInterpolatedString
        {
          get
          {
            return false;
          }
        }
		#endregion
  }
}
