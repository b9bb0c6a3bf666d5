using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Expression
	{
		/// <summary>
		/// The logical negation of this expression, built from its parts: the operand of a
		/// negation, the opposite comparison (a &lt; b gives a &gt;= b), else the expression
		/// negated, in parentheses when it is an operation.
		/// </summary>
		public Expression Invert()
		{
			Expression operand = this;
			while (operand is ParenthesizedExpression && ((ParenthesizedExpression)operand).Expression != null)
				operand = ((ParenthesizedExpression)operand).Expression;
			LogicalInversion inversion = operand as LogicalInversion;
			if (inversion != null && inversion.Expression != null)
				return inversion.Expression;
			RelationalOperation relation = operand as RelationalOperation;
			if (relation != null && relation.LeftSide != null && relation.RightSide != null)
			{
				RelationalOperator opposite = NormalizationUtils.GetOppositeOperator(relation.RelationalOperator);
				if (opposite != RelationalOperator.None)
					return new RelationalOperation(relation.LeftSide, opposite, relation.RightSide);
			}
			Expression negated = this;
			if (negated is BinaryOperatorExpression || negated is ConditionalExpression)
				negated = new ParenthesizedExpression(negated);
			return new LogicalInversion(negated);
		}

		/// <summary>
		/// The simplified form of this expression; with considerMethodCalls, one that would call
		/// methods a different number of times is not taken.
		/// </summary>
		public Expression Simplify(bool considerMethodCalls)
		{
			IStructuralParserServices services = StructuralParserServicesHolder.StructuralParserServices;
			return services == null ? this : services.Simplify(this, considerMethodCalls);
		}
	}
}
