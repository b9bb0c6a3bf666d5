using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A comparison (a == b, a &lt; b): a binary operation whose operator is a relational one.</summary>
	[Serializable]
	public partial class RelationalOperation : BinaryOperatorExpression, IRelationalOperationExpression
	{
		RelationalOperator _RelationalOperator;

		public RelationalOperation()
		{
		}
		public RelationalOperation(Expression leftSide, RelationalOperator relationalOperator, Expression rightSide)
			: base(leftSide, GetBinaryOperatorType(relationalOperator), rightSide)
		{
			_RelationalOperator = relationalOperator;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.RelationalOperation; } }

		public RelationalOperator RelationalOperator
		{
			get { return _RelationalOperator; }
			set
			{
				_RelationalOperator = value;
				BinaryOperator = GetBinaryOperatorType(value);
			}
		}

		public static BinaryOperatorType GetBinaryOperatorType(RelationalOperator relationalOperator)
		{
			switch (relationalOperator)
			{
				case RelationalOperator.Equality:
				case RelationalOperator.ValueEquality: return BinaryOperatorType.ValueEquality;
				case RelationalOperator.Inequality:
				case RelationalOperator.ValueInequality: return BinaryOperatorType.ValueInequality;
				case RelationalOperator.LessThan: return BinaryOperatorType.LessThan;
				case RelationalOperator.LessOrEqual: return BinaryOperatorType.LessThanOrEqual;
				case RelationalOperator.GreaterThan: return BinaryOperatorType.GreaterThan;
				case RelationalOperator.GreaterOrEqual: return BinaryOperatorType.GreaterThanOrEqual;
				case RelationalOperator.IdentityEquality: return BinaryOperatorType.IdentityEquality;
				case RelationalOperator.IdentityInequality: return BinaryOperatorType.IdentityInequality;
			}
			return BinaryOperatorType.None;
		}
		/// <summary>The comparison a binary operator stands for; None for an operator that compares nothing.</summary>
		public static RelationalOperator GetRelationalOperatorType(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.ValueEquality: return RelationalOperator.Equality;
				case BinaryOperatorType.ValueInequality: return RelationalOperator.Inequality;
				case BinaryOperatorType.LessThan: return RelationalOperator.LessThan;
				case BinaryOperatorType.LessThanOrEqual: return RelationalOperator.LessOrEqual;
				case BinaryOperatorType.GreaterThan: return RelationalOperator.GreaterThan;
				case BinaryOperatorType.GreaterThanOrEqual: return RelationalOperator.GreaterOrEqual;
				case BinaryOperatorType.IdentityEquality: return RelationalOperator.IdentityEquality;
				case BinaryOperatorType.IdentityInequality: return RelationalOperator.IdentityInequality;
			}
			return RelationalOperator.None;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			RelationalOperation operation = source as RelationalOperation;
			if (operation != null)
				_RelationalOperator = operation._RelationalOperator;
		}
	}
}
