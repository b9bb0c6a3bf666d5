/*
 * Abstract base pairing a syntax node with a parent code template, both fixed at construction,
 * plus a settable qualifier flag.
 */
using Microsoft.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
	abstract class ExpressionTreeNodeData {
		SyntaxNode expression;
		string parentCodeTemplate;
		protected ExpressionTreeNodeData(SyntaxNode expression, string parentCodeTemplate) {
			this.expression = expression;
			this.parentCodeTemplate = parentCodeTemplate;
		}
		public SyntaxNode Expression { get { return expression; } }
		public string ParentCodeTemplate { get { return parentCodeTemplate; } }
		/// <summary>
		/// Defaults to false until a caller sets it.
		/// </summary>
		public bool IsQualifier { get; set; }
	}
}
