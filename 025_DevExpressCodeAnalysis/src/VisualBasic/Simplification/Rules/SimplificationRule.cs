using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Simplification.Rules {
	/// <summary>A rewrite of Visual Basic expressions into simpler equal ones (as C#'s rules); an expression it doesn't apply to comes back as it is.</summary>
	public abstract class SimplificationRule {
		protected abstract ExpressionSyntax ApplyRule(ExpressionSyntax expression);
		public ExpressionSyntax Apply(ExpressionSyntax expression) => ApplyRule(expression) ?? expression;
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) => (ExpressionSyntax)new Rewriter(this).Visit(expression);
		class Rewriter : VisualBasicSyntaxRewriter {
			readonly SimplificationRule rule;
			public Rewriter(SimplificationRule rule) {
				this.rule = rule;
			}
			public override SyntaxNode Visit(SyntaxNode node) {
				SyntaxNode visited = base.Visit(node);
				var expression = visited as ExpressionSyntax;
				return expression == null ? visited : rule.Apply(expression);
			}
		}
	}
}
