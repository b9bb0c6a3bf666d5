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
			: base(leftSide, GetBinaryOperatorType(logicalOperator), rightSide)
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
				BinaryOperator = GetBinaryOperatorType(value);
			}
		}

		/// <summary>The binary operator a logical operator stands for (ShortCircuitAnd is BooleanAnd, And is BitwiseAnd).</summary>
		public static BinaryOperatorType GetBinaryOperatorType(LogicalOperator logicalOperator)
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
		/// <summary>The logical operator a binary operator stands for; None for the others.</summary>
		public static LogicalOperator GetLogicalOperatorType(BinaryOperatorType binaryOperator)
		{
			switch (binaryOperator)
			{
				case BinaryOperatorType.BitwiseAnd: return LogicalOperator.And;
				case BinaryOperatorType.BitwiseOr: return LogicalOperator.Or;
				case BinaryOperatorType.ExclusiveOr: return LogicalOperator.ExclusiveOr;
				case BinaryOperatorType.BooleanAnd: return LogicalOperator.ShortCircuitAnd;
				case BinaryOperatorType.BooleanOr: return LogicalOperator.ShortCircuitOr;
			}
			return LogicalOperator.None;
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
