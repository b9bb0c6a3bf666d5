using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A logical operation (a &amp;&amp; b, a Or b): a binary operation whose operator is a logical one.</summary>
	[Serializable]
	public class LogicalOperation : BinaryOperatorExpression, ILogicalOperationExpression
	{
		LogicalOperator _LogicalOperator;

		public LogicalOperation()
		{
		}
		public LogicalOperation(Expression leftSide, LogicalOperator logicalOperator, Expression rightSide)
			: base(leftSide, ToBinaryOperator(logicalOperator), rightSide)
		{
			_LogicalOperator = logicalOperator;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LogicalOperation; } }

		public LogicalOperator LogicalOperator
		{
			get { return _LogicalOperator; }
			set
			{
				_LogicalOperator = value;
				BinaryOperator = ToBinaryOperator(value);
			}
		}

		/// <summary>The binary operator a logical operator stands for (ShortCircuitAnd is BooleanAnd, And is BitwiseAnd).</summary>
		public static BinaryOperatorType ToBinaryOperator(LogicalOperator logicalOperator)
		{
			switch (logicalOperator)
			{
				case LogicalOperator.And: return BinaryOperatorType.BitwiseAnd;
				case LogicalOperator.Or: return BinaryOperatorType.BitwiseOr;
				case LogicalOperator.ExclusiveOr: return BinaryOperatorType.ExclusiveOr;
				case LogicalOperator.ShortCircuitAnd: return BinaryOperatorType.BooleanAnd;
				case LogicalOperator.ShortCircuitOr: return BinaryOperatorType.BooleanOr;
			}
			return BinaryOperatorType.None;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LogicalOperation operation = source as LogicalOperation;
			if (operation != null)
				_LogicalOperator = operation._LogicalOperator;
		}
	}
}
