/*
 * Simplifies an == or != comparison that has a boolean literal on at least one side. Two literals
 * fold to a true or false literal. A literal against a reference becomes the reference itself or
 * its logical inversion. ApplyRule casts primitive values to bool, so it depends on IsAvailable
 * having accepted one of these shapes.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	public class RelationExpressionRule : SimplificationRule
	{
		#region SimplificationRule Members

		/// <summary>
		/// Example: true == false gives false, and true != false gives true. Operators other than
		/// == and != come back unchanged.
		/// </summary>
		protected override DevExpress.CodeRush.StructuralParser.Expression ApplyRule(DevExpress.CodeRush.StructuralParser.Expression expression)
		{
			var relation = expression as RelationalOperation;

			var leftIsBoolean = IsBoolPrimitive(relation.LeftSide);
			var rightIsBoolean = IsBoolPrimitive(relation.RightSide);

			if (!(leftIsBoolean && rightIsBoolean))
				return ApplyRuleWithReference(relation);

			var left = (bool)GetPrimitiveValue(relation.LeftSide);
			var right = (bool)GetPrimitiveValue(relation.RightSide);

			if (IsEqualityRelation(relation))
			{
				if (left == right)
					return ExpressionUtils.PrimitiveExpression(true);
				else
					return ExpressionUtils.PrimitiveExpression(false);
			}
			else
				if (IsInEqualityRelation(relation))
				{
					if (left != right)
						return ExpressionUtils.PrimitiveExpression(true);
					else
						return ExpressionUtils.PrimitiveExpression(false);
				}
				else
					return expression;
		}

		/// <summary>
		/// The literal is taken from the left only when the right is a reference; otherwise it is
		/// taken from the right. A != flips the literal, then true keeps the reference and false
		/// wraps it in LogicalInversion. Example: x != false gives x, and x == false gives !x. A
		/// nullable reference returns the comparison unchanged.
		/// </summary>
		private Expression ApplyRuleWithReference(RelationalOperation relation)
		{
			var leftIsBoolean = IsBoolPrimitive(relation.LeftSide);
			var rightIsReference = IsMemberReference(relation.RightSide);

			bool value = false; // Relation true or false
			Expression reference = null; // Reference object

			if (leftIsBoolean && rightIsReference)
			{
				value = (bool)GetPrimitiveValue(relation.LeftSide);
				reference = relation.RightSide;
			}
			else
			{
				value = (bool)GetPrimitiveValue(relation.RightSide);
				reference = relation.LeftSide;
			}

			if (ExpressionUtils.IsNullableTypeReference(reference))
				return relation;

			if (IsInEqualityRelation(relation))
				value = !value;

			if (value)
				return reference;
			else
				return new LogicalInversion(reference);
		}

		private bool IsValidRelationOperator(RelationalOperation relation)
		{
			return IsEqualityRelation(relation) || IsInEqualityRelation(relation);
		}

		private bool IsEqualityRelation(RelationalOperation relation)
		{
			if (relation == null)
				return false;
			return (relation.RelationalOperator == RelationalOperator.IsEqualTo);
		}

		private bool IsInEqualityRelation(RelationalOperation relation)
		{
			if (relation == null)
				return false;
			return (relation.RelationalOperator == RelationalOperator.NotEqual);
		}

		/// <summary>
		/// Accepts only == and !=, with both sides boolean literals or a literal facing a
		/// reference.
		/// </summary>
		public override bool IsAvailable(DevExpress.CodeRush.StructuralParser.Expression expression)
		{
			var relation = expression as RelationalOperation;

			if (relation == null)
				return false;

			// Check that the operator is valid
			if (!IsValidRelationOperator(relation))
				return false;

			var leftIsBoolean = IsBoolPrimitive(relation.LeftSide);
			var rightIsBoolean = IsBoolPrimitive(relation.RightSide);

			// If both operands are boolean primitives
			if (leftIsBoolean && rightIsBoolean)
				return true;


			var leftIsReference = IsMemberReference(relation.LeftSide);
			var rightIsReference = IsMemberReference(relation.RightSide);

			if (leftIsBoolean && rightIsReference)
				return true;

			if (leftIsReference && rightIsBoolean)
				return true;

			return false;
		}

		/// <summary>
		/// A reference here is any element of type PrimaryExpression or Reference; null gives
		/// false.
		/// </summary>
		private bool IsMemberReference(Expression expression)
		{
			if (expression == null)
				return false;

			if (expression.ElementType != LanguageElementType.PrimaryExpression && expression.ElementType != LanguageElementType.Reference)
				return false;

			return true;
		}

		#endregion
	}
}
