using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A named argument of an attribute or a markup extension (Name = value, Name:=value): the left side names the member set, the right side is the value.</summary>
	public interface IAttributeVariableInitializer : IBinaryOperatorExpression
	{
	}

	/// <summary>A named argument of an attribute or a markup extension (Name = value, Name:=value): the left side names the member set, the right side is the value.</summary>
	[Serializable]
	public class AttributeVariableInitializer : BinaryOperatorExpression, IAttributeVariableInitializer
	{
		public AttributeVariableInitializer()
		{
		}
		public AttributeVariableInitializer(Expression leftSide, Expression rightSide)
			: base(leftSide, rightSide)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
	}
}
