using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
    partial class CompressToTernaryExpression {
        /// <summary>
        /// Both branches assign the same target in the same way (the same assignment operator, or
        /// both an increment or both a decrement), with values a conditional expression can join.
        /// </summary>
        private bool AreValidAssignments(ScopeResolveResult resolveResult, IElement ifNode, IElement elseNode) {
            IAssignmentStatement ifAssignment = ifNode as IAssignmentStatement;
            IAssignmentStatement elseAssignment = elseNode as IAssignmentStatement;
            if ((ifAssignment == null) != (elseAssignment == null))
                return false;
            if (ifAssignment != null && ifAssignment.AssignmentOperator != elseAssignment.AssignmentOperator)
                return false;
            if (ifAssignment == null && (ifNode.Children[0] is IUnaryIncrementExpression) != (elseNode.Children[0] is IUnaryIncrementExpression))
                return false;
            return AreValidAssignmentsNames(ifNode, elseNode) && AreValidAssignmentsExpressions(ifNode, elseNode);
        }
    }
}
