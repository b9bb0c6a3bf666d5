/*
 * Collects and filters the locals shown for the current debugger position: variables of the active
 * scope, plus the LINQ range and let variables visible at the active query clause.
 * FillFromActiveScope gathers candidates, skipping parameters and any range already collected, and
 * AcceptsInfo keeps only those declared in the current statement or valid in the active query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Holds DebugLocalInfo objects
    /// </summary>
    class LocalsCache : VariablesCacheBase
    {

        /// <summary>
        /// Collects the variables declared in the active anonymous method, or else the active member
        /// (parameters aside), and the query variables of the active query.
        /// </summary>
        protected override void FillFromActiveScope(HashSet<DebugLocalInfo> result, IDebuggerContext context)
        {
            // An anonymous method takes priority over the enclosing member; the cast gives both
            // operands of ?? a common type.
            LanguageElement scope = (LanguageElement)context.ActiveAnonymousMethod ?? context.ActiveMember;
            if (scope == null)
                return;

            foreach (LanguageElement element in new ElementEnumerable(scope, typeof(BaseVariable), true))
            {
                var variable = element as BaseVariable;
                // Query identifiers are skipped here and added by FillFromQueryExpression, but
                // only for the active clause; duplicates are detected by source range.
                if (variable == null || variable is Param || variable is QueryIdent || result.Any(x => x.Range == variable.Range))
                    continue;
                var newInfo = DebugLocalInfo.FromVariable(variable, context);
                if (newInfo != null)
                    result.Add(newInfo);
            }

            // Adds query variables only when the active element lies inside a query expression.
            var query = context.ActiveElement == null ? null : context.ActiveElement.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
            if (query != null)
                FillFromQueryExpression(result, context, query);
        }

        protected override bool AcceptsInfo(DebugLocalInfo info, IDebuggerContext context)
        {
            return !info.IsParam && (context.StatementRange.Contains(info.NameRange) || IsActiveQueryVariable(info, context));
        }

        private static void FillFromQueryExpression(HashSet<DebugLocalInfo> result, IDebuggerContext context, QueryExpression query)
        {
            var activeElement = context.ActiveElement;
            // Without a clause containing the active element, no query variables are added.
            var activeQueryNode = GetActiveQueryNode(query, activeElement);
            if (activeQueryNode == null)
            {
                return;
            }


            //query variables, some of them could be not visited yet
            var letExpression = activeQueryNode as LetExpression;
            // Let declarations are taken only from the active clause itself.
            if (letExpression != null && letExpression.Declarations != null)
            {
                foreach (QueryIdent queryIdent in letExpression.Declarations)
                {
                    if (result.Any(x => x.Range == queryIdent.Range))
                        continue;
                    var newInfo = DebugLocalInfo.FromVariable(queryIdent, context);
                    if (newInfo != null)
                        result.Add(newInfo);
                }
            }

            // Walks back from the active clause through the earlier clauses; for a from clause,
            // the range variable sits in its first detail.
            for (var prev = activeQueryNode; prev != null; prev = prev.PreviousSibling)
            {
                var inExpression = (prev is FromExpression ? prev.FirstDetail : prev) as InExpression;
                if (inExpression != null && inExpression.QueryIdent != null)
                {
                    if (result.Any(x => x.Range == inExpression.QueryIdent.Range))
                        continue;
                    var newInfo = DebugLocalInfo.FromVariable(inExpression.QueryIdent, context);
                    if (newInfo != null)
                        result.Add(newInfo);
                }
            }
        }

        private static LanguageElement GetActiveQueryNode(QueryExpression query, LanguageElement activeElement)
        {
            // Returns the first clause that contains the active element, or null.
            foreach (LanguageElement clause in query.DetailNodes)
            {
                if (activeElement.IsParentedBy(clause))
                {
                    return clause;
                }
            }
            return null;
        }

        private static bool IsActiveQueryVariable(DebugLocalInfo info, IDebuggerContext context)
        {
            if (!info.IsQueryIdent)
                return false;

            if (context.ActiveElement == null)
                return false;

            var query = context.ActiveElement.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
            if (query == null)
                return false;

            // The active statement must lie inside the query for its variables to apply.
            if (!query.Range.Contains(context.StatementRange))
                return false;

            var activeQueryNode = GetActiveQueryNode(query, context.ActiveElement);
            if (activeQueryNode == null)
                return false;

            if (info.IsInExpressionQueryIdent)
            {
                // Range variables declared anywhere from the query's start through the end of the
                // active clause are visible.
                var allowedRange = new SourceRange(query.Range.Start, activeQueryNode.Range.End);
                return allowedRange.Contains(info.NameRange);
            }
            else if (info.IsLetExpressionQueryIdent)
            {
                // A let variable counts only when it is declared in the active clause.
                return activeQueryNode.Range.Contains(info.NameRange);
            }
            return false;
        }
    }
}
