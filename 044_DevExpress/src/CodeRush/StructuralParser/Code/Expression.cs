using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An expression of the full model. Its operands and other parts are its detail nodes, in the
	/// order they stand in the code.
	/// </summary>
	[Serializable]
	public abstract class Expression : CodeElement, IExpression
	{
		protected Expression()
		{
		}

		/// <summary>
		/// True when the other expression is the same code: same kind, names, operators and
		/// values, with identical parts. Where in a file either stands does not count.
		/// </summary>
		public virtual bool IsIdenticalTo(Expression expression)
		{
			return AreIdentical(this, expression);
		}

		/// <summary>The type the expression yields, as the resolver finds it; null without a resolver.</summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.ResolveElementType(this);
		}
	}
}
