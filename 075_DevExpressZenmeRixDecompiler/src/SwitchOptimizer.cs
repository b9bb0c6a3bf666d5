/*
 * Rebuilds switch statements from flat node lists in which a switch appears as a chain of ifs that
 * compare one variable with constants and jump by goto to labelled blocks. Optimize walks the
 * list, and at each If, IsSwitch follows the chain through the recursive IsSwitchCase. That call
 * gathers the comparing ifs, the default jump and the counts used to accept the shape.
 * GetSwitchStatement then groups the ifs by block into Case nodes, cuts each case body out of the
 * list with GetCaseNodes, and OptimizeBranches turns jumps to the exit label into breaks and
 * re-optimizes each body. The string null-check field is written during IsSwitch and read by
 * GetSwitchStatement, so for one chain the two must run in that order; block order relies on label
 * names of the form Label_<number>.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Switch = DevExpress.CodeRush.StructuralParser.Switch;
using System.Linq;

namespace DevExpress.ZenmeRix.Decompiler
{
    class SwitchOptimizer : Optimizer
    {
        /// <summary>
        /// Set when the chain opens with a check of the form (v = expr) == null, and
        /// GetSwitchStatement then switches on expr instead of a compared variable. IsSwitchCase
        /// overwrites it on the first If of every chain examined, because that call starts with no
        /// variable declaration.
        /// </summary>
        AssignmentExpression _StrNullCheckingAssignment;

        public SwitchOptimizer(DeclarationCache cache)
            : base(cache)
        { }

        bool IsValidRelationalOperation(RelationalOperation ifCondition)
        {
            if (ifCondition == null)
                return false;
            PrimitiveExpression rigthSide = ifCondition.RightSide as PrimitiveExpression;
            if (rigthSide != null)
            {
                return rigthSide.PrimitiveType != PrimitiveType.Null;
            }
            QualifiedElementReference qualRight = ifCondition.RightSide as QualifiedElementReference;
            if (qualRight != null)
            {
                IFieldInfo fieldInfo = OptimizeHelper.Cache.GetDeclaration(qualRight) as IFieldInfo;
                ITypeInfo fieldType = fieldInfo != null ? fieldInfo.Type : null;
                return fieldType != null && fieldType.IsEnum;
            }
            return false;
        }

        /// <summary>
        /// Narrows the two-argument overload to plain equality: a chain whose first sorted if uses
        /// != or &lt; yields null here, and GetSwitchStatement then builds no switch.
        /// </summary>
        ElementReferenceExpression GetSwitchVariable(If ifStatement)
        {
            RelationalOperator relOperator;
            ElementReferenceExpression switchVariable = GetSwitchVariable(ifStatement, out relOperator);
            if (relOperator != RelationalOperator.Equal)
                return null;
            return switchVariable;
        }

        LanguageElement GetIfTarget(If ifStatement, LanguageElementCollection nodes)
        {
            if (ifStatement == null || ifStatement.Nodes == null || ifStatement.NodeCount == 0)
                return null;
            Goto ifGoto = ifStatement.Nodes[0] as Goto;
            if (ifGoto == null)
                return null;
            return OptimizeHelper.GetGotoTarget(ifGoto, nodes);
        }

        /// <summary>
        /// Counts the distinct jump targets of the collected ifs, keyed on the text of each if's
        /// first child, and separately how many of the ifs use !=. For example, ifs jumping to
        /// Label_3, Label_3 and Label_5, one of them by !=, return 2 with inequalityBranchCount 1.
        /// </summary>
        int GetDifferentSwitchIfBlocksCount(LanguageElementCollection switchIfBlocks, out int inequalityBranchCount)
        {
            inequalityBranchCount = 0;
            List<string> labelsList = new List<string>();
            for (int i = 0; i < switchIfBlocks.Count; i++)
            {
                string currentLabel = switchIfBlocks[i].Nodes[0].ToString();
                RelationalOperator relOperator;
                GetCaseExpression(switchIfBlocks[i] as If, out relOperator);
                if (relOperator == RelationalOperator.Inequal)
                    inequalityBranchCount++;
                if (!labelsList.Contains(currentLabel))
                    labelsList.Add(currentLabel);
            }
            return labelsList.Count;
        }

        /// <summary>
        /// Recognizes an if whose condition compares an assignment, parenthesized or not, for
        /// equality with the null literal, and hands back that assignment. Only when the assigned
        /// value is a method reference expression is the assigned variable's recorded type checked,
        /// and any type other than System.String then rejects the match.
        /// </summary>
        bool IsStrNullChecking(If ifStatement, out AssignmentExpression assignment)
        {
            assignment = null;
            if (ifStatement == null || ifStatement.Condition == null)
                return false;
            BinaryOperatorExpression compareExpression = ifStatement.Condition as BinaryOperatorExpression;
            if (compareExpression == null)
                return false;
            Expression binOpExpr = compareExpression.BinaryOperator == BinaryOperatorType.Equal ? compareExpression.LeftSide : null;
            if (binOpExpr == null)
                return false;
            PrimitiveExpression binOpRightSide = compareExpression.RightSide as PrimitiveExpression;
            if (binOpRightSide == null || !binOpRightSide.IsNullLiteral)
                return false;
            if (binOpExpr.ElementType == LanguageElementType.ParenthesizedExpression)
                assignment = (((ParenthesizedExpression)binOpExpr).Expression as AssignmentExpression);
            else
                assignment = binOpExpr as AssignmentExpression;
            ElementReferenceExpression checkedVar = assignment != null ? ((BinaryOperatorExpression)assignment).LeftSide as ElementReferenceExpression : null;
            if (checkedVar != null && (assignment as BinaryOperatorExpression).RightSide != null && ((BinaryOperatorExpression)assignment).RightSide.ElementType == LanguageElementType.MethodReferenceExpression)
            {
                ITypeInfo leftTypeInfo = OptimizeHelper.ElementReferenceTypeInfo[checkedVar];
                if (leftTypeInfo == null || leftTypeInfo.FullName != "System.String")
                    assignment = null;
            }

            return assignment != null;
        }

        /// <summary>
        /// Recursive matcher for one node of the dispatch chain at index. switchVarDecl is fixed by
        /// the first comparison, and every later if must compare that same declaration. A chain
        /// ends successfully at a Label or at a jump other than break or throw, which becomes the
        /// default branch. gtCount counts &lt; splits and caseDefaultGotoCount counts default
        /// jumps, and IsSwitch compares the two. Matching == and != ifs are added to switchIfBlocks
        /// only after the rest of the chain matched, so they arrive innermost first and IsSwitch
        /// sorts them.
        /// </summary>
        bool IsSwitchCase(int index, ref object switchVarDecl, LanguageElementCollection nodes, LanguageElementCollection switchIfBlocks,
                          ref LanguageElement posibleBreakTarget, out FlowBreak caseDefaultBranch, ref int gtCount, ref int caseDefaultGotoCount)
        {
            caseDefaultBranch = null;
            // Running off either end of the list means the chain had no terminating node, so it is
            // not a switch.
            if (index < 0 || index >= nodes.Count)
                return false;
            LanguageElement currentNode = nodes[index];
            if (!(currentNode is If))
            {
                // A label here means the dispatch code is over and the case blocks begin.
                if (currentNode is Label)
                    return true;

                // Any other flow break, such as a goto, is the jump taken when no case matches;
                // break and throw cannot play that part.
                FlowBreak fb = currentNode as FlowBreak;
                if (fb == null || currentNode is Break || currentNode is Throw)
                    return false;
                caseDefaultBranch = fb;
                caseDefaultGotoCount++;
                return true;
            }
            If ifStatement = (currentNode as If);
            // Only the first If of a chain may be the string null check. Its jump counts as a
            // default jump, and matching continues with the next node, using the assigned
            // variable's declaration as the compared one.
            if (switchVarDecl == null && IsStrNullChecking(ifStatement, out _StrNullCheckingAssignment))
            {
                switchVarDecl = Cache.GetDeclaration(_StrNullCheckingAssignment.LeftSide);
                if (switchVarDecl == null)
                    return false;
                caseDefaultBranch = ifStatement.Nodes[0] as FlowBreak;
                caseDefaultGotoCount++;
                return IsSwitchCase(index + 1, ref switchVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out caseDefaultBranch, ref gtCount, ref caseDefaultGotoCount);
            }
            RelationalOperator relOperator;
            ElementReferenceExpression switchVariable = GetSwitchVariable(ifStatement, out relOperator);
            if (switchVariable == null)
                return false;

            // Declarations are compared by reference, so two ifs belong to one chain only when the
            // cache resolves both to the same declaration object.
            object currentSwitchVarDecl = Cache.GetDeclaration(switchVariable);
            if (currentSwitchVarDecl == null)
                return false;

            if (switchVarDecl == null)
                switchVarDecl = currentSwitchVarDecl;

            // An if comparing a different variable ends the match.
            if (currentSwitchVarDecl != switchVarDecl)
                return false;
      
            switch (relOperator)
            {
                // An == if is part of the chain only if everything after it matches too; its own
                // goto target is a case block.
                case RelationalOperator.Equal:
                    if (!IsSwitchCase(index + 1, ref switchVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out caseDefaultBranch, ref gtCount, ref caseDefaultGotoCount))
                        return false;
                    switchIfBlocks.Add(ifStatement);
                    return true;
                // A != if falls through to its case body and jumps past it. Matching resumes after
                // its jump target; if that fails, or no break target is known, the if's own jump
                // is taken as the default branch, provided its goto resolves to a node.
                case RelationalOperator.Inequal:
                    Goto ifGoto = ifStatement.Nodes[0] as Goto;
                    LanguageElement ifTarget = null;
                    if (ifGoto != null)
                    {
                        ifTarget = OptimizeHelper.GetGotoTarget(ifGoto, nodes);
                        int gotoIndex = ifTarget != null ? nodes.IndexOf(ifTarget) : -1;
                        // Only a != that finds no break target yet sets one; a later one is
                        // rejected when its target lies after the known break target.
                        if (gotoIndex > 0 && posibleBreakTarget == null)
                        {
                            // The node before the target ends the previous fall-through body; when
                            // it is a goto, its target is taken as the switch's exit.
                            Goto targetGoto = nodes[gotoIndex - 1] as Goto;
                            posibleBreakTarget = targetGoto == null ? null : OptimizeHelper.GetGotoTarget(targetGoto, nodes);
                        }
                        else if (gotoIndex > nodes.IndexOf(posibleBreakTarget))
                            return false;
                        if (posibleBreakTarget != null && gotoIndex >= 0)
                        {
                            object ifVarDecl = switchVarDecl;
                            if (IsSwitchCase(gotoIndex + 1, ref ifVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out caseDefaultBranch, ref gtCount, ref caseDefaultGotoCount))
                            {
                                switchIfBlocks.Add(ifStatement);
                                return true;
                            }
                        }
                    }
                    if (ifTarget == null)
                        return false;
                    // Fallback: the != if is the last test of the chain, and its jump is the
                    // default branch.
                    caseDefaultBranch = ifStatement.Nodes[0] as FlowBreak;
                    switchIfBlocks.Add(ifStatement);
                    caseDefaultGotoCount++;
                    return true;
                // A < test splits the candidate values in two: one half follows directly and the
                // other starts after the if's target. Both halves must match and end in the same
                // default jump, either gotos to one label or continues to one label, and that jump
                // becomes the default branch of the whole chain.
                case RelationalOperator.LessThan:

                    LanguageElement target = IfOptimizer.GetIfTarget(ifStatement, nodes, false);
                    // A target outside this list cannot hold the second half.
                    int targetIndex = nodes.IndexOf(target);
                    if (targetIndex < 0)
                        return false;
                    FlowBreak fBreak1 = null;
                    FlowBreak fBreak2 = null;
           
                    // Counted before the halves are matched, so a failed split still raises
                    // gtCount for this attempt.
                    gtCount++;

                    // The second half is examined only when the first matches; otherwise fBreak1
                    // stays null and the check below rejects the split.
                    if (IsSwitchCase(index + 1, ref switchVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out fBreak2, ref gtCount, ref caseDefaultGotoCount))
                         IsSwitchCase(targetIndex + 1, ref switchVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out fBreak1, ref gtCount, ref caseDefaultGotoCount);
                    if (fBreak2 == null || fBreak1 == null)
                        return false;
                    if (fBreak2 is AdvancedContinue && fBreak1 is AdvancedContinue)
                    {
                        if (((AdvancedContinue)fBreak2).Label != ((AdvancedContinue)fBreak1).Label)
                            return false;
                    }
                    else
                    {
                        Goto fBreak2Goto = fBreak2 as Goto;
                        Goto fBreak1Goto = fBreak1 as Goto;
                        if (fBreak2Goto == null || fBreak1Goto == null || fBreak2Goto.Label != fBreak1Goto.Label)
                            return false;
                    }
                    caseDefaultBranch = fBreak1;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches a whole chain from startIfStatement and decides whether it is worth a switch.
        /// isRealySwitch marks the balanced shape of &lt; splits, which GetSwitchStatement keeps
        /// even with fewer than two case bodies.
        /// </summary>
        bool IsSwitch(If startIfStatement, LanguageElementCollection nodes, LanguageElementCollection switchIfBlocks, out FlowBreak caseDefaultBranch, out bool isRealySwitch)
        {
            isRealySwitch = false;
            caseDefaultBranch = null;
            int ifIndex = nodes.IndexOf(startIfStatement);
            if (ifIndex < 0)
                return false;
            object switchVarDecl = null;
            int gotoCount = 0, caseDefaultGotoCount = 0;
            LanguageElement posibleBreakTarget = null;

            if (!IsSwitchCase(ifIndex, ref switchVarDecl, nodes, switchIfBlocks, ref posibleBreakTarget, out caseDefaultBranch, ref gotoCount, ref caseDefaultGotoCount))
                return false;

            // Sorted by the number in each goto's label, so that ifs jumping to the same block end
            // up next to each other for the grouping in GetSwitchStatement.
            switchIfBlocks.Sort(new SwitchIfBlocksComparer());
            // Each split has two halves and each final half ends in one default jump, so N splits
            // give exactly N + 1 default jumps. For example, 3 splits give 4 jumps. That balanced shape is
            // taken as a compiled switch even with few distinct targets.
            if (gotoCount != 0 && gotoCount + 1 == caseDefaultGotoCount)
            {
                isRealySwitch = true;
                return true;
            }
            int inequalityBranchCount;
            // When the default jump is not itself one of the listed nodes (it sits inside an if,
            // or there is none), the distinct targets minus the != ifs must reach 2. Example:
            // targets Label_3 and Label_5 with one != if give 2 - 1 = 1, so no switch is built.
            if (!nodes.Contains(caseDefaultBranch) && GetDifferentSwitchIfBlocksCount(switchIfBlocks, out inequalityBranchCount) - inequalityBranchCount < 2)
                return false;

            return true;
        }

        /// <summary>
        /// Collects labels that if-gotos inside a case body jump to outside that body, as
        /// candidates for the switch's exit label. Index 0, the case start, is skipped. A label
        /// defined in the body is removed from the shared list, so candidates from earlier bodies
        /// can be dropped by later ones.
        /// </summary>
        List<string> FindPosibleBreakTargets(LanguageElementCollection branch, List<string> breakLabels)
        {
            for (int i = 1; i < branch.Count; i++)
            {
                Label label = branch[i] as Label;
                if (label != null)
                    breakLabels.Remove(label.Name);
                else
                {
                    If ifStatement = branch[i] as If;
                    if (ifStatement != null)
                    {
                        Goto ifGoto = ifStatement.Nodes[0] as Goto;
                        if (ifGoto != null && OptimizeHelper.GetGotoTarget(ifGoto, branch) == null &&
                            !breakLabels.Contains(ifGoto.Label))
                            breakLabels.Add(ifGoto.Label);
                    }
                }
            }
            return breakLabels;
        }
        /// <summary>
        /// Cuts one case body out of nodes, starting with caseBlockStart itself. Scanning stops
        /// before any node in caseEndNodes, or after a label that is jumped to from before
        /// caseBlockStart. caseBlockEndIndex is the index where scanning stopped, or -1 if nothing
        /// followed the start. The trailing goto is replaced: unless breakGoto is already set, it
        /// becomes breakGoto; a goto to breakGoto's label becomes Break, and a goto to another
        /// label becomes a CorrectGoto. A body without a final jump also gets Break, while one
        /// ending in another flow break, such as return, is kept as it is.
        /// </summary>
        LanguageElementCollection GetCaseNodes(bool isDefaultBranch, LanguageElement caseBlockStart, LanguageElement defaultNodeStart, LanguageElementCollection nodes, 
            LanguageElementCollection caseEndNodes, ref Goto breakGoto, out int caseBlockEndIndex, List<string> breakTargetCandidates)
        {
            LanguageElementCollection retVal = new LanguageElementCollection();
            caseBlockEndIndex = -1;
            if (caseBlockStart == null)
                return retVal;
            retVal.Add(caseBlockStart);
            int ifIndex = nodes.IndexOf(caseBlockStart);
            if (ifIndex < 0)
                return retVal;
            // A case label placed after the default's label leads to code past the default, so the
            // case gets no body of its own: its label becomes an exit candidate and the case holds
            // only a Break.
            if (!isDefaultBranch && caseBlockStart.ElementType == LanguageElementType.Label)
            {
                int gotoIndex = defaultNodeStart != null && defaultNodeStart.ElementType == LanguageElementType.Label ? nodes.IndexOf(defaultNodeStart) : -1;
                if (gotoIndex > 0 && ifIndex > gotoIndex)
                {
                    breakTargetCandidates.Add(caseBlockStart.Name);
                    retVal.Add(new Break());
                    return retVal;
                }
            }
            for (int i = ifIndex + 1; i < nodes.Count; i++)
            {
                LanguageElement caseNode = nodes[i];
                caseBlockEndIndex = i;
                if (caseEndNodes.Contains(caseNode))
                    break;
                retVal.Add(caseNode);
                Label label = caseNode as Label;
                // A label reached by a jump located before caseBlockStart is shared with other
                // code, so it ends this body; the label itself stays in it.
                if (label != null && OptimizeHelper.FindJumpForLabel(label, nodes, 0, nodes.IndexOf(caseBlockStart)) != null)
                    break;
            }
            breakTargetCandidates = FindPosibleBreakTargets(retVal, breakTargetCandidates);
            if (retVal == null || retVal.Count == 0)
                return retVal;
            LanguageElement currentNode = null;
            int index = retVal.Count - 1;
            // Trailing labels are skipped so that the last real statement decides how the body
            // ends.
            while (index >= 0 && (currentNode = retVal[index]) is Label)
            {
                index --;
            }
            Goto currentGoto = currentNode as Goto;
            if (OptimizeHelper.IsFlowBreakNode(currentNode))
            {
                if (currentGoto == null)
                    return retVal;
                if (breakGoto == null)
                    breakGoto = currentGoto;
                // The final goto is removed here; its replacement is appended below.
                if (index >= 0)
                    retVal.RemoveAt(index);
            }
            if (currentGoto != null && breakGoto != null && currentGoto.Label != breakGoto.Label)
                retVal.Add(new CorrectGoto() { Label = currentGoto.Label});
            else
                retVal.Add(new Break());
            return retVal;
        }
        /// <summary>
        /// Sorts caseEndNodes in place by label number, with non-label entries first, and reports
        /// whether label is not the first entry, that is, whether some other block start precedes
        /// it.
        /// </summary>
        bool IsValidDefaultNodeStart(LanguageElementCollection caseEndNodes, LanguageElement label)
        {
            caseEndNodes.Sort(new LabelNameComparer());
            return caseEndNodes.IndexOf(label) > 0;
        }
        /// <summary>
        /// Rewrites the direct children of each case. A goto to the exit label becomes
        /// AdvancedBreak, and so does an if's goto to it. A goto to a block label of the switch
        /// that is not among the same case's children becomes a CorrectGoto, and the label becomes
        /// a CorrectLabel. Does nothing without an exit label.
        /// </summary>
        void ReplaceGotosBySwitchBreaksIfNeed(AdvancedSwitch switchStatement, string breakLabelName)
        {
            if (string.IsNullOrEmpty(breakLabelName))
                return;
            foreach (LanguageElement statement in switchStatement.Nodes)
            {
                if (statement.NodeCount == 0)
                    continue;
                NodeList nodes = statement.Nodes;
                for (int i = 0; i < nodes.Count; i++)
                {
                    Goto gotoNode = nodes[i] as Goto;
                    If ifNode;
                    Goto ifGoto;
                    if (gotoNode != null)
                    {
                        if (gotoNode.Label == breakLabelName)
                        {
                            statement.ReplaceNode(gotoNode, new AdvancedBreak(breakLabelName));
                        }
                        Label label;
                        if (switchStatement.IsSwitchBlockLabel(gotoNode.Label, out label))
                        {
                            if (!nodes.Contains(label))
                            {
                                if (label.Parent != null)
                                    label.Parent.ReplaceNode(label, new CorrectLabel() { Name = label.Name });
                                statement.ReplaceNode(gotoNode, new CorrectGoto() { Label = gotoNode.Label });
                                continue;
                            }
                        }
                    }
                    else if ((ifNode = nodes[i] as If) != null)
                    {

                        ifGoto = ifNode.Nodes[0] as Goto;
                        if (ifGoto != null && ifGoto.Label == breakLabelName)
                            ifNode.ReplaceNode(ifGoto, new AdvancedBreak(breakLabelName));
                    }
                }
            }
        }
        /// <summary>
        /// Rewrites exit jumps first, then passes each non-empty case's children through
        /// OptimizeHelper.OptimizeTree and puts the result back in place of the originals.
        /// </summary>
        void OptimizeBranches(AdvancedSwitch switchStatement, string breakLabelName)
        {
            ReplaceGotosBySwitchBreaksIfNeed(switchStatement, breakLabelName);
            foreach (LanguageElement statement in switchStatement.Nodes)
            {
                if (statement.NodeCount == 0)
                    continue;
                LanguageElementCollection nodes = LanguageElementCollection.FromNodeList(statement.Nodes);
                statement.RemoveNodes(nodes);
                var optimizedNodes = OptimizeHelper.OptimizeTree(nodes, Cache);
                statement.AddNodes(optimizedNodes);
            }
        }

        /// <summary>
        /// Finds the first case of a group that already received a body and returns its position
        /// among its parent's children. This happens when a later run of ifs leads to a block that
        /// was already built.
        /// </summary>
        bool CaseGroupAlreadyHasNodes(LanguageElementCollection caseBlocks, out int caseWithNodesIdx)
        {
            caseWithNodesIdx = -1;
            foreach (Case c in caseBlocks)
            {
                if (c != null && c.NodeCount > 0)
                {   
                    caseWithNodesIdx = c.Parent.Nodes.IndexOf(c);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts only expressions whose type is a value type, an enum or System.String. A
        /// recorded reference type is used when present; otherwise the type comes from the
        /// declaration, either a variable's declared type or a method's return type, and any other
        /// declaration kind gives false.
        /// </summary>
        bool IsValidType(ElementReferenceExpression switchExpression)
        {
            if (switchExpression == null)
                return false;
            if (OptimizeHelper.ElementReferenceTypeInfo.ContainsKey(switchExpression))
            {
                ITypeInfo refTypeInfo = OptimizeHelper.ElementReferenceTypeInfo[switchExpression];
                return refTypeInfo != null && (refTypeInfo.IsValueType || refTypeInfo.IsEnum || refTypeInfo.FullName == "System.String");

            }
            
            var decl = OptimizeHelper.Cache.GetDeclaration(switchExpression);
            if (decl == null)
                return false;

            ITypeInfo declType = null;
            if (decl is BaseVariable)
                declType = OptimizeHelper.Cache.GetDeclaration(((BaseVariable)decl).MemberTypeReference) as ITypeInfo;
            else if (decl is IMethodInfo)
                declType = ((IMethodInfo)decl).ReturnType;
            return declType != null && (declType.IsValueType || declType.IsEnum || declType.FullName == "System.String");
        }

        /// <summary>
        /// When the default jump lands directly on a goto, that goto is taken as the switch's exit
        /// jump; otherwise this returns null.
        /// </summary>
        Goto GetBreakGotoFromDefaultBranch(LanguageElementCollection nodes, LanguageElement defaultNodeStart)
        {
            if (nodes == null || defaultNodeStart == null)
                return null;
            var defaultNodeStartIndex = nodes.IndexOf(defaultNodeStart);
            if (defaultNodeStartIndex < 0 || defaultNodeStartIndex >= nodes.Count)
                return null;
            return nodes[defaultNodeStartIndex] as Goto;
        }

        /// <summary>
        /// Builds the AdvancedSwitch for a matched chain, or returns null when the shape cannot be
        /// turned into one. lastElementIndex is the furthest node consumed by any case body, which
        /// Optimize uses to skip the consumed nodes.
        /// </summary>
        LanguageElement GetSwitchStatement(LanguageElementCollection switchIfBlocks, bool isRealySwitch, LanguageElementCollection nodes, LanguageElement gotoDefaultCase, LanguageElement defaultNodeStart, out int lastElementIndex)
        {
            lastElementIndex = -1;
            ElementReferenceExpression switchExpression = null;
            // In the string null-check form, the switch is on the assigned expression rather than
            // on the variable it was stored in.
            if (_StrNullCheckingAssignment != null)
                switchExpression = _StrNullCheckingAssignment.RightSide as ElementReferenceExpression;
            else
                switchExpression = GetSwitchVariable(switchIfBlocks[0] as If);
            if (switchExpression == null || !IsValidType(switchExpression))
                return null;
            AdvancedSwitch retVal = new AdvancedSwitch() { Expression = switchExpression };
            // caseEndNodes holds every block start (the default and each distinct goto target), so
            // any body stops at the next block. nodesCount ends as the index of the earliest
            // target, the first node after the dispatch code.
            LanguageElementCollection caseEndNodes = new LanguageElementCollection();
            if (defaultNodeStart != null)
                caseEndNodes.Add(defaultNodeStart);
            int nodesCount = nodes.Count;
            for (int i = 0; i < switchIfBlocks.Count; i ++)
            {
                 Goto ifGoto = (switchIfBlocks[i] as If).Nodes[0] as Goto;
                if (ifGoto == null)
                    continue;
                LanguageElement ifTarget = OptimizeHelper.GetGotoTarget(ifGoto, nodes);
                if (ifTarget == null || caseEndNodes.Contains(ifTarget))
                    continue;
                nodesCount = Math.Min(nodesCount, nodes.IndexOf(ifTarget));
                caseEndNodes.Add(ifTarget);
            }
    
            int defaultNodesStartIndex = nodes.IndexOf(gotoDefaultCase);
            // A default jump that is itself in the list must be the last dispatch node, right
            // before the first block; otherwise no switch is built.
            if (defaultNodesStartIndex >= 0 && defaultNodesStartIndex != nodesCount - 1)
                return null;
            Dictionary<LanguageElement, LanguageElementCollection> caseNodes = new Dictionary<LanguageElement, LanguageElementCollection>();
            List<string> breakTargetCandidates = new List<string>();
            LanguageElementCollection defaultCollection = new LanguageElementCollection();
            Goto breakGoto = GetBreakGotoFromDefaultBranch(nodes, defaultNodeStart);
            // Groups runs of sorted ifs that lead to the same block start into one set of case
            // labels. For example, x == 1 and x == 4 both jumping to Label_7 give case 1 and case
            // 4 sharing one body; the body is attached to the last case so that the first falls
            // into it.
            for (int i = 0; i < switchIfBlocks.Count; i++)
            {
                If currentIfStatement = null;
                LanguageElement switchCaseNodeStart = null;
                Case currentCase = null;
                int j = i;
                for (; j < switchIfBlocks.Count; j ++)
                {
                    currentIfStatement = switchIfBlocks[j] as If;
                    RelationalOperator relOperator;
                    Expression r = GetCaseExpression(currentIfStatement, out relOperator);
                    Goto ifGoto = currentIfStatement.Nodes[0] as Goto;
                    if (ifGoto == null)
                        break;
                    LanguageElement thisCaseNodeStart = null;
                    // An == if's block is its goto target; a != if's block is the node right after
                    // it, which it falls through to.
                    if (relOperator == RelationalOperator.Equal)
                        thisCaseNodeStart = OptimizeHelper.GetGotoTarget(ifGoto, nodes);
                    else if (relOperator == RelationalOperator.Inequal)
                        thisCaseNodeStart = nodes[nodes.IndexOf(currentIfStatement) + 1];
                    if (switchCaseNodeStart == null)
                        switchCaseNodeStart = thisCaseNodeStart;
                    if (switchCaseNodeStart != thisCaseNodeStart || thisCaseNodeStart == null)
                        break;
                    // An if leading to the default block is saved to become an extra case label of
                    // the default, and the outer loop resumes after it.
                    if (thisCaseNodeStart == defaultNodeStart)
                    {
                        defaultCollection.Add(currentIfStatement);
                        i = j;
                        switchCaseNodeStart = null;
                        break;
                    }
                    currentCase = new Case(); 
                    currentCase.Expression = r;
                    if (caseNodes.ContainsKey(switchCaseNodeStart))
                        caseNodes[switchCaseNodeStart].Add(currentCase);
                    else
                        caseNodes.Add(switchCaseNodeStart, new LanguageElementCollection() { currentCase });
                }
                if (switchCaseNodeStart != null && caseNodes.ContainsKey(switchCaseNodeStart))
                {
                    LanguageElementCollection currentCaseGroup = caseNodes[switchCaseNodeStart];
                    if (currentCaseGroup != null && currentCaseGroup.Count != 0)
                    {
                        int idx;
                        // Ifs for a block that already has a body are inserted as bare case labels
                        // before that case, so they share its body. For example, with idx 2 two
                        // new cases go to positions 2 and 3, and the case with the body moves to
                        // 4.
                        if (CaseGroupAlreadyHasNodes(currentCaseGroup, out idx) && idx >= 0)
                        {
                            foreach (Case c in currentCaseGroup)
                                if (c != null && c.Parent == null)
                                    retVal.InsertNode(idx++, c);
                        }
                        else
                        {
                            // The body goes on the last case of the group; the earlier ones stay
                            // empty and fall into it.
                            retVal.AddCaseStatements(currentCaseGroup);

                            int caseBlockEndIndex;
                            LanguageElementCollection nodeAdds = GetCaseNodes(false, switchCaseNodeStart, defaultNodeStart, nodes, caseEndNodes, ref breakGoto, out caseBlockEndIndex, breakTargetCandidates); 
                            if (caseBlockEndIndex > lastElementIndex)
                                lastElementIndex = caseBlockEndIndex;

                            currentCase.AddNodes(nodeAdds);
                        }
                        if (!retVal.SwitchBlockLabels.Contains(switchCaseNodeStart as Label))
                            retVal.SwitchBlockLabels.Add(switchCaseNodeStart as Label);

                        // The outer loop's increment then resumes at j, the first if that did not
                        // belong to this group.
                        i = j - 1;
                    }
                }
            }

            // Without an exit goto, a single exit candidate left by the bodies is taken as the
            // exit label; with none or more than one, no exit label is set.
            string breakLabelName = breakGoto == null && breakTargetCandidates.Count == 1 ? breakTargetCandidates[0] : null;
            if (breakLabelName != null)
            {
                breakGoto = new Goto();
                breakGoto.Label = breakLabelName;
            }

            Case defaultCase = null;
            // Each if that jumped to the default block becomes a case label placed before the
            // default.
            for (int i = 0; i < defaultCollection.Count; i++)
            {
                RelationalOperator relOperator;
                Expression e = GetCaseExpression(defaultCollection[i] as If, out relOperator);
                defaultCase = new Case();
                defaultCase.Expression = e;
                retVal.AddCaseStatement(defaultCase);
            }
            // The default gets its own body only when its block is not the exit itself; the exit
            // target is added to caseEndNodes so that the default body stops there.
            if (defaultNodeStart != null && breakGoto != null && defaultNodeStart != OptimizeHelper.GetGotoTarget(breakGoto, nodes))
            {
                LanguageElement target = OptimizeHelper.GetGotoTarget(breakGoto, nodes);
                if (target != null)
                    caseEndNodes.Add(target);
                defaultCase = new Case();
                defaultCase.IsDefault = true;
                int lastIndex;
                LanguageElementCollection children = GetCaseNodes(true, defaultNodeStart, defaultNodeStart, nodes, caseEndNodes, ref breakGoto, out lastIndex, breakTargetCandidates);
                defaultCase.AddNodes(children);
                retVal.AddCaseStatement(defaultCase);
                if (!retVal.SwitchBlockLabels.Contains(defaultNodeStart as Label))
                    retVal.SwitchBlockLabels.Add(defaultNodeStart as Label);

                if (lastIndex > lastElementIndex)
                    lastElementIndex = lastIndex;
            }
            else if (breakGoto == null || !IsValidDefaultNodeStart(caseEndNodes, defaultNodeStart) || defaultNodeStart == OptimizeHelper.GetGotoTarget(breakGoto, nodes))
            {
                // For the conditions tested here, no default body is emitted, and the last case
                // label collected for the default block gets only a Break.
                if (defaultCase != null)
                    defaultCase.AddNode(new Break());
            }
            // No body was read, so nothing was consumed and no switch is built.
            if (lastElementIndex < 0)
                return null;
            if (IsUnnecessarySwitch(retVal, isRealySwitch))
                return null;
            retVal.BreakGoto = breakGoto;
            OptimizeBranches(retVal, breakGoto != null ? breakGoto.Label : breakLabelName);
            return retVal;
        }

        /// <summary>
        /// Rejects a switch with fewer than two cases that own a body, unless the chain had the
        /// balanced &lt; shape. For example, one case body plus two empty labels counts 1, so the
        /// chain stays as ifs.
        /// </summary>
        bool IsUnnecessarySwitch(Switch switchStaement, bool isRealySwitch)
        {
            if (isRealySwitch)
                return false;
            int caseCount = 0;
            for (int i = 0; i < switchStaement.NodeCount; i++)
            {
                Case c = switchStaement.Nodes[i] as Case;
                if (c != null && c.NodeCount > 0)
                    caseCount++;
            }
            if (caseCount >= 2)
                return false;
            return true;
        }
        /// <summary>
        /// Walks the list once, copying non-if nodes and any if that does not start an accepted
        /// switch. When a switch is built, the nodes it consumed are skipped, and a label at the
        /// last consumed index is kept after the switch.
        /// </summary>
        public override LanguageElementCollection Optimize(LanguageElementCollection nodes)
        {
            LanguageElementCollection retVal = new LanguageElementCollection();
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];

                if (node.ElementType != LanguageElementType.If)
                {
                    retVal.Add(node);
                    continue;
                }
                FlowBreak caseDefaultBranch = null;
                LanguageElementCollection switchBranches = new LanguageElementCollection();
                bool isRealySwitch = false;
                if (!IsSwitch(node as If, nodes, switchBranches, out caseDefaultBranch, out isRealySwitch))
                {
                    retVal.Add(node);
                    continue;
                }

                LanguageElement defaultNodeStart;
                // The default block starts at a default goto's target; other default jumps, such
                // as a continue, are handed to IfOptimizer.ConvertTargetIfNeed.
                if (caseDefaultBranch is Goto)
                    defaultNodeStart = OptimizeHelper.GetGotoTarget(caseDefaultBranch as Goto, nodes);
                else
                    defaultNodeStart = IfOptimizer.ConvertTargetIfNeed(node as If, caseDefaultBranch, nodes);

                int lastElementIndex;
                LanguageElement switchStatment = GetSwitchStatement(switchBranches, isRealySwitch, nodes, caseDefaultBranch, defaultNodeStart, out lastElementIndex);
                if (switchStatment == null)
                {
                    retVal.Add(node);
                    continue;
                }
                retVal.Add(switchStatment);
                if (nodes[lastElementIndex] is Label)
                    retVal.Add(nodes[lastElementIndex]);
                // The loop's increment moves past the last consumed node.
                i = lastElementIndex;
            }
            return retVal;
        }

        /// <summary>
        /// The variable an if of the chain compares (if (x == 1) goto ...), with the comparison;
        /// null and None where the condition is no comparison of a variable.
        /// </summary>
        ElementReferenceExpression GetSwitchVariable(If ifStatement, out RelationalOperator relOperator)
        {
            Expression left, right;
            if (!GetComparison(ifStatement, out relOperator, out left, out right))
                return null;
            // When both sides are references, the left one is taken as the variable.
            return (left as ElementReferenceExpression) ?? (right as ElementReferenceExpression);
        }
        /// <summary>The value an if of the chain compares its variable with (the case's value).</summary>
        Expression GetCaseExpression(If ifStatement, out RelationalOperator relOperator)
        {
            Expression left, right;
            if (!GetComparison(ifStatement, out relOperator, out left, out right))
                return null;
            // Example: for 3 == x the left side is not a reference, so 3 is returned; for x == y,
            // y is returned.
            return left is ElementReferenceExpression ? right : left;
        }
        /// <summary>
        /// Strips parentheses from the if's condition and splits a relational operation into its
        /// operator and sides; any other condition gives false, None and null sides.
        /// </summary>
        static bool GetComparison(If ifStatement, out RelationalOperator relOperator, out Expression left, out Expression right)
        {
            relOperator = RelationalOperator.None;
            left = right = null;
            RelationalOperation comparison = ifStatement == null ? null : OptimizeHelper.ExtractFromParens(ifStatement.Condition) as RelationalOperation;
            if (comparison == null)
                return false;
            relOperator = comparison.RelationalOperator;
            // The tests an IL switch becomes compare by value: they count as (in)equality.
            if (relOperator == RelationalOperator.ValueEquality)
                relOperator = RelationalOperator.Equality;
            else if (relOperator == RelationalOperator.ValueInequality)
                relOperator = RelationalOperator.Inequality;
            left = comparison.LeftSide;
            right = comparison.RightSide;
            return true;
        }

        internal class SwitchIfBlocksComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Orders ifs by the number in their goto label, with ifs whose first child is not a
            /// goto first. Labels must read Label_&lt;number&gt;, or int.Parse throws. Example:
            /// Label_12 against Label_9 compares 12 with 9 and gives 1, though as text Label_12
            /// would sort first.
            /// </summary>
            public int Compare(object x, object y)
            {
                If switchIf1 = x as If;
                If switchIf2 = y as If;
                Goto switchIfGoto1 = switchIf1.Nodes[0] as Goto;
                Goto switchIfGoto2 = switchIf2.Nodes[0] as Goto;
                string label1 = switchIfGoto1 != null ? switchIfGoto1.Label : null;
                string label2 = switchIfGoto2 != null ? switchIfGoto2.Label : null;
                if (label1 == null && label2 == null)
                    return 0;
                if (label1 == null)
                    return -1;
                if (label2 == null)
                    return 1;
                int idx1 = int.Parse(label1.Replace("Label_", ""));
                int idx2 = int.Parse(label2.Replace("Label_", ""));
                return Math.Sign(idx1 - idx2);
            }

            #endregion
        }

        internal class LabelNameComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Applies the same numeric order to Label nodes, with anything that is not a Label
            /// sorted before labels.
            /// </summary>
            public int Compare(object x, object y)
            {
                Label l1 = x as Label;
                Label l2 = y as Label;
                if (l1 == null && l2 == null)
                    return 0;
                if (l1 == null)
                    return -1;
                if (l2 == null)
                    return 1;
                string label1 = l1.Name;
                string label2 = l2.Name;

                int idx1 = int.Parse(label1.Replace("Label_", ""));
                int idx2 = int.Parse(label2.Replace("Label_", ""));
                return Math.Sign(idx1 - idx2);
            }

            #endregion
        }

    }
}
