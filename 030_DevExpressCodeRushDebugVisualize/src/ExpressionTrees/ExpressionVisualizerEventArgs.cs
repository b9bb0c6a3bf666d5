/*
 * Carries the expression visualizer's data with an event: scope, statement line span, text
 * document, the node that was expanded or collapsed, and an optional visual for the visualizer
 * itself. Visuals yields that visual first, when it is set, and then the base visuals. SetValues
 * fills every field in one call and hands the expression visuals to the base SetValues.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
	public class ExpressionVisualizerEventArgs : VisualInfoEventArgs {
		ElementVisualInfo expressionVisualizerVisuals;
		ITextDocument textDocument;
		LinePositionSpan statementLineSpan;
		IDebugScope scope;
		ExpressionTreeNode expandedOrCollapsedNode;
		public ITextDocument TextDocument { get { return textDocument; } }
		public LinePositionSpan StatementLineSpan { get { return statementLineSpan; } }
		public IDebugScope Scope { get { return scope; } }
		public ExpressionTreeNode ExpandedOrCollapsedNode { get { return expandedOrCollapsedNode; } }
		public bool HasExpressionVisualizerVisuals { get { return expressionVisualizerVisuals != null; } }
		ElementVisualInfo ExpressionVisualizerVisuals { get { return expressionVisualizerVisuals; } }
		public override IEnumerable<ElementVisualInfo> Visuals {
			get {
				// The iterator runs lazily, so the fields are read each time Visuals is
				// enumerated, not when it is requested.
				if (HasExpressionVisualizerVisuals)
					yield return expressionVisualizerVisuals;
				foreach (var item in base.Visuals)
					yield return item;
			}
		}
		public void SetValues(IDebugScope scope, LinePositionSpan statementLineSpan, ITextDocument textDocument, ExpressionTreeNode expandedOrCollapsedNode, IEnumerable<ElementVisualInfo> expressionVisuals, ElementVisualInfo expressionVisualizerVisuals) {
			// The expression visuals go to the base, which supplies the items that follow the
			// visualizer visual in Visuals.
			SetValues(expressionVisuals);
			this.scope = scope;
			this.statementLineSpan = statementLineSpan;
			this.expressionVisualizerVisuals = expressionVisualizerVisuals;
			this.textDocument = textDocument;
			this.expandedOrCollapsedNode = expandedOrCollapsedNode;
		}
	}
}
