using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A method named in code: the callee of a call (the Foo of a.Foo(1)), or a method group.</summary>
	[Serializable]
	public class MethodReferenceExpression : ReferenceExpressionBase, IMethodReferenceExpression
	{
		public MethodReferenceExpression()
		{
		}
		public MethodReferenceExpression(string name)
			: base(name)
		{
		}
		public MethodReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public MethodReferenceExpression(Expression qualifier, string name)
			: base(qualifier, name)
		{
		}
		public MethodReferenceExpression(Expression qualifier, string name, SourceRange range)
			: base(qualifier, name, range)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MethodReferenceExpression; } }
	}
}
