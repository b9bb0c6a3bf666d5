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
		/// <summary>This expression and every expression within it, parts and children, outer ones first.</summary>
		public List<Expression> AllExpressions
		{
			get
			{
				List<Expression> result = new List<Expression>();
				AddExpressions(this, result);
				return result;
			}
		}
		static void AddExpressions(LanguageElement element, List<Expression> result)
		{
			Expression expression = element as Expression;
			if (expression != null)
				result.Add(expression);
			for (int i = 0; i < element.DetailNodeCount; i++)
			{
				LanguageElement detail = element.DetailNodes[i] as LanguageElement;
				if (detail != null)
					AddExpressions(detail, result);
			}
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if (child != null)
					AddExpressions(child, result);
			}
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
