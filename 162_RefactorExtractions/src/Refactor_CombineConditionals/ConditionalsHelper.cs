/*
 * Finds runs of neighbouring if statements whose bodies, and else bodies if any, generate the same
 * source text once comments are stripped, so they can be treated as one conditional; the runs are
 * found from a given If, from the selected nodes or from a selection range. StatementsAreEqual is
 * the shared test behind every search: it compares only the generated bodies, never the
 * conditions, and it also requires that the first statement's body be empty or contain a direct
 * return. The sibling walks step over an Else node between two ifs, except
 * GetPreviousEqualConditionals and the range search. A separate helper keeps an expression's
 * simplified form only when simplifying leaves the number of method calls unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_CombineConditionals
{
    public class ConditionalsHelper
    {
        #region Source helpers

        /// <summary>
        /// Walks backwards because ClearComments removes a comment from its parent, which can be
        /// this very list; a forward loop would skip the entry that follows each removed one.
        /// </summary>
        private static void ClearCommentsFromList(NodeList nodes)
        {
            if (nodes == null)
                return;
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                ClearComments(nodes[i] as LanguageElement);
            }
        }

        /// <summary>
        /// A comment is detached from its parent's detail or child list and from its target's
        /// Comments collection, and its own children are not visited; any other element is searched
        /// recursively, detail nodes first, then child nodes. A comment with no parent is left in
        /// place.
        /// </summary>
        private static void ClearComments(LanguageElement element)
        {
            if (element == null)
                return;
            if(element is Comment)
            {
                Comment comment = (Comment)element;
                LanguageElement parent = element.Parent;
                if (parent == null)
                    return;
                if (comment.IsDetailNode)
                {
                    parent.RemoveDetailNode(comment);
                }
                else
                {
                    parent.RemoveNode(comment);
                }
                // The target keeps its own reference to the comment, so removing it from the tree
                // alone would leave it attached there.
                CodeElement target = comment.TargetNode as CodeElement;
                if (target != null)
                {
                    if (target.Comments != null)
                    {
                        if (target.Comments.Contains(comment))
                        {
                            target.Comments.Remove(comment);

                        }
                    }
                }
                return;
            }
            ClearCommentsFromList(element.DetailNodes);
            ClearCommentsFromList(element.Nodes);
        }

        /// <summary>
        /// Emits only the child nodes, so for an If this is the body without the condition.
        /// Comments are stripped from a clone, so the live tree is never changed. Null or childless
        /// elements give an empty string, which makes two empty bodies compare equal.
        /// </summary>
        private static String GenerateNodes(LanguageElement element, bool includeComments)
        {
            if (element == null || element.NodeCount == 0)
                return String.Empty;
            LanguageElement cloneElement = element.Clone() as LanguageElement;
            if (cloneElement == null)
                return String.Empty;
            ElementList nodesList = new ElementList(cloneElement.Nodes, true);
            if(!includeComments)
                ClearCommentsFromList(nodesList.Nodes);
            LanguageElement newElement = nodesList;

            return CodeRush.Language.GenerateElement(newElement);
        }

        /// <summary>
        /// Only direct children are checked, so a return nested inside an inner block is not found.
        /// For example a body holding just "x++;" gives false, while an empty body gives true.
        /// </summary>
        private static bool CanCombineNodes(NodeList nodes)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return true;
            foreach (Object oElement in nodes)
            {
                LanguageElement element = (LanguageElement)oElement;
                if(element is Return)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first statement's body must pass CanCombineNodes; the second passes only if its
        /// text matches. Both must have an else or neither, and the else bodies are compared the
        /// same way as the main bodies.
        /// </summary>
        private static bool StatementsAreEqual(If first, If second)
        {
            if ((first == null) || (second == null))
                return false;
            if (!CanCombineNodes(first.Nodes))
                return false;
            String firstValue = GenerateNodes(first, false);
            String secondValue = GenerateNodes(second, false);
            if (firstValue != secondValue)
                return false;
            Boolean hasFirstElse = first.ElseStatement != null;
            Boolean hasSecondElse = second.ElseStatement != null;
            if (hasFirstElse != hasSecondElse)
                return false;
            String firstElse = hasFirstElse ? GenerateNodes(first.ElseStatement, false) : String.Empty;
            String secondElse = hasSecondElse ? GenerateNodes(second.ElseStatement, false) : String.Empty;
            return (firstValue == secondValue) && (firstElse == secondElse);
        }

        private static LanguageElement[] GetTopLevelNodes(LanguageElement[] elements)
        {
            return SourceModelUtils.GetTopLevelNodes(elements);
        }

        /// <summary>
        /// Support elements are skipped. The first If becomes the reference, and collection stops
        /// at the first non-If or unequal If, which clears the flag while still returning the ifs
        /// gathered so far. Null input returns null with the flag left true; an empty array returns
        /// an empty array.
        /// </summary>
        private static If[] FilterEqualIfStatements(LanguageElement[] elements, out bool allStatementsAreEqual)
        {
            allStatementsAreEqual = true;
            if (elements == null)
                return null;
            int length = elements.Length;
            ArrayList filteredIfStatements = new ArrayList();
            If startStatement = null;
            for (int i = 0; i < length; i++)
            {
                LanguageElement element = elements[i];
                if (element is SupportElement)
                    continue;
                if (!(element is If))
                {
                    allStatementsAreEqual = false;
                    break;
                }
                if (startStatement == null)
                {
                    startStatement = element as If;
                    filteredIfStatements.Add(element);
                }
                else if (StatementsAreEqual(startStatement, element as If))
                    filteredIfStatements.Add(element);
                else
                {
                    allStatementsAreEqual = false;
                    break;
                }
            }
            return (If[])filteredIfStatements.ToArray(typeof(If));
        }

        /// <summary>
        /// Falls back to the statement or variable that encloses the node; a variable that is not a
        /// Statement gives null.
        /// </summary>
        private static Statement GetStatement(SourcePoint point)
        {
            if (point.IsEmpty)
                return null;
            LanguageElement element = CodeRush.Source.GetNodeAt(point);
            if (element == null)
                return null;
            if (element is Statement)
                return element as Statement;
            return element.GetParentStatementOrVariable() as Statement;
        }

        #endregion Source helpers

        #region Conditions helpers

        /// <summary>
        /// Each if is compared with its own predecessor, not with the starting one, so the walk
        /// follows a chain of pairwise equal ifs and returns the earliest. Null comes back only
        /// when the argument is null.
        /// </summary>
        public static If GetTopEqualConditional(If conditional)
        {
            If prevCondition;
            for (If condition = conditional; condition != null; condition = prevCondition)
            {
                LanguageElement previousElement = condition.PreviousCodeSibling;
                prevCondition = previousElement as If;
                if ((previousElement != null) && (previousElement is Else))
                    prevCondition = previousElement.PreviousCodeSibling as If;
                if ((prevCondition == null) || !StatementsAreEqual(condition, prevCondition))
                    return condition;
            }
            return null;
        }

        /// <summary>
        /// Starts at the top of the equal chain and walks forward, comparing each later sibling
        /// against the original conditional, so the result always contains the top if and ends at
        /// the first unequal or non-If sibling.
        /// </summary>
        public static If[] GetSiblingEqualConditionals(If conditional)
        {
            if (conditional == null)
                return null;
            ArrayList filteredConditionals = new ArrayList();
            If topEqualCondition = GetTopEqualConditional(conditional);
            filteredConditionals.Add(topEqualCondition);
            while (topEqualCondition != null)
            {
                LanguageElement nextCodeSibling = topEqualCondition.NextCodeSibling;
                if ((nextCodeSibling != null) && (nextCodeSibling is Else))
                    topEqualCondition = nextCodeSibling.NextCodeSibling as If;
                else
                    topEqualCondition = nextCodeSibling as If;
                if ((topEqualCondition == null) || !StatementsAreEqual(topEqualCondition, conditional))
                    break;
                filteredConditionals.Add(topEqualCondition);
            }
            return (If[])filteredConditionals.ToArray(typeof(If));
        }

        /// <summary>
        /// Stops at the first sibling that is not an If, including an Else. The argument itself is
        /// excluded, and Insert(0) keeps the result in source order, earliest first.
        /// </summary>
        public static If[] GetPreviousEqualConditionals(If conditional)
        {
            ArrayList filteredConditionals = new ArrayList();
            If currentCondition = conditional;
            while (currentCondition != null)
            {
                currentCondition = currentCondition.PreviousCodeSibling as If;
                if ((currentCondition == null) || !StatementsAreEqual(currentCondition, conditional))
                    break;
                filteredConditionals.Insert(0, currentCondition);
            }
            return (If[])filteredConditionals.ToArray(typeof(If));
        }

        /// <summary>
        /// Every element is compared with the first one; a one-element array gives true, a null or
        /// empty array false.
        /// </summary>
        public static bool ConditionsAreEqual(If[] conditionals)
        {
            if ((conditionals == null) || (conditionals.Length == 0))
                return false;
            If startCondition = conditionals[0];
            int length = conditionals.Length;
            for (int i = 1; i < length; i++)
            {
                if (!StatementsAreEqual(startCondition, conditionals[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// When nothing is selected the flag stays false and null is returned.
        /// </summary>
        public static If[] FilterEqualIfStatementsForSelection(out bool allStatementsAreEqual)
        {
            allStatementsAreEqual = false;
            LanguageElement[] nodes = CodeRush.Source.GetSelectedNodes();
            if ((nodes == null) || (nodes.Length == 0))
                return null;
            return FilterEqualIfStatements(GetTopLevelNodes(nodes), out allStatementsAreEqual);
        }

        /// <summary>
        /// The first selected node is used as the start when it is an If; otherwise the statement
        /// at the start of the selection range is used.
        /// </summary>
        public static If[] GetEqualConditonsInSelection(TextViewSelection selection)
        {
            if (selection == null)
                return null;
            If selected = CodeRush.Source.FirstSelectedNode as If;
            SourceRange selectionRange = selection.Range.LogicalRange;
            if (selected == null)
            {
                return GetEqualConditionsInRange(selectionRange);
            }
            return GetEqualConditionsInRange(selectionRange, selected);
        }

        public static If[] GetEqualConditionsInRange(SourceRange range)
        {
            if (range.IsEmpty)
                return null;
            If startCondition = GetStatement(range.Start) as If;
            if (startCondition == null)
                return null;
            return GetEqualConditionsInRange(range, startCondition);
        }

        /// <summary>
        /// Collects only the ifs that lie wholly inside the range, and stops at the first sibling
        /// that starts at or after the range end. Any other sibling before that point that is not
        /// an If equal to startCondition makes the whole result null. For example, three equal ifs
        /// with an else between the first two give null, because the Else is not an If.
        /// </summary>
        private static If[] GetEqualConditionsInRange(SourceRange range, If startCondition)
        {
            ArrayList filteredIfStatements = new ArrayList();
            If nextCondition;
            for (If condition = startCondition; condition != null; condition = nextCondition)
            {
                if (range.Contains(condition.Range))
                {
                    filteredIfStatements.Add(condition);
                }
                LanguageElement nextElement = condition.NextCodeSibling;
                if ((nextElement == null) || (nextElement.Range.Start >= range.End))
                    break;
                nextCondition = nextElement as If;
                if ((nextCondition == null) || !StatementsAreEqual(startCondition, nextCondition))
                    return null;
            }
            return (If[])filteredIfStatements.ToArray(typeof(If));
        }

        #endregion Conditions helpers

        #region Expressions helpers
        /// <summary>
        /// Counts both method calls and method references anywhere in the expression tree; null
        /// counts as zero.
        /// </summary>
        private static int GetMethodCallsCount(Expression element)
        {
            int result = 0;
            if (element == null)
                return result;
            foreach (LanguageElement childElement in element.AllExpressions)
            {
                if ((childElement is MethodCallExpression) || (childElement is MethodReferenceExpression))
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Compares the call counts before and after Simplify. If the original holds two calls and
        /// the simplified form holds one, the original is returned, so simplifying never adds or
        /// removes a call.
        /// </summary>
        public static Expression GetSimplifiedExpressionIfNeeded(Expression lCurrentExpression)
        {
            int countOld = GetMethodCallsCount(lCurrentExpression);
            Expression lSimplifiedExpression = lCurrentExpression.Simplify();
            int countNew = GetMethodCallsCount(lSimplifiedExpression);
            if (countOld != countNew)
                return lCurrentExpression;
            return lSimplifiedExpression;
        }
        #endregion Expressions helpers
    }
}
