/*
 * Checks whether an if statement without else can be replaced. Its body must not be a lone return
 * or continue, and it must not be followed by anything except a return (outside loops) or a
 * continue or the end of its loop. IsAvailable filters the statement's shape, then uses
 * GetNextStatementToExecute to find what runs after the if within the method or the loop from
 * GetParentLoop. GetNextStatementToExecute climbs through parents with GetNextCodeSibling. Loop
 * cases also require the language to have a continue statement.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia
{
    internal partial class ReplaceNestedConditional : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IIfStatement condition = element as IIfStatement;
            if (condition == null)
                return false;

            if (condition.Condition == null)
                return false;

            // Do and foreach statements are rejected explicitly even though they passed the
            // IIfStatement cast.
            if (condition.ElementType == LanguageElementType.DoStatement || condition.ElementType == LanguageElementType.ForeachStatement)
                return false;

            if (condition.CodeChildren.Count == 0)
                return false;

            if (condition.HasElseStatement)
                return false;

            // An if with any Block ancestor is refused.
            if (condition.GetParent(LanguageElementType.Block) != null)
                return false;

            // A parent statement without a delimited block, for example an unbraced body, is
            // refused.
            if (condition.Parent is IStatement statement && !statement.HasDelimitedBlock)
                return false;

            var statementsCount = GetStatementsCount(condition);
            var firstConditionStatement = GetFirstStatement(condition);
            // An if whose only statement is already a return or continue is not offered.
            if (statementsCount == 1)
                if (firstConditionStatement is IReturnStatement || firstConditionStatement is IContinueStatement)
                    return false;

            var conditionLoop = GetParentLoop(condition);
            if (conditionLoop == null)
            {
                var conditionMethod = condition.ParentMember;
                var nextScopeStatement = GetNextStatementToExecute(conditionMethod, condition);
                // Outside loops, when something follows within the method, the answer depends only
                // on whether it is a return. A following statement inside a finally, or nothing at
                // all, falls through to true.
                if (nextScopeStatement != null && !(nextScopeStatement.Parent is IFinallyStatement))
                    return nextScopeStatement is IReturnStatement;
            }
            else
            {
                if (!this.LanguageSupportsContinue(condition))
                    return false;
                var nextLoopStatement = GetNextStatementToExecute(conditionLoop, condition);
                // Inside a loop, the if must either end the loop body or be followed by a
                // continue.
                if (nextLoopStatement != null && !(nextLoopStatement is IContinueStatement))
                    return false;
            }

            return true;
        }

        IStatement GetFirstStatement(IElement element)
        {
            if (element == null)
                return null;
            foreach (IElement child in element.AllChildren)
            {
                if (child is IStatement)
                    return child as IStatement;
            }
            return null;
        }

        /// <summary>
        /// Skips over comments, catch and finally clauses. An index of 0, the last index or a
        /// missing index falls back to NextSibling. A Block result is replaced by its first
        /// statement.
        /// </summary>
        IElement GetNextCodeSibling(IElement element)
        {
            if (element == null)
                return null;

            IElement result = element;
            do
            {
                IElement parent = result.Parent;
                if (parent == null)
                    return null;

                IElementCollection parentCodeChildren = parent.CodeChildren;
                int index = parentCodeChildren.IndexOf(result);
                if ((index > 0) && (index < parentCodeChildren.Count - 1))
                    result = parentCodeChildren[++index];
                else
                    result = result.NextSibling;
            } while ((result != null) && (result is Comment || result is ICatchStatement || result is IFinallyStatement));
            if (result != null && result.ElementType == LanguageElementType.Block)
            {
                IElement firstStatement = GetFirstStatement(result);
                if (firstStatement != null)
                    result = firstStatement;
            }

            return result;
        }
        /// <summary>
        /// When the element has no next sibling, the search climbs to its parent and retries. It
        /// stops with null at the given scope or at any method.
        /// </summary>
        IElement GetNextStatementToExecute(IElement scope, IElement element)
        {
            if (scope == null || element == null)
                return null;

            IElement results = element;
            IElement nextSibling = GetNextCodeSibling(results);
            while (nextSibling == null)
            {
                IElement parent = results.Parent;
                if ((parent == null) || (parent == scope) || parent is IMethodElement)
                    return null;
                
                nextSibling = GetNextCodeSibling(parent);
                results = parent;
            }
            return nextSibling;

        }
        int GetStatementsCount(IElement element)
        {
            int result = 0;
            if (element == null)
                return result;

            foreach (IElement child in element.AllChildren)
            {
                if (child is IStatement)
                    result++;
            }
            return result;
        }
        bool LanguageSupportsContinue(IElement element)
        {
            if (element == null)
                return false;
            // The language counts as supporting continue when its continue statement text is
            // non-null and non-empty.
            string languageID = CodeRush.Language.GetLanguageID(element);
            string content = CodeRush.Language.GetContinueStatement(languageID);
            return (content != null) && (content.Length > 0);
        }
    }
}
