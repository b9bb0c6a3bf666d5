/*
 * Composite node whose children run one after another, printed with "+" between them. Child
 * results are merged with the Sequence rules of AssignmentAnalysisRules, ReturnStateRules and
 * FlowBreakAnalysisRules.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public class PGSequenceNode : PGCompositeNode {
		public PGSequenceNode(PGNode parent)
			: base(parent) {
			_OperationLabel = "+";
		}
		protected override AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember) {
			// Unlike the parallel rule, this one receives the return state accumulated over the
			// preceding members, or None when flow breaks are not considered.
			return AssignmentAnalysisRules.Sequence(first, second, returnAfterFirstMember);
		}
		protected override ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState) {
			return ReturnStateRules.Sequence(firstState, secondState);
		}
		protected override FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			return FlowBreakAnalysisRules.Sequence(first, second);
		}
		protected override FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			return FlowBreakAnalysisRules.GetSequenceFlowBreakElement(first, second);
		}
	}
}
