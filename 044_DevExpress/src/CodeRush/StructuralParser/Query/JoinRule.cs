/*
 * Translates a query whose second clause is a join after a from clause into a call on the from
 * source: Join, or GroupJoin for a join-into. TranslateJoin adds the inner source, outer and inner
 * key-selector lambdas built from the equals conditions, and a result selector. Before that,
 * SimplifyJoinIfNeeded folds joins nested in the join clause into its own in-expression, through
 * TranslateJoin again. Execute removes the join, and also a following select when it became the
 * result selector. If clauses remain, the from range variable becomes a registered transparent
 * identifier whose source is the join call.
 */
using System;
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class JoinRule : QueryTranslationRule {
		public JoinRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		/// <summary>
		/// While the first nested entry is a join, translates it against this join's own
		/// in-expression. It then renames that in-expression's range variable to a new transparent
		/// identifier over the result and uses the join call as its source. The loop stops at the
		/// first nested entry that is not a join.
		/// </summary>
		public void SimplifyJoinIfNeeded(TransparentIdentifierBinder binder, JoinExpressionBase joinExpr) {
			if (joinExpr == null || joinExpr.JoinExpressions == null || joinExpr.JoinExpressions.Count == 0)
				return;
			InExpression outerExpr = joinExpr.InExpression;
			if (outerExpr == null)
				return;
			ExpressionCollection joinExpressions = joinExpr.JoinExpressions;
			while (joinExpressions.Count > 0) {
				JoinExpressionBase itJoinExpr = joinExpr.JoinExpressions[0] as JoinExpressionBase;
				if (itJoinExpr == null)
					break;
				LanguageElementCollection resultDeclarations;
				// Null select declarations give the nested result selector no declarations of its
				// own; the combined members come back in resultDeclarations instead.
				Expression newItExpr = TranslateJoin(binder, outerExpr, itJoinExpr, null, out resultDeclarations);
				bool visualBasic = ParserServices.IsInVisualBasic(joinExpr);
				SourceRange itNameRange;
				TypeReferenceExpression itType;
				string itName = binder.RegisterIterator(resultDeclarations, visualBasic, out itType, out itNameRange);
				outerExpr.QueryIdent.Name = itName;
				outerExpr.QueryIdent.NameRange = itNameRange;
				outerExpr.QueryIdent.MemberTypeReference = itType;
				outerExpr.Expression = newItExpr;
				AddDetailNodeIfNeeded(outerExpr, newItExpr);
				// Both removals are needed: the loop reads entry 0 each time, so without RemoveAt
				// it would translate the same join forever.
				joinExpressions.RemoveAt(0);
				joinExpr.RemoveDetailNode(itJoinExpr);
			}
		}
		/// <summary>
		/// Only a JoinIntoExpression maps to GroupJoin; every other join maps to Join.
		/// </summary>
		string GetExtensionMethodName(JoinExpressionBase joinExpr) {
			string name = "Join";
			if (joinExpr.ElementType == LanguageElementType.JoinIntoExpression)
				name = "GroupJoin";
			return name;
		}
		/// <summary>
		/// Follows Source links down to the innermost expression and returns its name, so
		/// c.Address.City yields c. A null expression yields an empty string.
		/// </summary>
		string GetRangeVariableName(Expression expression) {
			IExpression range = null;
			IExpression expr = expression;
			while (expr != null) {
				range = expr;
				IWithSource withSource = expr as IWithSource;
				expr = withSource != null ? withSource.Source : null;
			}
			return range != null ? range.Name : String.Empty;
		}
		/// <summary>
		/// Splits each equals condition by position into outer and inner key expressions; slots for
		/// entries that are not an EqualsExpression stay null. In Visual Basic the sides are
		/// swapped, ignoring case, when the right side's range variable is the outer name or the
		/// left side's is the inner name. Then On o.Id Equals c.CustId and On c.CustId Equals o.Id
		/// give the same keys.
		/// </summary>
		void GetEqualsExpressions(JoinExpressionBase joinExpression, string firstName, string secondName, out Expression[] firstExpressions, out Expression[] secondExpressions) {
			firstExpressions = null;
			secondExpressions = null;
			if (joinExpression == null)
				return;
			ExpressionCollection equalsExprs = joinExpression.EqualsExpressions;
			if (equalsExprs == null)
				return;
			int count = equalsExprs.Count;
			firstExpressions = new Expression[count];
			secondExpressions = new Expression[count];
			bool visualBasic = ParserServices.IsInVisualBasic(joinExpression);
			for (int i = 0; i < count; i++) {
				EqualsExpression itEqualsExpression = equalsExprs[i] as EqualsExpression;
				if (itEqualsExpression != null) {
					Expression leftExpr = itEqualsExpression.LeftSide;
					Expression rightExpr = itEqualsExpression.RightSide;
					if (visualBasic) {
						string leftVarName = GetRangeVariableName(leftExpr);
						string rightVarName = GetRangeVariableName(rightExpr);
						if (String.Compare(firstName, rightVarName, true) == 0 || String.Compare(secondName, leftVarName, true) == 0) {
							leftExpr = itEqualsExpression.RightSide;
							rightExpr = itEqualsExpression.LeftSide;
						}
					}
					firstExpressions[i] = leftExpr;
					secondExpressions[i] = rightExpr;
				}
			}
		}
		/// <summary>
		/// Names composite key members Key0, Key1 and so on by position, so outer and inner keys of
		/// equal length get the same member names.
		/// </summary>
		LanguageElementCollection FormKeyDeclarations(Expression[] exprList) {
			LanguageElementCollection declarations = new LanguageElementCollection();
			for (int i = 0; i < exprList.Length; i++)
				declarations.Add(CreateDeclaration(null, "Key" + i.ToString(), SourceRange.Empty, exprList[i]));
			return declarations;
		}
		/// <summary>
		/// One key expression becomes the lambda body directly; several become a lambda that
		/// returns Key0…KeyN declarations. Nothing is added for a null or empty list.
		/// </summary>
		void AddLambdaExpression(MethodCallExpression methodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, Expression[] exprList) {
			if (methodCall == null || lambdaParamName == null || exprList == null || exprList.Length == 0)
				return;
			if (exprList.Length == 1) {
				methodCall.AddArgument(CreateLambdaExpression(lambdaParamType, lambdaParamName, lambdaParamNameRange, exprList[0]));
				return;
			}
			LanguageElementCollection declarations = FormKeyDeclarations(exprList);
			Expression lambda = CreateLambdaExpression(new TypeReferenceExpression[] { lambdaParamType }, new string[] { lambdaParamName }, new SourceRange[] { lambdaParamNameRange }, declarations);
			methodCall.AddArgument(lambda);
		}
		/// <summary>
		/// Adds a multi-parameter lambda; the declarations are passed on even when null, but a
		/// missing or empty name list adds nothing.
		/// </summary>
		void AddLambdaExpression(MethodCallExpression methodCall, TypeReferenceExpression[] lambdaParamTypes, string[] lambdaParamNames, SourceRange[] lambdaParamNameRanges, LanguageElementCollection declarations) {
			if (methodCall == null || lambdaParamNames == null || lambdaParamNames.Length == 0)
				return;
			Expression lambda = CreateLambdaExpression(lambdaParamTypes, lambdaParamNames, lambdaParamNameRanges, declarations);
			methodCall.AddArgument(lambda);
		}
		void CollectDeclarations(LanguageElementCollection list, LanguageElement[] declarations) {
			if (declarations == null)
				return;
			int count = declarations.Length;
			for (int i = 0; i < count; i++)
				list.Add(declarations[i]);
		}
		Expression TranslateJoin(TransparentIdentifierBinder binder, InExpression inExpr, JoinExpressionBase joinExpr, LanguageElementCollection selectDeclarations, out LanguageElementCollection resultDeclarations) {
			bool considerSelectDeclarations;
			return TranslateJoin(binder, inExpr, joinExpr, selectDeclarations, out considerSelectDeclarations, out resultDeclarations);
		}
		/// <summary>
		/// resultDeclarations lists what the join result exposes: the outer range variable, then
		/// the inner variable or the into name or targets. Callers register the next transparent
		/// identifier from it. considerSelectDeclarations reports whether the select declarations
		/// were offered as the result-selector body, which tells Execute to remove the select
		/// clause.
		/// </summary>
		Expression TranslateJoin(TransparentIdentifierBinder binder, InExpression inExpr, JoinExpressionBase joinExpr, LanguageElementCollection selectDeclarations, out bool considerSelectDeclarations, out LanguageElementCollection resultDeclarations) {
			considerSelectDeclarations = false;
			resultDeclarations = new LanguageElementCollection();
			if (joinExpr == null)
				return joinExpr;
			// Nested joins are folded first, so inJoinExpr already stands for their combined
			// source.
			SimplifyJoinIfNeeded(binder, joinExpr);
			InExpression inJoinExpr = joinExpr.InExpression;
			if (inExpr == null || inExpr.Expression == null || inJoinExpr == null || inJoinExpr.Expression == null)
				return joinExpr;
			string methodName = GetExtensionMethodName(joinExpr);
			MethodCallExpression joinExtensionMethod = CreateExtensionMethodCallExpression(inExpr, methodName, SourceRange.Empty);
			// Arguments are added in the order of the Join and GroupJoin signatures: inner source,
			// outer key, inner key, result selector.
			joinExtensionMethod.AddArgument(inJoinExpr.Expression);
			string firstIteratorName = inExpr.QueryIdent.Name;
			string secondIteratorName = inJoinExpr.QueryIdent.Name;
			TypeReferenceExpression firstIteratorType = inExpr.QueryIdent.MemberTypeReference;
			TypeReferenceExpression secondIteratorType = inJoinExpr.QueryIdent.MemberTypeReference;
			SourceRange firstIteratorNameRange = inExpr.QueryIdent.NameRange;
			SourceRange secondIteratorNameRange = inJoinExpr.QueryIdent.NameRange;
			Expression[] firstKeyExpressions;
			Expression[] secondKeyExpressions;
			GetEqualsExpressions(joinExpr, firstIteratorName, secondIteratorName, out firstKeyExpressions, out secondKeyExpressions);
			AddLambdaExpression(joinExtensionMethod, firstIteratorType, firstIteratorName, firstIteratorNameRange, firstKeyExpressions);
			AddLambdaExpression(joinExtensionMethod, secondIteratorType, secondIteratorName, secondIteratorNameRange, secondKeyExpressions);
			resultDeclarations.Add(new ElementReferenceExpression(firstIteratorName, firstIteratorNameRange));
			// For a plain join, the result selector takes both range variables and returns the
			// select declarations.
			if (joinExpr.ElementType == LanguageElementType.JoinExpression) {
				considerSelectDeclarations = true;
				resultDeclarations.Add(new ElementReferenceExpression(secondIteratorName));
				AddLambdaExpression(joinExtensionMethod, new TypeReferenceExpression[] { firstIteratorType, secondIteratorType }, new string[] { firstIteratorName, secondIteratorName }, new SourceRange[] { firstIteratorNameRange, secondIteratorNameRange }, selectDeclarations);
			}
			else {
				JoinIntoExpression joinIntoExpr = joinExpr as JoinIntoExpression;
				LanguageElementCollection intoElements = joinIntoExpr.IntoElements;
				string intoName = intoElements[0].Name;
				SourceRange intoNameRange = intoElements[0].NameRange;
				TypeReferenceExpression intoElementType = GetDeclarationType(intoElements[0]);
				// Into targets that need interpretation are expanded against an untyped parameter
				// named Group that ranges over the inner variable. The lambda returns the outer
				// variable plus those targets.
				if (NeedInterpretSelector(intoElements)) {
					intoName = "Group";
					intoNameRange = SourceRange.Empty;
					intoElementType = null;
					string intoIterator = secondIteratorName;
					SourceRange intoIteratorNameRange = secondIteratorNameRange;
					TypeReferenceExpression intoIteratorType = secondIteratorType;
					LanguageElement[] declarations = ProcessIntoTargets(intoName, intoIteratorType, intoIterator, intoIteratorNameRange, intoElements);
					CollectDeclarations(resultDeclarations, declarations);
					Expression resultSelectorLambda = CreateLambdaExpression(
						new TypeReferenceExpression[] { firstIteratorType, intoElementType },
						new string[] { firstIteratorName, intoName },
						new SourceRange[] { firstIteratorNameRange, intoNameRange },
						resultDeclarations);
					joinExtensionMethod.AddArgument(resultSelectorLambda);
				}
				else {
					// A single plain into name is used directly. Only in C# may a following select
					// become the result selector; elsewhere the lambda gets null declarations.
					resultDeclarations.Add(new ElementReferenceExpression(intoName));
					considerSelectDeclarations = ParserServices.IsInCSharp(joinExpr);
					if (!considerSelectDeclarations)
						selectDeclarations = null;
					AddLambdaExpression(joinExtensionMethod, new TypeReferenceExpression[] { firstIteratorType, intoElementType }, new string[] { firstIteratorName, intoName }, new SourceRange[] { firstIteratorNameRange, intoNameRange }, selectDeclarations);
				}
			}
			return joinExtensionMethod;
		}
		public override bool Supports(LanguageElement element) {
			QueryExpression exp = element as QueryExpression;
			if (exp == null || exp.DetailNodeCount < 2)
				return false;
			FromExpression fromExpr = exp.DetailNodes[0] as FromExpression;
			JoinExpressionBase joinExpr = exp.DetailNodes[1] as JoinExpressionBase;
			return FromExpressionIsValid(fromExpr) && joinExpr != null && joinExpr.InExpression != null;
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryExpression queryExpr = element as QueryExpression;
			if (queryExpr == null || queryExpr.DetailNodeCount < 2)
				return element;
			FromExpression fromExpr = queryExpr.DetailNodes[0] as FromExpression;
			JoinExpressionBase joinExpr = queryExpr.DetailNodes[1] as JoinExpressionBase;
			SelectExpression select = queryExpr.DetailNodeCount > 2 ? queryExpr.DetailNodes[2] as SelectExpression : null;
			LanguageElementCollection selectDeclarations = (select != null) ? select.ReturnedElements : null;
			if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
				return element;
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			LanguageElementCollection returnElements;
			bool considerSelectDeclarations;
			Expression joinQuery = TranslateJoin(Translator.IteratorBinder, inExpr, joinExpr, selectDeclarations, out considerSelectDeclarations, out returnElements);
			queryExpr.RemoveDetailNode(joinExpr);
			// One node or fewer means only the from clause is left, so the join call replaces the
			// query.
			if (queryExpr.DetailNodeCount <= 1)
				return joinQuery;
			if (considerSelectDeclarations) {
				if (select != null)
					queryExpr.RemoveDetailNode(select);
				if (queryExpr.DetailNodeCount <= 1)
					return joinQuery;
			}
			SourceRange itNameRange;
			TypeReferenceExpression itType;
			bool visualBasic = ParserServices.IsInVisualBasic(element);
			string itName = Translator.IteratorBinder.RegisterIterator(returnElements, visualBasic, out itType, out itNameRange);
			inExpr.QueryIdent.Name = itName;
			inExpr.QueryIdent.NameRange = itNameRange;
			inExpr.QueryIdent.MemberTypeReference = itType;
			inExpr.Expression = joinQuery;
			return queryExpr; // Limit the following query members as nested collection of a new iterator (if there are some left).
		}
	}
}
