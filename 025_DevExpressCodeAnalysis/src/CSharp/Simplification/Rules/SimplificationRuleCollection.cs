using System.Collections.Generic;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification.Rules {
	/// <summary>Simplification rules in the order they run: each gets the expression the rule before it returned.</summary>
	public class SimplificationRuleCollection : List<SimplificationRule> {
		public ExpressionSyntax Apply(ExpressionSyntax expression) {
			foreach (SimplificationRule rule in this)
				expression = rule.Apply(expression);
			return expression;
		}
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) {
			foreach (SimplificationRule rule in this)
				expression = rule.ApplyRecursively(expression);
			return expression;
		}
	}
}
