using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An assignment used as an expression (a = b, a += b): the target is the left side, the value the right side.</summary>
	[Serializable]
	public class AssignmentExpression : BinaryOperatorExpression, IAssignmentExpression
	{
		AssignmentOperatorType _AssignmentOperatorType = AssignmentOperatorType.Assignment;

		public AssignmentExpression()
		{
		}
		/// <summary>An assignment given by its operator's text ("=", "+=", ...); an empty text is a plain assignment.</summary>
		public AssignmentExpression(Expression leftSide, string operatorText, Expression rightSide)
			: base(leftSide, BinaryOperatorType.None, rightSide)
		{
			AssignmentOperatorType = Assignment.GetAssignmentOperatorType(operatorText);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AssignmentExpression; } }

		/// <summary>The assignment's operator; AssignmentOperator is the same value.</summary>
		public AssignmentOperatorType AssignmentOperatorType
		{
			get { return _AssignmentOperatorType; }
			set { _AssignmentOperatorType = value; }
		}
		public AssignmentOperatorType AssignmentOperator
		{
			get { return _AssignmentOperatorType; }
			set { _AssignmentOperatorType = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return base.HasSameDataAs(other) && _AssignmentOperatorType == ((AssignmentExpression)other)._AssignmentOperatorType;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AssignmentExpression assignment = source as AssignmentExpression;
			if (assignment != null)
				_AssignmentOperatorType = assignment._AssignmentOperatorType;
		}
	}
}
