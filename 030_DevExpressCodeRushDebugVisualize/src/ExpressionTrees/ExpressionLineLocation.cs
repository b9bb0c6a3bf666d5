/*
 * Ties an expression's line info to a text buffer: its main, preferred and safe spans become
 * tracking spans for the ValueLocation base. The symbol passed in is reported back as the variable
 * this location refers to.
 */
namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
    using DevExpress.CodeAnalysis.Debugger;
    using DevExpress.CodeRush.DebugVisualizer.Core;
    using DevExpress.CodeRush.TextEditor;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;

    public class ExpressionLineLocation : ValueLocation {
        ISymbol referencedVariable;
        public ExpressionLineLocation(ITextBuffer buffer, ExpressionLineInfo lineInfo, ISymbol referencedVariable)
            : base(buffer.CreateTrackingSpan(lineInfo.Span, true), buffer.CreateTrackingSpan(lineInfo.PreferredSpan, true), buffer.CreateTrackingSpan(lineInfo.SafeSpan, true)) {
            this.referencedVariable = referencedVariable;
        }
        public override ISymbol ReferencedVariable {
            get { return referencedVariable; }
        }
    }
}
