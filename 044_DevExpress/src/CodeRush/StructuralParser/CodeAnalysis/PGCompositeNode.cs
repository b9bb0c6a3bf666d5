/*
 * Base for tree nodes that join child nodes under one rule, with subclasses supplying the rules
 * for assignment detection, return state and flow breaks. Both analysis methods fold the children
 * from left to right. The first child's result seeds the running value, and each later child is
 * merged into it with the subclass rule. Children come in through AddNode, which drops null, so
 * callers may pass the result of a build step that produced nothing.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public abstract class PGCompositeNode : PGNode {
		private PGNodeCollection _Nodes;
		protected string _OperationLabel;
		public PGCompositeNode(PGNode parent)
			: base(parent) {
			_Nodes = new PGNodeCollection();
			// "?" is only a starting label; the subclass constructors replace it with "+" for
			// sequences and "|" for alternatives.
			_OperationLabel = "?";
		}
		public void AddNode(PGNode node) {
			if (node == null)
				return;
			_Nodes.Add(node);
		}
		public override string ToString() {
			string result = string.Empty;
			// Parentheses wrap only non-root nodes with at least two children. For example, a
			// child sequence whose children print "a" and "b" gives "(a+b)", while the same node
			// as a root gives "a+b".
			if (Parent != null && _Nodes.Count > 1)
				result += "(";
			for (int i = 0; i < _Nodes.Count; i++) {
				// The label goes only between children, never after the last one.
				string opName = (i < _Nodes.Count - 1) ? _OperationLabel : string.Empty;
				result += _Nodes[i].ToString() + opName;
			}
			if (Parent != null && _Nodes.Count > 1)
				result += ")";
			return result;
		}
		public override AssignmentAnalysisResult GetDetectionResult(string refName, bool considerFlowBreaks, ISourceTreeResolver resolver, out ReturnState returnState) {
			returnState = ReturnState.None;
			// With no children the loop never runs, so the result is NotReferencedAndNotAssigned
			// and returnState stays None.
			AssignmentAnalysisResult result = AssignmentAnalysisResult.NotReferencedAndNotAssigned;
			bool first = true;
			for (int i = 0; i < Nodes.Count; i++) {
				ReturnState memberState = ReturnState.None;
				AssignmentAnalysisResult member = Nodes[i].GetDetectionResult(refName, considerFlowBreaks, resolver, out memberState);
				if (first) {
					result = member;
					returnState = memberState;
					first = false;
				}
				else {
					// The rule gets the return state accumulated from the members before this one.
					// Without flow-break analysis it gets None, though returnState is still
					// accumulated below.
					if (considerFlowBreaks)
						result = ApplyDetectionRule(result, member, returnState);
					else
						result = ApplyDetectionRule(result, member, ReturnState.None);
					returnState = ApplyReturnStateRule(returnState, memberState);
				}
				// Once a merge gives CanNotBeDetermined, the remaining children are not visited.
				if (result == AssignmentAnalysisResult.CanNotBeDetermined)
					break;
			}
			return result;
		}
		protected abstract AssignmentAnalysisResult ApplyDetectionRule(AssignmentAnalysisResult first, AssignmentAnalysisResult second, ReturnState returnAfterFirstMember);
		protected abstract ReturnState ApplyReturnStateRule(ReturnState firstState, ReturnState secondState);
		protected abstract FlowBreakAnalysisResult ApplyFlowBreakDetectionRule(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second);
		protected abstract FlowBreakElementType GetCommonFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second);
		public override FlowBreakAnalysisResult GetFlowBreakDetectionResult() {
			FlowBreakElementType ballanchFlowBreak;
			return GetFlowBreakDetectionResult(out ballanchFlowBreak);
		}
		public override FlowBreakAnalysisResult GetFlowBreakDetectionResult(out FlowBreakElementType flowBreak) {
			FlowBreakAnalysisResult result = FlowBreakAnalysisResult.NotBreaked;
			flowBreak = FlowBreakElementType.None;
			bool first = true;
			for (int i = 0; i < Nodes.Count; i++) {
				FlowBreakElementType memberFlowBreak;
				FlowBreakAnalysisResult ar = Nodes[i].GetFlowBreakDetectionResult(out memberFlowBreak);
				if (first) {
					result = ar;
					flowBreak = memberFlowBreak;
					first = false;
				}
				else {
					result = ApplyFlowBreakDetectionRule(result, ar);
					flowBreak = GetCommonFlowBreakElement(flowBreak, memberFlowBreak);
				}
			}
			return result;
		}
		public PGNodeCollection Nodes {
			get { return _Nodes; }
		}
	}
}
