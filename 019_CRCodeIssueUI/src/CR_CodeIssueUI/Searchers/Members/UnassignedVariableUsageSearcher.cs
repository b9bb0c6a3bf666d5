/*
 * Reports a reference as a possibly unassigned variable when no write to the same name can be
 * found between its declaration scope and the reference. HasIssueForElement screens the reference
 * with ReferenceIsValid, gets the declaration and its scope from NeedAnalyzeAssignments, then runs
 * AnalyzeAssignments. That method collects the writes listed before the reference, tries them from
 * the last back, and runs AssignmentAnalysis.Detect from each write's top statement to the
 * reference. If no write can be analysed, it analyses the whole span from the scope start instead.
 * Names in foreach, for and while headers count as assigned, and the reference's first name range
 * is reported.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Utils;

using System.Runtime.InteropServices;

using System.Windows;
using DevExpress.CodeRush.Common;

using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_CodeIssueUI.Searchers.Members {
    public partial class UnassignedVariableUsageSearcher : BaseJavaScriptElementIterationSearcher {
        /// <summary>
        /// A null reference gives false, and so does a qualified reference whose Source is set.
        /// Otherwise the reference is checked only if LiteModelUtils does not place it inside an
        /// assignment and IsAssigned(IElement) does not treat it as a write.
        /// </summary>
        private bool ReferenceIsValid(IElementReferenceExpression reference) {
            if(reference == null)
                return false;
            if(reference is IQualifiedElementReferenceExpression && ((IQualifiedElementReferenceExpression)reference).Source != null)
                return false;
            return !LiteModelUtils.InsideOfAssignmet(reference) && !IsAssigned(reference);
        }
        /// <summary>
        /// Only these four AssignedBy results count as assigned; every other result of
        /// AssignmentAnalysis.Detect gives false.
        /// </summary>
        private bool IsAssigned(AssignmentAnalysisResult assignmentResult) {
            return assignmentResult == AssignmentAnalysisResult.AssignedByUndefinedValue || assignmentResult == AssignmentAnalysisResult.AssignedByKnownValue ||
                   assignmentResult == AssignmentAnalysisResult.AssignedByValueFromParameter || assignmentResult == AssignmentAnalysisResult.AssignedByValueFromViaInit;
        }
        /// <summary>
        /// The element must be the declaration statement itself. It counts as assigned when it has
        /// an initializer expression or is the loop variable of its parent foreach.
        /// </summary>
        private bool InAssignedDeclaration(IElement element) {
            IVariableDeclarationStatement result = element as IVariableDeclarationStatement;
            if(result == null)
                return false;
            if(result.Expression != null)
                return true;
            IForEachStatement forLoop = result.Parent as IForEachStatement;
            if(forLoop != null && forLoop.LoopVariable == result)
                return true;
            return false;
        }
        /// <summary>
        /// Only out and ref argument directions count as writes; any other direction, or no
        /// direction wrapper at all, does not.
        /// </summary>
        private bool InOutOrRefArgument(IElement element) {
            IArgumentDirectionExpression result = element.Parent as IArgumentDirectionExpression;
            return result != null && (result.Direction == ArgumentDirection.Out || result.Direction == ArgumentDirection.Ref);
        }
        /// <summary>
        /// PostIncrement and PostDecrement are the same values as Increment and Decrement, so both
        /// prefix and postfix forms count as assignments here.
        /// </summary>
        private bool InUnaryOperator(IElement element) {
            IUnaryOperatorExpression result = element.Parent as IUnaryOperatorExpression;
            return result != null && (result.UnaryOperator == UnaryOperatorType.PostIncrement || result.UnaryOperator == UnaryOperatorType.PostDecrement);
        }
        private bool IsLoop(IElement element) {
            return element != null && (element is IForEachStatement || element is IForStatement || element is IWhileStatement);
        }
        /// <summary>
        /// Walks up the parent chain to the nearest foreach, for or while. rootChild receives the
        /// loop's direct child on the path to the element, so callers can tell which part of the
        /// loop holds it. If there is no enclosing loop, both results stay null.
        /// </summary>
        private IElement GetParentLoop(IElement element, out IElement rootChild) {
            IElement result = null;
            rootChild = null;
            if(element == null)
                return result;
            IElement prevParent = element;
            IElement parent = element.Parent;
            while(parent != null) {
                if(IsLoop(parent)) {
                    rootChild = prevParent;
                    result = parent;
                    break;
                }
                prevParent = parent;
                parent = parent.Parent;
            }
            return result;
        }
        private bool IsLoopVarible(IElement element) {
            if(element == null)
                return false;
            IElement rootChild;
            IElement parentLoop = GetParentLoop(element, out rootChild);
            if(parentLoop == null || rootChild == null)
                return false;
            // For foreach, the element counts when its top child is the declared loop variable. It
            // also counts when that child's name range lies between the start of the loop and the
            // end of the iterated expression's first name.
            if(parentLoop is IForEachStatement) {
                IForEachStatement loop = (IForEachStatement)parentLoop;
                if(loop.LoopVariable != null && loop.LoopVariable == rootChild)
                    return true;
                if(loop.Expression != null) {
                    SourceRange variableRange = new SourceRange(loop.FirstNameRange.Start, loop.Expression.FirstNameRange.End);
                    // An empty endpoint means the positions are unknown, so no loop variable is
                    // claimed.
                    if(variableRange.Start.IsEmpty || variableRange.End.IsEmpty)
                        return false;
                    return variableRange.Contains(rootChild.FirstNameRange);
                }

            }
            // For a for loop, the span runs from the first initializer to the end of the last
            // incrementor, so the condition lies inside it. Without initializers or without
            // incrementors, one endpoint is empty and the check falls through to false.
            if(parentLoop is IForStatement) {
                IForStatement loop = (IForStatement)parentLoop;
                TextPoint startPos = loop.Initializers != null && loop.Initializers.Count > 0 ? loop.Initializers[0].FirstNameRange.Start : TextPoint.Empty;
                TextPoint endPos = loop.Incrementors != null && loop.Incrementors.Count > 0 ? loop.Incrementors[loop.Incrementors.Count - 1].FirstNameRange.End : TextPoint.Empty;
                if(!startPos.IsEmpty && !endPos.IsEmpty) {
                    TextRange variableRange = new TextRange(startPos, endPos);
                    return variableRange.Contains(rootChild.FirstNameRange);
                }
            }
            // For while, only the condition's first name range is tested.
            if(parentLoop is IWhileStatement) {
                IWhileStatement loop = (IWhileStatement)parentLoop;
                TextRange conditionRange = loop.Condition != null ? loop.Condition.FirstNameRange : TextRange.Empty;
                if(!conditionRange.IsEmpty) {
                    return conditionRange.Contains(rootChild.FirstNameRange);
                }
            }
            return false;
        }
        /// <summary>
        /// The checks run in order and the first match counts as a write.
        /// </summary>
        private bool IsAssigned(IElement element) {
            if(InAssignment(element))
                return true;
            if(InAssignedDeclaration(element))
                return true;
            if(InOutOrRefArgument(element))
                return true;
            if(InUnaryOperator(element))
                return true;
            if(IsLoopVarible(element))
                return true;
            return false;
        }
        /// <summary>
        /// Steps back over siblings flagged CompletesPrevious, so the root used for the analysis
        /// range starts at the element they complete rather than in the middle of the construct.
        /// </summary>
        private IElement CorrectRootElement(IElement element) {
            while(element != null && element.CompletesPrevious)
                element = element.PreviousSibling;
            return element;
        }
        /// <summary>
        /// Recursion climbs from first until one element contains the other. rootChild is set only
        /// on the way back out of the recursion, to the ancestor of first that is a direct child of
        /// the result, after CorrectRootElement. If the top call itself finds containment,
        /// rootChild stays null.
        /// </summary>
        private IElement GetCommonParent(IElement first, IElement second, ref IElement rootChild) {
            if(first == null || second == null)
                return null;
            if(second.IsParentedBy(first))
                return first;
            if(first.IsParentedBy(second))
                return second;
            IElement result = GetCommonParent(first.Parent, second, ref rootChild);
            if(result != null && rootChild == null)
                rootChild = CorrectRootElement(first);
            return result;
        }
        /// <summary>
        /// Only writes listed before activeReference in the FindAllReferences result are collected.
        /// containsActiveReference tells whether activeReference was reached at all. A null
        /// collection gives an empty list with the flag false.
        /// </summary>
        private List<IElement> GetAssignments(IElement scope, IElement declaration, IElementReferenceExpression activeReference, out bool containsActiveReference) {
            containsActiveReference = false;
            List<IElement> items = new List<IElement>();
            IElementCollection references = declaration.FindAllReferences(scope);
            if(references == null)
                return items;
            foreach(IElement reference in references) {
                if(reference == activeReference) {
                    containsActiveReference = true;
                    break;
                }
                if(IsAssigned(reference))
                    items.Add(reference);
            }
            return items;
        }
        /// <summary>
        /// Detect runs over the root nodes lying inside analysisRange, looking for writes to name.
        /// A null scope, an empty range or an empty name gives false.
        /// </summary>
        private bool ReferenceIsAssigned(IElement scope, SourceRange analysisRange, string name) {
            if(scope == null || analysisRange.IsEmpty || String.IsNullOrEmpty(name))
                return false;
            AssignmentAnalysisResult assignmentResult = AssignmentAnalysis.Detect(new ArrayList(scope.GetNodesAffectedByRange(analysisRange).GetRootNodesInsideRange(analysisRange)), name);
            return IsAssigned(assignmentResult);
        }
        /// <summary>
        /// The return value says whether this write could be analysed, and hasAssignment carries
        /// the verdict. A write in a loop header is accepted at once. Otherwise the range runs from
        /// the start of the write's top statement under the common parent to the start of the
        /// reference.
        /// </summary>
        private bool AnalyzeAssignment(IElement scope, IElement assignment, IElementReferenceExpression reference, out bool hasAssignment) {
            hasAssignment = false;
            if(scope == null || assignment == null || reference == null)
                return false;
            if(IsLoopVarible(assignment)) {
                hasAssignment = true;
                return true;
            }
            IElement rootChild = null;
            GetCommonParent(assignment, reference, ref rootChild);
            // No rootChild means one element directly contains the other, or they share no parent;
            // the candidate is then skipped as unanalysable.
            if(rootChild == null)
                return false;
            SourceRange range = new SourceRange(rootChild.FirstNameRange.Start, reference.FirstNameRange.Start);
            if(range.IsEmpty)
                return false;
            hasAssignment = ReferenceIsAssigned(scope, range, reference.Name);
            return true;
        }
        private void AnalyzeAssignments(IElement declaration, IElement declarationScope, IElementReferenceExpression reference, out bool hasAssignment) {
            hasAssignment = false;
            if(declaration == null || declarationScope == null || reference == null)
                return;
            bool containsActiveReference;
            List<IElement> assignments = GetAssignments(declarationScope, declaration, reference, out containsActiveReference);
            // If the reference was never reached in the scope's reference list, the whole span
            // from the scope start to the reference is analysed by declaration name.
            if(!containsActiveReference) {
                SourceRange range = new SourceRange(declarationScope.FirstNameRange.Start, reference.FirstNameRange.Start);
                hasAssignment = ReferenceIsAssigned(declarationScope, range, declaration.Name);
                return;
            }
            // When the reference was reached but no write preceded it, hasAssignment stays false
            // and the reference is reported.
            if(assignments == null || assignments.Count == 0)
                return;
            bool references = false;
            // Writes nearest the reference are tried first. For example, with writes a, b and c
            // before reference r, c is tried first; if Detect confirms an assignment over c..r, a
            // and b are never analysed.
            for(int i = assignments.Count - 1; i >= 0; i--) {
                bool assignmentResult;
                if(AnalyzeAssignment(declarationScope, assignments[i], reference, out assignmentResult)) {
                    references = true;
                    if(assignmentResult) {
                        hasAssignment = true;
                        break;
                    }
                }
            }
            // If every candidate was skipped, fall back to analysing from the scope start.
            if(!references) {
                SourceRange range = new SourceRange(declarationScope.FirstNameRange.Start, reference.FirstNameRange.Start);
                hasAssignment = ReferenceIsAssigned(declarationScope, range, declaration.Name);
            }
        }
        public override bool HasIssueForElement(IElement element, out SourceRange issueRange) {
            issueRange = SourceRange.Empty;
            IElementReferenceExpression reference = element as IElementReferenceExpression;
            if(!ReferenceIsValid(reference))
                return false;
            IElement declaration, declarationScope;
            if(!NeedAnalyzeAssignments(reference, out declaration, out declarationScope))
                return false;
            bool hasAssigment;
            AnalyzeAssignments(declaration, declarationScope, reference, out hasAssigment);
            if(hasAssigment)
                return false;
            // Only the reference's first name range is marked, not the whole enclosing expression.
            issueRange = reference.FirstNameRange;
            return true;
        }
        private IElementFilter _Filter;
        /// <summary>
        /// The filter is built once on first use and cached, so the iteration visits only
        /// IElementReferenceExpression nodes.
        /// </summary>
        public override IElementFilter Filter {
            get {
                if(_Filter == null)
                    _Filter = new ElementTypeFilter(typeof(IElementReferenceExpression));
                return _Filter;
            }
        }
        public override string IssueMessage {
            get { return "Possibly unassigned variable usage"; }
        }
        public override CodeIssueType IssueType {
            get { return CodeIssueType.Hint; }
        }
    }
}
