/*
 * Ties a syntax node found to be dead code to a tracked editor span, and exposes that node as the
 * location's Id.
 */
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.DebugVisualizer.Core {
	internal class DeadCodeLocation : ElementLocation, ISingleVisibleLocation {
		public DeadCodeLocation(SyntaxNode deadCodeNode, ITrackingSpan binding)
			: base(binding) {
			Id = deadCodeNode;
		}
		public object Id {
			get;
		}
	}
}
