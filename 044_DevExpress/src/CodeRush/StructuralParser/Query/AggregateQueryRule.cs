/*
 * Translates a query whose only detail is an aggregate clause. The aggregate's in expressions and
 * query operators are rebuilt as a nested query: a from clause first, then the operators in order.
 * That nested query is translated by a fresh QueryExpressionTranslator with select simplification
 * forced on, and the result is the qualifier. With zero or one into target, the qualifier becomes
 * an initializer through CreateInitializerFromIntoTarget. With several, it is wrapped in
 * parentheses through a temporary variable and passed to FormAnonymousTypeIfNeeded.
 * AggregateOperatorRule overrides both translate paths and reuses CreateQualifier.
 */
using System;
namespace DevExpress.CodeRush.StructuralParser.Query {
	public class AggregateQueryRule : QueryTranslationRule {
		public AggregateQueryRule(QueryExpressionTranslator translator)
			: base(translator) {
		}
		/// <summary>
		/// For a QueryIdent target this returns the name of the identifier's expression, not the
		/// identifier's own name. For any other target it returns the target's name. It returns an
		/// empty string for a null target or a QueryIdent with no expression.
		/// </summary>
		string GetAggregateFunctionName(LanguageElement intoTarget) {
			if (intoTarget == null)
				return String.Empty;
			if (intoTarget is QueryIdent) {
				QueryIdent queryIdent = (QueryIdent)intoTarget;
				Expression expr = queryIdent.Expression;
				if (expr == null)
					return String.Empty;
				return expr.Name;
			} else
				return intoTarget.Name;
		}
		/// <summary>
		/// Returns the target itself when it is a method call, or the QueryIdent's expression when
		/// that expression is a method call. Every other case returns null.
		/// </summary>
		MethodCallExpression GetAggregateFunction(LanguageElement intoTarget) {
			if (intoTarget == null)
				return null;
			if (intoTarget is MethodCallExpression)
				return (MethodCallExpression)intoTarget;
			if (intoTarget is QueryIdent) {
				QueryIdent queryIdent = (QueryIdent)intoTarget;
				return queryIdent.Expression as MethodCallExpression;
			} else
				return null;
		}
		FromExpression CreateFromExpression(AggregateExpression aggrExpr) {
			FromExpression fromExpression = new FromExpression();
			// Only entries that are InExpression are carried over; anything else in InExpressions
			// is skipped.
			for (int i = 0, count = aggrExpr.InExpressions.Count; i < count; ++i) {
				InExpression inExpression = aggrExpr.InExpressions[i] as InExpression;
				if (inExpression != null)
					fromExpression.AddInExpression(inExpression);
			}
			return fromExpression;
		}
		/// <summary>
		/// Returns null whenever CreateQualifier yields null, for example when the nested Translate
		/// fails and returns null.
		/// </summary>
		ImplicitVariable GetTemporaryVariable(AggregateExpression aggrExpr) {
			Expression qualifier = CreateQualifier(aggrExpr);
			if (qualifier == null)
				return null;
			ImplicitVariable result = new ImplicitVariable("tempVar", qualifier);
			AddDetailNodeIfNeeded(result, qualifier);
			return result;
		}
		/// <summary>
		/// The fresh translator is constructed with aggrExpr, so its language checks and rule set
		/// follow the aggregate's language. It also has its own binder, so the nested query's
		/// iterators stay separate from the outer translator's binder. Because Translate returns
		/// null on an exception, and the "as" cast returns null for non-Expression results, callers
		/// must allow for a null qualifier.
		/// </summary>
		protected Expression CreateQualifier(AggregateExpression aggrExpr) {
			QueryExpression queryExpression = new QueryExpression();
			queryExpression.AddDetailNode(CreateFromExpression(aggrExpr));
			if (aggrExpr.QueryOperators != null) {
				for (int i = 0; i < aggrExpr.QueryOperators.Count; i++)
					queryExpression.AddDetailNode(aggrExpr.QueryOperators[i]);
			}
			QueryExpressionTranslator dfTranslator = new QueryExpressionTranslator(aggrExpr);
			dfTranslator.SimplifySelectExpressions = true;
			return dfTranslator.Translate(queryExpression) as Expression;
		}
		protected virtual LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
			Expression qualifier = CreateQualifier(aggrExpr);
			SourceRange itNameRange;
			TypeReferenceExpression itType;
			string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out itNameRange);
			// The target is null when IntoElements is null or empty;
			// CreateInitializerFromIntoTarget receives that null.
			LanguageElement target = aggrExpr.IntoElements != null && aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
			return CreateInitializerFromIntoTarget(qualifier, itType, itName, itNameRange, target, true);
		}
		protected virtual LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
			ImplicitVariable tempVar = GetTemporaryVariable(aggrExpr);
			Expression tempExpression = null;
			// tempExpression stays null when no temporary variable could be built.
			if (tempVar != null)
				tempExpression = new ParenthesizedExpression(tempVar.Expression);
			SourceRange itNameRange;
			TypeReferenceExpression itType;
			string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out itNameRange);
			return FormAnonymousTypeIfNeeded(tempExpression, itType, itName, itNameRange, aggrExpr.IntoElements);
		}
		public override bool Supports(LanguageElement element) {
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return false;
			// Exactly one detail is required. A query that has a from clause before the aggregate
			// falls to other rules, such as AggregateOperatorRule.
			if (query.DetailNodeCount != 1)
				return false;
			AggregateExpression aggrExpr = query.DetailNodes[0] as AggregateExpression;
			if (aggrExpr == null)
				return false;
			return true;
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryExpression query = element as QueryExpression;
			if (query == null)
				return element;
			AggregateExpression aggrExpr = query.DetailNodes[0] as AggregateExpression;
			// Supports has already guaranteed that DetailNodes[0] is an AggregateExpression, so it
			// is not null-checked here. Null or at most one into target takes the single-target
			// path.
			if (aggrExpr.IntoElements == null || aggrExpr.IntoElements.Count <= 1)
				return TranslateWithSingleIntoTarget(Translator.IteratorBinder, aggrExpr);
			else
				return TranslateWithMultiIntoTargets(Translator.IteratorBinder, aggrExpr);
		}
	}
}
