using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeAnalysis.Diagnostics;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.CodeMetric {
	/// <summary>
	/// The default metric of C# members: one plus each branch point of the member (if, loops, case labels,
	/// catch clauses, conditional and null-coalescing operators, &amp;&amp; and ||).
	/// </summary>
	[Export(typeof(ICodeMetricProvider))]
	public class CyclomaticComplexityMetricProvider : ICodeMetricProvider {
		public const string MetricName = "Cyclomatic Complexity";

		public string Name => MetricName;
		public string Language => LanguageNames.CSharp;
		public bool IsDefault => true;

		public int GetValue(SyntaxNode syntaxNode) {
			return 1 + syntaxNode.DescendantNodes().Count(IsBranch);
		}

		static bool IsBranch(SyntaxNode node) {
			switch (node.Kind()) {
				case SyntaxKind.IfStatement:
				case SyntaxKind.WhileStatement:
				case SyntaxKind.DoStatement:
				case SyntaxKind.ForStatement:
				case SyntaxKind.ForEachStatement:
				case SyntaxKind.CaseSwitchLabel:
				case SyntaxKind.CasePatternSwitchLabel:
				case SyntaxKind.SwitchExpressionArm:
				case SyntaxKind.CatchClause:
				case SyntaxKind.ConditionalExpression:
				case SyntaxKind.CoalesceExpression:
				case SyntaxKind.LogicalAndExpression:
				case SyntaxKind.LogicalOrExpression:
					return true;
			}
			return false;
		}
	}
}
