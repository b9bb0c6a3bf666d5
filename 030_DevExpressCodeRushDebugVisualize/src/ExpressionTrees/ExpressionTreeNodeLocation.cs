/*
 * Represents a node's whole text span as a tracked span, plus an array of per-line locations built
 * from line descriptions. Each line location is bound to the same buffer and referenced symbol.
 * Callers can index the lines, enumerate their tracked spans or test whether a line location
 * belongs to this node.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
    public class ExpressionTreeNodeLocation : ElementLocation {
        ExpressionLineLocation[] lineLocations;
        /// <summary>
        /// With no line descriptions the array is empty, so LineCount is 0, LineSpans yields
        /// nothing and any index throws.
        /// </summary>
        public ExpressionTreeNodeLocation(ITextBuffer buffer, TextSpan span) : base(buffer.CreateTrackingSpan(span, true)) {
            lineLocations = new ExpressionLineLocation[0];
        }
        /// <summary>
        /// Builds one line location per line description, in enumeration order; the sequence is
        /// enumerated exactly once here.
        /// </summary>
        public ExpressionTreeNodeLocation(ITextBuffer buffer, TextSpan span, IEnumerable<ExpressionLineInfo> lines, ISymbol referencedVariable) : base(buffer.CreateTrackingSpan(span, true)) {
            List<ExpressionLineLocation> locations = new List<ExpressionLineLocation>();
            foreach(ExpressionLineInfo lineInfo in lines)
                locations.Add(new ExpressionLineLocation(buffer, lineInfo, referencedVariable));
            lineLocations = locations.ToArray();
        }
        public ExpressionLineLocation this[int index] {
            get { return lineLocations[index]; }
        }
        public IEnumerable<ITrackingSpan> LineSpans {
            get {
                foreach(ExpressionLineLocation lineLocation in lineLocations)
                    yield return lineLocation.Binding;
            }
        }
        public int LineCount {
            get { return lineLocations.Length; }
        }
        /// <summary>
        /// Only line locations can match; any other location type returns false even if its span is
        /// equal. The match is by Span equality, not by reference.
        /// </summary>
        public bool Contains(IElementLocation location) {
            if(!(location is ExpressionLineLocation))
                return false;
            for(int i = 0; i < lineLocations.Length; i++)
                if(lineLocations[i].Span == location.Span)
                    return true;
            return false;
        }
    }
}
