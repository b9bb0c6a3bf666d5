/*
 * Abstract base for nodes in a tree that answers two questions about code: how a named reference
 * is assigned, and how control flow breaks. Each subclass supplies both answers. The shorter
 * overloads fill in default arguments and then call the full abstract method.
 */
#region Using

#endregion

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
    public abstract class PGNode {
        /// <summary>
        /// Set only in the constructor and never changed. It is null for a root node, such as the
        /// sequence node that PGNodeCollection builds.
        /// </summary>
        private PGNode _Parent;

        public PGNode(PGNode parent) {
            _Parent = parent;
        }

        public abstract AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, ISourceTreeResolver resolver, out ReturnState returnState);
        /// <summary>
        /// By default flow breaks are considered and no resolver is passed.
        /// </summary>
        public AssignmentAnalysisResult GetDetectionResult(string refName, out ReturnState returnState) {
            return GetDetectionResult(refName, true, null, out returnState);
        }
        /// <summary>
        /// Same as the full overload, but always passes a null resolver.
        /// </summary>
        public AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, out ReturnState returnState) {
            return GetDetectionResult(refName, considerFlowBreaks, null, out returnState);
        }

        public abstract FlowBreakAnalysisResult GetFlowBreakDetectionResult();
        public abstract FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak);

        public PGNode Parent {
            get { return _Parent; }
        }
    }
}
