/*
 * Locates a variable for the base value location, passing the whole, name and safe spans in that
 * order. It keeps the referenced symbol, and NameSpan and NameLineSpan return the base's preferred
 * spans.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	public class VariableLocation :
		ValueLocation {

		public VariableLocation(ITrackingSpan nameSpan, ITrackingSpan variableSpan, ITrackingSpan safeSpan, ISymbol variable)
			: base(variableSpan, nameSpan, safeSpan) {
			ReferencedVariable = variable;
		}

		public override ISymbol ReferencedVariable { get; }
		public TextSpan NameSpan => PreferredSpan;
		public LinePositionSpan NameLineSpan => PreferredLineSpan;
	}
}
