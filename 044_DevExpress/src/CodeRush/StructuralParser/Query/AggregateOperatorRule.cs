/*
 * Translates an aggregate clause that follows other clauses of a query. The base
 * AggregateQueryRule handles a query made of the aggregate alone. Execute chooses a path by the
 * number of into targets. With zero or one target, the base initializer is wrapped in a let that
 * declares the target's name. With several targets, it produces a let named "Group" bound to a
 * nested translated query. That let is followed by a select returning the control variables
 * declared before the aggregate and then the processed into targets. Both paths register the
 * aggregate's in expressions on the translator's shared IteratorBinder.
 */
using System;
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class AggregateOperatorRule : AggregateQueryRule
	{
		public AggregateOperatorRule(QueryExpressionTranslator translator)
			: base(translator)
		{
		}
		/// <summary>
		/// Walks the enclosing query with ControlVariableFilter and gathers each query identifier
		/// that starts before the aggregate. The two lists are parallel by index: names[i] pairs
		/// with nameRanges[i]. If there is no aggregate or no enclosing query, both lists come back
		/// empty.
		/// </summary>
		ArrayList GetControlVariablesFromSource(AggregateExpression aggrExpr, out ArrayList nameRanges)
		{
			nameRanges = new ArrayList();
			ArrayList names = new ArrayList();
			if (aggrExpr == null)
				return names;
			QueryExpression query = aggrExpr.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
			if (query == null)
				return names;
			IElementFilter filter = new ControlVariableFilter(aggrExpr.Range.Start);
			foreach (QueryIdent ident in new ElementEnumerable(query, filter, true))
			{
				nameRanges.Add(ident.NameRange);
				names.Add(ident.Name);
			}
			return names;
		}
		/// <summary>
		/// Control variable references go into the select first, then the into targets, in that
		/// order. tmpVarName is the let name chosen by TranslateWithMultiIntoTargets and is passed
		/// on to ProcessIntoTargets.
		/// </summary>
		SelectExpression GetSelectExpr(AggregateExpression aggrExpr, string tmpVarName, TypeReferenceExpression itType, string itName, SourceRange itNameRange)
		{
			SelectExpression select = new SelectExpression();
			// Add controlvariables from source - group var.
			ArrayList nameRanges;
			ArrayList names = GetControlVariablesFromSource(aggrExpr, out nameRanges);
			if (names != null && names.Count > 0)
			{
				for (int i = 0; i < names.Count; i++)
				{
					string name = (string)names[i];
					SourceRange nameRange = (SourceRange)nameRanges[i];
					select.AddReturnedElement(new ElementReferenceExpression(name, nameRange));
				}
			}
			LanguageElement[] targets = ProcessIntoTargets(tmpVarName, itType, itName, itNameRange, aggrExpr.IntoElements);
			if (targets != null && targets.Length != 0)
			{
				for (int i = 0; i < targets.Length; ++i)
					select.AddReturnedElement(targets[i]);
			}
			return select;
		}
		/// <summary>
		/// CreateQualifier builds and translates a separate query from the aggregate's in
		/// expressions and operators. This let declares name as bound to that result.
		/// </summary>
		LetExpression CreateLetExpression(AggregateExpression aggrExpr, TypeReferenceExpression type, string name, SourceRange nameRange)
		{
			Expression qualifier = CreateQualifier(aggrExpr);
			LetExpression letExpression = new LetExpression();
			QueryIdent ident = CreateDeclaration(type, name, nameRange, qualifier);
			letExpression.AddDeclaration(ident);
			return letExpression;
		}
		protected override LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr)
		{
			// The base result is a LanguageElement. If it is not an Expression, the qualifier
			// becomes null and the let declares the name with no expression.
			Expression qualifier = base.TranslateWithSingleIntoTarget(binder, aggrExpr) as Expression;
			LanguageElement target = aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
			// With zero into targets the let declares an empty name.
			string name = target != null ? target.Name : String.Empty;
			LetExpression letExpression = new LetExpression();
			QueryIdent ident = new QueryIdent(name);
			ident.Expression = qualifier;
			AddDetailNodeIfNeeded(ident, qualifier);
			letExpression.AddDeclaration(ident);
			return letExpression;
		}
		protected override LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr)
		{
			ElementList result = new ElementList();
			// "Group" is used twice: as the let's variable and as tmpVarName for GetSelectExpr.
			// Changing one without the other breaks the link between them.
			string name = "Group";
			LetExpression let = CreateLetExpression(aggrExpr, null, name, SourceRange.Empty);
			SourceRange itNameRange;
			TypeReferenceExpression itType;
			string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out itNameRange);
			SelectExpression select = GetSelectExpr(aggrExpr, name, itType, itName, itNameRange);
			// The let must precede the select in the returned list, because the select refers to
			// the variable the let declares.
			result.AddNode(let);
			result.AddNode(select);
			return result;
		}
		public override bool Supports(LanguageElement element)
		{
			AggregateExpression aggrExpr = element as AggregateExpression;
			if (aggrExpr == null)
				return false;
			QueryExpression query = aggrExpr.Parent as QueryExpression;
			// Example: in a query whose only detail is this aggregate, DetailNodeCount is 1 and
			// DetailNodes[0] is the aggregate, so this rule declines. AggregateQueryRule.Supports
			// matches that case instead.
			if (query != null && query.DetailNodeCount == 1 && query.DetailNodes[0] == aggrExpr)
				// Do not process aggregate expressions, having no preceding from expressions
				return false;
			return true;
		}
		public override LanguageElement Execute(LanguageElement element)
		{
			AggregateExpression aggrExpr = element as AggregateExpression;
			if (aggrExpr == null)
				return element;
			// A count of 0 or 1 takes the single-target path; 2 or more take the multi-target
			// path.
			if (aggrExpr.IntoElements.Count <= 1)
				return TranslateWithSingleIntoTarget(Translator.IteratorBinder, aggrExpr);
			else
				return TranslateWithMultiIntoTargets(Translator.IteratorBinder, aggrExpr);
		}
	}
}
