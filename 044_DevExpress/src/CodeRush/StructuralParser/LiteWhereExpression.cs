/*
 * Models the where clause of a query as a node that owns one condition expression, which
 * SetWhereClause stores and makes a child of this node. Visiting, child enumeration, replacement,
 * cloning and serialization all act on that single expression, and a null condition is allowed
 * throughout. Resolve yields null.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteWhereExpression : LiteQueryExpressionBase, IWhereExpression, IQueryExpressionBase, IExpression, IElement
	{
		private LiteExpression _WhereClause;
		public LiteWhereExpression()
		{
		}
		/// <summary>
		/// The condition may be null; a non-null condition becomes a child of this node.
		/// </summary>
		public LiteWhereExpression(LiteExpression whereClause)
		{
			SetWhereClause(whereClause);
		}
		protected void SetWhereClause(LiteExpression whereClause)
		{
			this._WhereClause = whereClause;
			if (_WhereClause == null)
				return;
			_WhereClause.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteWhereExpression))
				return;
			LiteWhereExpression cast = (LiteWhereExpression)source;
			if (cast._WhereClause != null)
				SetWhereClause(cast._WhereClause.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_WhereClause != null)
				visitor.Visit(_WhereClause);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_WhereClause != null)
				yield return _WhereClause;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteWhereExpression clone = new LiteWhereExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		/// <summary>
		/// Replacement matches by reference, and a newElement that is not a LiteExpression leaves
		/// the clause null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (this._WhereClause == oldElement)
				SetWhereClause(newElement as LiteExpression);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Reads the clause at the same point where WriteData writes it, right after the base
			// data; the cast requires the stored element to be a LiteExpression.
			SetWhereClause((LiteExpression)LiteElement.Read(reader, this.FirstSourceFile));
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, (LiteElement)_WhereClause);
		}
		public IExpression WhereClause
		{
			get
			{
				return this._WhereClause;
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.WhereExpression;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 18;
			}
		}
	}
}
