using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A reference to a variable, parameter, field, property or event by name.</summary>
	[Serializable]
	public class ElementReferenceExpression : ReferenceExpressionBase, IElementReferenceExpression
	{
		public ElementReferenceExpression()
		{
		}
		public ElementReferenceExpression(string name)
			: base(name)
		{
		}
		public ElementReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public ElementReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElementReferenceExpression; } }
	}
}
