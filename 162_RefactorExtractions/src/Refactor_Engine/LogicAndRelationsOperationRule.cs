/*
 * Base for rules that drop a redundant comparison from a chain of & / && or | / || terms. The
 * comparison is redundant when one term is an equality and another is >= or <= over the same two
 * operands, in either order. IsAvailable flattens the chain and reports whether any pair of terms
 * qualifies, after the subclass accepts the operator. ApplyRule flattens the same way, lets
 * SimplifyTerms swap each qualifying pair for the single term the subclass returns, and rebuilds a
 * left-nested chain with the original operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;

namespace Refactor_Engine
{
	public abstract class LogicAndRelationsOperationRule : SimplificationRule
	{

		public LogicAndRelationsOperationRule()
			: base()
		{
		}

		/// <summary>
		/// Operands match in the same order or crossed. Example: x == y against y &gt;= x passes
		/// through the crossed branch. Any null operand gives false.
		/// </summary>
		protected bool CheckExpressions(Expression leftA, Expression leftB, Expression rightA, Expression rightB)
		{
			if (leftA == null || leftB == null || rightA == null || rightB == null)
				return false;

			bool check = false;

			if (ExpressionUtils.AreSameExpressions(leftA, rightA))
			{
				if (ExpressionUtils.AreSameExpressions(leftB, rightB))
					check = true;
			}
			else
				if (ExpressionUtils.AreSameExpressions(leftA, rightB) && ExpressionUtils.AreSameExpressions(leftB, rightA))
					check = true;

			return check;
		}

		/// <summary>
		/// Both terms must be relational operations, and both their operators and their operands
		/// must be compatible; any other kind of term gives false.
		/// </summary>
		protected bool CheckTermExpressions(Expression first, Expression second)
		{
			Expression left = first;
			Expression right = second;

			if (!(left is RelationalOperation))
				return false;

			if (!(right is RelationalOperation))
				return false;

			var leftRelation = (RelationalOperation)left;
			var rightRelation = (RelationalOperation)right;

			// Are operators compatible
			if (!CheckRelationalOperators(leftRelation.RelationalOperator, rightRelation.RelationalOperator))
				return false;

			// Are arguments compatible
			if (!CheckExpressions(leftRelation.LeftSide, leftRelation.RightSide, rightRelation.LeftSide, rightRelation.RightSide))
				return false;

			return true;
		}

		/// <summary>
		/// Flattens a chain of one logical operator, recursing into either side that uses the
		/// identical operator. Example: the tree (a &amp;&amp; b) &amp;&amp; c gives [a, b, c],
		/// while a &amp; b &amp;&amp; c gives [a &amp; b, c], because &amp; and &amp;&amp; are
		/// different operator values.
		/// </summary>
		protected ArrayList GetOperationTerms(LogicalOperation operation)
		{
			ArrayList result = new ArrayList();

			var leftOperation = operation.LeftSide as LogicalOperation;
			if ((leftOperation != null) && (leftOperation.LogicalOperator == operation.LogicalOperator))
				result.AddRange(GetOperationTerms(leftOperation));
			else
				result.Add(operation.LeftSide);

			var rightOperation = operation.RightSide as LogicalOperation;
			if ((rightOperation != null) && (rightOperation.LogicalOperator == operation.LogicalOperator))
				result.AddRange(GetOperationTerms(rightOperation));
			else
				result.Add(operation.RightSide);

			return result;
		}

		protected bool CheckOperationTerms(LogicalOperation operation)
		{
			ArrayList terms = GetOperationTerms(operation);

			for (int i = 0; i < terms.Count - 1; i++)
			{
				var left = (Expression)terms[i];
				for (int j = i + 1; j < terms.Count; j++)
				{
					var right = (Expression)terms[j];

					// Check if this expression is utilzable
					if (CheckTermExpressions(left, right))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when left is an equality and right holds the same operands crossed, e.g. a ==
		/// b against b &gt;= a. The operator of right is not examined.
		/// </summary>
		protected bool RelationalOperatorShouldBeInverted(RelationalOperation left, RelationalOperation right)
		{
			if(left == null || right == null)
				return false;

			var leftLeftArg = left.LeftSide;
			var leftRightArg = left.RightSide;

			var rightLeftArg = right.LeftSide;
			var rightRightArg = right.RightSide;

			if (leftLeftArg == null || leftRightArg == null || rightLeftArg == null || rightRightArg == null)
				return false;

			bool result = false;

			var leftOperator = left.RelationalOperator;
			var rightOperator = right.RelationalOperator;

			if (leftOperator != RelationalOperator.IsEqualTo)
				return false;

			if (ExpressionUtils.AreSameExpressions(leftLeftArg, rightRightArg))
			{
				if (ExpressionUtils.AreSameExpressions(leftRightArg, rightLeftArg))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Maps &gt; to &lt;, &gt;= to &lt;= and == to !=, and each back again; any other operator
		/// is returned as is.
		/// </summary>
		protected RelationalOperator InvertRelationalOperator(RelationalOperator op)
		{
			switch (op)
			{
				case RelationalOperator.GreaterThan:
					return RelationalOperator.LessThan;
				case RelationalOperator.LessThan:
					return RelationalOperator.GreaterThan;
				case RelationalOperator.GreaterEqual:
					return RelationalOperator.LessEqual;
				case RelationalOperator.LessEqual:
					return RelationalOperator.GreaterEqual;
				case RelationalOperator.IsEqualTo:
					return RelationalOperator.NotEqual;
				case RelationalOperator.NotEqual:
					return RelationalOperator.IsEqualTo;
			}

			return op;
		}
		/// <summary>
		/// Subclass hook choosing which logical operators the rule handles; IsAvailable calls it
		/// before inspecting any term.
		/// </summary>
		protected abstract bool CheckLogicalOperation(LogicalOperation operation);

		/// <summary>
		/// By default only &gt;= and &lt;= may pair with an equality, so x == y next to x &gt; y
		/// never qualifies.
		/// </summary>
		protected virtual bool CheckRelationalOperator(RelationalOperator op)
		{
			if (op == RelationalOperator.GreaterEqual)
				return true;

			if (op == RelationalOperator.LessEqual)
				return true;

			return false;
		}

		/// <summary>
		/// One side must be == and the other must pass CheckRelationalOperator, in either position;
		/// two equalities fail by default.
		/// </summary>
		protected virtual bool CheckRelationalOperators(RelationalOperator left, RelationalOperator right)
		{
			if (left == RelationalOperator.IsEqualTo)
				return CheckRelationalOperator(right);

			if ((right == RelationalOperator.IsEqualTo) && (CheckRelationalOperator(left)))
				return true;

			return false;
		}

		/// <summary>
		/// Merges a qualifying pair into the term to keep; null leaves both terms in place. Both
		/// arguments have already passed CheckTermExpressions.
		/// </summary>
		protected abstract Expression ApplyRule(Expression left, Expression right);

		/// <summary>
		/// Greedy pairing: each unconsumed term takes the first later unconsumed partner that
		/// qualifies and merges. The merged term takes the first term's slot, and the partner goes
		/// into existing so it is skipped. Example with the And rule: [x == 1, y, x &gt;= 1]
		/// becomes [x == 1, y].
		/// </summary>
		protected ArrayList SimplifyTerms(ArrayList terms)
		{
			ArrayList simplified = new ArrayList();
			if (terms == null)
				return simplified;

			ArrayList existing = new ArrayList();

			for (int i = 0; i < terms.Count; i++)
			{
				var left = (Expression)terms[i];
				if (existing.Contains(left))
					continue;

				Expression firstRule = null;
				for (int j = i + 1; j < terms.Count; j++)
				{
					var right = (Expression)terms[j];
					if (existing.Contains(right))
						continue;

					// Check if this expression is utilzable
					if (!CheckTermExpressions(left, right))
						continue;

					firstRule = (Expression)ApplyRule(left, right);
					if (firstRule != null)
					{
						existing.Add(right);
						simplified.Add(firstRule);
						break;
					}
				}
				if (firstRule == null)
					simplified.Add(left);
			}
			return simplified;

		}

		/// <summary>
		/// Left fold: [a, b, c] gives (a op b) op c; an empty list gives null.
		/// </summary>
		protected Expression BuildExpressionFromTerms(ArrayList terms, LogicalOperator op)
		{
			if (terms == null)
				return null;

			Expression result = null;
			for (int i = 0; i < terms.Count; i++)
			{
				var expr = (Expression)terms[i];
				if (result == null)
					result = expr;
				else
					result = ExpressionUtils.LogicalOperation(result, op, expr);
			}

			return result;
		}

		#region SimplificationRule Members

		/// <summary>
		/// Rebuilding with the node's own operator keeps &amp;&amp; as &amp;&amp; and &amp; as
		/// &amp;.
		/// </summary>
		protected override Expression ApplyRule(Expression expression)
		{
			if (expression == null)
				return null;

			var operation = expression as LogicalOperation;
			var terms = GetOperationTerms(operation);

			ArrayList newTerms = SimplifyTerms(terms);

			return BuildExpressionFromTerms(newTerms, operation.LogicalOperator);
		}

		public override bool IsAvailable(DevExpress.CodeRush.StructuralParser.Expression expression)
		{
			if (!(expression is LogicalOperation))
				return false;

			var operation = (LogicalOperation)expression;

			// Check logical operator
			if (!CheckLogicalOperation(operation))
				return false;

			// Check operands
			if (!CheckOperationTerms(operation))
				return false;
			
			return true;
		}
		#endregion
	}
}
