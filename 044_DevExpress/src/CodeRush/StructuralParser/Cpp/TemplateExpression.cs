using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The "template" keyword before a dependent template's name (T::template f&lt;int&gt;): Source is the name.</summary>
	[Serializable]
	public class TemplateExpression : Expression
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.TemplateExpression; } }
		public Expression Source { get; set; }
	}
}
