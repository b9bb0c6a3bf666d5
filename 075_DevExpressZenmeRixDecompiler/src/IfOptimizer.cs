/*
 * Rebuilds structured if and if-else statements from a flat list of conditional jumps and labels.
 * For each If in the list, Optimize asks GetTerminalTargets for exactly two branch targets,
 * following chained Ifs so that several jumps combine into one ConditionTree and one condition. It
 * then slices the nodes between the targets into two branches with GetNodesRange and GetIfNodes,
 * and CreateIfElseStatements turns them into new If and Else nodes. Assignments that only feed a
 * following If condition are recorded in a dictionary during the target search and substituted
 * into the condition by InlineAssignments. Two static placeholders stand in for break targets and
 * for gotos whose label is not in the list, and all instances share them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.ZenmeRix.Decompiler {
    class IfOptimizer : Optimizer {
		/// <summary>
		/// Shared placeholder returned for every break target. It is created on first use with that
		/// break's label, so later breaks get the same instance whatever their label.
		/// </summary>
		static LanguageElement _FictiveBreak;
		/// <summary>
		/// Shared placeholder returned when a goto's label is not found in the node list. Like the
		/// break placeholder, it keeps the label of the first goto that needed it.
		/// </summary>
		static LanguageElement _FictiveCorrectGoto;
		/// <summary>
		/// Clears both static placeholders, so the next break or unresolved goto creates a new one.
		/// Instances in use at the same time still share them.
		/// </summary>
		public IfOptimizer(DeclarationCache cache)
			: base(cache) {
				_FictiveBreak = null;
				_FictiveCorrectGoto = null;
		}
		#region Generation of terminal targets
		/// <summary>
		/// True only when index is inside the list and that element is an If. A null list or an
		/// index at or past Count gives false.
		/// </summary>
		static bool ElementIsIfStatement(LanguageElementCollection elements, int index) {
			if(elements == null || index >= elements.Count)
				return false;
			return elements[index] is If;
		}
		static bool FirstElementIsIfStatement(LanguageElementCollection elements) {
			return ElementIsIfStatement(elements, 0);
		}
		/// <summary>
		/// Resolves the target with flow-break conversion turned on.
		/// </summary>
		public static LanguageElement GetIfTarget(If ifStatement, LanguageElementCollection nodes) {
			return GetIfTarget(ifStatement, nodes, true);
		}
		/// <summary>
		/// Returns the node an If jumps to. The If must hold exactly one child. A Goto child
		/// resolves to its label node in nodes, or to the shared goto placeholder when the label is
		/// absent. With needConvert set, a break or continue child goes through
		/// ConvertTargetIfNeed. Any other child, or a flow break with needConvert off, yields null.
		/// </summary>
		public static LanguageElement GetIfTarget(If ifStatement, LanguageElementCollection nodes, bool needConvert) {
			if(ifStatement == null || nodes == null)
				return null;
			NodeList ifNodes = ifStatement.Nodes;
			if(ifNodes == null || ifNodes.Count != 1)
				return null;
			Goto gotoStatement = ifNodes[0] as Goto;
			if(gotoStatement != null) {
				LanguageElement target = OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
				if(target != null)
					return target;
				return GetFictiveCorrectGoto(gotoStatement);
			}
			if(!needConvert)
				return null;
			FlowBreak flowBreakStatement = ifNodes[0] as FlowBreak;
			if(flowBreakStatement != null) {
				return ConvertTargetIfNeed(ifStatement, flowBreakStatement, nodes);
			}
			return null;
		}
		static LanguageElement GetFictiveBreak(AdvancedBreak breakStatement) {
			if(_FictiveBreak == null)
				_FictiveBreak = new AdvancedBreak(breakStatement.Label);
			return _FictiveBreak;
		}
		static LanguageElement GetFictiveCorrectGoto(Goto gotoStatement) {
			if(_FictiveCorrectGoto == null)
				_FictiveCorrectGoto = new CorrectGoto() { Label = gotoStatement.Label };
			return _FictiveCorrectGoto;
		}
		/// <summary>
		/// Maps a flow-break target to a node the branch slicer can use. A continue whose label
		/// lies after the If becomes that label, so the jump reads as a forward branch. Every break
		/// becomes the shared break placeholder. Anything else, including a continue whose label is
		/// earlier or missing, comes back unchanged.
		/// </summary>
		public static LanguageElement ConvertTargetIfNeed(If ifStatement, LanguageElement target, LanguageElementCollection nodes) {
			AdvancedContinue continueStatement = target as AdvancedContinue;
			if(continueStatement != null) {
				LanguageElement labelOfContinue = OptimizeHelper.FindLabelByName(continueStatement.Label, nodes);
				if(labelOfContinue != null && nodes.IndexOf(ifStatement) < nodes.IndexOf(labelOfContinue))
					return labelOfContinue;
			}
			AdvancedBreak breakStatement = target as AdvancedBreak;
			if(breakStatement != null)
				return GetFictiveBreak(breakStatement);
			return target;
		}
		/// <summary>
		/// An end-of-try or end-of-block label closes a branch. Any other node, including a
		/// try-start label, does not.
		/// </summary>
		static bool IsBranchEndNode(LanguageElement node) {
			ExceptionBlockLabel labelStatement = node as ExceptionBlockLabel;
			if(labelStatement != null) {
				if(labelStatement.ExceptionBlockInfo.Type == ExceptionBlockType.EndTry || labelStatement.ExceptionBlockInfo.Type == ExceptionBlockType.EndBlock)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Once a try-start label is met, the flag turns off and stays off for the rest of the
		/// range, so end labels after it are copied instead of ending the range.
		/// </summary>
		static bool UpdateCheckEndNodesFlag(bool checkEndNodes, LanguageElement node) {
			ExceptionBlockLabel labelStatement = node as ExceptionBlockLabel;
			if(labelStatement != null && labelStatement.ExceptionBlockInfo.Type == ExceptionBlockType.Try)
				return false;
			return checkEndNodes;
		}
		/// <summary>
		/// Copies nodes[startIndex..endIndex] inclusive. When checkEndNodes is set and no try-start
		/// label came earlier in the range, it stops before the first end-of-try or end-of-block
		/// label. Example: [A, EndTry, B] gives [A], while [Try, A, EndTry, B] gives all four. A
		/// startIndex above endIndex gives an empty list, and callers must keep both indexes inside
		/// nodes.
		/// </summary>
		static LanguageElementCollection GetNodesRange(int startIndex, int endIndex, LanguageElementCollection nodes, bool checkEndNodes) {
			LanguageElementCollection result = new LanguageElementCollection();
			for(int index = startIndex; index <= endIndex; index++) {
				LanguageElement current = nodes[index];
				checkEndNodes = UpdateCheckEndNodesFlag(checkEndNodes, current);
				if(checkEndNodes && IsBranchEndNode(current))
					break;
				result.Add(current);
			}
			return result;
		}
		/// <summary>
		/// Returns the fall-through nodes after the If: up to and including a forward target, or to
		/// the end of the list when the target lies before the If. Example: an If at 3 with its
		/// target at 7 gives nodes 4..7, and a target at 1 gives 4..Count-1. The result is null
		/// when either element is missing from nodes.
		/// </summary>
		static LanguageElementCollection GetElseNodes(LanguageElement ifStatement, LanguageElement ifTarget, LanguageElementCollection nodes) {
			if(ifStatement == null || ifTarget == null || nodes == null)
				return null;
			int ifStatementIndex = nodes.IndexOf(ifStatement);
			int ifTargetIndex = nodes.IndexOf(ifTarget);
			if(ifStatementIndex < 0 || ifTargetIndex < 0)
				return null;
			int startIndex = ifStatementIndex + 1;
			int endIndex = (ifTargetIndex > ifStatementIndex) ? ifTargetIndex : nodes.Count - 1;
			return GetNodesRange(startIndex, endIndex, nodes, true);
		}
		/// <summary>
		/// Tries to merge the If that directly follows the if-target (at nextElementIndex) into the
		/// current condition. This applies only when that element is an If and at least one else
		/// terminal lies after it. With exactly two else terminals, the merge is accepted only if,
		/// scanning its targets in order, one of the else terminals appears before any target
		/// outside their index span; otherwise the result is null. Any other number of else
		/// terminals accepts the merged targets as they are.
		/// </summary>
		static LanguageElementCollection FindTerminalElementsInIfBranch(int nextElementIndex, LanguageElementCollection elseTerminals, LanguageElementCollection nodes, out ConditionTree tree, Dictionary<Assignment, ElementReferenceExpression> inlinedElements, bool inlineAllRefs) {
			tree = null;
			if(elseTerminals == null || nextElementIndex < 0 || nextElementIndex >= nodes.Count)
				return null;
			if(!(nodes[nextElementIndex] is If))
				return null;
			bool flag = false;
			foreach(LanguageElement element in elseTerminals) {
				if(nextElementIndex < nodes.IndexOf(element)) {
					flag = true;
					break;
				}
			}
			if(!flag)
				return null;
			LanguageElementCollection terminalElements = GetTerminalTargets(nodes[nextElementIndex] as If, nodes, out tree, inlinedElements, inlineAllRefs);
			if(terminalElements == null)
				return null;
			if(elseTerminals.Count != 2)
				return terminalElements;
			int ind1 = nodes.IndexOf(elseTerminals[0]);
			int ind2 = nodes.IndexOf(elseTerminals[1]);
			if(ind1 < 0 || ind2 < 0)
				return terminalElements;
			int minInd = Math.Min(ind1, ind2);
			int maxInd = Math.Max(ind1, ind2);
			foreach(LanguageElement element in terminalElements) {
				int index = nodes.IndexOf(element);
				if(ConditionTree.ContainsTarget(elseTerminals, element))
					return terminalElements;
				if(index < minInd || index > maxInd)
					return null;
			}
			return null;
		}
		/// <summary>
		/// Finds the nodes control can reach from ifStatement and records the decisions in tree.
		/// The result lists the fall-through terminal before the jump terminal, which is the order
		/// Optimize reads. It is null when the If has no resolvable target. A list with other than
		/// two elements makes Optimize keep the If.
		/// </summary>
		public static LanguageElementCollection GetTerminalTargets(If ifStatement, LanguageElementCollection nodes, out ConditionTree tree, Dictionary<Assignment, ElementReferenceExpression> inlinedElements, bool inlineAllRefs) {
			tree = new ConditionTree(ifStatement);
			LanguageElement ifTarget = GetIfTarget(ifStatement, nodes);
			if(ifTarget == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			LanguageElementCollection elseNodes = GetElseNodes(ifStatement, ifTarget, nodes);
			ConditionTree elseTree;
			// When the fall-through path starts with another If, possibly after an inlinable
			// assignment, this recurses into it, so consecutive conditional jumps form one tree.
			LanguageElementCollection elseTerminals = GetTerminalTargets(ifStatement, elseNodes, nodes, out elseTree, inlinedElements, inlineAllRefs);
			if(elseTerminals != null)
				result.AddRange(elseTerminals);
			if(elseTree != null)
				tree.ElseBranchTarget = elseTree;
			else {
				int ifIndex = nodes.IndexOf(ifStatement);
				if(nodes.IndexOf(ifTarget) < ifIndex && ifIndex + 1 < nodes.Count) {
					LanguageElement afterElse = ConvertTargetIfNeed(ifStatement, nodes[ifIndex + 1], nodes);
					if(afterElse is Goto && !(afterElse is ILeaveFlowBreak))
						afterElse = OptimizeHelper.GetGotoTarget(afterElse as Goto, nodes);
					tree.ElseBranchTarget = new ConditionTree(afterElse);
					if(afterElse != null && !ConditionTree.ContainsTarget(result, afterElse))
						result.Add(afterElse);
				}
			}
			// Only a forward jump can be merged with an If that follows its target.
			int ifTargetIndex = nodes.IndexOf(ifTarget);
			int nextElementIndex = ifTargetIndex < 0 ? -1 : ifTargetIndex + 1;
			ConditionTree nextIfTree = null;
			LanguageElementCollection ifTerminalTargets;
			if(ifTargetIndex > nodes.IndexOf(ifStatement))
				ifTerminalTargets = FindTerminalElementsInIfBranch(nextElementIndex, elseTerminals, nodes, out nextIfTree, inlinedElements, inlineAllRefs);
			else
				ifTerminalTargets = null;
			if(ifTerminalTargets == null || ifTerminalTargets.Count == 0) {
				if(!ConditionTree.ContainsTarget(result, ifTarget)) {
					// With several fall-through terminals and a non-empty fall-through path, those
					// terminals are discarded, and the first fall-through node becomes the single
					// else target.
					if(elseTerminals != null && elseTerminals.Count > 1 && elseNodes != null && elseNodes.Count > 0) {
						result.Clear();
						LanguageElement etias = elseNodes[0];
						result.Add(etias);
						tree.ElseBranchTarget = new ConditionTree(elseNodes[0]);
					}
					result.Add(ifTarget);
				}
				tree.IfBranchTarget = new ConditionTree(ifTarget);
			} else {
				// Merged case: the following If's terminals take the place of the if-target, and
				// in the else tree the if-target is replaced by the following If's tree.
				foreach(LanguageElement target in ifTerminalTargets) {
					if(!ConditionTree.ContainsTarget(result, target))
						result.Add(target);
				}
				if(elseTree != null)
					tree.IfBranchTarget = nextIfTree;
				if(ConditionTree.ContainsTarget(result, ifTarget))
					result.Remove(ifTarget);
				elseTree.Replace(ifTarget, nextIfTree);
				// Optimize needs exactly two terminals, so with more the merge is dropped. The
				// plain form is then rebuilt from the first fall-through node and the if-target.
				if(result.Count > 2) {
					tree = new ConditionTree(ifStatement);
					tree.ElseBranchTarget = new ConditionTree(elseNodes[0]);
					tree.IfBranchTarget = new ConditionTree(ifTarget);
					result.Clear();
					result.Add(elseNodes[0]);
					result.Add(ifTarget);
					return result;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the first reference to declaration found in the condition. With inlineAllRefs,
		/// any cached reference lying anywhere inside the condition counts. Then the expression is
		/// walked: a matching reference, its qualifier, the left and then the right side of a
		/// binary operator, and a unary operand. The walk enters no other expression kinds.
		/// </summary>
		static ElementReferenceExpression FindSameVariableInCondition(object declaration, Expression ifCondition, bool inlineAllRefs) {
			if(declaration == null || ifCondition == null)
				return null;
			if(inlineAllRefs) {
				foreach(ElementReferenceExpression reference in OptimizeHelper.Cache.GetReferences(declaration)) {
					if(reference != null && reference.Parent != null && reference.IsParentedBy(ifCondition))
						return reference;
				}
			}
			ElementReferenceExpression referenceCondition = ifCondition as ElementReferenceExpression;
			if(referenceCondition != null) {
				if(declaration == OptimizeHelper.Cache.GetDeclaration(referenceCondition))
					return referenceCondition;
				referenceCondition = FindSameVariableInCondition(declaration, referenceCondition.Qualifier, inlineAllRefs);
				if(referenceCondition != null)
					return referenceCondition;
			}
			BinaryOperatorExpression binaryCondition = ifCondition as BinaryOperatorExpression;
			if(binaryCondition != null) {
				referenceCondition = FindSameVariableInCondition(declaration, binaryCondition.LeftSide, inlineAllRefs);
				if(referenceCondition != null)
					return referenceCondition;
				referenceCondition = FindSameVariableInCondition(declaration, binaryCondition.RightSide, inlineAllRefs);
				referenceCondition = FindSameVariableInCondition(declaration, binaryCondition.RightSide, inlineAllRefs);
				if(referenceCondition != null)
					return referenceCondition;
			}
			UnaryOperatorExpression unaryCondition = ifCondition as UnaryOperatorExpression;
			if(unaryCondition != null) {
				referenceCondition = FindSameVariableInCondition(declaration, unaryCondition.Expression, inlineAllRefs);
				if(referenceCondition != null)
					return referenceCondition;
			}
			return null;
		}
		/// <summary>
		/// True when every reference outside the assignment itself sits inside the condition of its
		/// nearest enclosing If. A reference in an If body, or outside any If, gives false, and an
		/// empty list gives true.
		/// </summary>
		static bool AllRefsUsedOnlyInConditions(ExpressionList refs, LanguageElement assignment) {
			foreach(Expression element in refs) {
				if(element != null && !element.IsParentedBy(assignment)) {
					If parent = element.GetParent(LanguageElementType.If) as If;
					if(parent == null)
						return false;
					if(!element.IsParentedBy(parent.Condition))
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Detects 'x = value;' followed by an If whose condition mentions x, at the start of
		/// elements. The assignment is recorded only when every other use of x is in an If
		/// condition. It is stored in inlinedElements against the reference to replace, and
		/// nextElementIndex becomes 1 so callers look past it; otherwise nextElementIndex stays 0.
		/// The list is returned unchanged in every case, and elements must be non-empty.
		/// </summary>
		public static LanguageElementCollection InlineAssignmentIfNecessary(LanguageElementCollection elements, Dictionary<Assignment, ElementReferenceExpression> inlinedElements, bool strict, bool inlineAllRefs, out int nextElementIndex) {
			nextElementIndex = 0;
			Assignment assignmentElement = elements[0] as Assignment;
			if(assignmentElement != null && ElementIsIfStatement(elements, 1)) {
				If ifElement = (If)elements[1];
				ElementReferenceExpression variableExpression = assignmentElement.LeftSide as ElementReferenceExpression;
				Expression valueExpression = assignmentElement.Expression;
				if(variableExpression == null || valueExpression == null)
					return elements;
				// In strict mode, only a plain reference or a conditional type cast may be moved
				// into a condition.
				if(strict && !(valueExpression is ElementReferenceExpression) && !(valueExpression is ConditionalTypeCast))
					return elements;
				object declaration = OptimizeHelper.Cache.GetDeclaration(variableExpression);
				Expression ifCondition = ifElement.Condition as Expression;
				ElementReferenceExpression referenceCondition = FindSameVariableInCondition(declaration, ifCondition, inlineAllRefs);
				if(referenceCondition != null) {
					if(!AllRefsUsedOnlyInConditions(OptimizeHelper.Cache.GetReferences(declaration), assignmentElement))
						return elements;
					nextElementIndex = 1;
					// Dictionary.Add throws if the same assignment is recorded twice in one
					// dictionary.
					inlinedElements.Add(assignmentElement, referenceCondition);
					return elements;
				}
			}
			return elements;
		}
		/// <summary>
		/// Terminal targets of the fall-through elements of ifStatement. With no such elements,
		/// only a flow-break target yields anything: the node after the If, or the targets of the
		/// If chain starting there. Otherwise, an If at the front (possibly behind an inlinable
		/// assignment) is followed recursively.
		/// </summary>
		static LanguageElementCollection GetTerminalTargets(If ifStatement, LanguageElementCollection elements, LanguageElementCollection nodes, out ConditionTree tree, Dictionary<Assignment, ElementReferenceExpression> inlinedElements, bool inlineAllRefs) {
			tree = null;
			LanguageElementCollection result = new LanguageElementCollection();
			LanguageElement ifTarget = GetIfTarget(ifStatement, nodes);
			if(elements == null || elements.Count == 0) {
				if(ifTarget is FlowBreak) {
					int ifStatementIndex = nodes.IndexOf(ifStatement);
					int afterIfIndex = ifStatementIndex + 1;
					if(afterIfIndex >= nodes.Count)
						return result;
					LanguageElement afterIf = nodes[afterIfIndex];
					if(ElementIsIfStatement(nodes, afterIfIndex))
						return GetTerminalTargets(afterIf as If, nodes, out tree, inlinedElements, inlineAllRefs);
					tree = new ConditionTree(afterIf);
					result.Add(afterIf);
				}
				return result;
			}
			int nextElementIndex = 0;
			elements = InlineAssignmentIfNecessary(elements, inlinedElements, true, inlineAllRefs, out nextElementIndex);
			if(ElementIsIfStatement(elements, nextElementIndex))
				return GetTerminalTargets(elements[nextElementIndex] as If, nodes, out tree, inlinedElements, inlineAllRefs);
			// A backward target, or one not in nodes with its index below zero, has an index below
			// the If's, so no else terminal is reported.
			if(nodes.IndexOf(ifTarget) < nodes.IndexOf(ifStatement))
				return result;
			// Here nextElementIndex is 0, since it becomes 1 only when elements[1] is an If, and
			// that case returned above.
			LanguageElement ifStatementBody = elements[0];
			tree = new ConditionTree(ifStatementBody);
			result.Add(ifStatementBody);
			return result;
		}
		/// <summary>
		/// Last element that is not a Label. It is null for a null list, an empty one or one
		/// holding only labels.
		/// </summary>
		static LanguageElement GetFinalElementInBranch(LanguageElementCollection branch) {
			if(branch == null)
				return null;
			int count = branch.Count;
			for(int index = count - 1; index >= 0; index--) {
				if(branch[index] is Label)
					continue;
				return branch[index];
			}
			return null;
		}
		/// <summary>
		/// Final non-label element when it is a goto other than a LeaveGoto or CorrectGoto. These
		/// are the jumps stripped from branch bodies below.
		/// </summary>
		static Goto GetFinalGotoInBranch(LanguageElementCollection branch) {
			LanguageElement finalElement = GetFinalElementInBranch(branch);
			return (finalElement is LeaveGoto || finalElement is CorrectGoto) ? null : finalElement as Goto;
		}
		/// <summary>
		/// Finds where the if branch ends from the else branch's contents. A trailing goto that is
		/// not a LeaveGoto ends it at the goto's target. Otherwise it collects the distinct targets
		/// of Ifs and switch break gotos inside the else branch that lead outside it but stay in
		/// nodes. Exactly one such target is the end, also returned as endCandidate. A trailing
		/// Continue ends it at the list's last node, and anything else gives null.
		/// </summary>
		static LanguageElement GetIfBranchEnd(LanguageElementCollection elseBranch, int ifBranchStartIndex, LanguageElementCollection nodes, out LanguageElement endCandidate) {
			endCandidate = null;
			if(elseBranch == null || elseBranch.Count == 0)
				return null;
			LanguageElement lastElement = GetFinalElementInBranch(elseBranch);
			Goto gotoStatement = lastElement is LeaveGoto ? null : lastElement as Goto;
			if(gotoStatement == null) {
				LanguageElementCollection targets = new LanguageElementCollection();
				foreach(LanguageElement element in elseBranch) {
					LanguageElement target = null;
					If ifElement = element as If;
					if(ifElement != null)
						target = GetIfTarget(ifElement, nodes);
					else {
						AdvancedSwitch switchElement = element as AdvancedSwitch;
						if(switchElement != null && switchElement.BreakGoto != null)
							target = OptimizeHelper.GetGotoTarget(switchElement.BreakGoto, nodes);
					}
					if(elseBranch.IndexOf(target) < 0 && nodes.IndexOf(target) >= 0 && !targets.Contains(target))
						targets.Add(target);
				}
				if(targets.Count == 1)
					return endCandidate = targets[0];
				if(lastElement is Continue)
					return nodes[nodes.Count - 1];
				return null;
			}
			return OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
		}
		/// <summary>
		/// Slices the if branch from ifBranchStart to the end found by GetIfBranchEnd, stopping at
		/// end-of-try labels; with no end found, the branch is just the start node. A start not in
		/// nodes gives a one-element branch when it is a flow-break node, and an empty branch
		/// otherwise. Null arguments give null.
		/// </summary>
		static LanguageElementCollection GetIfNodes(LanguageElement ifBranchStart, LanguageElementCollection elseBranch, LanguageElementCollection nodes, out LanguageElement endCandidate) {
			endCandidate = null;
			LanguageElementCollection result = new LanguageElementCollection();
			if(ifBranchStart == null || elseBranch == null || nodes == null)
				return null;
			int ifBranchStartIndex = nodes.IndexOf(ifBranchStart);
			if(ifBranchStartIndex < 0) {
				if(OptimizeHelper.IsFlowBreakNode(ifBranchStart))
					result.Add(ifBranchStart);
				return result;
			}
			int ifBranchEndIndex = ifBranchStartIndex;
			LanguageElement ifBranchEnd = GetIfBranchEnd(elseBranch, ifBranchStartIndex, nodes, out endCandidate);
			if(ifBranchEnd != null)
				ifBranchEndIndex = nodes.IndexOf(ifBranchEnd);
			result = GetNodesRange(ifBranchStartIndex, ifBranchEndIndex, nodes, true);
			return result;
		}
		#endregion
		#region If-Else statements generation
		/// <summary>
		/// Builds the replacement If and, where the shape allows, an Else. It reports in
		/// lastElement the last original node consumed, which Optimize uses to skip ahead. Trailing
		/// plain gotos are removed from the generated bodies.
		/// </summary>
		LanguageElementCollection CreateIfElseStatements(Expression condition, LanguageElementCollection ifBranch, LanguageElementCollection elseBranch, LanguageElement ifBranchEnd, LanguageElementCollection nodes, out LanguageElement lastElement) {
			LanguageElementCollection newNodes = new LanguageElementCollection();
			lastElement = null;
			// Labels at the start and end of the if branch are added to the else branch only while
			// it is optimized. They are then removed from both the source and the optimized list,
			// so OptimizeTree runs with them present but the else body does not keep them.
			Label labelOfStartIfNode = (ifBranch != null && ifBranch.Count != 0) ? ifBranch[0] as Label : null;
			Label labelOfEndIfNode = (ifBranch != null && ifBranch.Count > 1) ? ifBranch[ifBranch.Count - 1] as Label : null;
			if(elseBranch != null) {
				if(labelOfStartIfNode != null)
					elseBranch.Add(labelOfStartIfNode);
				if(labelOfEndIfNode != null)
					elseBranch.Add(labelOfEndIfNode);
			}
			LanguageElementCollection optimizedElse = OptimizeHelper.OptimizeTree(elseBranch, Cache);
			if(labelOfStartIfNode != null) {
				if(elseBranch != null)
					elseBranch.Remove(labelOfStartIfNode);
				if(optimizedElse != null)
					optimizedElse.Remove(labelOfStartIfNode);
			}
			if(labelOfEndIfNode != null) {
				if(elseBranch != null)
					elseBranch.Remove(labelOfEndIfNode);
				if(optimizedElse != null)
					optimizedElse.Remove(labelOfEndIfNode);
			}
			// Shape choice: a trailing goto in the else branch plus a non-label if branch gives an
			// if/else in the original order. Otherwise the reversed form is tried, with an Else
			// only when the if branch has content. An empty optimized else sets neither flag, so
			// only the plain If is built.
			bool createElse = false;
			bool createIf = false;
			Goto gotoStatement = GetFinalGotoInBranch(elseBranch);
			if(optimizedElse != null && optimizedElse.Count != 0) {
				bool ifBranchContainsOnlyLabels = OptimizeHelper.OnlyLabelsInTheBranch(ifBranch);
				if(gotoStatement != null && !ifBranchContainsOnlyLabels) {
					createElse = true;
				}
				else {
					createIf = true;
					createElse = !ifBranchContainsOnlyLabels;
				}
			}
			LanguageElementCollection lastnodes = optimizedElse;
			If generation = new If();
			if(ifBranch != null && ifBranch.Count != 0) {
				bool reversedIfCreated = false;
				if(createIf) {
					// The reversed form is used when the if branch ends in a flow break, starts
					// right after the else branch's last node, or holds only labels. optimizedElse
					// is non-empty here, because createIf is set only in that case.
					if(OptimizeHelper.IsFlowBreakNode(ifBranch[ifBranch.Count - 1]) || (nodes.IndexOf(optimizedElse[optimizedElse.Count - 1]) + 1 == nodes.IndexOf(ifBranch[0])) || OptimizeHelper.OnlyLabelsInTheBranch(ifBranch)) {
						// The else branch becomes the body of the negated condition. The if
						// branch, if still needed, becomes the Else built below through lastnodes.
						generation.Condition = OptimizeHelper.ReverseCondition(condition, OptimizeHelper.Processor);
						if(gotoStatement != null)
							optimizedElse.Remove(gotoStatement);
						generation.AddNodes(optimizedElse);
						lastElement = elseBranch[elseBranch.Count - 1];
						newNodes.Add(generation);
						// No Else follows when the if branch has no known end or only labels, or
						// when everything from its end to the end of the list is labels.
						if(ifBranchEnd == null || ifBranch == null || ifBranch.Count == 0 || OptimizeHelper.OnlyLabelsInTheBranch(ifBranch))
							return newNodes;
						int ifBranchEndIndex = nodes.IndexOf(ifBranchEnd);
						if(ifBranchEndIndex >= 0 && OptimizeHelper.OnlyLabelsInTheBranch(GetNodesRange(ifBranchEndIndex, nodes.Count - 1, nodes, false)))
							return newNodes;
						lastnodes = OptimizeHelper.OptimizeTree(ifBranch, Cache);
						reversedIfCreated = true;
					}
				}
				// Original order: the if branch becomes the If body under the unreversed
				// condition.
				if(!reversedIfCreated) {
					LanguageElementCollection optimized = OptimizeHelper.OptimizeTree(ifBranch, Cache);
					Goto tail = GetFinalGotoInBranch(optimized);
					if(tail != null && !(tail is ILeaveFlowBreak))
						optimized.Remove(tail);
					generation.Condition = condition;
					generation.AddNodes(optimized);
					lastElement = ifBranch[ifBranch.Count - 1];
					newNodes.Add(generation);
				}
			}
			// lastnodes is the optimized else branch in the original order, or the optimized if
			// branch after a reversed If.
			if(createElse) {
				gotoStatement = GetFinalGotoInBranch(lastnodes);
				if(gotoStatement != null)
					lastnodes.Remove(gotoStatement);
				if(lastnodes == null || lastnodes.Count == 0)
					return newNodes;
				Else elseGeneration = new Else();
				elseGeneration.AddNodes(lastnodes);
				LanguageElement lastElseElement = lastnodes[lastnodes.Count - 1];
				// lastElement moves to the Else's last node when that node lies later in nodes.
				lastElement =  nodes.IndexOf(lastElseElement) > nodes.IndexOf(lastElement) ? lastElseElement : lastElement;
				newNodes.Add(elseGeneration);
			}
			return newNodes;
		}
		#endregion
		#region Inline assignments
		/// <summary>
		/// Drops recorded assignments that are themselves branch targets, so they stay in place as
		/// statements instead of being moved into a condition.
		/// </summary>
		public static void PrepareInlineAssignments(Dictionary<Assignment, ElementReferenceExpression> inlinedElements, LanguageElementCollection terminalTargets) {
			if(inlinedElements == null || terminalTargets == null)
				return;
			foreach(object element in terminalTargets) {
				Assignment assignment = element as Assignment;
				if(assignment != null && inlinedElements.ContainsKey(assignment)) {
					inlinedElements.Remove(assignment);
				}
			}
		}
		/// <summary>
		/// Decides whether the condition gets '(x = value)' instead of just 'value'. With at most
		/// two references in total, plain substitution is used. Otherwise the result is true if any
		/// other reference sits in an assignment to a different variable, is an operand of a binary
		/// operator other than conditional-and, or is a method call argument; once true, it stays
		/// true.
		/// </summary>
		static bool NeedInlineAsAssignment(ElementReferenceExpression reference) {
			ExpressionList expressions = OptimizeHelper.Cache.GetAllReferences(reference);
			if(expressions.Count <= 2)
				return false;
			object declaration = OptimizeHelper.Cache.GetDeclaration(reference);
			bool needInline = false;
			for(int i = 0; i < expressions.Count; i++) {
				if(expressions[i] != reference) { 
					LanguageElement parent = expressions[i].Parent;
					if(!needInline && parent != null) {
						if(parent is Assignment)
							needInline = (OptimizeHelper.Cache.GetDeclaration(((Assignment)parent).LeftSide) != declaration);
						else if (parent is BinaryOperatorExpression && parent.ElementType != LanguageElementType.ConditionalAndExpression)
							needInline = true;
						else if(parent is MethodCall) {
							needInline = ((MethodCall)parent).Arguments.Contains(expressions[i]);
						} 
					}
				}
			}
			return needInline;
		}
		/// <summary>
		/// Rewrites conditions in place. After filtering, each recorded reference is replaced
		/// within its parent by the assigned value, or by a parenthesized assignment when
		/// NeedInlineAsAssignment says so. The assignment statements themselves are not touched
		/// here.
		/// </summary>
		public static void InlineAssignments(Dictionary<Assignment, ElementReferenceExpression> inlinedElements, LanguageElementCollection terminalTargets) {
			PrepareInlineAssignments(inlinedElements, terminalTargets);
			foreach(KeyValuePair<Assignment, ElementReferenceExpression> item in inlinedElements) {
				Expression variableExpression = item.Key.LeftSide;
				Expression valueExpression = item.Key.Expression;
				ElementReferenceExpression referenceToReplace = item.Value;
				if(NeedInlineAsAssignment(referenceToReplace))
					referenceToReplace.Parent.ReplaceDetailNode(referenceToReplace, new ParenthesizedExpression(new AssignmentExpression(variableExpression, "=", valueExpression)));
				else
					referenceToReplace.Parent.ReplaceDetailNode(referenceToReplace, valueExpression);
			}
		}
		#endregion
		/// <summary>
		/// Rebuilds the list in one pass. Nodes other than If are detached from their parent and
		/// copied. When an If cannot be converted at any step, the original If is kept. On success,
		/// the generated nodes replace the If and both branches, and i jumps past the last consumed
		/// node.
		/// </summary>
		public override LanguageElementCollection Optimize(LanguageElementCollection nodes) {
			LanguageElementCollection result = new LanguageElementCollection();
			for(int i = 0; i < nodes.Count; i++) {
				If ifStatement = nodes[i] as If;
				if(ifStatement == null) {
					nodes[i].SetParent(null);
					result.Add(nodes[i]);
					continue;
				}
				ConditionTree targetTree;
				Dictionary<Assignment, ElementReferenceExpression> inlinedElements = new Dictionary<Assignment, ElementReferenceExpression>();
				LanguageElementCollection targets = GetTerminalTargets(ifStatement, nodes, out targetTree, inlinedElements, true);
				if(targets == null || targets.Count != 2) {
					// The retry counts only structural references, and a fresh dictionary keeps
					// the first attempt's records out.
					inlinedElements = new Dictionary<Assignment, ElementReferenceExpression>();
					targets = GetTerminalTargets(ifStatement, nodes, out targetTree, inlinedElements, false);
				}
				if(targets == null || targets.Count != 2) {
					result.Add(nodes[i]);
					continue;
				}
				LanguageElement elseTarget = targets[0];
				LanguageElement ifTarget = targets[1];
				if(elseTarget == null || ifTarget == null) {
					result.Add(nodes[i]);
					continue;
				}
				// The first index is that of targets[0] and the second that of targets[1].
				// startBranchesIndex takes the later of the two and endBranchesIndex the earlier.
				int ifTargetIndex = nodes.IndexOf(elseTarget);
				int elseTargetIndex = nodes.IndexOf(ifTarget);
				bool dontKnowTargets = ifTargetIndex < 0 || elseTargetIndex < 0;
				int startBranchesIndex = Math.Max(ifTargetIndex, elseTargetIndex);
				int endBranchesIndex = Math.Min(ifTargetIndex, elseTargetIndex);
				bool ifBranchIsLater = startBranchesIndex == elseTargetIndex;
				// The first branch spans from the earlier target up to just before the later one.
				// Example: targets at 3 and 8 give nodes 3..7, cut short at an end-of-try label.
				// When either target is not in nodes, the branch stays empty.
				LanguageElementCollection elseBranch = new LanguageElementCollection();
				if(startBranchesIndex >= 0 && endBranchesIndex >= 0)
					elseBranch = GetNodesRange(endBranchesIndex, startBranchesIndex - 1, nodes, true);
				LanguageElement trueTarget;
				LanguageElement falseTarget;
				// With exactly one target missing, the listed one becomes trueTarget and the
				// missing one falseTarget, because ifBranchIsLater compares the maximum against
				// the second target's index.
				if(dontKnowTargets) {
					trueTarget = ifBranchIsLater ? ifTarget : elseTarget;
					falseTarget = ifBranchIsLater ? elseTarget : ifTarget;
				}
				else {
					trueTarget = nodes[endBranchesIndex];
					falseTarget = nodes[startBranchesIndex];
				}
				// The condition is derived from the tree for these two targets; a null result
				// keeps the If.
				Expression currentCondition = ConditionTree.GetConditionSimplified(targetTree, falseTarget, trueTarget, OptimizeHelper.Processor);
				if(currentCondition == null) {
					result.Add(nodes[i]);
					continue;
				}
				// Conditions are rewritten only once a condition was obtained, so the earlier
				// exits leave the tree untouched.
				InlineAssignments(inlinedElements, targets);
				LanguageElement ifBranchEnd;
				LanguageElementCollection ifBranch = GetIfNodes(falseTarget, elseBranch, nodes, out ifBranchEnd);
				// When both branches hold only labels, there is nothing to nest, and the If is
				// kept.
				if(OptimizeHelper.OnlyLabelsInTheBranch(elseBranch) && OptimizeHelper.OnlyLabelsInTheBranch(ifBranch)) {
					result.Add(nodes[i]);
					continue;
				}
				LanguageElement lastElement;
				LanguageElementCollection generationNodes = CreateIfElseStatements(currentCondition, ifBranch, elseBranch, ifBranchEnd, nodes, out lastElement);
				// When nothing is generated, the If is kept along with a label that ends the
				// consumed range, and i is not advanced.
				if(generationNodes == null || generationNodes.Count == 0) {
					result.Add(ifStatement);
					if(lastElement is Label)
						result.Add(lastElement);
					continue;
				}
				result.AddRange(generationNodes);
				// With both If and Else generated, a label that ends the consumed range is kept
				// after them.
				if(generationNodes.Count == 2 && lastElement is Label)
					result.Add(lastElement);
				// With no lastElement, all remaining nodes count as consumed.
				int endIndex = nodes.Count - 1;
				if(lastElement != null) {
					endIndex = nodes.IndexOf(lastElement);
					// A last node not found in nodes falls back to the later branch target,
					// stepping back one unless that node is a label.
					if(endIndex < 0) {
						endIndex = Math.Max(startBranchesIndex, endBranchesIndex);
						if(endIndex >= 0 && !(nodes[endIndex] is Label))
							endIndex--;
						lastElement = nodes[endIndex];
					}
					// A try-start label as the last consumed node is re-added as a clone when
					// result lacks it.
					ExceptionBlockLabel labelStatement = lastElement as ExceptionBlockLabel;
					if(labelStatement != null && labelStatement.ExceptionBlockInfo.Type == ExceptionBlockType.Try && !result.Contains(lastElement))
						result.Add(lastElement.Clone());
				}
				// The loop's increment then resumes at the node after endIndex, and Math.Max keeps
				// i from moving backwards.
				i = Math.Max(endIndex, i);
				continue;
			}
			return result;
		}
	}
}
