/*
 * Composite node whose children are alternative paths, printed with "|" between them. Each merge
 * is delegated to the Parallel rule of AssignmentAnalysisRules, ReturnStateRules or
 * FlowBreakAnalysisRules.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public class PGParallelNode : PGCompositeNode {
		public PGParallelNode(PGNode parent)
			: base(parent) {
			_OperationLabel = "|";
		}
		protected override AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember) {
			// The return state after the first member is not passed on, since alternatives do not
			// run one after another.
			return AssignmentAnalysisRules.Parallel(first, second);
		}
		protected override ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState) {
			return ReturnStateRules.Parallel(firstState, secondState);
		}
		protected override FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			return FlowBreakAnalysisRules.Parallel(first, second);
		}
		protected override FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			return FlowBreakAnalysisRules.GetParallelFlowBreakElement(first, second);
		}
	}
}
