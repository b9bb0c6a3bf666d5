/*
 * Decides whether an if/else-if chain can be offered as a switch statement. IsAvailable resets the
 * shared fields and then calls CaseStatementCanBeUsed. That method collects the chain's if and
 * else elements, checks their counts and walks each condition, then checks the chosen subject's
 * type, rejects same-line nested ifs in Visual Basic and rejects repeated case values. The
 * condition walk fills the fields: the first equality comparison records its two side texts, and
 * later comparisons that share one of those texts pick the switch subject. The type and duplicate
 * checks read that subject, so they only work after the walk.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
namespace FensaRia {
	public class ConditionalToCaseHelper : ContentAvailabilityHelperBase {
		/// <summary>
		/// The expression chosen as the switch subject. It is set once per run by
		/// SetSwitchExpressionValue, together with its text, and is read by IsValidExpressionType
		/// and AreDuplicateExpressionsExist.
		/// </summary>
		IExpression _SimilarExpressionElement = null;
		string _SimilarExpression = null; // Holds primitive type variables
		string _FirstLeftExpression = null; // Holds the primitive type, this is used to compare other conditions
		string _FirstRightExpression = null; // Holds the primitive type, this is used to compare other conditions
		bool _IsSingleIfStatement = false;

		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			// The fields persist between calls, and SetSwitchExpressionValue only fills an empty
			// subject, so without this reset a subject from an earlier element would stick.
			CleanUp();
			return CaseStatementCanBeUsed(element as IIfStatement);
		}
		void CleanUp() {
			// resets
			_SimilarExpression = null;
			_SimilarExpressionElement = null;
			_FirstLeftExpression = null;
			_FirstRightExpression = null;
			_IsSingleIfStatement = false;
		}
		/// <summary>
		/// From each condition that is a single relational comparison, collects the side that is
		/// not the subject text, and returns true once a value repeats; &amp;&amp; conditions are
		/// skipped. Example: with subject x, the conditions x == 1 and 1 == x collect "1" and then
		/// "1" again, returning true.
		/// </summary>
		bool AreDuplicateExpressionsExist(List<IElement> ifStatements) {
			if (ifStatements == null)
				return false;
			StringCollection miscExpressions = new StringCollection();
			for (int i = 0; i < ifStatements.Count; i++) {
				IIfStatement ifStatement = ifStatements[i] as IIfStatement;
				if (ifStatement == null)
					continue;
				IRelationalOperationExpression expression = ifStatement.Condition as IRelationalOperationExpression;
				if (expression == null)
					continue;
				string leftText = expression.LeftSide.ToString();
				string rightText = expression.RightSide.ToString();
				if (leftText == _SimilarExpression) {
					if (miscExpressions.Contains(rightText))
						return true;
					else miscExpressions.Add(rightText);
				}
				else {
					if (miscExpressions.Contains(leftText))
						return true;
					else miscExpressions.Add(leftText);
				}
			}
			return false;
		}
		/// <summary>
		/// For the first comparison seen, records both side texts and returns true; in a single-if
		/// chain the left side also becomes the subject. For later comparisons, a side whose text
		/// equals either recorded text becomes the subject if none is set yet. Example: for x == 1
		/// then x == 2, "x" and "1" are recorded, then the left "x" matches and x is chosen; for x
		/// == 1 then 2 == x, the right side x is chosen.
		/// </summary>
		bool AreValidExpressionConditions(IExpression leftSide, IExpression rightSide, string leftSideText, string rightSideText) {
			if (leftSide == null || rightSide == null || string.IsNullOrEmpty(leftSideText) || string.IsNullOrEmpty(rightSideText))
				return false;
			if (CodeRush.StrUtil.IsNullOrEmpty(_FirstLeftExpression) || CodeRush.StrUtil.IsNullOrEmpty(_FirstRightExpression)) {
				// tag the variables to setup primitive expressions in statement conditions
				_FirstLeftExpression = leftSideText;
				_FirstRightExpression = rightSideText;
				if (_IsSingleIfStatement)
					// a single if statement does not hold enumerable data, i.e., i != null && myVal != null
					// so we tag the first primitive variable as the one to convert to switch statements 
					SetSwitchExpressionValue(leftSide, leftSideText);
				return true;
			}
			// If other expressions exist we can compare the two to determine
			// if relational comparisions are being made in the concurrent statements
			if (leftSideText == _FirstLeftExpression || leftSideText == _FirstRightExpression) {
				SetSwitchExpressionValue(leftSide, leftSideText);
				return true;
			}
			if (rightSideText == _FirstLeftExpression || rightSideText == _FirstRightExpression) {
				SetSwitchExpressionValue(rightSide, rightSideText);
				return true;
			}
			return false;
		}
		bool AreValidIfStatementExpressions(List<IElement> ifStatements) {
			if (ifStatements == null || ifStatements.Count == 0)
				return false;
			for (int i = 0; i < ifStatements.Count; i++) {
				IIfStatement ifStatement = ifStatements[i] as IIfStatement;
				if (ifStatement == null)
					return false;
				IExpression expression = ifStatement.Condition;
				if (!IsValidIfStatementExpression(expression))
					return false;
			}
			return true;
		}
		bool IsValidRelationalOperationExpression(IRelationalOperationExpression expression) {
			if (expression == null)
				return false;
			if (expression.RelationalOperator != RelationalOperator.Equal)
				return false;
			IExpression leftSide = expression.LeftSide;
			IExpression rightSide = expression.RightSide;
			if (leftSide == null || rightSide == null)
				return false;
			string leftSideText = leftSide.ToString();
			string rightSideText = rightSide.ToString();
			return AreValidExpressionConditions(leftSide, rightSide, leftSideText, rightSideText);
		}
		bool IsValidLogicalOperationExpression(ILogicalOperationExpression expression) {
			if (expression == null)
				return false;
			// Only && combinations are accepted. Both sides are evaluated before combining, so
			// every comparison is recorded, left side first.
			if (expression.LogicalOperator != LogicalOperator.ShortCircuitAnd)
				return false;
			IExpression leftSide = expression.LeftSide;
			IExpression rightSide = expression.RightSide;
			if (leftSide == null || rightSide == null)
				return false;
			bool leftSideResult = IsValidIfStatementExpression(leftSide);
			bool rightSideResult = IsValidIfStatementExpression(rightSide);
			return leftSideResult && rightSideResult;
		}
		/// <summary>
		/// Accepts equality comparisons, &amp;&amp; combinations of them and parenthesized forms,
		/// recursing through each. Anything else, such as || or a method call, returns false.
		/// </summary>
		bool IsValidIfStatementExpression(IExpression expression) {
			if (expression == null)
				return false;
			if (expression is IRelationalOperationExpression)
				return IsValidRelationalOperationExpression(expression as IRelationalOperationExpression);
			if (expression is ILogicalOperationExpression)
				return IsValidLogicalOperationExpression(expression as ILogicalOperationExpression);
			if (expression is IParenthesizedExpression)
				return IsValidIfStatementExpression((expression as IParenthesizedExpression).Expression);
			return false;
		}
		/// <summary>
		/// The else list must be as long as the if list, when the chain ends in a plain else, or
		/// one shorter, when it does not.
		/// </summary>
		bool IsValidStatementsCount(List<IElement> ifStatements, List<IElement> elseStatements) {
			if (ifStatements == null || elseStatements == null)
				return false;
			if (ifStatements.Count != elseStatements.Count && ifStatements.Count - 1 != elseStatements.Count)
				return false;
			if (ifStatements.Count < 2 && ifStatements.Count != 1 && elseStatements.Count != 1)
				return false;
			return true;
		}
		/// <summary>
		/// Resolves the chosen subject to its type. Float, double and void are rejected, string and
		/// char are accepted, and other types pass only as structs or enums; no subject or an
		/// unresolved type returns false.
		/// </summary>
		bool IsValidExpressionType() {
			if (_SimilarExpressionElement == null)
				return false;
			ITypeElement typeBase = _SimilarExpressionElement.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (typeBase == null)
				return false;
			string typeName = typeBase.FullName;
			if (typeName == "System.Single" || typeName == "System.Double" || typeName == "System.Void")
				return false;
			if (typeName == "System.String" || typeName == "System.Char")
				// make sure it is a primitive expression
				return true;
			return typeBase is IStructElement || typeBase is IEnumerationElement;
		}
		bool CaseStatementCanBeUsed(IIfStatement ifStatement) {
			if (ifStatement == null)
				return false;
			List<IElement> ifStatementsList;
			List<IElement> elseStatementsList;
			CollectIfAndElseStatements(ifStatement, out ifStatementsList, out elseStatementsList);
			// A lone if with no else yields empty lists, so it is never offered.
			if (ifStatementsList == null || elseStatementsList == null || ifStatementsList.Count == 0)
				return false;
			if (ifStatementsList.Count == 1)
				_IsSingleIfStatement = true;
			if (!IsValidStatementsCount(ifStatementsList, elseStatementsList))
				return false;
			if (!AreValidIfStatementExpressions(ifStatementsList))
				return false;
			// Must follow the condition walk, which is what sets the subject this check resolves.
			if (!IsValidExpressionType())
				return false;
			IElement parent = ifStatement.Parent;
			if (CodeRush.Language.IsBasic && parent is IIfStatement) {
				// if(this.myVal != null)
				// {
				//  if(this.myVal == 1)
				//  {
				//   
				//  }
				// }
				// Nested if statements are on a single line in Basic
				if (parent.FirstNameRange.Start.Line == ifStatement.FirstNameRange.Start.Line) {
					return false;
				}
			}
			if (AreDuplicateExpressionsExist(ifStatementsList))
				return false;
			return true;
		}
		/// <summary>
		/// Follows the chain in two shapes: an else whose first child is an if, and
		/// IElseIfStatement siblings, where each else-if goes into both lists. Example: if (a) …
		/// else if (b) … else … gives ifs [if a, if b] and elses [else, else].
		/// </summary>
		void CollectIfAndElseStatements(IIfStatement activeIfStatement, out List<IElement> ifStatementsList, out List<IElement> elseStatementsList) {
			ifStatementsList = new List<IElement>();
			elseStatementsList = new List<IElement>();
			if (activeIfStatement == null)
				return;
			IElement ifStatement = activeIfStatement;
			IElement elseStatement = activeIfStatement.ElseStatement;
			if (ifStatement == null || elseStatement == null)
				return;
			ifStatementsList.Add(ifStatement);
			elseStatementsList.Add(elseStatement);
			if (elseStatement is IElseIfStatement)
				ifStatementsList.Add(elseStatement);
			while (true) {
				// An else-if continues through its next sibling; a plain else continues through
				// its first child, if any.
				var elseStatementChild = elseStatement is IElseIfStatement
					? elseStatement.NextSibling
					: (elseStatement.Children.Count > 0 ? elseStatement.Children[0] : null);
				if (elseStatementChild == null)
					return;
				if (elseStatementChild is IIfStatement || elseStatementChild is IElseIfStatement) {
					ifStatement = elseStatementChild;
					IElement nextElseStatement = elseStatementChild is IElseIfStatement ? elseStatementChild : (ifStatement as IIfStatement).ElseStatement;
					elseStatement = nextElseStatement;
					ifStatementsList.Add(ifStatement);
					if (elseStatement == null)
						return;
					if (elseStatement is IElseStatement || elseStatement is IElseIfStatement)
						elseStatementsList.Add(elseStatement);
					continue;
				}
				if (elseStatementChild is IElseStatement)
					elseStatementsList.Add(elseStatementChild);
				break;
			}
		}
		/// <summary>
		/// Only the first call per run stores the subject and later calls are ignored, so the
		/// earliest matching comparison wins.
		/// </summary>
		void SetSwitchExpressionValue(IExpression expression, string expressionText) {
			if (expression == null || expressionText == null)
				return;
			if (CodeRush.StrUtil.IsNullOrEmpty(_SimilarExpression)) {
				_SimilarExpression = expressionText;
				_SimilarExpressionElement = expression;
			}
		}
	}
}
