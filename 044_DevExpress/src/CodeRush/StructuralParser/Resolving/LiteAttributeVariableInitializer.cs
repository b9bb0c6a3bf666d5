using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The lite form of a named argument of an attribute or a markup extension (Name = value).</summary>
	[Serializable]
	class LiteAttributeVariableInitializer : LiteBinaryOperatorExpression, IAttributeVariableInitializer
	{
		public LiteAttributeVariableInitializer()
		{
		}
		public LiteAttributeVariableInitializer(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAttributeVariableInitializer result = new LiteAttributeVariableInitializer();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
		public AssignmentOperatorType AssignmentOperatorType { get { return AssignmentOperatorType.Assign; } }
	}
}
