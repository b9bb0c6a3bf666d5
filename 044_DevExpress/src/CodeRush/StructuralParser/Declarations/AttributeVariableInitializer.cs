using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A named argument of an attribute or a markup extension (Name = value, Name:=value): the left side names the member set, the right side is the value.</summary>
	public interface IAttributeVariableInitializer : IAssignmentExpression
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
		/// <summary>
		/// A named argument whose operator token was read or made by the caller; a token at line 0
		/// stands nowhere in the source and leaves the operator range empty.
		/// </summary>
		public AttributeVariableInitializer(Expression leftSide, Token operatorToken, Expression rightSide)
			: this(leftSide, rightSide)
		{
			if (operatorToken != null && operatorToken.Line > 0)
				OperatorRange = new SourceRange(operatorToken.Line, operatorToken.Column, operatorToken.EndLine, operatorToken.EndColumn);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
		/// <summary>A named argument is named by the member it sets (its left side).</summary>
		public override string Name
		{
			get { return LeftSide != null ? LeftSide.Name : base.Name; }
			set { base.Name = value; }
		}
		/// <summary>A named argument sets its member: a plain assignment.</summary>
		public AssignmentOperatorType AssignmentOperatorType { get { return AssignmentOperatorType.Assign; } }
	}
}
