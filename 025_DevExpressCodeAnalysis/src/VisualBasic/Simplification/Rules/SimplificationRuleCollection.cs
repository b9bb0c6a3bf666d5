using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules {
	public class SimplificationRuleCollection : List<SimplificationRule> {
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) {
			foreach (SimplificationRule rule in this)
				expression = rule.ApplyRecursively(expression);
			return expression;
		}
	}
}
