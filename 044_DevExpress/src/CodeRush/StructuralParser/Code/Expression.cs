using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An expression of the full model. Its operands and other parts are its detail nodes, in the
	/// order they stand in the code.
	/// </summary>
	[Serializable]
	public abstract partial class Expression : CodeElement, IExpression
	{
		bool _IsStatement;

		protected Expression()
		{
		}

		/// <summary>True when the expression stands alone as a statement (i++;).</summary>
		public bool IsStatement
		{
			get { return _IsStatement; }
			set { _IsStatement = value; }
		}
		/// <summary>The place of the expression in a qualified chain: 1 for the head (a of a.b.c), 2 for a.b, and so on.</summary>
		public int Level
		{
			get
			{
				IHasQualifier qualified = this as IHasQualifier;
				Expression qualifier = qualified == null ? null : qualified.Qualifier;
				return qualifier == null ? 1 : qualifier.Level + 1;
			}
		}
		/// <summary>
		/// The expression of this qualified chain that stands at the level: 1 is the head (a of
		/// a.b.c), this expression's own Level is itself; null for a level outside the chain.
		/// </summary>
		public Expression GetByLevel(int level)
		{
			Expression result = this;
			while (result != null && result.Level > level)
			{
				IHasQualifier qualified = result as IHasQualifier;
				result = qualified == null ? null : qualified.Qualifier;
			}
			return result != null && result.Level == level ? result : null;
		}
		/// <summary>
		/// The full name of the type of the expression's value as far as the code itself tells it,
		/// without resolving: a literal's built-in type, the type an object creation or a cast
		/// names. System.Void where the code alone does not tell (a null literal, a reference).
		/// </summary>
		public string ExpressionTypeName
		{
			get
			{
				string result = null;
				PrimitiveExpression primitive = this as PrimitiveExpression;
				if (primitive != null)
					result = PrimitiveTypeUtils.GetFullTypeName(primitive.PrimitiveType);
				else if (this is ObjectCreationExpression)
					result = GetTypeFullName(((ObjectCreationExpression)this).ObjectType);
				else if (this is TypeCastExpression)
					result = GetTypeFullName(((TypeCastExpression)this).TypeReference);
				return string.IsNullOrEmpty(result) ? PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Void) : result;
			}
		}
		static string GetTypeFullName(TypeReferenceExpression type)
		{
			if (type == null)
				return null;
			string name = type.ToString();
			PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(name);
			return primitiveType == PrimitiveType.Unknown ? name : PrimitiveTypeUtils.GetFullTypeName(primitiveType);
		}
		/// <summary>
		/// True when the other expression is the same code: same kind, names, operators and
		/// values, with identical parts. Where in a file either stands does not count.
		/// </summary>
		public virtual bool IsIdenticalTo(Expression expression)
		{
			return AreIdentical(this, expression);
		}

		/// <summary>
		/// The type the expression yields, as the resolver finds it; null without a resolver. Like
		/// the lite expressions, each kind goes to the resolver's overload of its own kind (the more
		/// specific kinds first); a kind without one is typed as an element.
		/// </summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			switch (this)
			{
				case IXmlElementReferenceExpression e: return resolver.Resolve(e);
				case IXmlAttributeReferenceExpression e: return resolver.Resolve(e);
				case IGetXmlNamespaceOperator e: return resolver.Resolve(e);
				case IXmlExpression e: return resolver.Resolve(e);
				case IMarkupExtensionExpression e: return resolver.Resolve(e);
				case IParenthesizedExpression e: return resolver.Resolve(e);
				case ITypeReferenceExpression e: return resolver.Resolve(e);
				case IElementReferenceExpression e: return resolver.Resolve(e);
				case IMethodReferenceExpression e: return resolver.Resolve(e);
				case IMethodCallExpression e: return resolver.Resolve(e);
				case IThisReferenceExpression e: return resolver.Resolve(e);
				case IBaseReferenceExpression e: return resolver.Resolve(e);
				case IPrimitiveExpression e: return resolver.Resolve(e);
				case IObjectCreationExpression e: return resolver.Resolve(e);
				case IArrayCreateExpression e: return resolver.Resolve(e);
				case IArrayInitializerExpression e: return resolver.Resolve(e);
				case IIndexerExpression e: return resolver.Resolve(e);
				case IMemberInitializerExpression e: return resolver.Resolve(e);
				case IMemberAccessExpression e: return resolver.Resolve(e);
				case ILambdaExpression e: return resolver.Resolve(e);
				case IAnonymousMethodExpression e: return resolver.Resolve(e);
				case ITypeOfIsExpression e: return resolver.Resolve(e);
				case IConditionalTypeCast e: return resolver.Resolve(e);
				case ITypeCastExpression e: return resolver.Resolve(e);
				case ITypeCheckExpression e: return resolver.Resolve(e);
				case IIsNotExpression e: return resolver.Resolve(e);
				case IAssignmentExpression e: return resolver.Resolve(e);
				case ILogicalOperationExpression e: return resolver.Resolve(e);
				case IRelationalOperationExpression e: return resolver.Resolve(e);
				case IBinaryOperatorExpression e: return resolver.Resolve(e);
				case ILogicalInversionExpression e: return resolver.Resolve(e);
				case IUnaryOperatorExpression e: return resolver.Resolve(e);
				case IConditionalExpression e: return resolver.Resolve(e);
				case ITypeOfExpression e: return resolver.Resolve(e);
				case ISizeOfExpression e: return resolver.Resolve(e);
				case ICheckedExpression e: return resolver.Resolve(e);
				case IUncheckedExpression e: return resolver.Resolve(e);
				case IDefaultValueExpression e: return resolver.Resolve(e);
				case IAddressOfExpression e: return resolver.Resolve(e);
				case IArgumentDirectionExpression e: return resolver.Resolve(e);
				case IAwaitExpression e: return resolver.Resolve(e);
				case IEmptyArgumentExpression e: return resolver.Resolve(e);
				case IQueryExpression e: return resolver.Resolve(e);
			}
			return resolver.ResolveElementType(this);
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Expression expression = source as Expression;
			if (expression != null)
				_IsStatement = expression._IsStatement;
		}
	}
}
