using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>A language's formatting rules, found by name.</summary>
	public class FormattingRuleCollection : List<BaseFormattingRule> {
		static readonly Dictionary<ParserLanguageID, Type[]> _RuleTypes = new Dictionary<ParserLanguageID, Type[]> {
			{ ParserLanguageID.CSharp, BuiltInFormattingRules.CSharp },
			{ ParserLanguageID.VisualBasic, BuiltInFormattingRules.VisualBasic }
		};

		/// <summary>The rule of that name, or null.</summary>
		public BaseFormattingRule this[string name] {
			get { return Find(name); }
		}
		/// <summary>The rule of that name, or null.</summary>
		public BaseFormattingRule Find(string name) {
			foreach (BaseFormattingRule rule in this)
				if (rule.Name == name)
					return rule;
			return null;
		}
		/// <summary>New rules, at their defaults, of the language; empty for a language with no rules.</summary>
		public static FormattingRuleCollection GetRulesByLanguage(ParserLanguageID language) {
			FormattingRuleCollection rules = new FormattingRuleCollection();
			Type[] types;
			if (_RuleTypes.TryGetValue(language, out types))
				foreach (Type type in types)
					rules.Add((BaseFormattingRule)Activator.CreateInstance(type));
			return rules;
		}
	}
}
