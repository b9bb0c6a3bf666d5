/*
 * Builds, caches and reuses the expression trees shown for code under the debugger, keyed by debug
 * scope, and keeps a declaration cache per scope name for the tree builder. The core builder finds
 * the top expressions in a range, reuses a cached tree when its source text is unchanged and
 * rebuilds it otherwise, passing earlier trees to UpdateNodeValues. Separately it remembers each
 * tree's expansion state, keyed by file and tree range, only while a breakpoint stays on the
 * tree's statement. ClearExpressionTrees saves those states before disposing trees, and the whole
 * set can be written to and read back from a file in the solution's storage folder.
 */
namespace CR_DebuggerVisualizer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    internal class ExpressionTreeCache
    {
        /// <summary>
        /// Trees built so far for each scope; a scope's list grows as ranges are visited and is
        /// removed only by ClearExpressionTrees.
        /// </summary>
        readonly Dictionary<IDebugScope, List<ExpressionTree>> _ExpressionTreeCache;
        /// <summary>
        /// Keyed by scope name rather than by scope, so scopes that share a name share one
        /// declaration cache.
        /// </summary>
        readonly Dictionary<string, DeclarationCache> _DeclarationCache;
        /// <summary>
        /// Not readonly because restoring from disk replaces the whole dictionary.
        /// </summary>
        Dictionary<ExpressionTreeToken, ExpansionState> _ExpressionTreeExpansionCache;

        public ExpressionTreeCache()
        {
            _ExpressionTreeCache = new Dictionary<IDebugScope, List<ExpressionTree>>();
            _DeclarationCache = new Dictionary<string, DeclarationCache>();
            _ExpressionTreeExpansionCache = new Dictionary<ExpressionTreeToken, ExpansionState>();
        }
        /// <summary>
        /// Reads only what is already cached and never builds trees; an unknown scope yields an
        /// empty sequence.
        /// </summary>
        public IEnumerable<ExpressionTree> GetExpressionTrees(IDebuggerContext context)
        {
            if (context == null)
                return Enumerable.Empty<ExpressionTree>();

            IDebugScope scope = context.Scope;
            if (scope == null)
                return Enumerable.Empty<ExpressionTree>();

            List<ExpressionTree> expressionTrees;

            if (_ExpressionTreeCache.TryGetValue(scope, out expressionTrees))
                return expressionTrees;

            return Enumerable.Empty<ExpressionTree>();            
        }
        public IEnumerable<ExpressionTree> GetActiveExpressionTrees(IDebuggerContext context, IExpressionResultFactory resultFactory)
        {
            // Builds or reuses trees for the context's current statement range.
            return GetExpressionTreesCore(context, context.StatementRange, resultFactory);
        }
        public IEnumerable<ExpressionTree> GetActiveExpressionTrees(IDebuggerContext context, IEnumerable<ExpressionTree> previousExpressionTrees, IExpressionResultFactory resultFactory)
        {
            // Same as above, but each resulting tree whose range equals that of a tree in
            // previousExpressionTrees gets values from it through UpdateNodeValues.
            return GetExpressionTreesCore(context, context.StatementRange, previousExpressionTrees, resultFactory);
        }
        /// <summary>
        /// Creates and stores an empty cache on the first request for a scope name, the same lookup
        /// the core builder does.
        /// </summary>
        public IDeclarationCache GetDeclarationCache(IDebuggerContext context)
        {
            if (context == null)
                return null;

            IDebugScope scope = context.Scope;
            if (scope == null)
                return null;

            DeclarationCache cache;

            if (!_DeclarationCache.TryGetValue(scope.Name, out cache))
            {
                cache = new DeclarationCache();
                _DeclarationCache.Add(scope.Name, cache);
            }

            return cache;
        }
        public ExpressionTree GetOrCreateKnownTopExpressionTree(IDebuggerContext context, SourceRange expressionRange, IExpressionResultFactory resultFactory)
        {
            if (context == null || context.Scope == null || expressionRange.IsEmpty)
                return null;

            // Builds or reuses every tree in expressionRange and returns only one whose range
            // equals it exactly; if the only trees cover smaller ranges, the result is null.
            return GetExpressionTreesCore(context, expressionRange, resultFactory).FirstOrDefault(tree=> tree.Range == expressionRange);
        }        
        public void ClearExpressionTrees(IDebugScope scope)
        {
            if (scope == null)
                return;

            List<ExpressionTree> expressionTrees;

            if (_ExpressionTreeCache.TryGetValue(scope, out expressionTrees))
            {
                // Save expansion state before clearing individual trees
                foreach (ExpressionTree tree in expressionTrees)
                {
                    // Save runs before Dispose so the state is read from the live tree; if
                    // scope.FileName has no text document, the null document makes saving do
                    // nothing.
                    SaveExpansionState(tree, CodeRush.Documents.GetTextDocument(scope.FileName));
                    tree.Dispose();
                }

                _ExpressionTreeCache.Remove(scope);
            }
        }
        IEnumerable<ExpressionTree> GetExpressionTreesCore(IDebuggerContext context, SourceRange range, IEnumerable<ExpressionTree> previousExpressionTrees, IExpressionResultFactory resultFactory)
        {
            // Broken range?
            if (range.IsEmpty || range.IsPoint)
                return Enumerable.Empty<ExpressionTree>();

            if (context == null)
                return Enumerable.Empty<ExpressionTree>();

            IDebugScope scope = context.Scope;
            if (scope == null)
                return Enumerable.Empty<ExpressionTree>();

            // No trees are built while a XAML binding is active.
            if (context.ActiveXamlBinding != null)
                return Enumerable.Empty<ExpressionTree>();
            
            IEnumerable<LanguageElement> elements = context.GetElements(range);
            if (elements == null)
                return Enumerable.Empty<ExpressionTree>();

            List<ExpressionTree> expressionTrees;

            // The scope's list is created on first use even if no tree ends up being added.
            if (!_ExpressionTreeCache.TryGetValue(scope, out expressionTrees))
            {
                expressionTrees = new List<ExpressionTree>();
                _ExpressionTreeCache.Add(scope, expressionTrees);
            }

            DeclarationCache declarationCache;

            if (!_DeclarationCache.TryGetValue(scope.Name, out declarationCache))
            {
                declarationCache = new DeclarationCache();
                _DeclarationCache.Add(scope.Name, declarationCache);
            }

            // Top expressions found so far; an element nested in one found from an earlier element
            // is skipped, so each top expression is resolved once and yields a single tree.
            var topExpressions = new HashSet<Expression>();
            IVSDebuggerEngine debuggerEngine = context.VSDebugger;

            foreach (LanguageElement element in elements)
            {
                var expression = element as Expression;
                if (expression != null)
                {
                    if (!topExpressions.Any(e => element.IsParentedBy(e)))
                    {
                        Expression topExpression = ExpressionUtils.GetTopExpression(expression, range, declarationCache, debuggerEngine);
                        if (topExpression != null)
                            topExpressions.Add(topExpression);
                    }
                }
            }

            foreach (Expression topExpression in topExpressions)
            {
                ExpressionTree previousExpressionTree = null;
                if (previousExpressionTrees != null)
                {
                    previousExpressionTree = previousExpressionTrees.FirstOrDefault(tree => tree.Range == topExpression.Range);
                }

                var existingExpressionTree = expressionTrees.FirstOrDefault(tree => tree.Range == topExpression.Range);
                // Reuse only when the cached tree sits at the same range and its top node text
                // still equals the document text there; editing a + b to a + c keeps the range but
                // fails the text check and forces a rebuild.
                if (existingExpressionTree != null && topExpression.Document != null && existingExpressionTree.TopNode.SourceCode == topExpression.Document.GetText(topExpression.Range))
                {
                    if (previousExpressionTree != null)
                    {
                        existingExpressionTree.UpdateNodeValues(previousExpressionTree);
                    }
                }
                else
                {
                    // A stale tree at the same range is disposed and dropped before its
                    // replacement is built.
                    if (existingExpressionTree != null)
                    {
                        existingExpressionTree.Dispose();
                        expressionTrees.Remove(existingExpressionTree);
                    }

                    // Left side is the declared name of an initialized variable, else the target
                    // of an assignment, else empty: for int x = a + b it is the range of x, for y
                    // = f(z) the range of y.
                    SourceRange leftSideRange = SourceRange.Empty;
                    InitializedVariable variable = topExpression.GetParentStatementOrVariable() as InitializedVariable;
                    if (variable != null)
                    {
                        leftSideRange = variable.NameRange;
                    }
                    else
                    {
                        Expression leftSide = ExpressionUtils.FindLeftSideOfAssignment(topExpression);
                        if (leftSide != null)
                            leftSideRange = leftSide.Range;
                    }

                    ExpressionTree expressionTree = ExpressionTreeBuilder.BuildExpressionTree(context, topExpression, range, leftSideRange, declarationCache, resultFactory, TreeBuilderOptions.FullTree);
                    if (expressionTree != null)
                    {
                        if (previousExpressionTree != null)
                        {
                            expressionTree.UpdateNodeValues(previousExpressionTree);
                        }
                        
                        expressionTrees.Add(expressionTree);
                    }
                }
            }

            // Deferred query over the live list: trees from other ranges of the scope are filtered
            // out, and changes made to the list before enumeration are seen.
            return expressionTrees.Where(tree => range.Contains(tree.Range));
        }
        IEnumerable<ExpressionTree> GetExpressionTreesCore(IDebuggerContext context, SourceRange range, IExpressionResultFactory resultFactory)
        {
            return GetExpressionTreesCore(context, range, null, resultFactory);
        }
        public void SaveExpansionState(ExpressionTree tree, TextDocument document)
        {
            if (tree == null || document == null)
                return;
            // Uses the tree's own parent statement range for the breakpoint check.
            SaveExpansionState(tree, document, tree.ParentStatementRange);
        }
        /// <summary>
        /// statementRange only decides whether a breakpoint exists; the cache key is built from the
        /// tree's own ranges in both branches. Without a breakpoint any stored state for the tree
        /// is removed, so states last only as long as their breakpoints.
        /// </summary>
        public void SaveExpansionState(ExpressionTree tree, TextDocument document, SourceRange statementRange)
        {
            if (tree == null || document == null)
                return;
                                    
            // No breakpoint set?
            if (!HasBreakpointSet(document.FullName, statementRange))
            {
                RemoveExpansionStateFromCache(tree, document);
                return;
            }

            AddExpansionStateToCache(tree, document);
        }
        void AddExpansionStateToCache(ExpressionTree tree, TextDocument document)
        {
            // From may return null; then nothing is stored and any earlier state for the key
            // stays.
            ExpansionState state = ExpansionState.From(tree);
            if (state == null)
                return;
            SourceRange treeRange = new SourceRange(tree.Range);
            SourceRange statementRange = new SourceRange(tree.ParentStatementRange);
            var token = new ExpressionTreeToken(document.FullName, statementRange, treeRange);
            // Only the tree range is bound to the document's edit points, the statement range
            // stays unbound; the indexer below overwrites a state already stored for an equal
            // token.
            token.BindToCode(document);
            // Cache the state using that key
            _ExpressionTreeExpansionCache[token] = state;

            if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Added expanded state for {0},{1} bound, {2}", token.TreeRange, token.TreeRange.IsBoundToCode ? "" : " not", state);
        }
        void RemoveExpansionStateFromCache(ExpressionTree tree, TextDocument document)
        {
            SourceRange treeRange = new SourceRange(tree.Range);
            SourceRange statementRange = new SourceRange(tree.ParentStatementRange);
            // The statement range plays no part in token equality, so this removes the state
            // stored for the same file and tree range whatever its statement range.
            var token = new ExpressionTreeToken(document.FullName, statementRange, treeRange);
            // Remove the state using that key
            _ExpressionTreeExpansionCache.Remove(token);

            if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Removed expanded state for {0},{1} bound", token.TreeRange, token.TreeRange.IsBoundToCode ? "" : " not");
        }
        public void RestoreExpansionState(ExpressionTree tree, TextDocument document)
        {
            if (tree == null || document == null)
                return;
            
            SourceRange treeRange = new SourceRange(tree.Range);
            SourceRange statementRange = new SourceRange(tree.ParentStatementRange);
            var token = new ExpressionTreeToken(document.FullName, statementRange, treeRange);            
            
            if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Saved expansion states count = {0}", _ExpressionTreeExpansionCache.Count);

            ExpansionState state;
            // A miss leaves the tree as it was built.
            if (!_ExpressionTreeExpansionCache.TryGetValue(token, out state))
            {
                if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                    DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Could not restore expanded state for {0},{1} bound", token.TreeRange, token.TreeRange.IsBoundToCode ? "" : " not");
                return;
            }

            state.ApplyTo(tree);

            if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendMsg("Restored expanded state for {0},{1} bound, {2}", token.TreeRange, token.TreeRange.IsBoundToCode ? "" : " not", state);
        }
        public void SaveExpandedExpressionTreesToCache()
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (null == solution)
                return;
            try
            {
                // The file lives in the solution's storage folder; FileMode.Create overwrites any
                // earlier file.
                string fileName = Path.Combine(solution.GetStorageBasePath(), "ExpandedExpressions.dxdata");
                // Bindings are removed before writing and are not restored here, so tokens stay
                // unbound until the next RestoreExpandedExpressionTreesFromCache.
                foreach (ExpressionTreeToken token in _ExpressionTreeExpansionCache.Keys)
                {
                    token.UnbindFromCode();
                }

                using (Stream file = File.Open(fileName, FileMode.Create))
                {
                    _Serializer.Serialize(file, _ExpressionTreeExpansionCache.Select(kv => new SerializableExpansionState() { FileName = kv.Key.FileName, StatementRange = kv.Key.StatementRange, TreeRange = kv.Key.TreeRange, State = kv.Value }).ToArray());
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, and the in-memory states are kept.
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendException("DV: Saving expanded expressions failed", e);
            }
        }
        public void RestoreExpandedExpressionTreesFromCache()
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return;
            try
            {
                string fileName = Path.Combine(solution.GetStorageBasePath(), "ExpandedExpressions.dxdata");
                if (!File.Exists(fileName))
                    return;
                using (Stream file = File.Open(fileName, FileMode.Open))
                {
                    SerializableExpansionState[] states = (SerializableExpansionState[])_Serializer.Deserialize(file);
                    // The loaded states replace the dictionary entirely; duplicate tokens make
                    // ToDictionary throw, which lands in the catch and leaves an empty dictionary.
                    _ExpressionTreeExpansionCache = states.ToDictionary(i => new ExpressionTreeToken(i.FileName, i.StatementRange, i.TreeRange), i=> i.State);
                }

                // Tokens to drop are collected first because a dictionary cannot be changed while
                // its keys are enumerated; states whose breakpoint is gone are dropped, the rest
                // are bound when a text document for the file is found.
                var statesToRemove = new List<ExpressionTreeToken>();
                foreach (ExpressionTreeToken token in _ExpressionTreeExpansionCache.Keys)
                {
                    if (HasBreakpointSet(token.FileName, token.StatementRange))
                    {
                        TextDocument doc = CodeRush.Documents.GetTextDocument(token.FileName);
                        if (doc != null)
                            token.BindToCode(doc);
                    }
                    else
                    {
                        statesToRemove.Add(token);
                    }
                }

                foreach (var stateToRemove in statesToRemove)
                {
                    _ExpressionTreeExpansionCache.Remove(stateToRemove);
                }
            }
            catch (Exception e)
            {
                DevExpress.CodeRush.Diagnostics.DebugMode.Log.SendException("DV: Reading expanded expressions failed", e);
                _ExpressionTreeExpansionCache = new Dictionary<ExpressionTreeToken,ExpansionState>();
            }
        }
        bool HasBreakpointSet(string fileName, SourceRange statementRange)
        {
            foreach (EnvDTE80.Breakpoint2 breakpoint in CodeRush.ApplicationObject.Debugger.Breakpoints)
            {
                if (breakpoint.BreakWhenHit && String.Compare(fileName, breakpoint.File, true) == 0)
                {
                    if (statementRange.Start.Line == breakpoint.FileLine && statementRange.Contains(breakpoint.FileLine, breakpoint.FileColumn))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// One formatter is shared by saving and restoring; its binder controls which types a
        /// stream may resolve to.
        /// </summary>
        static readonly System.Runtime.Serialization.Formatters.Binary.BinaryFormatter _Serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new VersionAgnosticBinder() };
        /// <summary>
        /// Key for expansion states; equality uses the file name, ignoring case, and the logical
        /// tree range, while the statement range is carried for breakpoint checks but never
        /// compared.
        /// </summary>
        struct ExpressionTreeToken : IEquatable<ExpressionTreeToken>
        {
            readonly SourceRange _TreeRange;
            readonly SourceRange _StatementRange;
            readonly string _FileName;
            public ExpressionTreeToken(string fileName, SourceRange statementRange, SourceRange treeRange)
            {
                _StatementRange = statementRange;
                _TreeRange = treeRange;
                _FileName = fileName;
            }
            
            public string FileName { get { return _FileName; } }
            /// <summary>
            /// These getters return LogicalRange, the value used for equality, logging and
            /// serialization.
            /// </summary>
            public SourceRange TreeRange { get { return _TreeRange.LogicalRange; } }
            public SourceRange StatementRange { get { return _StatementRange.LogicalRange; } }

            /// <summary>
            /// Binds only the tree range; UnbindFromCode clears both ranges.
            /// </summary>
            public void BindToCode(IDisposableEditPointFactory editPointFactory)
            {
                _TreeRange.BindToCode(editPointFactory);
            }
            public void UnbindFromCode()
            {
                _TreeRange.RemoveBinding();
                _StatementRange.RemoveBinding();
            }

            public override int GetHashCode()
            {
                // Hashes only the file name with the same case-insensitive rule as Equals, so
                // equal tokens hash alike; all tokens of one file share a hash and are told apart
                // by Equals.
                return StringComparer.CurrentCultureIgnoreCase.GetHashCode(FileName);
            }
            public override bool Equals(Object obj)
            {
                if (!(obj is ExpressionTreeToken)) 
                    return false; 
                return Equals((ExpressionTreeToken)obj); 
            } 
            public bool Equals(ExpressionTreeToken other)
            {
                return String.Compare(other.FileName, FileName, true) == 0 && other.TreeRange == TreeRange;
            }
        }

        /// <summary>
        /// Plain record written to disk in place of the token, whose fields are readonly and
        /// private.
        /// </summary>
        [Serializable]
        class SerializableExpansionState
        {
            public string FileName;
            public SourceRange TreeRange;
            public SourceRange StatementRange;
            public ExpansionState State;
        }

        sealed class VersionAgnosticBinder : System.Runtime.Serialization.SerializationBinder
        {
            static System.Type _ExpansionStateType = typeof(ExpansionState);
            static System.Type _SerializableExpansionStateType = typeof(SerializableExpansionState);
            static System.Type _SourceRangeType = typeof(SourceRange);
            /// <summary>
            /// Known types are matched by full name alone, ignoring the assembly name recorded in
            /// the stream; for any other type it returns null, which leaves resolution to the
            /// formatter.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == _ExpansionStateType.FullName)
                    return _ExpansionStateType;

                if (typeName == _SerializableExpansionStateType.FullName)
                    return _SerializableExpansionStateType;

                if (typeName == _SourceRangeType.FullName)
                    return _SourceRangeType;

                return null;  
            }
        }
    }
}
