/*
 * Narrows which references to a variable get replaced when the variable is assigned inside an
 * if/else, a switch/case or a conditional expression. Execute takes the first condition parent
 * that InformationUtils.GetFirstConditionParent returns for the start element.
 * FilterCurrentConditionReferences then walks outward through the enclosing conditions. In the
 * branch that holds the active range, references before it lose MakeReplacement; in the other
 * branches, references go through ReferenceFilter and reads before the first assignment are
 * disabled. Each outer level treats the whole inner if/else as its active range, and the instance
 * fields that hold the inputs for one run are cleared in a finally block.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using Switch = DevExpress.CodeRush.StructuralParser.Switch;


namespace Refactor_Temps.SplitTemporaryVariable
{
    public class ConditionFilter
    {
        #region Private Members
        private LanguageElement _StartElement;
        private Method _ActiveMethod;
        private ArrayList _ReferenceDescriptions;
        private ArrayList _AssignmentDescriptions;
        private LanguageElement _Declaration;
        private LanguageElement _ActiveCondition;
        //------------------------------------------------
        private ConditionFilter()
        { }
        //------------------------------------------------
        private bool Initilize(LanguageElement startElement,
                               LanguageElement declaration,
                               ArrayList assignmentDescriptions,
                               ArrayList referenceDescriptions)
        {
            if (startElement          == null ||
                declaration           == null ||
                assignmentDescriptions == null ||
                referenceDescriptions == null)
                return false;

            // Without an enclosing condition Initilize fails, so Execute changes nothing and
            // reports no condition element.
            LanguageElement firstContidionParent = InformationUtils.GetFirstConditionParent(startElement);

            if (firstContidionParent == null ||
                !CollectionIsValid(assignmentDescriptions) ||
                !CollectionIsValid(referenceDescriptions))
                return false;

            _StartElement   = startElement;
            _Declaration    = declaration;
            _ActiveCondition = firstContidionParent;
            // The start element must lie inside a Method; otherwise nothing is filtered.
            _ActiveMethod    = startElement.GetParent(LanguageElementType.Method) as Method;

            if (_ActiveMethod == null)
                return false;

            _ReferenceDescriptions = referenceDescriptions;
            _AssignmentDescriptions = assignmentDescriptions;
            return true;
        }
        //--------------------------------------------------
        private void Clear()
        {
            _StartElement = null;
            _Declaration  = null;
            _ActiveCondition = null;
            _ActiveMethod = null;
            _ReferenceDescriptions = null;
            _AssignmentDescriptions = null;
        }
        //---------------------------------------------------
        private bool CollectionIsValid(ArrayList collection)
        {
            return (collection != null && collection.Count > 0);
        }
        //----------------------------------------------------
        private bool GetConditionPresence()
        {
            if (_ActiveCondition == null)
                return false;
            else
            {
                // True when there is no declaration or the condition's nodes do not include it,
                // that is, when the variable is declared outside the condition.
                if (_Declaration == null || !_ActiveCondition.HasInNodes(_Declaration))
                    return true;
                else
                    return false;
            }
        }
        //---------------------------------------------------
        private static SourceRange GetTotalConditionRange(LanguageElement condition)
        {
            // Gives the outer level the whole if/else pair as one range, so its branch test sees
            // the inner construct as active whichever half the assignment was in.
            if (condition == null)
                return SourceRange.Empty;

            if (condition is If && condition.NextSibling is Else)
                return new SourceRange(condition.Range.Start, condition.NextSibling.Range.End);

            if (condition is Else && condition.PreviousSibling is If)
                return new SourceRange(condition.PreviousSibling.Range.Start, condition.Range.End);
            else
                return condition.Range;
        }
        //-------------------------------------------------------
        private ArrayList IfConditionRanges(If ifStatement)
        {
            ArrayList results = new ArrayList();

            // The if and the else are kept as separate ranges so that each branch is filtered on
            // its own.
            results.Add(ifStatement.Range);

            if (ifStatement.NextSibling is Else)
                results.Add(ifStatement.NextSibling.Range);
            return results;
        }
        //------------------------------------------------------
        private ArrayList SwitchConditionRanges(Switch switchStatement)
        {
            ArrayList results = new ArrayList();
            if (switchStatement == null)
                return results;

            // Only Case children count, and each case is one branch range.
            for (int i = 0; i < switchStatement.Nodes.Count; i++)
            {
                Case selectedCase = switchStatement.Nodes[i] as Case;

                if (selectedCase != null)
                    results.Add(selectedCase.Range);
            }
            return results;
        }
        //-------------------------------------------------------
        private ArrayList ConditionalExpressionConditionRanges(ConditionalExpression expression)
        {
            ArrayList results = new ArrayList();

            // Only the first node, when it is a BinaryOperatorExpression, yields a range;
            // otherwise the list is empty and nothing is filtered for this expression.
            if (expression.NodeCount > 0 && expression.Nodes[0] is BinaryOperatorExpression)
            {
                BinaryOperatorExpression condition = expression.Nodes[0] as BinaryOperatorExpression;

                results.Add(condition.Range);
            }
            return results;
        }
        //--------------------------------------------------------
        private ArrayList DefineConditionRanges(LanguageElement element)
        {
            if (element is If)
                return IfConditionRanges(element as If);

            // An Else or a Case resolves to its If or Switch, so every branch of the construct is
            // returned whichever branch was passed in.
            if (element is Else)
                return IfConditionRanges(element.PreviousSibling as If);

            if (element is Switch)
                return SwitchConditionRanges(element as Switch);

            if (element is Case)
                return SwitchConditionRanges(element.Parent as Switch);

            if (element is ConditionalExpression)
                return ConditionalExpressionConditionRanges(element as ConditionalExpression);

            return new ArrayList();
        }
        //--------------------------------------------------------
        private void FilterActiveConditionRange(SourceRange conditionRange, SourceRange activeAssignmentRange)
        {
            for (int i = 0; i < this._ReferenceDescriptions.Count; i++)
            {
                ReferenceDescription curRefDescr = (ReferenceDescription)this._ReferenceDescriptions[i];
                LanguageElement referenceElement = curRefDescr.Reference;

                if (referenceElement != null &&
                    conditionRange.Contains(referenceElement.Range))
                {
                    // Example: in the branch { Use(x); x = 5; Use(x); } with x = 5 active, the
                    // first Use(x) starts before the assignment and is not replaced, the second
                    // keeps its state, and references inside x = 5 are skipped.
                    if (activeAssignmentRange.IsEmpty ||
                        !activeAssignmentRange.Contains(referenceElement.Range))
                    {
                        if (referenceElement.Range.Start < activeAssignmentRange.Start)
                            curRefDescr.MakeReplacement = false;
                    }
                }
            }
        }
        //----------------------------------------------------------
        private void FilterNotActiveConditionRange(SourceRange conditionRange)
        {
            for (int i = 0; i < _ReferenceDescriptions.Count; i++)
            {
                ReferenceDescription curRefDescr = (ReferenceDescription)_ReferenceDescriptions[i];
                LanguageElement referenceElement = curRefDescr.Reference;

                if (referenceElement != null &&
                    conditionRange.Contains(referenceElement.Range))
                {
                    // The first assigned reference in a sibling branch ends the scan: the reads
                    // before it have already been disabled, and this loop does not touch the
                    // references after it.
                    if (InformationUtils.ElementIsAssigned(referenceElement))
                    {
                        // If the condition found from the node at the branch start encloses this
                        // assignment, its branches are filtered the same way first.
                        LanguageElement condition = InformationUtils.GetNextCondition(_ActiveMethod.GetNodeAt(conditionRange.Start),
                                                                            false);
                        if (condition != null &&
                            condition.Range.Contains(referenceElement.Range))
                            FilterNotActiveCondition(condition);

                        ReferenceFilter.DisableReferencesInAssignmentExpression(referenceElement, _ReferenceDescriptions);
                        ReferenceFilter.FilterReferencesInParentMethodCall(referenceElement, this._ReferenceDescriptions);
                        return;
                    }
                    else
                        curRefDescr.MakeReplacement = false;
                }
            }
        }
        //---------------------------------------------------------
        private void FilterNotActiveCondition(LanguageElement condition)
        {
            if (!InformationUtils.IsValidCondition(condition))
                return;

            ArrayList ranges = DefineConditionRanges(condition);

            for(int i = 0; i < ranges.Count; i++)
            {
                SourceRange conditionRange = (SourceRange)ranges[i];
                FilterNotActiveConditionRange(conditionRange);
            }
        }
        //--------------------------------------------------------
        private void FilterReferencesInConditionRange(SourceRange conditionRange, SourceRange activeAssignmentRange)
        {
            // An empty range stands for no branch and is ignored.
            if (conditionRange == SourceRange.Empty)
                return;

            // The branch that holds the active range gets the active filter; every other branch is
            // treated as a sibling path.
            if (conditionRange.Contains(activeAssignmentRange))
            {
                FilterActiveConditionRange(conditionRange, activeAssignmentRange);
                return;
            }
            ReferenceFilter.FilterReferencesInRange(this._ReferenceDescriptions, conditionRange, true);
            FilterNotActiveConditionRange(conditionRange);
        }
        //------------------------------------------------------
        private void FilterCurrentConditionReferences(LanguageElement condition,
                                                      SourceRange prevConditionRange)
        {
            if (!InformationUtils.IsValidCondition(condition))
                return;

            ArrayList conditionRanges = DefineConditionRanges(condition);

            for (int i=0; i < conditionRanges.Count; i++)
            {
                SourceRange conditionRange = (SourceRange)conditionRanges[i];
                FilterReferencesInConditionRange(conditionRange, prevConditionRange);
            }

            SourceRange  curConditionRange  = GetTotalConditionRange(condition);
            // The search starts at the parent so the current condition is not found again; the
            // recursion ends when there is no further conditional ancestor.
            LanguageElement parentCondition = InformationUtils.GetFirstConditionParent(condition.Parent);

            if (parentCondition != null)
                FilterCurrentConditionReferences(parentCondition, curConditionRange);
        }
        //------------------------------------------------------
        #endregion Private Members

        public static void Execute(LanguageElement startElement,
                                   LanguageElement declaration,
                                   ArrayList        assignmentDescriptions,
                                   ArrayList        referenceDescriptions,
                                   out              bool hasConditionElement)
        {
            // Stays false when initialization fails.
            hasConditionElement = false;
            ConditionFilter conditionFilter = new ConditionFilter();

            if (!conditionFilter.Initilize(startElement, declaration, assignmentDescriptions, referenceDescriptions))
                return;

            hasConditionElement = conditionFilter.GetConditionPresence();
            try
            {
                // At the innermost level, the active range is the start element's own range.
                conditionFilter.FilterCurrentConditionReferences(conditionFilter._ActiveCondition, startElement.Range);
            }
            finally
            {
                // Clear runs even if filtering throws, so the instance holds no references after
                // Execute.
                conditionFilter.Clear();
            }
        }
    }
}
