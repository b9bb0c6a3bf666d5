/*
 * Represents a query in-clause node that pairs one query identifier with one source expression,
 * both optional and both owned by this node. Every assignment goes through SetIdent or
 * SetExpression, which store the value, including null, and reparent only a non-null child. The
 * constructor, cloning, child replacement and deserialization all rely on those two setters. The
 * identifier is always handled before the expression in visiting, enumeration and both
 * serialization methods.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteInExpression : LiteQueryExpressionBase, IInExpression
	{
		LiteQueryIdent _Ident;
		LiteExpression _Expression;

		public LiteInExpression() { }
		public LiteInExpression(LiteQueryIdent ident, LiteExpression exp)
		{
			SetIdent(ident);
			SetExpression(exp);
		}
		/// <summary>
		/// Passing null clears the slot and leaves the old child's parent unchanged.
		/// </summary>
		protected void SetIdent(LiteQueryIdent ident)
		{
			_Ident = ident;
			if (_Ident == null)
				return;
			_Ident.SetParent(this);
		}
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		/// <summary>
		/// Each child is cloned separately and adopted through its setter. A child that is missing
		/// in source leaves the field at its default null.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteInExpression))
				return;
			LiteInExpression inExpression = (LiteInExpression)source;
			if (inExpression._Ident != null)
				SetIdent(inExpression._Ident.Clone(options) as LiteQueryIdent);
			if (inExpression._Expression != null)
				SetExpression(inExpression._Expression.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Ident != null)
				visitor.Visit(_Ident);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Ident != null)
				yield return _Ident;
			if (_Expression != null)
				yield return _Expression;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInExpression result = new LiteInExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		/// <summary>
		/// Matches by reference and checks the identifier first. A replacement that is not of the
		/// slot's type becomes null through the as cast and so empties the slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Ident == oldElement) 
				SetIdent(newElement as LiteQueryIdent);
			else if (_Expression == oldElement) 
				SetExpression(newElement as LiteExpression);
		}
		#region Serialization
		/// <summary>
		/// The direct casts throw if the stream yields an element of another type. A null result
		/// simply leaves the slot empty.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetIdent((LiteQueryIdent)Read(reader, FirstSourceFile));
			SetExpression((LiteExpression)Read(reader, FirstSourceFile));
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Ident);
			Write(writer, _Expression);
		}
		#endregion
		#region IInExpression Members
		public IExpression Expression
		{
			get { return _Expression; }
		}
		public IQueryIdent QueryIdent
		{
			get { return _Ident; }
		}
		#endregion
		#region Language Element Overrides
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InExpression; }
		}
		public override int ImageIndex
		{
			get { return 18; }
		}
		#endregion
	}
}
