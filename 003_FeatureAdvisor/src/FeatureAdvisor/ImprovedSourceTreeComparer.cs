/*
 * Finds code differences between an old and a new version of a source file, starting from element
 * pairs that AdvisingHelper builds around the given source points. Each pair is expanded into
 * child node lists. Nodes with a similar counterpart become new pairs. Unmatched nodes become
 * insert or remove differences, unless exactly one is left on each side, in which case those two
 * are also paired. Same-typed pairs are then handed to a lazily created TreeMatching, which must
 * be asked for a distance before its match is read.
 */
using System.Collections.Generic;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;

namespace FeatureAdvisor {
	public class ImprovedSourceTreeComparer  {
		private ErrorList _OldParsingErrors;
		private ErrorList _NewParsingErrors;
		TreeMatching _TreeMatching;
		/// <summary>
		/// Created on first use, so Stop on a comparer that never compared still builds an instance
		/// before stopping it.
		/// </summary>
		internal TreeMatching TreeMatching {
			get {
				if(_TreeMatching == null) {
					_TreeMatching = new TreeMatching();
				}
				return _TreeMatching;
			}
		}
		bool _CheckParsingErrors = true;
		public ImprovedSourceTreeComparer(ErrorList oldErrors, ErrorList newErrors, bool checkParsingErrors) {
			_OldParsingErrors = oldErrors;
			_NewParsingErrors = newErrors;
			_CheckParsingErrors = checkParsingErrors;
		}
		bool ShouldCheckMembersOnly(IElement firstElement, IElement secondElement) {
			if(firstElement.ElementType == LanguageElementType.Namespace && secondElement.ElementType == LanguageElementType.Namespace) {
				return true;
			}
			if(firstElement.ElementType == LanguageElementType.Class && secondElement.ElementType == LanguageElementType.Class) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// A list is rejected when any node has a similar sibling, since a superficial match would
		/// then be ambiguous.
		/// </summary>
		bool IsValidContext(List<LanguageElement> nodes) {
			foreach(LanguageElement node in nodes) {
				if(GetAppropriateNodeSuperficial(node, nodes) != null)
					return false;
			}
			return true;
		}
		bool IsValidContext(List<LanguageElement> firstNodes, List<LanguageElement> secondNodes) {
			return IsValidContext(firstNodes) && IsValidContext(secondNodes);
		}
		/// <summary>
		/// Two differences count as equal when they are the same object, or when their kind, new
		/// element and element are all reference-equal.
		/// </summary>
		bool ContainsDiff(CodeDifferenceCollection diffs, CodeDifference difference) {
			if(diffs == null || difference == null) {
				return false;
			}
			foreach(CodeDifference currentDiff in diffs) {
				if(currentDiff == difference)
					return true;
				if(currentDiff.Difference == difference.Difference && currentDiff.NewElement == difference.NewElement && currentDiff.Element == difference.Element) {
					return true;
				}
			}
			return false;
		}
		void AddDiffs(CodeDifferenceCollection result, CodeDifferenceCollection diffs) {
			foreach(CodeDifference diff in diffs) {
				if(!ContainsDiff(result, diff)) {
					result.Add(diff);
				}
			}
		}
		/// <summary>
		/// The expanded contexts list is shared by every context in the loop. The diffs it yields
		/// can repeat across iterations, which is why they go through AddDiffs. New pairs are
		/// appended to the caller's list only after the loop, so the list is never changed while it
		/// is being enumerated, and pairs it already holds are not added again.
		/// </summary>
		CodeDifferenceCollection CompareContexts(List<ComparingContext> contexts) {
			CodeDifferenceCollection result = new CodeDifferenceCollection();
			List<ComparingContext> expandedContexts = new List<ComparingContext>();
			foreach (ComparingContext context in contexts) {
				List<LanguageElement> firstNodes = null, secondNodes = null;
				AdvisingHelper.ExpandContextIfNeed(context, out firstNodes, out secondNodes);
				if(!IsValidContext(firstNodes, secondNodes))
					continue;
				CodeDifferenceCollection diffs = CompareContexts(firstNodes, secondNodes, expandedContexts);
				if(diffs != null) {
					AddDiffs(result, diffs);
				}
			}
			foreach (ComparingContext context in expandedContexts) {
				if(!AdvisingHelper.ContainsContext(contexts, context)) {
					contexts.Add(context);
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the first node in nodes, other than node itself by reference, that
		/// AdvisingHelper reports as similar, or null if there is none.
		/// </summary>
		IElement GetAppropriateNodeSuperficial(IElement node, IEnumerable nodes) {
			foreach(IElement currentNode in nodes) {
				if (currentNode == node)
					continue;
				if (AdvisingHelper.NodesAreSimilar(node, currentNode))
					return currentNode;
			}
			return null;
		}
		/// <summary>
		/// Matched nodes become contexts instead of results. reversePairs keeps the node from the
		/// first list in the first slot when the lists are scanned the other way round.
		/// </summary>
		List<IElement> GetUnappropriatedSuperficial(IEnumerable sourceNodes, IEnumerable destNodes, List<ComparingContext> contexts, bool reversePairs) {
			List<IElement> result = new List<IElement>();
			foreach (var sourceNode in sourceNodes) {
				var identicalNode = GetAppropriateNodeSuperficial((IElement)sourceNode, destNodes);
				if (identicalNode == null) {
					result.Add((IElement)sourceNode);
					continue;
				}
				if(contexts != null && !AdvisingHelper.ContainsContext(contexts, (IElement)sourceNode, identicalNode)) {
					contexts.Add(reversePairs ? new ComparingContext(identicalNode, (IElement)sourceNode) : new ComparingContext((IElement)sourceNode, identicalNode));
				}
			}
			return result;
		}
		CodeDifferenceCollection CompareContexts(List<LanguageElement> firstNodes, List<LanguageElement> secondNodes, List<ComparingContext> expandedContexts) {
			// newSecondNodes holds first-list nodes with no match in the second list, and
			// newFirstNodes holds the reverse, despite the names.
			List<IElement> newSecondNodes = GetUnappropriatedSuperficial(firstNodes, secondNodes, expandedContexts, false);
			List<IElement> newFirstNodes = GetUnappropriatedSuperficial(secondNodes, firstNodes, expandedContexts, true);
			CodeDifferenceCollection result = new CodeDifferenceCollection();
			// With exactly one leftover on each side, for example a renamed method, the two are
			// paired and compared deeply instead of being reported as an insert and a remove.
			if(newSecondNodes.Count == 1 && newFirstNodes.Count == 1) {
				expandedContexts.Add(new ComparingContext(newSecondNodes[0], newFirstNodes[0]));
			} else {
				foreach(IElement newFirstNode in newSecondNodes) {
					result.Add(new TreeDifference(CodeDifferenceType.Insert, newFirstNode, null));
				}
				foreach(IElement newSecondNode in newFirstNodes) {
					result.Add(new TreeDifference(CodeDifferenceType.Remove, null, newSecondNode));
				}
			}
			// This loop covers every pair gathered so far, including pairs from earlier contexts,
			// so members may be compared more than once.
			foreach(ComparingContext cxt in expandedContexts) {
				if(cxt._FirstNode.ElementType == cxt._SecondNode.ElementType) {
					CompareMembers(cxt._FirstNode, cxt._SecondNode, result);
				}
			}
			return result;
		}
		void CompareMembers(IElement firstNode, IElement secondNode, CodeDifferenceCollection result) {
			// When checking is enabled, an element with parse errors on either side is skipped,
			// because its tree may not reflect the real code.
			if(_CheckParsingErrors && AdvisingHelper.HasErrors(firstNode as LanguageElement, _OldParsingErrors)) {
				return;
			}
			if(_CheckParsingErrors && AdvisingHelper.HasErrors(secondNode as LanguageElement, _NewParsingErrors)) {
				return;
			}
			int distance = TreeMatching.GetDistance(firstNode, secondNode);
			// A zero distance adds nothing, and so does any distance of 0xffff or more. GetMatch
			// reads the result of the GetDistance call just made.
			if(distance > 0 && distance < 0xffff) {
				CodeDifferenceCollection match = TreeMatching.GetMatch();
				if(match != null) {
					result.AddRange(match);
				}
			}
		}
		public CodeDifferenceCollection FindCodeDifferences(SourceFile oldFileNode, SourceFile newFileNode, List<SourcePoint> sourcePoints) {
			IEnumerable<ComparingContext> compTemp;
			return FindCodeDifferences(oldFileNode, newFileNode, sourcePoints, out compTemp);
		}
		/// <summary>
		/// The returned contexts list also holds the pairs that expansion discovered, not only the
		/// initial ones.
		/// </summary>
		public CodeDifferenceCollection FindCodeDifferences(SourceFile oldFileNode, SourceFile newFileNode, List<SourcePoint> sourcePoints, out IEnumerable<ComparingContext> comparingContexts) {
			List<ComparingContext> contexts = AdvisingHelper.GetContextPairs(oldFileNode, newFileNode, sourcePoints);
			CodeDifferenceCollection result = CompareContexts(contexts);
			comparingContexts = contexts;
			return result;
		}
		public void Stop() {
			TreeMatching.Stop();
		}
	}
}
