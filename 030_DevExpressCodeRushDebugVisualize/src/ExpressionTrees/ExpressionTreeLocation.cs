/*
 * Holds two tracking spans created from the buffer: the tree's span, through the base
 * ElementLocation, and the span it is assigned to. AssignedToSpan reads the current span from the
 * second one.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    class ExpressionTreeLocation : ElementLocation, ISingleVisibleLocation
    {
        private ITrackingSpan assignedToBinding;

        public ExpressionTreeLocation(ITextBuffer buffer, TextSpan span, TextSpan assignedToSpan) : base(buffer.CreateTrackingSpan(span, true))
        {
            assignedToBinding = buffer.CreateTrackingSpan(assignedToSpan, true);
        }

        public TextSpan AssignedToSpan => assignedToBinding.Span;

        /// <summary>
        /// Each instance returns the same static object, so all expression tree locations share one
        /// Id.
        /// </summary>
        object ISingleVisibleLocation.Id => singleVisibleId;

        private static readonly object singleVisibleId = new object();
    }
}
