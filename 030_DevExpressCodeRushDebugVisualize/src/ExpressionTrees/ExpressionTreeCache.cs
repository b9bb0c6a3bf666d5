/*
 * Keeps expression trees per debug scope, using the context's NestedScope as the key when it is
 * set and its Scope otherwise, and refreshes them from the statement analyzer on request. The
 * active-tree queries and GetOrCreateKnownTopExpressionTreeAsync all go through
 * GetExpressionTreesCoreAsync. That method creates the scope's list on first use, optionally
 * refills it, and returns only the trees that lie inside the requested span. A refill keeps a
 * cached tree whose span and source text still match and otherwise disposes and replaces it; in
 * both cases values can be copied over from a previous tree at the same span.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.DebugVisualizer.Core;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
    class ExpressionTreeCache : IExpressionTreeCache
    {
        private readonly Dictionary<IDebugScope, List<ExpressionTree>> expressionTreeCache;
        /// <summary>
        /// One completed empty task is reused for every lookup that finds nothing.
        /// </summary>
        private readonly Task<IEnumerable<ExpressionTree>> emptyTreesTask = Task.FromResult(Enumerable.Empty<ExpressionTree>());

        public ExpressionTreeCache()
        {
            expressionTreeCache = new Dictionary<IDebugScope, List<ExpressionTree>>();
        }

        public int CountExpressions(IDebugScope scope)
        {
            List<ExpressionTree> expressionTrees;
            if (!expressionTreeCache.TryGetValue(scope, out expressionTrees))
            {
                return 0;
            }
            return expressionTrees.Count;
        }

        /// <summary>
        /// Read-only lookup: unlike the core method it never creates a list for a scope, and it
        /// returns the whole list without span filtering.
        /// </summary>
        public Task<IEnumerable<ExpressionTree>> GetExpressionTreesAsync(IDebuggerContext context)
        {
            if (context == null)
            {
                return emptyTreesTask;
            }
            if (context.Scope == null)
            {
                return emptyTreesTask;
            }
            List<ExpressionTree> expressionTrees;
            // NestedScope takes precedence, matching the key used by GetExpressionTreesCoreAsync.
            if (!expressionTreeCache.TryGetValue(context.NestedScope ?? context.Scope, out expressionTrees))
            {
                return emptyTreesTask;
            }
            return Task.FromResult((IEnumerable<ExpressionTree>)expressionTrees);
        }

        /// <summary>
        /// Uses the current statement span, so trees cached for the scope from other statements are
        /// filtered out.
        /// </summary>
        public Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(IDebuggerContext context, bool analyzeNewExpressions)
        {
            return GetExpressionTreesCoreAsync(context, context.CurrentStatementSpan, analyzeNewExpressions, null);
        }

        public Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(IDebuggerContext context, bool analyzeNewExpressions, IEnumerable<ExpressionTree> previousExpressionTrees)
        {
            return GetExpressionTreesCoreAsync(context, context.CurrentStatementSpan, analyzeNewExpressions, previousExpressionTrees);
        }

        /// <summary>
        /// Needs a tree whose span equals expressionSpan exactly; trees that only lie inside it are
        /// skipped, and null is returned when none matches.
        /// </summary>
        public async Task<ExpressionTree> GetOrCreateKnownTopExpressionTreeAsync(IDebuggerContext context, TextSpan expressionSpan, bool analyzeNewExpressions)
        {
            if (context == null || context.Scope == null || expressionSpan.IsEmpty)
            {
                return null;
            }

            var expressionTrees = await GetExpressionTreesCoreAsync(context, expressionSpan, analyzeNewExpressions, null).ConfigureAwait(false);
            return expressionTrees.FirstOrDefault(tree => tree.Span == expressionSpan);
        }

        private async Task<IEnumerable<ExpressionTree>> GetExpressionTreesCoreAsync(IDebuggerContext context, TextSpan expressionSpan, bool analyzeNewExpressions, IEnumerable<ExpressionTree> previousExpressionTrees)
        {
            // An empty span returns nothing and leaves the cache untouched.
            if (expressionSpan.IsEmpty || expressionSpan.Length == 0)
            {
                return Enumerable.Empty<ExpressionTree>();
            }

            if (context == null)
            {
                return Enumerable.Empty<ExpressionTree>();
            }

            var scope = context.NestedScope ?? context.Scope;
            if (scope == null)
            {
                return Enumerable.Empty<ExpressionTree>();
            }
            List<ExpressionTree> expressionTrees;
            // The scope's list is created on first use, even when analyzeNewExpressions is false.
            if (!expressionTreeCache.TryGetValue(scope, out expressionTrees))
            {
                expressionTrees = new List<ExpressionTree>();
                expressionTreeCache.Add(scope, expressionTrees);
            }

            if (analyzeNewExpressions)
            {
                await FillFromActiveScopeAsync(context, expressionSpan, previousExpressionTrees, expressionTrees).ConfigureAwait(false);
            }
            // The filter uses TextSpan.Contains on spans, so a tree at [10,20) is returned for a
            // request of [10,30) but not for [12,30). Where is lazy over the live list, so later
            // changes to that list show through in the result.
            return expressionTrees.Where(tree => expressionSpan.Contains(tree.Span));
        }

        private static async Task FillFromActiveScopeAsync(IDebuggerContext context, TextSpan expressionSpan, 
                                                            IEnumerable<ExpressionTree> previousExpressionTrees, List<ExpressionTree> expressionTrees)
        {
            var symbolCache = context.GetSymbolCache();
            // The analysis covers the whole current statement regardless of expressionSpan, and
            // the caller's filter then keeps the trees that fall inside expressionSpan.
            var topExpressions = await context.CurrentStatementAnalyzer.GetExpressionsAsync(context.ActiveNode, symbolCache, context.CurrentStatementSpan, true).ConfigureAwait(false);
            foreach (var topExpression in topExpressions)
            {
                ExpressionTree previousTree = null;
                if (previousExpressionTrees != null)
                {
                    previousTree = previousExpressionTrees.FirstOrDefault(tree => tree.Span == topExpression.Span);
                }
                var tree = expressionTrees.FirstOrDefault(t => t.Span == topExpression.Span);
                // A matching span and matching source code mean the cached tree still fits, so
                // only values from the previous tree are copied in.
                if (tree != null && tree.TopNode.SourceCode == topExpression.SourceCode)
                {
                    if (previousTree != null)
                    {
                        tree.UpdateNodeValues(previousTree);
                    }
                    continue;
                }
                // A tree at the same span with different source is stale, so it is disposed and
                // removed before a replacement is built.
                if (tree != null)
                {
                    tree.Dispose();
                    expressionTrees.Remove(tree);
                }
                var newTree = await ExpressionTreeBuilder.BuildExpressionTree(context, topExpression, expressionSpan).ConfigureAwait(false);
                // BuildExpressionTree can return null, and then nothing is added for this
                // expression.
                if (newTree != null)
                {
                    if (previousTree != null)
                    {
                        newTree.UpdateNodeValues(previousTree);
                    }
                    expressionTrees.Add(newTree);
                }
                previousTree = null;
            }
        }

        /// <summary>
        /// Disposes each tree of the scope before removing the entry; a null or unknown scope is
        /// ignored.
        /// </summary>
        public void ClearExpressionTrees(IDebugScope scope)
        {
            if (scope == null)
            {
                return;
            }
            List<ExpressionTree> expressionTrees;
            if (!expressionTreeCache.TryGetValue(scope, out expressionTrees))
            {
                return;
            }
            foreach (var expressionTree in expressionTrees)
            {
                expressionTree.Dispose();
            }
            expressionTreeCache.Remove(scope);
        }
    }
}
