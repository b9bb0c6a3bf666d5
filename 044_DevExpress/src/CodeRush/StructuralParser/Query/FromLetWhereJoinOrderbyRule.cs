/*
 * Sends a query expression to the first nested rule, from a fixed list, that supports it. Order of
 * registration sets priority: aggregate and select rules are tried before the from, let, where,
 * join, order-by and group-by rules. Supports and Execute both run the same first-match search, so
 * Execute finds the rule again rather than reusing an earlier result.
 */
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser.Query {
	public class FromLetWhereJoinOrderbyRule : QueryTranslationRule {
		/// <summary>
		/// Built once in the constructor; the order of the list is the match priority that FindRule
		/// applies.
		/// </summary>
		SourceTreeModificationRuleCollection _Rules;
		public FromLetWhereJoinOrderbyRule(QueryExpressionTranslator translator)
			: base(translator) {
			_Rules = new SourceTreeModificationRuleCollection();
			_Rules.Add(new AggregateOperatorRule(Translator));
			_Rules.Add(new SelectRule(Translator));
			_Rules.Add(new FromRule(Translator));
			_Rules.Add(new LetRule(Translator));
			_Rules.Add(new DistinctRule(Translator));
			_Rules.Add(new TakeRule(Translator));
			_Rules.Add(new TakeWhileRule(Translator));
			_Rules.Add(new SkipRule(Translator));
			_Rules.Add(new SkipWhileRule(Translator));
			_Rules.Add(new WhereRule(Translator));
			_Rules.Add(new JoinRule(Translator));
			_Rules.Add(new OrderByRule(Translator));
			_Rules.Add(new GroupByRule(Translator));
		}
		/// <summary>
		/// Returns null on null input or when no nested rule matches; Execute then returns the
		/// element unchanged.
		/// </summary>
		QueryTranslationRule FindRule(SourceTreeModificationRuleCollection rules, LanguageElement element) {
			if (rules == null || element == null)
				return null;
			foreach (QueryTranslationRule rule in rules)
				if (rule.Supports(element))
					return rule;
			return null;
		}
		public override bool Supports(LanguageElement element) {
			QueryExpressionBase exp = element as QueryExpressionBase;
			if (exp == null)
				return false;
			return FindRule(_Rules, element) != null;
		}
		public override LanguageElement Execute(LanguageElement element) {
			QueryTranslationRule rule = FindRule(_Rules, element);
			return rule != null ? rule.Execute(element) : element;
		}
	}
}
