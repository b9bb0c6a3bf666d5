namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Turns an expression into its logical opposite on a copy, leaving the original alone:
	/// a relational operation gets the opposite operator, "Is" and "IsNot" swap, a logical
	/// inversion drops its "not", and anything else is wrapped in a logical inversion
	/// (DefaultInvert). A language overrides the cases it writes differently.
	/// </summary>
	public abstract class ExpressionInverterBase : IExpressionInverter
	{
		public virtual Expression Invert(Expression expression)
		{
			if (expression == null)
				return null;
			if (expression is Is)
				return InvertIsExpression((Is)expression);
			if (expression is IsNot)
				return InvertIsNotExpression((IsNot)expression);
			RelationalOperation relation = expression as RelationalOperation;
			if (relation != null)
			{
				RelationalOperator opposite = GetOppositeOperator(relation.RelationalOperator);
				if (opposite != RelationalOperator.None)
					return new RelationalOperation(CloneOf(relation.LeftSide), opposite, CloneOf(relation.RightSide));
			}
			LogicalInversion inversion = expression as LogicalInversion;
			if (inversion != null && inversion.Expression != null)
				return CloneOf(inversion.Expression);
			return DefaultInvert(expression);
		}

		protected virtual Expression InvertIsExpression(Is expression)
		{
			return new IsNot(CloneOf(expression.LeftSide), CloneOf(expression.RightSide));
		}
		protected virtual Expression InvertIsNotExpression(IsNot expression)
		{
			return new Is(CloneOf(expression.LeftSide), CloneOf(expression.RightSide));
		}

		/// <summary>"not (expression)": operator expressions are put in parentheses first.</summary>
		public static Expression DefaultInvert(Expression expression)
		{
			if (expression == null)
				return null;
			Expression operand = CloneOf(expression);
			if (operand is BinaryOperatorExpression || operand is UnaryOperatorExpression)
				operand = new ParenthesizedExpression(operand);
			return new LogicalInversion(operand);
		}

		static Expression CloneOf(Expression expression)
		{
			return expression == null ? null : (Expression)expression.Clone();
		}

		static RelationalOperator GetOppositeOperator(RelationalOperator op)
		{
			switch (op)
			{
				case RelationalOperator.Equality: return RelationalOperator.Inequality;
				case RelationalOperator.Inequality: return RelationalOperator.Equality;
				case RelationalOperator.LessThan: return RelationalOperator.GreaterOrEqual;
				case RelationalOperator.GreaterOrEqual: return RelationalOperator.LessThan;
				case RelationalOperator.GreaterThan: return RelationalOperator.LessOrEqual;
				case RelationalOperator.LessOrEqual: return RelationalOperator.GreaterThan;
				case RelationalOperator.IdentityEquality: return RelationalOperator.IdentityInequality;
				case RelationalOperator.IdentityInequality: return RelationalOperator.IdentityEquality;
				case RelationalOperator.ValueEquality: return RelationalOperator.ValueInequality;
				case RelationalOperator.ValueInequality: return RelationalOperator.ValueEquality;
			}
			return RelationalOperator.None;
		}
	}
}
