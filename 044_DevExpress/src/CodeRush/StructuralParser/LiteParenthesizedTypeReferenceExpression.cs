/*
 * A type reference written in parentheses, holding the enclosed expression as its single child.
 * SetExpression is the only place the field is assigned, and it makes this element the parent of
 * any non-null value. Because of that, the constructor, the setter, cloning, reading and
 * ReplaceChild all keep the parent link. Visitors and GetAllChildren see only the enclosed
 * expression, and binary data holds the base data followed by it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteParenthesizedTypeReferenceExpression : LiteTypeReferenceExpression, IParenthesizedExpression
	{
		private LiteExpression _Expression;

		public LiteParenthesizedTypeReferenceExpression() : base()
		{
		}

		public LiteParenthesizedTypeReferenceExpression(LiteExpression expression) : this()
		{
			SetExpression(expression);
		}

		private void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
			{
				visitor.Visit(_Expression);
			}
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			LiteParenthesizedTypeReferenceExpression literal = source as LiteParenthesizedTypeReferenceExpression;
			if (literal._Expression != null)
				SetExpression(literal._Expression.Clone(options) as LiteExpression);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only the current expression, matched by reference, is replaced; a replacement that
			// is not a LiteExpression clears it.
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteParenthesizedTypeReferenceExpression literal = new LiteParenthesizedTypeReferenceExpression();
			literal.CloneDataFrom(this, options);
			return literal;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;

			// The cast selects the resolver overload for parenthesized expressions instead of the
			// one for type references.
			return resolver.Resolve((IParenthesizedExpression)this);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
		}

		public LiteExpression Expression
		{
			get
			{
				return _Expression;
			}
			set
			{
				SetExpression(value);
			}
		}
		IExpression IParenthesizedExpression.Expression
		{
			get
			{
				return _Expression;
			}
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.ParenthesizedTypeReferenceExpression;
			}
		}

		/// <summary>
		/// Calls are ignored and nothing is passed to the base, so adding type arguments has no
		/// effect on this element.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
			// ignore
		}
	}
}
