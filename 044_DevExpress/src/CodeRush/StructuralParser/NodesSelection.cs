using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The NodesSelection provides APIs to analyze an arbitrary selection.
	/// <seealso cref="SelectionsService"/>
	/// <seealso cref="RenamingService"/>
	/// </summary>
	public class NodesSelection
	{
		private LanguageElementCollection _SelectedNodes;
		private LanguageElementCollection _RootNodes;
		private LanguageElementCollection _RootNodesAfterStart;
		private LanguageElement _CommonParent;
		private Expression _Expression;
		private LanguageElement _Scope;
		private SourceRange _Range;
		private bool _IsRangeEnclosedInLoop;
		private bool _IsRangeEnclosedInLoopValid;
		private bool _HasReturnFlowBreaks;
		private bool _HasReturnFlowBreaksValid;
		private NodesSelection _SelectionAfter;
		private NodesSelection _SelectionBefore;
		private CodeAnalysis.PGSequenceNode _AnalysisNode;
		
		private NodesSelection() {
		}
	
		private static NodesSelection GetSelectionAfter(LanguageElement scope, SourceRange range) {
			if (scope == null || range.IsEmpty)
				return null;
			SourceRange scopeRange = scope.Range.LogicalRange;
			// Covers the part of the scope from the end of the selection to the end of the scope;
			// a point or empty remainder gives null.
			SourceRange selectionAfter = new SourceRange(range.End, scopeRange.End);
			if (selectionAfter.IsEmpty || selectionAfter.IsPoint)
				return null;
			return NodesSelection.Get(scope, selectionAfter);
		}
		
		private static NodesSelection GetSelectionBefore(LanguageElement scope, SourceRange range) {
			if (scope == null || range.IsEmpty)
				return null;
			SourceRange scopeRange = scope.Range.LogicalRange;
			SourceRange selectionBefore = new SourceRange(scopeRange.Start, range.Start);
			if (selectionBefore.IsEmpty || selectionBefore.IsPoint)
				return null;
			return NodesSelection.Get(scope, selectionBefore);
		}

		private static bool GetRangeEnclosedInLoop(LanguageElement scope, SourceRange range) {
			if (scope == null || range == SourceRange.Empty)
				return false;

			IEnumerator en = new SourceTreeEnumerator(scope);
			while (en.MoveNext()) {
				LanguageElement current = en.Current as LanguageElement;
				// The loop must strictly enclose the range. A loop that is itself fully selected
				// does not count, because extracting it takes the whole loop along.
				if (current != null && current.IsLoop && current.Contains(range) && !range.Contains(current.Range))
					return true;
			}
			return false;
		}

		private static bool CheckReturnFlowBreaks(LanguageElementCollection nodes) {
			if ((nodes == null) || (nodes.Count == 0))
				return false;
			int count = nodes.Count;
			for (int i = 0; i < count; i++) {
				LanguageElement element = nodes[i];
				if (element is Return)
					return true;
				if (element is Exit) {
					Exit exit = (Exit)element;
					// Exit kinds that leave only a loop or a block are skipped, and the scan
					// goes on to later nodes.
					if (exit.ExitKind == ExitKind.Function || exit.ExitKind == ExitKind.Sub || exit.ExitKind == ExitKind.Property)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches when every root node is an operand of the same compatible binary operator, for
		/// example b and c selected from a + b + c, giving an associative group of those operands.
		/// </summary>
		private static Expression GetAssociativeExpression(LanguageElement[] rootNodes) {
			if (rootNodes == null || rootNodes.Length == 0)
				return null;
			ExpressionCollection expression = new ExpressionCollection();

			BinaryOperatorType type = BinaryOperatorType.None;
			for (int i = 0; i < rootNodes.Length; i++) {
				LanguageElement node = rootNodes[i];
				if (node == null)
					return null;
				if (!(node is Expression))
					return null;
				Expression nodeExpression = (Expression)node;
				LanguageElement nodeParent = nodeExpression.Parent;
				if (!(nodeParent is BinaryOperatorExpression))
					return null;
				BinaryOperatorExpression binaryOperator = (BinaryOperatorExpression)nodeParent;
				if (i == 0)
					type = binaryOperator.BinaryOperator;
				else if (!SourceModelUtils.IsCompatibleBinaryOperator(binaryOperator.BinaryOperator, type))
					return null;

				expression.Add(nodeExpression);
			}

			return new AssociativeContainerExpression(expression);
		}

		private static LanguageElement[] RemoveComments(LanguageElement[] nodes) {
			System.Collections.ArrayList nodesWithoutComments = new ArrayList();
			foreach (LanguageElement node in nodes) {
				if (!(node is Comment))
					nodesWithoutComments.Add(node);
			}
			return (LanguageElement[])nodesWithoutComments.ToArray(typeof(LanguageElement));
		}

		private static Expression GetExpression(LanguageElement[] rootNodes) {
			if (rootNodes == null || rootNodes.Length == 0)
				return null;

			// Comments are dropped so that a selection consisting of one expression plus a comment
			// still resolves to that expression.
			rootNodes = RemoveComments(rootNodes);

			if (rootNodes.Length == 1) {
				if (rootNodes[0] is Expression)
					return (Expression)rootNodes[0];
				LanguageElement rootNode = rootNodes[0];
				if (rootNode == null)
					return null;

				LanguageElement child = null;
				// A statement wrapping exactly one child that spans the same range, such as an
				// expression statement, is treated as that expression.
				if (rootNode.DetailNodeCount == 1 && rootNode.NodeCount == 0)
					child = rootNode.DetailNodes[0] as LanguageElement;
				if (rootNode.DetailNodeCount == 0 && rootNode.NodeCount == 1)
					child = rootNode.Nodes[0] as LanguageElement;
				if (child == null)
					return null;
				if (child.Range == rootNode.Range)
					return child as Expression;
			}

			return GetAssociativeExpression(rootNodes);
		}

		private LanguageElementCollection GetRootNodesAfterSelectionStart() {
			LanguageElementCollection nodes = this.RootNodes;
			SourceRange range = this.Range;
			LanguageElementCollection collection = new LanguageElementCollection();
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i];
				if (node == null)
					continue;

				// Root nodes that begin before the selection start, such as an enclosing statement
				// cut by the range, are left out of the data-flow analysis.
				if (node.Range.Start >= range.Start)
					collection.Add(node);
			}
			return collection;
		}

		/// <summary>
		/// Gets a NodesSelection instance for a specified selection range within a given language element.
		/// </summary>
		public static NodesSelection Get(LanguageElement scope, SourceRange range) {
			NodesSelection selection = new NodesSelection();
			selection._Scope = scope;
			selection._Range = range;

			LanguageElementCollection nodes = SourceModelUtils.GetSelectedNodes(scope, range);
			selection._SelectedNodes = nodes;
			LanguageElement[] rootNodes = SourceModelUtils.GetRootNodesInsideRange(scope, range);
			// Rather than being computed lazily, these fields are filled once here; the scope and
			// range are not rechecked if the tree later changes.
			selection._RootNodes = LanguageElementCollection.FromArray(rootNodes);
			selection._CommonParent = SourceModelUtils.GetCommonParent(nodes);
			selection._Expression = GetExpression(rootNodes);

			return selection;
		}

		/// <summary>
		/// Returns a result that indicates whether a specified variable is modified within the selection.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.CodeAnalysis.AssignmentAnalysisResult AnalyseAssignments(BaseVariable local) {
			return AnalyseAssignments(local, true, null);
		}
		
		/// <summary>
		/// Returns a result that indicates whether a specified variable is modified within the selection, considering or not
		/// the code flow breaks, like Return, Continue, Exit For, etc.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.CodeAnalysis.AssignmentAnalysisResult AnalyseAssignments(BaseVariable local, bool considerFlowBreaks) {
			return AnalyseAssignments(local, considerFlowBreaks, null);
		}
		/// <summary>
		/// Returns a result that indicates whether a specified variable is modified within the selection, considering or not
		/// the code flow breaks, like Return, Continue, Exit For, etc. Available ISourceTreeResolver instance may be specified.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.CodeAnalysis.AssignmentAnalysisResult AnalyseAssignments(BaseVariable local, bool considerFlowBreaks, ISourceTreeResolver resolver) {
			if(local == null)
				return DevExpress.CodeRush.StructuralParser.CodeAnalysis.AssignmentAnalysisResult.CanNotBeDetermined;

			DevExpress.CodeRush.StructuralParser.CodeAnalysis.PGSequenceNode analysisNode = this.AnalysisNode;
			if(analysisNode == null)
				return DevExpress.CodeRush.StructuralParser.CodeAnalysis.AssignmentAnalysisResult.CanNotBeDetermined;
					
			ReturnState state;
			return analysisNode.GetDetectionResult(local.Name, considerFlowBreaks, resolver, out state);
		}

		private CodeAnalysis.PGSequenceNode AnalysisNode {
			get {
				// The flow graph is built on first use and cached. It reflects
				// RootNodesAfterSelectionStart at that moment.
				if(_AnalysisNode == null) {
					DevExpress.CodeRush.StructuralParser.CodeAnalysis.PGConstructor constructor = new DevExpress.CodeRush.StructuralParser.CodeAnalysis.PGConstructor();
					System.Collections.ArrayList nodes = new ArrayList(this.RootNodesAfterSelectionStart);
					DevExpress.CodeRush.StructuralParser.CodeAnalysis.PGNodeCollection collection = constructor.GetPGNodeCollectionFromElementNodes(null, nodes);
					_AnalysisNode = collection.GetAnalysisNode();
				}
				return _AnalysisNode;
			}
		}
		
		/// <summary>
		/// Gets the collection of language model elements contained within the selection range.
		/// </summary>
		public LanguageElementCollection SelectedNodes {
			get {
				if (_SelectedNodes == null)
					_SelectedNodes = new LanguageElementCollection();
				return _SelectedNodes;
			}
		}
		/// <summary>
		/// Gets the collection of language model elements with topmost within the selection range nodes.
		/// </summary>
		public LanguageElementCollection RootNodes {
			get {
				if (_RootNodes == null)
					_RootNodes = new LanguageElementCollection();
				return _RootNodes;
			}
		}
		/// <summary>
		/// Gets the collection of language model elements with topmost within the selection range nodes after selection start.
		/// </summary>
		public LanguageElementCollection RootNodesAfterSelectionStart {
			get {
				if (_RootNodesAfterStart == null)
					_RootNodesAfterStart = GetRootNodesAfterSelectionStart();
				return _RootNodesAfterStart;
			}
		}
		/// <summary>
		/// Gets the first common parent shared by elements included within the selection range.
		/// </summary>
		public LanguageElement CommonParent {
			get { return _CommonParent; }
		}
		/// <summary>
		/// Gets the topmost language expression included within the selection range.
		/// </summary>
		public Expression Expression {
			get { return _Expression; }
		}
		/// <summary>
		/// Gets the scope language element within which the selection range resides.
		/// </summary>
		public LanguageElement Scope {
			get { return _Scope; }
		}
		/// <summary>
		/// Gets the selection range within the scope element.
		/// </summary>
		public SourceRange Range {
			get { return _Range; }
		}
		/// <summary>
		/// Gets whether the selection range is located inside a loop.
		/// </summary>
		public bool IsRangeEnclosedInLoop {
			get {
				if (!_IsRangeEnclosedInLoopValid) {
					// The flag is set before the computation, so an exception during the scan
					// leaves the cached false in place.
					_IsRangeEnclosedInLoopValid = true;
					_IsRangeEnclosedInLoop = GetRangeEnclosedInLoop(Scope, Range);
				}
				return _IsRangeEnclosedInLoop;
			}
		}
		/// <summary>
		/// Gets the NodesSelection instance which represents a scope selection range after the current selection.
		/// </summary>
		public NodesSelection SelectionAfter {
			get {
				// A null result is not cached, so an empty remainder is recomputed on every
				// access.
				if (_SelectionAfter == null)
					_SelectionAfter = GetSelectionAfter(Scope, Range);
				return _SelectionAfter;
			}
		}
		/// <summary>
		/// Gets the NodesSelection instance which represents a scope selection range before the current selection.
		/// </summary>
		public NodesSelection SelectionBefore {
			get {
				if (_SelectionBefore == null)
					_SelectionBefore = GetSelectionBefore(Scope, Range);
				return _SelectionBefore;
			}
		}
		/// <summary>
		/// Gets whether the SelectedNodes collection contains a flow break node.
		/// </summary>
		public bool HasReturnFlowBreaks {
			get {
				if (!_HasReturnFlowBreaksValid) {
					_HasReturnFlowBreaksValid = true;
					// This reads the field rather than the property, but Get always sets it, so it
					// is never null here.
					_HasReturnFlowBreaks = CheckReturnFlowBreaks(_SelectedNodes);
				}
				return _HasReturnFlowBreaks;
			}
		}
	}
}
