/*
 * Decides whether control flow through a code element or a list of nodes is broken, by building a
 * flow graph with PGConstructor in Parallel loop mode and asking its root node for the result. A
 * node list is copied into one sequence node so its items are judged as consecutive steps. A null
 * graph, or an empty NodeList, reports NotBreaked with break kind None. FlowBreakAnalysisRules
 * holds the three-valued rules for combining results of consecutive (Sequence) and alternative
 * (Parallel) flows, and for choosing which break kind to report.
 */
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public class FlowBreakAnalysis {
		FlowBreakAnalysis() {
		}
		static FlowBreakAnalysisResult GetFlowBreakDetectionResult(PGNode node, out FlowBreakElementType flowBreak) {
			flowBreak = FlowBreakElementType.None;
			if(node == null)
				return FlowBreakAnalysisResult.NotBreaked;
			return node.GetFlowBreakDetectionResult(out flowBreak);
		}
		static FlowBreakAnalysisResult GetFlowBreakDetectionResult(PGNodeCollection collection, out FlowBreakElementType flowBreak) {
			// The nodes are added in collection order, so the sequence rules see them in statement
			// order.
			PGSequenceNode node = new PGSequenceNode(null);
			for(int i = 0; i < collection.Count; i++)
				node.AddNode(collection[i]);
			return GetFlowBreakDetectionResult(node, out flowBreak);
		}
		public static FlowBreakAnalysisResult Detect(LanguageElement element) {
			FlowBreakElementType dummy;
			return Detect(element, out dummy);
		}
		public static FlowBreakAnalysisResult Detect(LanguageElement element, out FlowBreakElementType flowBreak) {
			PGConstructor constructor = new PGConstructor();
			constructor.LoopsMode = PGConstructorCalculationMode.Parallel;
			PGNode flowGraph = constructor.GetPGNodeFromElement(null, element);
			return GetFlowBreakDetectionResult(flowGraph, out flowBreak);
		}
		public static FlowBreakAnalysisResult Detect(ArrayList nodes) {
			FlowBreakElementType dummy;
			return Detect(nodes, out dummy);
		}
		public static FlowBreakAnalysisResult Detect(ArrayList nodes, out FlowBreakElementType flowBreak) {
			PGConstructor constructor = new PGConstructor();
			constructor.LoopsMode = PGConstructorCalculationMode.Parallel;
			PGNodeCollection flowGraphCollection = constructor.GetPGNodeCollectionFromElementNodes(null, nodes);
			return GetFlowBreakDetectionResult(flowGraphCollection, out flowBreak);
		}
		public static FlowBreakAnalysisResult Detect(NodeList nodes) {
			FlowBreakElementType dummy;
			return Detect(nodes, out dummy);
		}
		/// <summary>
		/// Returns early for null or empty input without building a graph; otherwise copies the
		/// NodeList into an ArrayList to reuse that overload.
		/// </summary>
		public static FlowBreakAnalysisResult Detect(NodeList nodes, out FlowBreakElementType flowBreak) {
			flowBreak = FlowBreakElementType.None;
			if (nodes == null || nodes.Count == 0)
				return FlowBreakAnalysisResult.NotBreaked;
			ArrayList list = new ArrayList();
			for(int i = 0; i < nodes.Count; i++)
				list.Add(nodes[i]);
			return Detect(list, out flowBreak);
		}
	}
	public class FlowBreakAnalysisRules {
		FlowBreakAnalysisRules() {
		}
		static FlowBreakAnalysisResult SequenceCanNotBeDetermined(FlowBreakAnalysisResult second) {
			if(second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		static FlowBreakAnalysisResult SequenceNotBreaked(FlowBreakAnalysisResult second) {
			if(second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			if(second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.NotBreaked;
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		static FlowBreakAnalysisResult ParallelBreaked(FlowBreakAnalysisResult second) {
			if(second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		static FlowBreakAnalysisResult ParallelNotBreaked(FlowBreakAnalysisResult second) {
			if(second == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(second == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(second == FlowBreakAnalysisResult.NotBreaked)
				return FlowBreakAnalysisResult.NotBreaked;
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		/// <summary>
		/// If the first part breaks, the second part is unreachable and ignored. If the first part
		/// does not break, the second part's result is taken. If the first part is undetermined,
		/// the result is Breaked only when the second part breaks. For example, (NotBreaked,
		/// Breaked) gives Breaked, and (CanNotBeDetermined, NotBreaked) gives CanNotBeDetermined.
		/// </summary>
		public static FlowBreakAnalysisResult Sequence(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			if(first == FlowBreakAnalysisResult.CanNotBeDetermined)
				return SequenceCanNotBeDetermined(second);
			if(first == FlowBreakAnalysisResult.Breaked)
				return FlowBreakAnalysisResult.Breaked;
			if(first == FlowBreakAnalysisResult.NotBreaked)
				return SequenceNotBreaked(second);
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		/// <summary>
		/// Gives Breaked only when both alternatives break and NotBreaked only when neither does.
		/// Any mix or undetermined input gives CanNotBeDetermined; for example, (Breaked,
		/// NotBreaked) gives CanNotBeDetermined.
		/// </summary>
		public static FlowBreakAnalysisResult Parallel(FlowBreakAnalysisResult first, FlowBreakAnalysisResult second) {
			if(first == FlowBreakAnalysisResult.CanNotBeDetermined)
				return FlowBreakAnalysisResult.CanNotBeDetermined;
			if(first == FlowBreakAnalysisResult.Breaked)
				return ParallelBreaked(second);
			if(first == FlowBreakAnalysisResult.NotBreaked)
				return ParallelNotBreaked(second);
			return FlowBreakAnalysisResult.CanNotBeDetermined;
		}
		/// <summary>
		/// A Break, Breaked or Return in the first part wins, since flow stops there. A None first
		/// part yields the second part's kind. Otherwise the second part's kind is used unless it
		/// is None. For example, (None, Return) gives Return and (CanNotBeDetermined, None) gives
		/// CanNotBeDetermined.
		/// </summary>
		public static FlowBreakElementType GetSequenceFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			if(first == FlowBreakElementType.Break ||
			   first == FlowBreakElementType.Breaked ||
			   first == FlowBreakElementType.Return)
				return first;
			if(first == FlowBreakElementType.None)
				return second;
			if(second == FlowBreakElementType.CanNotBeDetermined)
				return second;
			if(second == FlowBreakElementType.None)
				return first;
			return second;
		}
		/// <summary>
		/// Matching kinds are kept; differing kinds, for example (Return, Break), give
		/// CanNotBeDetermined.
		/// </summary>
		public static FlowBreakElementType GetParallelFlowBreakElement(FlowBreakElementType first, FlowBreakElementType second) {
			if(first != second)
				return FlowBreakElementType.CanNotBeDetermined;
			return first;
		}
	}
}
