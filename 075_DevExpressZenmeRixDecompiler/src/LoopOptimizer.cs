/*
 * Rewrites a flat list of labels, gotos and conditional gotos into structured loops: while(true),
 * while, for and do. Optimize scans the nodes in order and, at a plain goto, at an If whose first
 * child is a goto, or at a label, asks the matching recognizer for a loop. A recognizer collects
 * the body range and derives the condition from a condition tree. AddBody or AddWhileTrueBody then
 * turns jumps in the body into continue and break statements before the optimized body is
 * attached. Most loops replace their node range at once; loops found from an If are spliced in
 * only when the scan reaches their recorded start node.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
namespace DevExpress.ZenmeRix.Decompiler {
    /// <summary>
    /// Keeps mutable per-attempt state in its fields, so calls on one instance must not overlap.
    /// </summary>
    class LoopOptimizer : Optimizer {
        /// <summary>
        /// Set by ExpandLoopBodyRangeIfNeed when a deferred loop's start is pushed back to an
        /// earlier back-jump. IsLoop then accepts the first scanned element without checking the
        /// terminal targets, and takes the jump-back point from the smaller target index.
        /// </summary>
        bool _InitalIndexWasExpanded = false;
        /// <summary>
        /// Maps the label just after an expanded initial index to the label just after the previous
        /// initial index. CorrectExpandedBody inserts a goto to each value right before each key.
        /// Cleared together with the flag before every attempt.
        /// </summary>
        Dictionary<Label, Label> _ExpandingRange = new Dictionary<Label, Label>();
        public LoopOptimizer(DeclarationCache cache) : base(cache) { }
        /// <summary>
        /// Returns the goto itself, or the goto that is an If's first child, so unconditional and
        /// conditional jumps are examined the same way. With ignoreLeaveFlowBreak set, a direct
        /// goto implementing ILeaveFlowBreak is not returned; every call in this class passes
        /// false.
        /// </summary>
        Goto GetPossibleLoopFlowBreak(bool ignoreLeaveFlowBreak, LanguageElement element) {
            Goto gotoStatement = !ignoreLeaveFlowBreak ? element as Goto : (element is ILeaveFlowBreak ? null : element as Goto);
            if(gotoStatement != null) return gotoStatement;
            If ifStatement = element as If;
            if(ifStatement == null || ifStatement.NodeCount == 0) return null;
            return ifStatement.Nodes[0] as Goto;
        }
        /// <summary>
        /// Classifies jumps out of the loop. The exit point is the node at firstElementAfterIndex,
        /// or that node's target when it is itself a goto. A body goto (direct or an If's first
        /// child) is returned as a break when it targets that exit element at the exit index. A
        /// goto reaching any other node at or past the exit is swapped in place for a CorrectGoto
        /// with the same label, and earlier targets are left alone. Example: exit index 10 holds
        /// goto L20: a jump to L20 is a break, a jump to a label at 15 becomes CorrectGoto, a jump
        /// to 3 stays.
        /// </summary>
        List<LanguageElement> FindBreakStatements(LanguageElementCollection body, LanguageElementCollection nodes, int firstElementAfterIndex) {
            List<LanguageElement> result = new List<LanguageElement>();
            // An exit index outside the node list means there is no exit point, so nothing counts
            // as a break.
            if(firstElementAfterIndex < 0 || firstElementAfterIndex >= nodes.Count) return result;
            LanguageElement firstElementAfterIndexElement = nodes[firstElementAfterIndex];
            int firstElementAfterIndexElementIndex = firstElementAfterIndex;
            // Follows one goto hop, so a jump straight to the final destination still counts as a
            // break.
            if(firstElementAfterIndexElement is Goto) {
                firstElementAfterIndexElement = OptimizeHelper.GetGotoTarget((Goto)firstElementAfterIndexElement, nodes);
                firstElementAfterIndexElementIndex = nodes.IndexOf(firstElementAfterIndexElement);
            }
            for(int i = 0; i < body.Count; i++) {
                Goto gotoStatement = GetPossibleLoopFlowBreak(false, body[i]);
                if(gotoStatement != null) {
                    LanguageElement target = OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
                    if(target != null) {
                        int index = nodes.IndexOf(target);
                        // The identity test lets the resolved exit element match even when its own
                        // index is below firstElementAfterIndex.
                        if(target == firstElementAfterIndexElement || index >= firstElementAfterIndex) {
                            if(firstElementAfterIndexElement == target && index == firstElementAfterIndexElementIndex) result.Add(gotoStatement);
                            else {
                                CorrectGoto gotoCorrector = new CorrectGoto() { Label = gotoStatement.Label };
                                // A goto without a parent is replaced in the body collection;
                                // otherwise it is replaced inside its parent, such as the If that
                                // holds it.
                                if(gotoStatement.Parent == null) body.Replace(gotoStatement, gotoCorrector);
                                else gotoStatement.Parent.ReplaceNode(gotoStatement, gotoCorrector);
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Picks the gotos that jump to the loop's continue point. Targets are resolved within the
        /// body, so jumps leaving it are ignored. Without an iterator, the target label must be the
        /// body's last element. With an iterator inside the body, the label must sit right before
        /// it. With an iterator outside the body, everything from the label to the end must be
        /// labels. Example: in [L1, x(), if(c) goto L9, y(), L9] with no iterator, the conditional
        /// goto qualifies, since L9 is at Count-1.
        /// </summary>
        List<LanguageElement> FindContinueStatements(LanguageElementCollection loopBody, LanguageElement iteratorStatement) {
            List<LanguageElement> result = new List<LanguageElement>();
            if(loopBody == null) return result;
            for(int i = 0; i < loopBody.Count; i++) {
                Goto gotoStatement = GetPossibleLoopFlowBreak(false, loopBody[i]);
                if(gotoStatement != null) {
                    Label continueLabel = OptimizeHelper.GetGotoTarget(gotoStatement, loopBody) as Label;
                    if(continueLabel != null) {
                        int continueLabelIndex = loopBody.IndexOf(continueLabel);
                        if(continueLabelIndex >= 0) {
                            if(iteratorStatement == null) {
                                if(continueLabelIndex != loopBody.Count - 1) continue;
                            } else {
                                if(loopBody.IndexOf(iteratorStatement) >= 0) {
                                    // A label at the very end cannot be followed by the iterator.
                                    if(continueLabelIndex >= loopBody.Count - 1) continue;
                                    if(loopBody[continueLabelIndex + 1] != iteratorStatement) continue;
                                } else {
                                    bool flag = false;
                                    // Starts at the label itself, which passes, and stops at the
                                    // first non-label.
                                    for(int j = continueLabelIndex; j < loopBody.Count; j++)
                                        if(!(loopBody[j] is Label)) {
                                            flag = true;
                                            break;
                                        }
                                    if(flag) continue;
                                }
                            }
                            result.Add(gotoStatement);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Replaces each found goto with a continue carrying its label. A goto found directly in
        /// the body becomes a LeaveContinue when it implements ILeaveFlowBreak, otherwise an
        /// AdvancedContinue. A goto not found there came from an If through
        /// GetPossibleLoopFlowBreak, so the parent's first child is replaced with an
        /// AdvancedContinue.
        /// </summary>
        void InsertContinueStatements(LanguageElementCollection forBody, List<LanguageElement> continueStatements) {
            for(int i = 0; i < continueStatements.Count; i++) {
                LanguageElement stm = continueStatements[i];
                int index = forBody.IndexOf(stm);
                if(index >= 0 && index < forBody.Count)
                    forBody.Replace(stm, stm is ILeaveFlowBreak ? new LeaveContinue(((Goto)stm).Label) : new AdvancedContinue(((Goto)stm).Label));
                else {
                    LanguageElement parent = stm.Parent;
                    if(parent.Nodes != null && parent.Nodes.Count != 0)
                        parent.ReplaceNode(parent.Nodes[0] as LanguageElement, new AdvancedContinue(((Goto)stm).Label));
                }
            }
        }
        /// <summary>
        /// Same placement rules as InsertContinueStatements, always producing an AdvancedBreak;
        /// null entries are skipped.
        /// </summary>
        void InsertBreakStatements(LanguageElementCollection body, List<LanguageElement> breakStatements) {
            for(int i = 0; i < breakStatements.Count; i++) {
                LanguageElement stm = breakStatements[i];
                if(stm != null) {
                    int index = body.IndexOf(stm);
                    if(index >= 0 && index < body.Count) body.Replace(stm, new AdvancedBreak(((Goto)stm).Label));
                    else {
                        LanguageElement parent = stm.Parent;
                        if(parent.Nodes != null && parent.Nodes.Count != 0) parent.ReplaceNode(parent.Nodes[0] as LanguageElement, new AdvancedBreak(((Goto)stm).Label));
                    }
                }
            }
        }
        /// <summary>
        /// Both lists are collected before either replacement, so the searches see the original
        /// gotos rather than the break and continue elements that replace them. The iterator, when
        /// given, decides which jump target counts as the continue point. The collection that
        /// OptimizeTree returns is what gets attached to the loop.
        /// </summary>
        void AddBody(LanguageElement loop, LanguageElementCollection body, LanguageElement iterator, LanguageElementCollection nodes, int elementAfterLoopIndex) {
            List<LanguageElement> continueStatements = FindContinueStatements(body, iterator);
            List<LanguageElement> breakStatements = FindBreakStatements(body, nodes, elementAfterLoopIndex);
            InsertContinueStatements(body, continueStatements);
            InsertBreakStatements(body, breakStatements);
            body = OptimizeHelper.OptimizeTree(body, _Cache);
            loop.AddNodes(body);
        }
        /// <summary>
        /// Returns the highest node index among the condition tree's If elements that have both
        /// branch targets, or -1 for a null tree or such a leaf. The node after this If is where
        /// the compound condition ends. Example: a root If at 12 whose else branch is an If at 14
        /// with both targets, and whose if branch is a leaf, gives max(12, 14, -1) = 14.
        /// </summary>
        int GetLastIfIndexInCondition(ConditionTree tree, LanguageElementCollection nodes) {
            if(tree == null) return -1;
            If element = tree.Element as If;
            int index = -1;
            if(element != null && tree.ElseBranchTarget != null && tree.IfBranchTarget != null) index = nodes.IndexOf(element);
            else return -1;
            index = System.Math.Max(index, GetLastIfIndexInCondition(tree.ElseBranchTarget, nodes));
            index = System.Math.Max(index, GetLastIfIndexInCondition(tree.IfBranchTarget, nodes));
            return index;
        }
        /// <summary>
        /// Checks whether a node range ending at gotoIndex, with the condition starting at
        /// loopConditionStart, forms a loop, and yields the simplified condition, the body and the
        /// condition's last If. The condition must resolve to exactly two terminal targets. One of
        /// them must be found from firstLoopElement onward, no later than gotoIndex; it becomes the
        /// jump-back point, and the other is the exit.
        /// </summary>
        bool IsLoop(LanguageElement loopConditionStart, LanguageElement firstLoopElement, int gotoIndex, LanguageElementCollection nodes, bool isConditionalLoop, ref Expression condition, out LanguageElementCollection body, out LanguageElement lastElement) {
            body = null; lastElement = null;
            if(loopConditionStart == null) return false;
            ConditionTree tree = null;
            Dictionary<Assignment, ElementReferenceExpression> inlineAssignments = new Dictionary<Assignment, ElementReferenceExpression>();
            LanguageElementCollection targets = null;
            // A condition starts either with an If, or with an Assignment that is inlined into the
            // If after it.
            if(loopConditionStart.ElementType == LanguageElementType.If) {
                targets = IfOptimizer.GetTerminalTargets((If)loopConditionStart, nodes, out tree, inlineAssignments, false);
                condition = ((If)loopConditionStart).Condition as Expression;
            }else if(loopConditionStart.ElementType == LanguageElementType.Assignment) {
                int conditionElementIndex = 0;
                LanguageElementCollection newTargets = new LanguageElementCollection();
                // Copies the tail from the assignment onward; conditionElementIndex then locates
                // the If within the returned collection.
                for(int i = nodes.IndexOf(loopConditionStart); i < nodes.Count; i++) newTargets.Add(nodes[i]);
                newTargets = IfOptimizer.InlineAssignmentIfNecessary(newTargets, inlineAssignments, false, false, out conditionElementIndex);
                if(newTargets[conditionElementIndex].ElementType == LanguageElementType.If) {
                    targets = IfOptimizer.GetTerminalTargets((If)newTargets[conditionElementIndex], nodes, out tree, inlineAssignments, false);
                    condition = ((If)newTargets[conditionElementIndex]).Condition as Expression;
                }
            }
            // Exactly two terminal targets are needed: where the loop jumps back and where it
            // leaves.
            if(tree == null || targets == null || targets.Count != 2) return false;
            int firstLoopElementIndex = nodes.IndexOf(firstLoopElement);
            // A conditional (while/for) loop scans from firstLoopElement to the condition; a do
            // loop checks only firstLoopElement, which for IsDoLoopStart is the start label.
            int lastLoopConditionOrGotoElementIndex = isConditionalLoop ? nodes.IndexOf(loopConditionStart) : firstLoopElementIndex;
            bool correctGoto = false;
            int targetIndex1 = 0, targetIndex2 = 0;
            int ifGotoElementIndex = 0, ifGotoElementCorrectIndex = 0;
            bool hasIfGoto = false, hasNonLabelElement = false;
            // Looks for the first scanned element that is a terminal target. Non-target elements
            // skipped in a conditional loop are recorded in hasNonLabelElement for the label check
            // below. After expansion, the first element is taken as is.
            for(int i = firstLoopElementIndex; i <= lastLoopConditionOrGotoElementIndex; i++) {
                LanguageElement element = nodes[i];
                if(!_InitalIndexWasExpanded && element != null && !targets.Contains(element)) {
                    hasNonLabelElement = isConditionalLoop;
                    continue;
                }
                hasIfGoto = true;
                targetIndex1 = nodes.IndexOf(targets[0]);
                targetIndex2 = nodes.IndexOf(targets[1]);
                // A target missing from nodes sets correctGoto, and the exit is then placed right
                // after the condition's last If.
                correctGoto = targetIndex1 < 0 || targetIndex2 < 0;
                if(element == null && correctGoto) return false;
                // The jump-back point must lie at or before gotoIndex, the body's last node;
                // otherwise the whole check fails.
                ifGotoElementIndex = element != null && !_InitalIndexWasExpanded ? nodes.IndexOf(element) : System.Math.Min(targetIndex1, targetIndex2);
                ifGotoElementCorrectIndex = gotoIndex;
                if(ifGotoElementIndex <= ifGotoElementCorrectIndex) break;
                else return false;
            }
            if(!hasIfGoto) return false;
            int lastIfIndexInCondition = GetLastIfIndexInCondition(tree, nodes);
            // Example: targets at 1 and 5 give an exit at 5; with a missing target and the last
            // condition If at 4, the exit is also 5.
            int falseTargetIndex = correctGoto ? lastIfIndexInCondition + 1 : System.Math.Max(targetIndex1, targetIndex2);
            LanguageElement trueTarget = nodes[ifGotoElementIndex];
            LanguageElement falseTarget = IfOptimizer.ConvertTargetIfNeed(null, nodes[falseTargetIndex], nodes);
            IfOptimizer.InlineAssignments(inlineAssignments, targets);
            // The tree is reduced with the jump-back node as true target and the exit node as
            // false target; a null result rejects the loop.
            condition = ConditionTree.GetConditionSimplified(tree, trueTarget, falseTarget, OptimizeHelper.Processor);
            if(condition == null) return false;
            body = new LanguageElementCollection();
            // initalBodyIndex keeps the jump-back index for the label check below, because
            // ifGotoElementIndex may be reset to the first loop element.
            int initalBodyIndex = ifGotoElementIndex;
            ifGotoElementIndex = trueTarget != firstLoopElement ? nodes.IndexOf(firstLoopElement) : ifGotoElementIndex;
            // Inclusive range. Example: goto at 0, label L1 at 1, a statement at 2, label L3 at 3
            // and the condition If at 4 give gotoIndex 3 and body nodes 1 to 3.
            for(int i = ifGotoElementIndex; i <= ifGotoElementCorrectIndex; i++) body.Add(nodes[i]);
            if(_InitalIndexWasExpanded) CorrectExpandedBody(body);
            // When non-target elements precede the jump-back label, a goto to that label is
            // prepended and the body is optimized. The loop is accepted only if the optimized body
            // starts with a label of that name.
            if(hasNonLabelElement) {
                Goto gotoBodyElement = new Goto();
                Label falseTargetLabel = nodes[initalBodyIndex] as Label;
                if(falseTargetLabel != null) { gotoBodyElement.Label = falseTargetLabel.Name; body.Insert(0, gotoBodyElement); }
                LanguageElementCollection newBody = OptimizeHelper.OptimizeTree(body, _Cache);
                if(newBody == null || newBody.Count == 0) return false;
                Label firstNewElementPartLabel = newBody[0] as Label;
                if(firstNewElementPartLabel == null || firstNewElementPartLabel.Name != nodes[initalBodyIndex].Name) return false;
            }
            // Callers take the node after this one as the first element after the loop.
            lastElement = nodes[lastIfIndexInCondition];
            return true;
        }
        /// <summary>
        /// For each recorded expansion, inserts a goto to the value label just before the key label
        /// in the body. Each key must be in the body, because its IndexOf result is used as the
        /// insert position.
        /// </summary>
        void CorrectExpandedBody(LanguageElementCollection body) {
            if(_ExpandingRange == null) return;
            foreach(var pair in _ExpandingRange) {
                int index = body.IndexOf(pair.Key);
                body.Insert(index, new Goto() { Label = pair.Value.Name });
            }
        }
        /// <summary>
        /// The condition is expected at the node right after gotoIndex; without such a node there
        /// is no loop.
        /// </summary>
        bool IsLoopWithCondition(LanguageElement firstLoopElement, int gotoIndex, LanguageElementCollection nodes, out Expression loopConditionExpression,
           out LanguageElementCollection loopBody, out LanguageElement lastElement) {
            loopConditionExpression = null;
            loopBody = null;
            lastElement = null;
            if(gotoIndex + 1 >= nodes.Count) return false;
            return IsLoop(nodes[gotoIndex + 1], firstLoopElement, gotoIndex, nodes, true, ref loopConditionExpression, out loopBody, out lastElement);
        }
        /// <summary>
        /// Expected shape: an unconditional goto at initialGotoIndex, the body starting right after
        /// it, and the condition starting at the node after the goto's target.
        /// </summary>
        bool IsForOrWhileLoop(int initialGotoIndex, LanguageElement gotoTarget, LanguageElementCollection nodes, out Expression loopConditionExpression, out LanguageElementCollection loopBody, out LanguageElement lastElement) {
            loopConditionExpression = null;
            loopBody = null;
            lastElement = null;
            if(initialGotoIndex < 0) return false;
            if(gotoTarget == null) return false;
            int nextLoopElementIndex = initialGotoIndex + 1;
            if(nextLoopElementIndex >= nodes.Count) return false;
            int gotoTargetIndex = nodes.IndexOf(gotoTarget);
            return IsLoopWithCondition(nodes[nextLoopElementIndex], gotoTargetIndex, nodes, out loopConditionExpression, out loopBody, out lastElement);
        }
        /// <summary>
        /// No iterator is passed, so only jumps to the body's last element become continues.
        /// </summary>
        LanguageElement GetWhileLoop(Label loopStart, Expression condition, LanguageElementCollection body, LanguageElementCollection nodes, int firstElementAfterWhileIndex) {
            AdvancedWhile loop = new AdvancedWhile() { LoopStart = loopStart };
            loop.Condition = condition;
            AddBody(loop, body, null, nodes, firstElementAfterWhileIndex);
            return loop;
        }
        /// <summary>
        /// The start label is the node at doStartIndex; as in GetWhileLoop, continues must target
        /// the body's last element.
        /// </summary>
        LanguageElement GetDoLoop(int doStartIndex, Expression doCondition, LanguageElementCollection nodes, LanguageElementCollection body, int firstElementAfterIndex) {
            AdvancedDo loop = new AdvancedDo(doCondition) { LoopStart = nodes[doStartIndex] as Label };
            AddBody(loop, body, null, nodes, firstElementAfterIndex);
            return loop;
        }
        /// <summary>
        /// Finds where for-loop incrementor candidates may begin. The body must end in a label, and
        /// each goto in it (direct or an If's first child) moves the start up to its target's index
        /// in the body. A goto to the final label returns Count-1, which is past
        /// FindProperIncrementor's first index Count-2, so no incrementor is taken. A statement
        /// skipped by that jump would otherwise run on every pass. Example: gotos to indices 2 and
        /// 4 give 4.
        /// </summary>
        int GetPossibleIncrementorsRangeStart(LanguageElementCollection loopBody) {
            int result = -1;
            LanguageElement lastLabel = loopBody[loopBody.Count - 1] as Label;
            if(lastLabel == null) return -1;
            for(int i = 0; i < loopBody.Count; i++) {
                LanguageElement element = loopBody[i];
                If ifElement = element as If;
                if(ifElement != null && ifElement.NodeCount > 0) element = ifElement.Nodes[0] as LanguageElement;
                Goto gotoElement = element != null ? element as Goto : null;
                if(gotoElement != null) {
                    LanguageElement gotoTarget = OptimizeHelper.GetGotoTarget(gotoElement, loopBody);
                    if(gotoTarget == lastLabel) return loopBody.Count - 1;
                    // A target outside the body yields -1 and does not move the start.
                    result = System.Math.Max(result, loopBody.IndexOf(gotoTarget));
                }
            }
            return result;
        }
        /// <summary>
        /// Scans backwards from the element before the closing label down to incsStartIndex for a
        /// ++, --, += or -= on the same declaration as variable. Such statements on other variables
        /// are passed over; any other statement, or a non-statement, ends the search. Example: in
        /// [L1, a(), i++, j += 2, L2], j finds j += 2 at 3; i skips it and returns i++; k stops at
        /// a() with null.
        /// </summary>
        Statement FindProperIncrementor(int incsStartIndex, Expression variable, LanguageElementCollection loopBody) {
            int maxIndex = loopBody.Count - 2;
            var declaration = _Cache.GetDeclaration(variable);
            for(int i = maxIndex; i >= 0 && i >= incsStartIndex; i--) {
                Statement stm = loopBody[i] as Statement;
                if(stm == null) return null;
                Expression expression = stm.SourceExpression;
                var unaryOpExpression = expression as UnaryOperatorExpression;
                if(unaryOpExpression != null) {
                    if(unaryOpExpression.ElementType == LanguageElementType.Increment || unaryOpExpression.ElementType == LanguageElementType.Decrement) {
                        var expressionDeclaration = _Cache.GetDeclaration(unaryOpExpression.Expression);
                        if(expressionDeclaration != declaration) continue;
                        return stm;
                    }
                }
                AssignmentExpression assignment = expression as AssignmentExpression;
                if(assignment == null || (assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals && assignment.AssignmentOperator != AssignmentOperatorType.MinusEquals)) break;
                if(_Cache.GetDeclaration(assignment.LeftSide) == declaration) return stm;
            }
            return null;
        }
        /// <summary>
        /// Collects the initializer/incrementor pairs for a for loop. Walks backwards from two
        /// nodes before the body's first element, past the node right before it, and takes
        /// consecutive Assignments that each have a matching incrementor. The first node failing
        /// either test ends the walk, and lastInitalizer is the earliest assignment taken. Example:
        /// i = 0 at 4, j = 0 at 5, the goto at 6 and the body from 7: nodes 5 and 4 are paired, and
        /// lastInitalizer is i = 0.
        /// </summary>
        Dictionary<Statement, Statement> GetForStatementDetails(int incsStartIndex, LanguageElementCollection loopBody, LanguageElementCollection nodes, out LanguageElement lastInitalizer) {
            var details = new Dictionary<Statement, Statement>();
            lastInitalizer = null;
            for(int i = nodes.IndexOf(loopBody[0]) - 2; i >= 0; i--) {
                Assignment assignment = nodes[i] as Assignment;
                if(assignment == null) break;
                Expression var = assignment.LeftSide;
                Statement properIncrementor = FindProperIncrementor(incsStartIndex, var, loopBody);
                if(properIncrementor == null) break;
                lastInitalizer = assignment;
                details.Add(assignment, properIncrementor);
            }
            return details;
        }
        /// <summary>
        /// Moves each initializer out of nodes and each incrementor out of the body into the For
        /// header, then attaches the rest of the body. lastInitalizer precedes the body, so
        /// FindContinueStatements treats this iterator as outside the body.
        /// </summary>
        For GetForLoop(Dictionary<Statement, Statement> details, Expression loopCondition, LanguageElementCollection loopBody, LanguageElementCollection nodes, int firstElementAfterForIndex, LanguageElement lastInitalizer) {
            For forStatement = new For() { Condition = loopCondition };
            foreach(var pair in details) {
                nodes.Remove(pair.Key);
                loopBody.Remove(pair.Value);
                forStatement.AddInitializer(pair.Key.SourceExpression);
                forStatement.AddIncrementor(pair.Value.SourceExpression);
            }
            AddBody(forStatement, loopBody, lastInitalizer, nodes, firstElementAfterForIndex);
            return forStatement;
        }
        /// <summary>
        /// Returns false as soon as a non-Empty element is not one of the incrementors. A body made
        /// only of incrementors and Empty elements, or a null map, prefers a while loop.
        /// </summary>
        bool WhileIsMorePreferable(LanguageElementCollection loopBody, Dictionary<Statement, Statement> details) {
            if(details == null) return true;
            foreach(LanguageElement element in loopBody) {
                if(element.ElementType == LanguageElementType.Empty) continue;
                Statement statement = element as Statement;
                if(statement == null || !details.ContainsValue(statement)) return false;
            }
            return true;
        }
        LanguageElement GetForOrWhileLoop(bool defered, Label loopStart, Expression loopCondition, LanguageElementCollection loopBody,
            LanguageElementCollection nodes, int firstElementAfterForIndex, out int indexCorrection) {
            int incrementorsRangeStart = GetPossibleIncrementorsRangeStart(loopBody);
            LanguageElement lastInitalizer = null;
            indexCorrection = 0;
            Dictionary<Statement, Statement> details = GetForStatementDetails(incrementorsRangeStart, loopBody, nodes, out lastInitalizer);
            // Deferred loops, loops without pairs and bodies accepted by WhileIsMorePreferable
            // become while loops, with indexCorrection left at 0.
            if(defered || details == null || details.Count == 0 || WhileIsMorePreferable(loopBody, details)) return GetWhileLoop(loopStart, loopCondition, loopBody, nodes, firstElementAfterForIndex);
            // The removed initializers all precede the loop, so every later index moves down by
            // their count; the exit index is reduced accordingly before GetForLoop removes them.
            indexCorrection = details.Count;
            return GetForLoop(details, loopCondition, loopBody, nodes, firstElementAfterForIndex - indexCorrection, lastInitalizer);
        }
        /// <summary>
        /// Checks whether the If at ifIndex closes a do loop that starts at firstLoopElement, with
        /// the body ending just before the condition. If the If tests a bare variable that the
        /// preceding Assignment sets (same declaration), that assignment starts the condition and
        /// the body ends one node earlier. Example: an If at 9 alone gives start 9 and body end 8;
        /// with such an assignment at 8, start 8 and body end 7.
        /// </summary>
        bool IsLoopingConditionalJump(If ifStatement, int ifIndex, LanguageElement firstLoopElement, LanguageElementCollection nodes, out Expression loopCondition, out LanguageElementCollection body, out LanguageElement lastElement) {
            loopCondition = null; body = null; lastElement = null;
            if(ifStatement == null) return false;
            loopCondition = ifStatement.Condition as Expression;
            int index = ifIndex - 1;
            if(index < 0) return false;
            if(loopCondition is ElementReferenceExpression) {
                Assignment assignment = nodes[ifIndex - 1] as Assignment;
                if(assignment != null) {
                    object variable = Cache.GetDeclaration(loopCondition);
                    object assignmentStivableVariable = Cache.GetDeclaration(assignment.LeftSide);
                    if(variable != null && assignmentStivableVariable != null && variable == assignmentStivableVariable) {
                        loopCondition = assignment.Expression;
                        index--;
                    }
                }
            }
            return IsLoop(nodes[index + 1], firstLoopElement, index, nodes, false, ref loopCondition, out body, out lastElement);
        }
        /// <summary>
        /// Finds the first non-label child of the loop. If it is an If holding only a Break,
        /// removes it and returns its condition, so while(true) { if (c) break; ... } can become a
        /// loop on the reversed condition.
        /// </summary>
        Expression RetrieveBreakConditionFromBody(LanguageElement loopStatement) {
            Expression doCondition = null;
            if(loopStatement == null || loopStatement.NodeCount == 0) return null;
            int ifElementIndex = 0;
            for(; ifElementIndex < loopStatement.NodeCount && loopStatement.Nodes[ifElementIndex] is Label; ifElementIndex++) ;
            if(ifElementIndex >= loopStatement.NodeCount) return null;
            If ifElement = loopStatement.Nodes[ifElementIndex] as If;
            if(ifElement != null && ifElement.NodeCount == 1 && ifElement.Nodes[0] is Break) {
                doCondition = ifElement.Condition as Expression;
                loopStatement.RemoveNode(ifElement);
            }
            return doCondition;
        }
        /// <summary>
        /// The body runs from the label up to just before the furthest plain goto back to it; a
        /// goto implementing ILeaveFlowBreak does not close such a loop. Example: a label at 3 and
        /// a goto to it at 9 give body nodes 3 to 8 and a first element after the loop at 10.
        /// </summary>
        bool IsWhileTrueLoopStart(Label loopStart, int loopStartIndex, LanguageElementCollection nodes, out Goto loopEnd, out LanguageElementCollection body, out int firstElementAfterLoopIndex) {
            firstElementAfterLoopIndex = -1;
            body = null;
            loopEnd = FindLoopingUnconditionalJump(loopStart, loopStartIndex, nodes);
            if(loopEnd == null || loopEnd is ILeaveFlowBreak) return false;
            body = new LanguageElementCollection();
            int gotoIndex = nodes.IndexOf(loopEnd);
            for(int i = loopStartIndex; i < gotoIndex; i++) body.Add(nodes[i]);
            firstElementAfterLoopIndex = gotoIndex + 1;
            return true;
        }
        /// <summary>
        /// The body's first element must be a label. Each later goto, direct or the first child of
        /// any element, that targets it is a continue.
        /// </summary>
        List<LanguageElement> FindWhileTrueContinueStatements(LanguageElementCollection body) {
            List<LanguageElement> result = new List<LanguageElement>();
            if(body == null || body.Count == 0) return result;
            Label loopLabel = body[0] as Label;
            if(loopLabel == null) return result;
            for(int i = 1; i < body.Count; i++) {
                LanguageElement element = body[i];
                Goto gotoElement = element as Goto;
                if(gotoElement == null && element.NodeCount > 0) gotoElement = element.Nodes[0] as Goto;
                if(gotoElement != null && OptimizeHelper.GetGotoTarget(gotoElement, body) == loopLabel) result.Add(gotoElement);
            }
            return result;
        }
        /// <summary>
        /// Like AddBody, but continues are found as jumps to the opening label instead of to the
        /// body's end.
        /// </summary>
        void AddWhileTrueBody(LanguageElement loopStatement, LanguageElementCollection body, LanguageElementCollection nodes, int elementAfterLoopIndex) {
            List<LanguageElement> continueStatements = FindWhileTrueContinueStatements(body);
            List<LanguageElement> breakStatements = FindBreakStatements(body, nodes, elementAfterLoopIndex);
            InsertContinueStatements(body, continueStatements);
            InsertBreakStatements(body, breakStatements);
            body = OptimizeHelper.OptimizeTree(body, _Cache);
            loopStatement.AddNodes(body);
        }
        LanguageElementCollection GetWhileTrueStatement(Label loopStart, LanguageElementCollection body, LanguageElementCollection nodes, int elementAfterLoopIndex) {
            AdvancedWhile whileTrue = new AdvancedWhile() { LoopStart = loopStart };
            Expression whileTrueCondition = new PrimitiveExpression("true");
            AddWhileTrueBody(whileTrue, body, nodes, elementAfterLoopIndex);
            // A leading if-break is lifted out of the body, and its reversed condition replaces
            // true.
            Expression breakCondition = RetrieveBreakConditionFromBody(whileTrue);
            if(breakCondition != null) whileTrueCondition = OptimizeHelper.ReverseCondition(breakCondition, OptimizeHelper.Processor);
            whileTrue.SetCondition(whileTrueCondition);
            // The original start label is followed by the loop, which replaces the whole range
            // including the closing goto.
            return new LanguageElementCollection() { body[0], whileTrue };
        }
        /// <summary>
        /// Removes nodes startIndex through endIndex inclusive, always at startIndex because the
        /// list shifts left, inserts loopNodes there and returns the last inserted index. Example:
        /// start 4 and end 9 remove six nodes, insert two and return 5. An endIndex below
        /// startIndex removes nothing.
        /// </summary>
        int ReplaceNodesInResult(LanguageElementCollection result, LanguageElementCollection loopNodes, int startIndex, int endIndex) {
            for(int i = startIndex; i <= endIndex; i++)
                result.RemoveAt(startIndex);
            result.InsertRange(startIndex, loopNodes);
            return startIndex + loopNodes.Count - 1;
        }
        /// <summary>
        /// Returns the index treated as the initial goto; a plain goto is its own. A goto inside an
        /// If must jump past currentIndex to a target followed by an If, directly or after one
        /// Assignment, whose first child jumps back before that target. The node before that
        /// back-jump target is then the initial index, possibly moved further back by expansion;
        /// otherwise -1. Example: an If at 2 jumps to L at 10, and the If at 11 jumps back to a
        /// label at 5, so the result is 4.
        /// </summary>
        int GetInitalIndex(bool defered, int currentIndex, Goto gotoStatement, LanguageElementCollection nodes) {
            if(!defered) return nodes.IndexOf(gotoStatement);
            LanguageElement target = OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
            int targetIndex = nodes.IndexOf(target);
            If ifElement = null;
            if(targetIndex + 1 < nodes.Count) {
                ifElement = nodes[targetIndex + 1] as If;
                if(ifElement == null && nodes[targetIndex + 1] is Assignment && targetIndex + 2 < nodes.Count)
                    ifElement = nodes[targetIndex + 2] as If;
            }
            if(targetIndex > currentIndex && ifElement != null) {
                Goto posibleLoopIfGoto;
                if((posibleLoopIfGoto = ifElement.Nodes[0] as Goto) != null) {
                    LanguageElement newTarget = OptimizeHelper.GetGotoTarget(posibleLoopIfGoto, nodes);
                    int newTargetIndex = nodes.IndexOf(newTarget);
                    int initalGotoIndex = newTargetIndex - 1;
                    if(initalGotoIndex >= 0 && initalGotoIndex < nodes.Count && newTargetIndex < targetIndex)
                        return ExpandLoopBodyRangeIfNeed(initalGotoIndex, currentIndex, posibleLoopIfGoto, nodes);
                }
            }
            return -1;
        }
        /// <summary>
        /// Repeats the search from the back-jump posibleLoopIfGoto. If another such back-jump is
        /// found, the flag is set and the label after the new index is mapped to the label after
        /// the old one; otherwise the given index is kept.
        /// </summary>
        int ExpandLoopBodyRangeIfNeed(int initalGotoIndex, int currentIndex, Goto posibleLoopIfGoto, LanguageElementCollection nodes) {
            int newInitalGotoIndex = GetInitalIndex(true, currentIndex, posibleLoopIfGoto, nodes);
            if(newInitalGotoIndex < 0) return initalGotoIndex;
            _InitalIndexWasExpanded = true;
            _ExpandingRange.Add(nodes[newInitalGotoIndex + 1] as Label, nodes[initalGotoIndex + 1] as Label);
            return newInitalGotoIndex;
        }
        /// <summary>
        /// Tries to build a loop from the goto at currentIndex. Expansion state is cleared first
        /// because GetInitalIndex may set it for this attempt only. A label already recorded as a
        /// deferred loop's start is refused, so one range is not turned into two loops. Plain gotos
        /// try while(true) at the next label before for/while; deferred ones skip while(true) and
        /// always get a while loop.
        /// </summary>
        bool ProcessPosibleLoopGoto(bool defered, ref int currentIndex, Goto gotoStatement, LanguageElementCollection nodes, List<LanguageElement> deferredInitalElements, ref LanguageElementCollection loopElements, out int initalIndex, out int firstElementAfterLoopIndex) {
            initalIndex = -1; firstElementAfterLoopIndex = -1;
            if(gotoStatement == null || gotoStatement is LeaveGoto) return false;
            LanguageElement gotoTarget = OptimizeHelper.GetGotoTarget(gotoStatement, nodes);
            Expression loopCondition = null;
            LanguageElementCollection targetBody = null;
            LanguageElement lastElement = null;
            _InitalIndexWasExpanded = false;
            _ExpandingRange.Clear();
            initalIndex = GetInitalIndex(defered, currentIndex, gotoStatement, nodes);
            Label loopStart = currentIndex + 1 < nodes.Count ? nodes[currentIndex + 1] as Label : null;
            if(deferredInitalElements.Contains(loopStart)) return false;
            Goto breakLoopGoto;
            if(!defered && loopStart != null && IsWhileTrueLoopStart(loopStart, currentIndex + 1, nodes, out breakLoopGoto, out targetBody, out firstElementAfterLoopIndex)) {
                loopElements = GetWhileTrueStatement(loopStart, targetBody, nodes, firstElementAfterLoopIndex);
                return true;
            }
            if(IsForOrWhileLoop(initalIndex, gotoTarget, nodes, out loopCondition, out targetBody, out lastElement)) {
                // The exit is the node after the condition's last If.
                firstElementAfterLoopIndex = nodes.IndexOf(lastElement) + 1;
                int loopLength;
                LanguageElement loop = GetForOrWhileLoop(defered, loopStart, loopCondition, targetBody, nodes, firstElementAfterLoopIndex, out loopLength);
                // The replacement keeps a copy of the goto's target ahead of the loop.
                LanguageElement gotoTargetClone = gotoTarget.Clone() as LanguageElement;
                loopElements = new LanguageElementCollection() { gotoTargetClone, loop };
                // loopLength counts initializers removed before the goto, so all three indices
                // move down by it; for a deferred loop it is 0.
                currentIndex = currentIndex - loopLength;
                initalIndex = initalIndex - loopLength;
                firstElementAfterLoopIndex = firstElementAfterLoopIndex - loopLength;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tries a loop that starts at the label: first while(true), closed by a later plain goto
        /// to the label, then a do loop, closed by a later If that jumps back to it.
        /// </summary>
        bool ProcessPosibleLoopStartLabel(Label loopStart, int currentIndex, LanguageElementCollection nodes, ref LanguageElementCollection loopElements, out int elementAfterLoopIndex) {
            Goto breakLoopGoto = null;
            LanguageElementCollection targetBody = null;
            elementAfterLoopIndex = -1;
            _InitalIndexWasExpanded = false;
            _ExpandingRange.Clear();
            if(IsWhileTrueLoopStart(loopStart, currentIndex, nodes, out breakLoopGoto, out targetBody, out elementAfterLoopIndex)) {
                loopElements = GetWhileTrueStatement(loopStart, targetBody, nodes, elementAfterLoopIndex);
                return true;
            }
            Expression doCondition = null;
            int conditionIndex = -1;
            if(IsDoLoopStart(loopStart, currentIndex, nodes, out conditionIndex, out doCondition, out targetBody, out elementAfterLoopIndex)) {
                loopElements = GetDoStatement(currentIndex, conditionIndex, doCondition, targetBody, nodes, elementAfterLoopIndex);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A body that is empty or holds only labels becomes a while loop on the same condition;
        /// otherwise a do loop is built. Copies of the start node and of the node before the
        /// condition, when they are labels, precede the loop.
        /// </summary>
        LanguageElementCollection GetDoStatement(int doStartIndex, int conditionIndex, Expression doCondition, LanguageElementCollection body, LanguageElementCollection nodes, int elementAfterLoopIndex) {
            LanguageElement loop;
            if(body.Count == 0 || OptimizeHelper.OnlyLabelsInTheBranch(body))
                loop = GetWhileLoop(nodes[doStartIndex] as Label, doCondition, body, nodes, elementAfterLoopIndex);
            else
                loop = GetDoLoop(doStartIndex, doCondition, nodes, body, elementAfterLoopIndex);
            LanguageElement conditionLabel = nodes[conditionIndex - 1];
            LanguageElement doStartLabel = nodes[doStartIndex];
            LanguageElementCollection result = new LanguageElementCollection();
            if(doStartLabel is Label) result.Add(doStartLabel.Clone());
            if(conditionLabel is Label) result.Add(conditionLabel.Clone());
            result.Add(loop);
            return result;
        }
        /// <summary>
        /// Scans from the end back to just after the label, so the furthest goto naming the label
        /// wins and nearer ones stay in the body as continues. Matching is by label name.
        /// </summary>
        Goto FindLoopingUnconditionalJump(Label loopStart, int loopStartIndex, LanguageElementCollection nodes) {
            if(loopStart == null || loopStartIndex < 0) return null;
            Goto breakLoopGoto = null;
            for(int i = nodes.Count - 1; i > loopStartIndex; i--) {
                Goto currentGoto = nodes[i] as Goto;
                breakLoopGoto = currentGoto;
                if(currentGoto != null && breakLoopGoto.Label == loopStart.Name) return breakLoopGoto;
                breakLoopGoto = null;
            }
            return null;
        }
        /// <summary>
        /// Tries each If after the label in order; the first that IsLoopingConditionalJump accepts
        /// gives the condition index, the body and the exit just after the condition's last If.
        /// </summary>
        bool IsDoLoopStart(Label loopStart, int loopStartIndex, LanguageElementCollection nodes, out int conditionIndex, out Expression doCondition, out LanguageElementCollection body, out int elementAfterLoopIndex) {
            doCondition = null;
            body = null;
            elementAfterLoopIndex = -1;
            conditionIndex = -1;
            if(loopStart == null || loopStartIndex < 0) return false;
            for(int i = loopStartIndex + 1; i < nodes.Count; i++) {
                If ifElement = nodes[i] as If;
                if(ifElement != null) {
                    LanguageElement lastElement;
                    if(IsLoopingConditionalJump(ifElement, i, loopStart, nodes, out doCondition, out body, out lastElement)) {
                        conditionIndex = i;
                        elementAfterLoopIndex = nodes.IndexOf(lastElement) + 1;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans the nodes once, replacing loop ranges in place. The three lists run in parallel
        /// for deferred loops: entry k holds the replacement nodes, the last node of the range and
        /// the node that starts it. A loop found from an If is only recorded. When the scan reaches
        /// its start node, everything from there through the recorded last node is replaced, and
        /// the same index is examined again.
        /// </summary>
        public override LanguageElementCollection Optimize(LanguageElementCollection nodes) {
            List<LanguageElementCollection> loopElements = new List<LanguageElementCollection>();
            LanguageElementCollection loops = new LanguageElementCollection();
            List<LanguageElement> deferredInitalElements = new List<LanguageElement>();
            for(int i = 0; i < nodes.Count; i++) {
                if(deferredInitalElements.Contains(nodes[i])) {
                    int initalElementsIndex = deferredInitalElements.IndexOf(nodes[i]);
                    // The end node is looked up again because earlier replacements may have moved
                    // it.
                    int loopElementIndex = nodes.IndexOf(loops[initalElementsIndex]);
                    LanguageElementCollection loop = loopElements[initalElementsIndex];
                    ReplaceNodesInResult(nodes, loop, i, loopElementIndex);
                    i--;
                    continue;
                }
                LanguageElement element = nodes[i];
                Goto gotoElement = element as Goto;
                if(gotoElement != null) {
                    LanguageElementCollection loop = null;
                    int initialIndex, firstElementAfterLoopIndex;
                    if(ProcessPosibleLoopGoto(false, ref i, gotoElement, nodes, deferredInitalElements, ref loop, out initialIndex, out firstElementAfterLoopIndex)) {
                        ReplaceNodesInResult(nodes, loop, i, firstElementAfterLoopIndex - 1);
                        // Resumes at the first inserted node; the loop's increment lands on it.
                        i = nodes.IndexOf(loop[0]) - 1; continue;
                    }
                }
                If deferredGotoElement = element as If;
                if(deferredGotoElement != null) {
                    // Only an If whose first child is a goto can start a deferred loop.
                    gotoElement = deferredGotoElement.Nodes[0] as Goto;
                    if(gotoElement != null) {
                        LanguageElementCollection loop = null;
                        int initialIndex, firstElementAfterLoopIndex;
                        if(ProcessPosibleLoopGoto(true, ref i, gotoElement, nodes, deferredInitalElements, ref loop, out initialIndex, out firstElementAfterLoopIndex)) {
                            loopElements.Add(loop);
                            // Deferred attempts always yield a while loop with no initializers
                            // removed, so these indices are still valid; the If itself stays in
                            // place for now.
                            loops.Add(nodes[firstElementAfterLoopIndex - 1]);
                            deferredInitalElements.Add(nodes[initialIndex + 1]); continue;
                        }
                    }
                }
                Label potentialLoopStart = element as Label;
                // Exception-block labels are not taken as loop starts.
                if(potentialLoopStart != null && !(potentialLoopStart is ExceptionBlockLabel)) {
                    int elementAfterLoopIndex = -1;
                    LanguageElementCollection loop = null;
                    if(ProcessPosibleLoopStartLabel(potentialLoopStart, i, nodes, ref loop, out elementAfterLoopIndex)) {
                        ReplaceNodesInResult(nodes, loop, i, elementAfterLoopIndex - 1);
                        i = nodes.IndexOf(loop[0]) - 1;
                    }
                }
            }
            // The input collection, changed in place, is returned.
            return nodes;
        }
    }
}
