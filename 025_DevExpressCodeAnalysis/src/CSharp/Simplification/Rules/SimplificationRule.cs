using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification.Rules {
	/// <summary>A rewrite of C# expressions into simpler equal ones; an expression it doesn't apply to comes back as it is.</summary>
	public abstract class SimplificationRule {
		protected abstract ExpressionSyntax ApplyRule(ExpressionSyntax expression);
		public ExpressionSyntax Apply(ExpressionSyntax expression) => ApplyRule(expression) ?? expression;
		/// <summary>The rule applied to the expression's subexpressions first (innermost first), then to the expression.</summary>
		public ExpressionSyntax ApplyRecursively(ExpressionSyntax expression) {
			var rewritten = (ExpressionSyntax)new Rewriter(this).Visit(expression);
			return ApplyToRoot(expression, rewritten);
		}
		/// <summary>The rule's last step on the whole expression, which knows where the original stands (a rewritten node has no parent).</summary>
		protected virtual ExpressionSyntax ApplyToRoot(ExpressionSyntax original, ExpressionSyntax rewritten) => rewritten;
		class Rewriter : Microsoft.CodeAnalysis.CSharp.CSharpSyntaxRewriter {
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
