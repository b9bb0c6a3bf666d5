using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		/// <summary>
		/// Depth-first search that returns the name of the first ElementReferenceExpression found,
		/// checking Nodes before DetailNodes; children that are not expressions arrive here as null
		/// and end that branch.
		/// </summary>
		string ExtractTmpVarName(Expression expression) {
			if(expression == null)
				return null;
			{
				ElementReferenceExpression t = expression as ElementReferenceExpression;
				if(t != null)
					return t.Name;
			}
			string s = null;
			foreach(LanguageElement element in expression.Nodes) {
				if((s = ExtractTmpVarName(element as Expression)) != null)
					return s;
			}
			foreach(LanguageElement element in expression.DetailNodes) {
				if((s = ExtractTmpVarName(element as Expression)) != null)
					return s;
			}
			return null;
		}
		/// <summary>
		/// Depth-first search for the first assignment whose left side is named tmpVarName,
		/// returning its right side; for example, in a condition containing (tmp = a + b) it yields
		/// a + b.
		/// </summary>
		Expression ExtractRightSideFromIfCondition(Expression expression, string tmpVarName) {
			if(expression == null || string.IsNullOrEmpty(tmpVarName))
				return null;
			if(((LanguageElement)expression).ElementType == LanguageElementType.AssignmentExpression) {
				AssignmentExpression exp = (AssignmentExpression)expression;
				if(exp.LeftSide.Name == tmpVarName) {
					return exp.RightSide;
				}
			}
			Expression result = null;
			foreach(LanguageElement element in expression.Nodes) {
				if((result = ExtractRightSideFromIfCondition(element as Expression, tmpVarName)) != null)
					return result;
			}
			foreach(LanguageElement element in expression.DetailNodes) {
				if((result = ExtractRightSideFromIfCondition(element as Expression, tmpVarName)) != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Builds each element's root-first parent chain and returns the deepest ancestor shared by
		/// all chains, with commonRootIndex set to its depth. Elements not under fictiveRoot are
		/// ignored. For chains [M, A, B] and [M, A, C], index 1 (A) is the last shared entry, so A
		/// is returned with index 1. If the chains never diverge within maxParentsCount levels, the
		/// result is null, although commonRootIndex still holds the last matching depth.
		/// </summary>
		LanguageElement FindCommonRoot(Method fictiveRoot, List<LanguageElement> elements, out Dictionary<LanguageElement, List<LanguageElement>> parents, out int commonRootIndex) {
			parents = new Dictionary<LanguageElement, List<LanguageElement>>();
			commonRootIndex = -1;
			int maxParentsCount = 0;
			foreach(LanguageElement element in elements) {
				List<LanguageElement> tempParents = GetParents(element);
				if(tempParents == null || tempParents.Count <= 0 || tempParents[0] != fictiveRoot)
					continue;
				// The same element listed twice yields the same chain, so this skips it and Add
				// does not throw on the repeated key.
				if(parents.ContainsKey(element) &&
					parents[element].Count == tempParents.Count &&
					parents[element][tempParents.Count - 1] == tempParents[tempParents.Count - 1])
				   continue;
				parents.Add(element, tempParents);
				maxParentsCount = Math.Max(maxParentsCount, tempParents.Count);
			}
			commonRootIndex = 0;
			LanguageElement commonRoot;
			// Index 0 must match across all chains; with no usable elements this succeeds with a
			// null root, and the loop below then does not run.
			if(!IsCommonParent(parents, commonRootIndex, out commonRoot))
				return null;
			for(int i = 1; i < maxParentsCount; i++) {
				LanguageElement tCommonRoot;
				// A chain that is shorter than the index counts as a divergence, so [M] against
				// [M, A, B] returns M.
				if(!IsCommonParent(parents, i, out tCommonRoot))
					return commonRoot;
				commonRootIndex = i;
				commonRoot = tCommonRoot;
			}
			return null;
		}
		/// <summary>
		/// Succeeds only when every chain has an entry at index and all those entries are the same
		/// element; commonRoot is then that element, and on failure it is null.
		/// </summary>
		bool IsCommonParent(Dictionary<LanguageElement, List<LanguageElement>> parents, int index, out LanguageElement commonRoot) {
			commonRoot = null;
			bool result = true;
			LanguageElement tCommonRoot = null;
			foreach(KeyValuePair<LanguageElement, List<LanguageElement>> pair in parents) {
				List<LanguageElement> currentParents = pair.Value;
				commonRoot = index < currentParents.Count ? currentParents[index] : null;
				if(commonRoot == null)
					return false;
				if(tCommonRoot == null) {
					tCommonRoot = commonRoot;
				}
				if(!(result &= tCommonRoot == commonRoot)) {
					commonRoot = null;
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Inserting at position 0 puts the outermost ancestor first and the immediate parent last;
		/// an element without a parent gives an empty list.
		/// </summary>
		List<LanguageElement> GetParents(LanguageElement element) {
			List<LanguageElement> parents = new List<LanguageElement>();
			for(LanguageElement parent = element.Parent; parent != null; parent = parent.Parent) {
				parents.Insert(0, parent);
			}
			return parents;
		}
		void PrepareUnoptimizedNodes(LanguageElementCollection nodes) {
			// Gotos are rewritten first, so the inline search below sees the returns that replace
			// them.
			ReplaceGotosByFlowBreakIfNeed(nodes);
			Dictionary<Assignment, ElementReferenceExpression> assignmentsForInline = FindAssignmentsForInline(nodes);
			InlineTemporaryAssignments(assignmentsForInline, nodes);
		}
		/// <summary>
		/// Each pair is an assignment and the single reference that will receive its value. When
		/// the reference is wrapped in a logical inversion, the whole inversion is replaced by the
		/// reversed condition, so `f = a &lt; b; if (!f)` becomes a reversed form of `a &lt; b`.
		/// The assignment statement is then removed from the list.
		/// </summary>
		void InlineTemporaryAssignments(Dictionary<Assignment, ElementReferenceExpression> assignmentsForInline, LanguageElementCollection nodes) {
			foreach(KeyValuePair<Assignment, ElementReferenceExpression> info in assignmentsForInline) {
				Expression expression = info.Key.Expression;
				Expression referenceForReplace = info.Value;
				LanguageElement parent = referenceForReplace.Parent;
				if(parent is LogicalInversion) {
					expression = OptimizeHelper.ReverseCondition(expression, OptimizeHelper.Processor);
					referenceForReplace = (LogicalInversion)parent;
					parent = parent.Parent;
				}
				parent.ReplaceDetailNode(referenceForReplace, expression);
				nodes.Remove(info.Key);
			}
		}
		Dictionary<Assignment, ElementReferenceExpression> FindAssignmentsForInline(LanguageElementCollection nodes) {
			Dictionary<Assignment, ElementReferenceExpression> assignmentsForInline = new Dictionary<Assignment, ElementReferenceExpression>();
			for(int i = 0; i < Variables.Count; i++) {
				CheckVarForConditionFlagOrTempResult(Variables[i], assignmentsForInline, nodes);
			}
			return assignmentsForInline;
		}
		void CheckVarForConditionFlagOrTempResult(Variable variable, Dictionary<Assignment, ElementReferenceExpression> assignmentsForInline, LanguageElementCollection nodes) {
			if(variable is PinnedVariable || variable is InitializedUnusedVariable)
				return;
			Dictionary<LanguageElement, ElementReferenceExpression> assignmentForLeftSideRef = new Dictionary<LanguageElement, ElementReferenceExpression>();
			ExpressionList allReferences = _Cache.GetReferences(variable);
			bool varForCondition = true;
			bool varForAssignment = true;
			for(int i = 0; i < allReferences.Count; i++) {
				ReferenceExpressionBase reference = allReferences[i];
				// References not directly under an Assignment, such as uses in other expressions,
				// are skipped here and judged later by AllRefsWillBeInlined.
				Assignment assignment = reference.Parent as Assignment;
				if(assignment == null)
					continue;
				// A read of the variable as an assignment's value rules out both roles.
				if(assignment.LeftSide != reference) {
					varForCondition = varForAssignment = false;
					break;
				}
				int assignmentIndex = nodes.IndexOf(assignment);
				ElementReferenceExpression refForInline = null;
				bool needSkipAssignment = false;
				if(varForCondition) {
					bool isConditionFlag = IsConditionFlag(assignmentIndex, reference, nodes, out refForInline, out needSkipAssignment);
					if(!needSkipAssignment) {
						varForCondition &= isConditionFlag;
						if(varForCondition) {
							assignmentForLeftSideRef.Add(assignment, refForInline);
						}
					}
				}
				bool isTempAssignment = false;
				if(!varForCondition && varForAssignment) {
					isTempAssignment = IsTempResult(assignmentIndex, reference, nodes, out refForInline, out needSkipAssignment);
				}
				if(needSkipAssignment) {
					return;
				}
				varForAssignment = (!varForCondition && varForAssignment) && isTempAssignment;
				if(varForAssignment) {
					assignmentForLeftSideRef.Add(assignment, refForInline);
				}
			}
			if(varForCondition || varForAssignment) {
				// Every other reference inside the list must be one being inlined, so with `v = v
				// + 1` the read on the right blocks inlining.
				if(!AllRefsWillBeInlined(allReferences, assignmentForLeftSideRef, nodes, true)) {
					return;
				}
				foreach(var info in assignmentForLeftSideRef) {
					assignmentsForInline.Add(info.Key as Assignment, info.Value);
				}
			}
		}
		/// <summary>
		/// In left-side mode a reference counts as covered only if it is an assignment's left side
		/// or the chosen inline reference; otherwise it is covered if it lies within the key or is
		/// the value. An uncovered reference lying inside any top-level node makes the result
		/// false, while references outside the list are ignored.
		/// </summary>
		bool AllRefsWillBeInlined(ExpressionList allReferences, Dictionary<LanguageElement, ElementReferenceExpression> refsForInline, LanguageElementCollection nodes, bool onlyInLeftSide) {
			foreach(Expression reference in allReferences) {
				bool isRefForInline = false;
				foreach(var info in refsForInline) {
					if(onlyInLeftSide && info.Key is Assignment) {
						bool areEqual = ((Assignment)info.Key).LeftSide == reference || info.Value == reference;
						if(isRefForInline = areEqual) break;
						continue;
					}
					else {
						bool areEqual = reference.IsParentedBy(info.Key) || info.Value == reference;
						if(isRefForInline = areEqual) break;
					}
				}
				if(isRefForInline)
					continue;
				foreach(LanguageElement child in (NodeList)nodes) {
					if(reference.IsParentedBy(child)) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// An assignment index of -1, meaning a nested assignment, or a last-position assignment is
		/// never a flag. A goto right after the assignment is not a flag either; if its target lies
		/// before it in the list, mustBeSkipped is set.
		/// </summary>
		bool IsConditionFlag(int assignmentIndex, ReferenceExpressionBase reference, LanguageElementCollection nodes, out ElementReferenceExpression refForInline, out bool mustBeSkipped) {
			mustBeSkipped = false;
			refForInline = null;
			if(assignmentIndex < 0 || assignmentIndex + 1 >= nodes.Count)
				return false;
			If ifCondition = nodes[assignmentIndex + 1] as If;
			if(ifCondition == null) {
				Goto @goto = nodes[assignmentIndex + 1] as Goto;
				LanguageElement target = @goto != null ? OptimizeHelper.GetGotoTarget(@goto, nodes) : null;
				mustBeSkipped = target != null && nodes.IndexOf(target) < nodes.IndexOf(@goto);
				return false;
			}
			Expression condition = ifCondition.Condition as Expression;
			if(condition == null) {
				return false;
			}
			if(condition is LogicalInversion) {
				refForInline = ((LogicalInversion)condition).Expression as ElementReferenceExpression;
			}
			else {
				refForInline = condition as ElementReferenceExpression;
			}
			// Matching by declaration rather than by name ensures the if reads this same variable.
			return refForInline != null && Cache.GetDeclaration(refForInline) == Cache.GetDeclaration(reference);
		}
		bool IsTempResult(int assignmentIndex, ReferenceExpressionBase reference, LanguageElementCollection nodes, out ElementReferenceExpression refForInline, out bool mustBeSkipped) {
			mustBeSkipped = false;
			refForInline = null;
			if(assignmentIndex < 0 || assignmentIndex + 1 >= nodes.Count)
				return false;
			int returnIndex = assignmentIndex + 1;
			// Labels between the assignment and the return are stepped over, since jumps may land
			// there.
			for(; returnIndex < nodes.Count && nodes[returnIndex] is Label; returnIndex++) {
			}
			Return rtrn = returnIndex < nodes.Count ? nodes[returnIndex] as Return : null;
			if(rtrn == null) {
				// A leave goto in place of the return makes the caller abandon this variable.
				mustBeSkipped = returnIndex < nodes.Count ? nodes[returnIndex] is LeaveGoto : false;
				return false;
			}
			refForInline = rtrn.Expression as ElementReferenceExpression;
			return refForInline != null && Cache.GetDeclaration(refForInline) == Cache.GetDeclaration(reference);
		}
		/// <summary>
		/// Follows chained leave jumps to the first element after the final target label; null
		/// results when a target is the first node or has nothing after it.
		/// </summary>
		LanguageElement OptimizeLeaveSequenceIfNeed(LanguageElement element, LanguageElementCollection nodes) {
			while(element is ILeaveFlowBreak) {
				LanguageElement target = OptimizeHelper.GetGotoTarget((Goto)(element as LeaveGoto), nodes);
				int index = nodes.IndexOf(target);
				if(index == 0 || index + 1 >= nodes.Count)
					return null;
				element = nodes[index + 1];
			}
			return element;
		}
		/// <summary>
		/// Returns a statement the caller should delete, or null. gotoTarget is reported for leave
		/// gotos and ordinary gotos, but not for switch labels or unresolved targets.
		/// </summary>
		LanguageElement ReplaceGotoByFlowBreakIfNeed(Goto gotoStatement, LanguageElementCollection nodes, object varDeclaration, out LanguageElement gotoTarget) {
			gotoTarget = null;
			if(nodes == null || gotoStatement == null)
				return null;
			gotoTarget = OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
			// Leave gotos are left as they are but report their target; jumps to switch labels
			// are left as they are and report no target.
			if(gotoStatement is LeaveGoto)
				return null;
			if(gotoTarget == null || gotoTarget is SwitchBlockLabel) {
				gotoTarget = null;
				return null;
			}
			int index = nodes.IndexOf(gotoStatement);
			int targetIndex = nodes.IndexOf(gotoTarget);
			if(targetIndex == 0 || targetIndex + 1 >= nodes.Count)
				return null;
			LanguageElement element = nodes[targetIndex + 1];
			// Only top-level gotos have no parent; a goto nested in an if keeps its own target.
			if(gotoStatement.Parent == null) {
				element = OptimizeLeaveSequenceIfNeed(element, nodes);
				if(element == null)
					return null;
			}
			// A jump whose landing element is named EndOfMethod becomes an AdvancedReturn carrying
			// the label name, written in place inside the parent or in the list.
			if(element.Name == "EndOfMethod") {
				if(gotoStatement.Parent != null)
					gotoStatement.Parent.ReplaceNode(gotoStatement, new AdvancedReturn(gotoTarget.Name));
				else
					nodes[index] = new AdvancedReturn(gotoTarget.Name);
				return null;
			}
			// The return-value rewrite needs a top-level goto preceded by an assignment.
			if(varDeclaration == null || gotoStatement.Parent != null)
				return null;
			Return ret = element as Return;
			if(ret == null)
				return null;
			ElementReferenceExpression returnRef = ret.Expression as ElementReferenceExpression;
			object returnDeclaration = null;
			if(returnRef == null || (returnDeclaration = _Cache.GetDeclaration(returnRef)) == null)
				return null;
			if(returnDeclaration != varDeclaration)
				return null;
			// `v = 5; goto L; ... L: return v;` becomes `v = 5; return v;`. The original return
			// after L is handed back for deletion only when IsAssignmentForReturnBeforeTarget
			// reports false.
			nodes[index] = SmartClone(ret);
			if(!IsAssignmentForReturnBeforeTarget(nodes, gotoTarget, returnDeclaration))
				return ret;
			return null;
		}
		/// <summary>
		/// Scans top-level gotos and ifs whose single child is a goto. Deletions are collected and
		/// applied after the scan so list indices stay valid while nodes are replaced in place.
		/// </summary>
		void ReplaceGotosByFlowBreakIfNeed(LanguageElementCollection nodes) {
			LanguageElementCollection removeGotosForLabels = new LanguageElementCollection();
			Dictionary<LanguageElement, LanguageElement> removeElements = new Dictionary<LanguageElement, LanguageElement>();
			for(int i = 0; i < nodes.Count; i++) {
				Goto gotoStatement = nodes[i] as Goto;
				if(gotoStatement == null) {
					If curIf = nodes[i] as If;
					if(curIf != null && curIf.NodeCount == 1 && curIf.Nodes[0] is Goto) {
						gotoStatement = curIf.Nodes[0] as Goto;
					}
				}
				if(gotoStatement != null) {
					Assignment assignment = i > 0 ? nodes[i - 1] as Assignment : null;
					Expression leftSideExpr = assignment != null ? assignment.LeftSide : null;
					object varDeclaration = leftSideExpr != null ? _Cache.GetDeclaration(leftSideExpr) : null;
					LanguageElement gotoTarget = null;
					LanguageElement result = ReplaceGotoByFlowBreakIfNeed(gotoStatement, nodes, varDeclaration, out gotoTarget);
					if(gotoTarget != null) {
						// A leave goto, or a goto with no assignment before it, still needs the
						// code after its label, so that label is blocked and any removal already
						// scheduled for it is cancelled.
						if(gotoStatement is LeaveGoto || assignment == null) {
							if(!removeGotosForLabels.Contains(gotoTarget)) {
								removeGotosForLabels.Add(gotoTarget);
								removeElements.Remove(gotoTarget);
							}
						}
					}
					// Keying by target means each label's return is removed at most once.
					if(result != null && !removeGotosForLabels.Contains(gotoTarget) && !removeElements.ContainsKey(gotoTarget)) {
						removeElements.Add(gotoTarget, result);
					}
				}
			}
			foreach(KeyValuePair<LanguageElement, LanguageElement> pair in removeElements) {
				nodes.Remove(pair.Value);
			}
		}
		LanguageElementCollection CleanupGotosAndLabels(LanguageElementCollection nodes) {
			// The temporary Method gives every element a parent chain, which the break detection
			// below walks.
			Method method = new Method();
			method.AddNodes(nodes);
			Dictionary<string, List<LanguageElement>> gotosAndLabels = new Dictionary<string, List<LanguageElement>>();
			RetrieveGotosAndLabels(method, gotosAndLabels);
			CleanupDeferredBreaks(gotosAndLabels);
			CleanupGotosAndLabels(gotosAndLabels);
			return OptimizeHelper.GetNodes(method);
		}
		/// <summary>
		/// Each CorrectGoto that becomes a break is set to null in its list, so the following
		/// cleanup step no longer sees it as a goto.
		/// </summary>
		void CleanupDeferredBreaks(Dictionary<string, List<LanguageElement>> gotosAndLabels) {
			foreach(KeyValuePair<string, List<LanguageElement>> infos in gotosAndLabels) {
				List<LanguageElement> elements = infos.Value;
				for(int i = 0; i < elements.Count; i++) {
					CorrectGoto gotoStatement = elements[i] as CorrectGoto;
					if(gotoStatement != null) {
						List<LanguageElement> parents = GetParents(gotoStatement);
						if(CleanupDefferedSwitchBreak(gotoStatement, parents) ||
							CleanupDefferedWhileBreak(gotoStatement, parents)) {
							elements[i] = null;
						}
					}
				}
			}
		}
		/// <summary>
		/// Walks ancestors from innermost outward and matches the goto's label against an enclosing
		/// switch's break goto. It reports true even when the goto has no parent to replace it in.
		/// </summary>
		bool CleanupDefferedSwitchBreak(Goto gotoStatement, List<LanguageElement> parents) {
			for(int i = parents.Count - 1; i >= 0; i--) {
				AdvancedSwitch advSwitch = parents[i] as AdvancedSwitch;
				if(advSwitch != null && advSwitch.BreakGoto != null) {
					if(advSwitch.BreakGoto.Label == gotoStatement.Label) {
						IElementModifier modifier = gotoStatement.Parent;
						if(modifier != null) {
							modifier.ReplaceChild(gotoStatement, new Break());
						}
						return true;
					}
				}
				// A break inside a loop in the case would leave only that loop.
				if(parents[i] is While || parents[i] is Do)
					return false;
			}
			return false;
		}
		/// <summary>
		/// Looks only at the innermost While ancestor. If the goto's label is among the labels
		/// directly following that loop, the jump leaves the loop and becomes a break, as in `while
		/// (c) { goto L; } L:`. The search stops at the first non-label sibling.
		/// </summary>
		bool CleanupDefferedWhileBreak(Goto gotoStatement, List<LanguageElement> parents) {
			for(int i = parents.Count - 1; i >= 0; i--) {
				While @while = parents[i] as While;
				if(@while != null) {
					NodeList parentNodes = ((LanguageElement)@while).Parent.Nodes;
					int currentIndex = parentNodes.IndexOf(@while) + 1;
					Label currentLabel = null;
					while(currentIndex < parentNodes.Count && (currentLabel = parentNodes[currentIndex] as Label) != null) {
						if(currentLabel.Name != gotoStatement.Label) {
							currentIndex++;
							continue;
						}
						IElementModifier modifier = gotoStatement.Parent;
						if(modifier != null) {
							modifier.ReplaceChild(gotoStatement, new Break());
						}
						return true;
					}
					return false;
				}
			}
			return false;
		}
		bool IsLoopStartLabel(Label label) {
			LanguageElement siblingElement = label.NextSibling;
			// Labels and comments between the label and the next statement are skipped.
			for(; siblingElement is Label || siblingElement != null && siblingElement.ElementType == LanguageElementType.Comment; siblingElement = siblingElement.NextSibling) {
			}
			if(siblingElement is AdvancedWhile && ((AdvancedWhile)siblingElement).LoopStart.Name == label.Name) {
				return true;
			}
			if(siblingElement is AdvancedDo && ((AdvancedDo)siblingElement).LoopStart.Name == label.Name) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// A single label never counts as a loop start; otherwise the first label in list order
		/// that starts an AdvancedWhile or AdvancedDo is returned.
		/// </summary>
		Label CheckLoopStart(List<LanguageElement> elements, int labelCount) {
			if(labelCount <= 1)
				return null;
			foreach(LanguageElement element in elements) {
				Label label = element as Label;
				if(label != null && IsLoopStartLabel(label)) {
					return label;
				}
			}
			return null;
		}
		/// <summary>
		/// When forExcept is null, every label in the list is removed from its parent.
		/// </summary>
		void RemoveAllLabelsExceptOne(List<LanguageElement> elements, Label forExcept) {
			foreach(LanguageElement element in elements) {
				Label label = element as Label;
				if(label != null && label != forExcept) {
					label.Parent.RemoveNode(label);
				}
			}
		}
	}
}
