/*
 * Rewrites leave-style jumps (ILeaveFlowBreak elements) in a method's node tree after they have
 * been collected. ScanForLeaves walks the tree and appends each jump and its label to the parallel
 * lists _DeferredLeaves and _DeferredLeaveTargets. DefferedLeaveProcessing then visits each index:
 * DragNodesIfNeed tries a chain of rewrite handlers, both list slots are cleared, and the label
 * plus any copied statements may be removed. Helpers copy statements after a label to the jump
 * site, test whether a returned variable is modified on a path that does not return it, and
 * reshape if/else blocks and negated conditions. CountOfTargets reads the shared lists, so the
 * clearing order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		/// <summary>
		/// Handles a jump whose target label lies earlier under their common ancestor: the jump
		/// becomes a CorrectGoto and the label a CorrectLabel, each at its recorded index, and
		/// shouldReturn and canRemove are set so the caller tries no other handler. Every path
		/// returns false; a LeaveContinue is left for ProcessLeaveContinue.
		/// </summary>
		bool ProcessCorrectLeaveGoto(LeaveCleanupArgs args, out bool canRemove, out LanguageElement lastElement, out bool shouldReturn) {
			shouldReturn = false;
			canRemove = false;

			lastElement = null;

			if(args.LeaveGoto is LeaveContinue) return false;

			int commonRootIndex;

			Dictionary<LanguageElement, List<LanguageElement>> commonRootDifferencesParents;

			// The dictionary is read below as each element's ancestor list indexed by depth, and
			// commonRootIndex as the depth of the common root in those lists.
			var commonRoot = FindCommonRoot(args.FictiveMethod, new List<LanguageElement>() { args.LeaveGoto as LanguageElement, args.LeaveTarget }, out commonRootDifferencesParents, out commonRootIndex);

			if(commonRoot == null)
				return false;

			var leaveTargetParents = commonRootDifferencesParents[args.LeaveTarget];
			var leaveGotoParents = commonRootDifferencesParents[args.LeaveGoto as LanguageElement];

			// Moving one level below the common root makes the lookups below pick the child of the
			// common root that holds each element; when a list is too short the element itself is
			// that child. For example, depth 2 becomes 3, and a target list of 3 entries falls
			// back to the target.
			commonRootIndex += 1;

			int targetIndex = leaveTargetParents != null ? commonRoot.Nodes.IndexOf(commonRootIndex < leaveTargetParents.Count ? leaveTargetParents[commonRootIndex] : args.LeaveTarget) : -1;
			int gotoIndex = leaveGotoParents != null ? commonRoot.Nodes.IndexOf(commonRootIndex < leaveGotoParents.Count ? leaveGotoParents[commonRootIndex] : args.LeaveGoto as LanguageElement) : -1;

			// An index is -1 when the ancestor list is null or the chosen child is not a direct
			// node of the common root.
			if(targetIndex < 0 || gotoIndex < 0)
				return false;

			// The target's branch comes first, so this is a backward jump.
			if(targetIndex < gotoIndex) {
				lastElement = new CorrectGoto() { Label = args.LeaveGoto.Label };

				// Removing before inserting at LeaveIndex puts the goto into the slot the jump
				// occupied; the label is swapped the same way.
				SafeRemoveNode(args.LeaveParent, args.LeaveGoto, args.LeaveParentNodes);

				args.LeaveParent.InsertNode(args.LeaveIndex, lastElement);

				var label = new CorrectLabel() { Name = args.LeaveTarget.Name };

				SafeRemoveNode(args.TargetParent, args.LeaveTarget, args.TargetParentNodes);

				args.TargetParent.InsertNode(args.TargetIndex, label);

				shouldReturn = true;
				canRemove = true;
			}

			return false;
		}

		/// <summary>
		/// Runs the handlers in a fixed order and stops at the first that sets shouldReturn,
		/// returning its result; the out values are those of the last handler run, and when none
		/// claims the entry the result is false.
		/// </summary>
		bool DragNodesIfNeed(Method fictiveMethod, int defferedIndex, out bool canRemove, out LanguageElement lastElement) {
			canRemove = false;

			lastElement = null;

			LeaveCleanupArgs args = GetLeaveCleanupArgs(defferedIndex, fictiveMethod);

			bool shouldReturn = false;

			bool result = ProcessCorrectLeaveGoto(args, out canRemove, out lastElement, out shouldReturn);

			if(shouldReturn) return result;

			result = ProcessTargetToReturn(args, out canRemove, out lastElement, out shouldReturn);

			if(shouldReturn) return result;

			result = ProcessTargetToLeaveFlowBreak(args, out canRemove, out lastElement, out shouldReturn);

			if(shouldReturn) return result;

			result = ProcessEndingLeaveFlowBreak(args, out canRemove, out lastElement, out shouldReturn);

			if(shouldReturn) return result;

			result = ProcessLeaveContinue(args, out canRemove, out lastElement, out shouldReturn);

			if(shouldReturn) return result;

			return false;
		}

		/// <summary>
		/// Top-level elements have no parent, so they are taken out of the supplied list instead.
		/// </summary>
		void SafeRemoveNode(LanguageElement parent, object element, NodeList nodes) {
			if(parent != null)
				parent.RemoveNode((LanguageElement)element);
			else
				nodes.Remove(element);
		}

		/// <summary>
		/// True only when exactly one recorded jump still points at the label and the last moved
		/// element is not the EndOfMethod label, which ReplaceLeaveByNodes turns into a Return.
		/// </summary>
		bool CanRemoveDraggedNodes(Label leaveTarget, LanguageElement lastElement) {
			return CountOfTargets(leaveTarget) == 1 && (lastElement == null || lastElement.Name != "EndOfMethod");
		}

		/// <summary>
		/// A missing or bare return can be removed; a returned expression whose declaration cannot
		/// be resolved is kept; otherwise removal needs no path that assigns the returned variable
		/// without returning it.
		/// </summary>
		bool CanRemoveReturn(Return returnStatement, NodeList allNodes) {
			if(returnStatement == null || returnStatement.Expression == null) return true;

			var retDeclaration = Cache.GetDeclaration(returnStatement.Expression);

			if(retDeclaration == null)
				return false;

			bool wasReturn = false;

			return !WasUnreturnedModification(retDeclaration, allNodes, returnStatement, out wasReturn);
		}

		/// <summary>
		/// Scans the list in order and ORs the modification flags of each node. An If directly
		/// followed by an Else, and a Switch, are judged branch by branch, so a branch that ends in
		/// a return hides its own modification.
		/// </summary>
		bool WasUnreturnedModification(object returnDeclaration, NodeList nodes, Return returnStatement, out bool wasReturn) {
			bool result = false;
			wasReturn = false; ;

			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i] as LanguageElement;

				if(node is Return && node != returnStatement) {
					Return ret = (Return)node;

					// Another Return of the same declaration resets result to false, so
					// modifications seen earlier in this list count as returned.
					if(returnDeclaration == Cache.GetDeclaration(ret.Expression)) {
						result = false;
						wasReturn = true;
						continue;
					}
				}

				bool modifiedInDetails = false, wasReturnInDetails = false, modifiedWithReturns = false;

				if(node is If && (i + 1) < nodes.Count && nodes[i + 1] is Else)
					result |= WasUnreturnedModificationInIfElse(i, returnDeclaration, nodes, returnStatement, out modifiedInDetails, out modifiedWithReturns, out wasReturn);
				else if(node is Switch)
					result |= WasUnreturnedModificationInSwitch(i, returnDeclaration, nodes, returnStatement, out modifiedInDetails, out modifiedWithReturns, out wasReturn);
				else
					result |= WasUnreturnedModification(returnDeclaration, node, returnStatement, out modifiedInDetails, out modifiedWithReturns, out wasReturnInDetails);
			}

			return result;
		}

		/// <summary>
		/// Reports a modification when any Case modifies the declaration; wasReturn is true only
		/// when every Case reports a return, and a switch with no Case nodes leaves it true.
		/// </summary>
		bool WasUnreturnedModificationInSwitch(int i, object returnDeclaration, NodeList nodes, Return returnStatement, out bool modifiedInDetails, out bool modifiedInNodes, out bool wasReturn) {
			modifiedInDetails = modifiedInNodes = wasReturn = false;

			bool allBranchesBroken = true;
			bool modifiedInSwitch = false;

			LanguageElement switchElement = nodes[i] as LanguageElement;

			if(switchElement is Switch) {
				for(int j = 0; j < switchElement.NodeCount; j++) {
					Case caseElement = switchElement.Nodes[j] as Case;

					if(caseElement != null) {
						bool wasReturnInCase = false, modifiedInCaseDetails = false, modifiedInCaseNodes = false;

						bool modifiedInCase = WasUnreturnedModification(returnDeclaration, caseElement, returnStatement, out modifiedInCaseDetails, out modifiedInCaseNodes, out wasReturnInCase);

						allBranchesBroken &= wasReturnInCase;

						modifiedInSwitch |= modifiedInCase;
					}
				}
			}

			wasReturn = allBranchesBroken;

			return modifiedInSwitch;
		}

		/// <summary>
		/// When both branches return, nothing counts as modified and wasReturn is true; otherwise a
		/// branch that returns adds no modification and the other adds its flags.
		/// </summary>
		bool WasUnreturnedModificationInIfElse(int i, object returnDeclaration, NodeList nodes, Return returnStatement, out bool modifiedInDetails, out bool modifiedInNodes, out bool wasReturn) {
			wasReturn = false;
			modifiedInDetails = modifiedInNodes = false;

			bool wasReturnInElse = false;
			bool modifiedInIfElse = false;

			LanguageElement ifElement = nodes[i] as LanguageElement;

			if(ifElement is If && (i + 1) < nodes.Count) {
				Else elseElement = nodes[i + 1] as Else;

				if(elseElement != null) {
					bool modifiedInIfDetails = false, modifiedInIfNodes = false, wasReturnInIf = false;

					bool modifiedInIf = WasUnreturnedModification(returnDeclaration, ifElement, returnStatement, out modifiedInIfDetails, out modifiedInIfNodes, out wasReturnInIf);
					bool modifiedInElse = WasUnreturnedModification(returnDeclaration, elseElement, returnStatement, out modifiedInDetails, out modifiedInNodes, out wasReturnInElse);

					if(wasReturnInIf & wasReturnInElse) {
						modifiedInIfElse = false;
						wasReturn = true;
					} else {
						modifiedInIf = wasReturnInIf ? false : modifiedInIfNodes;
						modifiedInElse = wasReturnInElse ? false : modifiedInElse;

						modifiedInIfElse |= modifiedInIf | modifiedInElse;
					}
				}
			}

			return modifiedInIfElse;
		}

		/// <summary>
		/// Writes through assignment, assignment expression, increment, decrement or a ref/out
		/// argument to the declaration count at once; any other node is judged by scanning its
		/// DetailNodes and then its Nodes, and wasReturn ends up as the Nodes scan's value.
		/// </summary>
		bool WasUnreturnedModification(object returnDeclaration, LanguageElement node, Return returnStatement, out bool modifiedInDetails, out bool modifiedInNodes, out bool wasReturn) {
			wasReturn = false;
			modifiedInDetails = modifiedInNodes = false;

			// Declarations are compared by reference, so two lookups must yield the same object to
			// match.
			if(node is Assignment && Cache.GetDeclaration(((Assignment)node).LeftSide) == returnDeclaration)
				return true;

			if(node is AssignmentExpression && Cache.GetDeclaration(((AssignmentExpression)node).LeftSide) == returnDeclaration)
				return true;

			if(node is UnaryDecrement && Cache.GetDeclaration(((UnaryDecrement)node).Expression) == returnDeclaration)
				return true;

			if(node is UnaryIncrement && Cache.GetDeclaration(((UnaryIncrement)node).Expression) == returnDeclaration)
				return true;

			var elementReference = node as ElementReferenceExpression;

			if(elementReference != null) {
				if(elementReference.InsideRefArgumentDirection || elementReference.InsideOutArgumentDirection) {
					if(Cache.GetDeclaration(elementReference) == returnDeclaration)
						return true;
				}
			}

			modifiedInDetails = WasUnreturnedModification(returnDeclaration, node.DetailNodes, returnStatement, out wasReturn);
			modifiedInNodes = WasUnreturnedModification(returnDeclaration, node.Nodes, returnStatement, out wasReturn);

			return modifiedInDetails | modifiedInNodes;
		}

		/// <summary>
		/// Climbs from the jump's parent and, at each level, looks at the siblings after the
		/// current subtree, skipping fake nodes, remarks and blank lines. The first real sibling
		/// decides: a label named like the jump's label gives true, anything else false. An empty
		/// tail moves one level up. At the target's parent only siblings before the target are
		/// checked, and reaching the target gives true.
		/// </summary>
		bool IsSeparatedOnlyByHandlingStatements(ILeaveFlowBreak leaveGoto, Label leaveTarget, NodeList allNodes) {
			var parent = ((LanguageElement)leaveGoto).Parent;
			var targetParent = leaveTarget.Parent;

			LanguageElement currentSub = parent;
			LanguageElement currentParent = parent != null ? parent.Parent : null;

			while(true) {
				// A null parent means the top level, whose nodes are allNodes.
				NodeList childNodes = currentParent != null ? currentParent.Nodes : allNodes;

				int index = childNodes.IndexOf(currentSub);

				if(currentParent == targetParent) {
					int targetIndex = childNodes.IndexOf(leaveTarget);

					if(targetIndex < 0) return false;

					for(int i = index + 1; i < targetIndex; i++) {
						LanguageElement element = childNodes[i] as LanguageElement;

						if(element.IsFakeNode || element.ElementType == LanguageElementType.Remark || element.ElementType == LanguageElementType.BlankLine)
							continue;

						if(element is Label && ((Label)element).Name == leaveGoto.Label) return true;

						return false;
					}

					return true;
				}

				for(int i = index + 1; i < childNodes.Count; i++) {
					LanguageElement element = childNodes[i] as LanguageElement;

					if(element.IsFakeNode || element.ElementType == LanguageElementType.Remark || element.ElementType == LanguageElementType.BlankLine)
						continue;

					if(element is Label && ((Label)element).Name == leaveGoto.Label) return true;

					return false;
				}

				// The top level has been checked without a match, so the climb ends with false.
				if(currentParent == null) break;

				currentSub = currentParent;
				currentParent = currentParent.Parent;
			}

			return false;
		}

		/// <summary>
		/// Copies, in order, the statements after the target label to the jump's position until it
		/// meets another recorded target, a clone that breaks flow, or the list end; an EndOfMethod
		/// label is copied as a new Return. It then removes the jump and returns the last source
		/// element used (the original, not the clone), or null when nothing was copied. For a
		/// target at index 4 in a list of 7, nodes 5 and 6 are copied unless one stops the loop.
		/// </summary>
		LanguageElement ReplaceLeaveByNodes(ILeaveFlowBreak leaveGoto, NodeList leaveParentNodes, LanguageElement leaveTarget, NodeList targetParentNodes) {
			int targetIndex = targetParentNodes.IndexOf(leaveTarget) + 1;
			int targetNodesCount = targetParentNodes.Count;

			int leaveIndex = leaveParentNodes.IndexOf(leaveGoto);
			int targetCurrentIndex = targetIndex;
			LanguageElement lastInsertedElement = null;

			LanguageElement leaveGotoParent = ((LanguageElement)leaveGoto).Parent;

			for(int i = targetIndex; i < targetNodesCount; i++) {
				LanguageElement element = targetParentNodes[targetCurrentIndex] as LanguageElement;

				if(_DeferredLeaveTargets.Contains(element)) break;

				Label label = element as Label;

				LanguageElement elementClone;

				if(label != null && label.Name == "EndOfMethod") {
					elementClone = new Return();
					lastInsertedElement = label;
				} else
					elementClone = SmartClone(lastInsertedElement = element);

				// Each clone goes at leaveIndex, which then grows, so clones keep their order and
				// the jump is pushed past them until it is removed after the loop.
				if(leaveGotoParent != null)
					leaveGotoParent.InsertNode(leaveIndex, elementClone);
				else
					leaveParentNodes.Insert(leaveIndex, elementClone);

				if(OptimizeHelper.IsFlowBreakNode(elementClone)) break;

				targetCurrentIndex++;
				leaveIndex++;
			}

			SafeRemoveNode(leaveGotoParent, leaveGoto, leaveParentNodes);

			return lastInsertedElement;
		}

		/// <summary>
		/// Walks back from the node before the target: plain labels and Return statements are
		/// passed over, while an exception-block label or any other flow break gives false. The
		/// first remaining statement decides: an assignment to retDeclaration gives true, anything
		/// else false.
		/// </summary>
		bool IsAssignmentForReturnBeforeTarget(NodeList targetParentNodes, LanguageElement target, object retDeclaration) {
			int targetIndex = targetParentNodes.IndexOf(target);

			if(targetIndex < 0 && targetIndex < 1) return false;

			for(int i = targetIndex - 1; i >= 0; i--) {
				LanguageElement element = targetParentNodes[i] as LanguageElement;

				if(element.ElementType == LanguageElementType.Label) {
					if(element is ExceptionBlockLabel)
						return false;
				} else if(element is FlowBreak) {
					if(element.ElementType != LanguageElementType.Return)
						return false;
				} else {
					if(element.ElementType != LanguageElementType.Assignment || retDeclaration != _Cache.GetDeclaration(((Assignment)element).LeftSide))
						break;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Entries are handled by index, and both slots are set to null once handled so
		/// CountOfTargets counts only jumps still pending. After a rewrite that reports a last
		/// element, the label and the moved statements up to that element are removed, but only if
		/// canRemove holds and no pending jump still uses the label; otherwise canRemove alone
		/// removes just the label.
		/// </summary>
		void DefferedLeaveProcessing(Method fictiveMethod) {
			NodeList nodes = fictiveMethod.Nodes;

			for(int i = 0; i < _DeferredLeaves.Count; i++) {
				bool canRemove = false;
				LanguageElement lastElement = null;

				bool modified = DragNodesIfNeed(fictiveMethod, i, out canRemove, out lastElement);

				// The target is read before its slot is cleared, since the removal below needs it.
				LanguageElement leaveTarget = _DeferredLeaveTargets[i];

				_DeferredLeaves[i] = null;
				_DeferredLeaveTargets[i] = null;

				if(modified && lastElement != null) {
					if(canRemove && CountOfTargets(leaveTarget as Label) == 0) {
						// The last element is looked up among the target's siblings; if it is not
						// there the index is -1 and RemoveDraggedNodes removes nothing.
						int lastNodeIndex = (leaveTarget.Parent != null ? leaveTarget.Parent.Nodes : nodes).IndexOf(lastElement);

						RemoveDraggedNodes(leaveTarget, lastNodeIndex, nodes);
					}
				} else if(canRemove) {
					SafeRemoveNode(leaveTarget.Parent, leaveTarget, nodes);
				}
			}
		}

		/// <summary>
		/// Removes the inclusive range from the target to lastIndex, back to front so earlier
		/// indexes stay valid, with lastIndex clamped to the list end. With the target at 3,
		/// lastIndex 9 and 6 nodes, lastIndex becomes 5 and nodes 5, 4 and 3 go; a lastIndex below
		/// the target removes nothing.
		/// </summary>
		void RemoveDraggedNodes(LanguageElement target, int lastIndex, NodeList allNodes) {
			NodeList childNodes = target.Parent != null ? target.Parent.Nodes : allNodes;

			int targetIndex = childNodes.IndexOf(target);

			if(targetIndex < 0 || lastIndex < 0) return;

			lastIndex = lastIndex < childNodes.Count ? lastIndex : childNodes.Count - 1;

			for(int i = lastIndex; i >= targetIndex; i--)
				childNodes.RemoveAt(i);
		}

		/// <summary>
		/// Counts by reference; cleared slots hold null and never match a real label.
		/// </summary>
		int CountOfTargets(Label target) {
			int count = 0;

			foreach(LanguageElement element in _DeferredLeaveTargets)
				if(element == target) count++;

			return count;
		}

		/// <summary>
		/// Depth-first walk: an element with children is searched inside and never recorded itself,
		/// so only childless ILeaveFlowBreak nodes are collected. The target is sought in the whole
		/// tree and may be null; both lists are appended together so their indexes stay aligned.
		/// </summary>
		void ScanForLeaves(LanguageElement root, NodeList allNodes) {
			NodeList nodes = root != null ? root.Nodes : allNodes;

			if(nodes == null) return;

			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement element = nodes[i] as LanguageElement;

				if(element == null) continue;

				if(element.NodeCount > 0) {
					ScanForLeaves(element, allNodes);
					continue;
				}

				ILeaveFlowBreak leaveGoto = element as ILeaveFlowBreak;

				if(leaveGoto != null) {
					var leaveTarget = FindLeaveTarget(leaveGoto, allNodes);

					_DeferredLeaves.Add(leaveGoto);
					_DeferredLeaveTargets.Add(leaveTarget);
				}
			}
		}

		/// <summary>
		/// Depth-first search returning the first label whose name equals the jump's label; an
		/// element with children is searched inside rather than tested itself.
		/// </summary>
		Label FindLeaveTarget(ILeaveFlowBreak leaveGoto, NodeList nodes) {
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement element = nodes[i] as LanguageElement;

				Label target = element.NodeCount > 0 ? FindLeaveTarget(leaveGoto, element.Nodes) : element as Label;

				if(target != null && target.Name == leaveGoto.Label)
					return target;
			}

			return null;
		}

		/// <summary>
		/// Same rewrite with the flag from the two-argument overload ignored.
		/// </summary>
		LanguageElementCollection ReverseIfElseBlocks(NodeList nodes) {
			bool result;
			return ReverseIfElseBlocks(nodes, out result);
		}

		/// <summary>
		/// Acts only when the condition is a LogicalInversion or a != comparison, else it returns
		/// an empty collection. The new If takes the reversed condition and the else body; the old
		/// If body becomes a new Else unless it is empty. Both bodies are first passed through
		/// ReverseIfElseBlocks.
		/// </summary>
		LanguageElementCollection GetReversedIfElse(If ifStatement, Else elseStatement) {
			LanguageElementCollection result = new LanguageElementCollection();

			if(ifStatement == null || elseStatement == null) return result;

			var condition = ifStatement.Condition as Expression;

			if(condition == null) return result;

			if(!(condition is LogicalInversion)) {
				var relational = condition as RelationalOperation;

				if(relational == null || relational.RelationalOperator != RelationalOperator.ValueInequality)
					return result;
			}

			If newIfElement = new If();

			newIfElement.Condition = OptimizeHelper.ReverseCondition(condition, OptimizeHelper.Processor);

			foreach(LanguageElement element in ReverseIfElseBlocks(elseStatement.Nodes))
				newIfElement.AddNode(element);

			result.Add(newIfElement);

			if(ifStatement.Nodes == null || ifStatement.Nodes.Count == 0) {
				return result;
			}

			Else newElseElement = new Else();

			foreach(LanguageElement element in ReverseIfElseBlocks(ifStatement.Nodes))
				newElseElement.AddNode(element);

			result.Add(newElseElement);

			return result;
		}

		/// <summary>
		/// Keeps the If, with its body replaced when OptimizeIfElseBlocks yields a result, and
		/// lifts the else statements after it. Missing input gives null, unlike the empty
		/// collections of the sibling methods; a null result for the else body leaves its
		/// statements out.
		/// </summary>
		LanguageElementCollection RemoveElseBlock(If ifStatement, Else elseStatement) {
			LanguageElementCollection result = new LanguageElementCollection();

			if(ifStatement == null || elseStatement == null) return null;

			result.Add(ifStatement);

			LanguageElementCollection optimized = OptimizeIfElseBlocks(ifStatement.Nodes);

			if(optimized != null) {
				ifStatement.RemoveAllNodes();
				ifStatement.AddNodes(optimized);
			}

			optimized = OptimizeIfElseBlocks(elseStatement.Nodes);

			if(optimized == null) return result;

			foreach(LanguageElement element in optimized)
				result.Add(element);

			return result;
		}

		/// <summary>
		/// Moves the else body under a new If with the reversed condition and appends the optimized
		/// If body after it; an empty else gives an empty collection.
		/// </summary>
		LanguageElementCollection RemoveIfBlock(If ifStatement, Else elseStatement) {
			LanguageElementCollection result = new LanguageElementCollection();

			if(ifStatement == null || elseStatement == null || elseStatement.NodeCount < 1) return result;

			If newIfStatement = new If();

			newIfStatement.Condition = OptimizeHelper.ReverseCondition(ifStatement.Condition as Expression, OptimizeHelper.Processor);

			// All statements of the else move under the new if; the if body follows as
			// plain statements.
			foreach(LanguageElement newIfElementNode in elseStatement.Nodes.OfType<LanguageElement>().ToList())
				newIfStatement.AddNode(newIfElementNode);

			result.Add(newIfStatement);

			LanguageElementCollection optimized = OptimizeIfElseBlocks(ifStatement.Nodes);

			if(optimized == null) return result;

			foreach(LanguageElement element in optimized)
				result.Add(element);

			return result;
		}

		/// <summary>
		/// True when either runtime type has no priority entry, or when the first type's priority
		/// number is lower than the second's; types are matched exactly, not by base class.
		/// </summary>
		bool IsPriorFlowBreackNode(LanguageElement firstElement, LanguageElement secondElement) {
			Type firstType = ((object)firstElement).GetType();
			Type secondType = ((object)secondElement).GetType();

			return !_FlowBreakPriorities.ContainsKey(firstType) || !_FlowBreakPriorities.ContainsKey(secondType) || _FlowBreakPriorities[firstType] < _FlowBreakPriorities[secondType];
		}

		/// <summary>
		/// Rewrites logical operations in place through both sides. A negation whose operand is
		/// another negation or a relational comparison is replaced by ReverseCondition of that
		/// operand, so !(a == b) is handed over as a == b; other negations and expressions come
		/// back unchanged.
		/// </summary>
		Expression RemoveRedundantInversions(LanguageElement expression) {
			if(expression == null) return null;

			if(expression.ElementType == LanguageElementType.LogicalOperation) {
				LogicalOperation logicalOperation = (LogicalOperation)expression;

				logicalOperation.LeftSide = RemoveRedundantInversions(logicalOperation.LeftSide);
				logicalOperation.RightSide = RemoveRedundantInversions(logicalOperation.RightSide);

				return logicalOperation;
			}

			if(expression.ElementType == LanguageElementType.Inversion) {
				Expression invertedExpression = ((LogicalInversion)expression).Expression;

				if(invertedExpression.ElementType == LanguageElementType.Inversion || invertedExpression.ElementType == LanguageElementType.RelationalOperation)
					return OptimizeHelper.ReverseCondition(((LogicalInversion)expression).Expression, OptimizeHelper.Processor);
			}

			return expression as Expression;
		}
	}
}
