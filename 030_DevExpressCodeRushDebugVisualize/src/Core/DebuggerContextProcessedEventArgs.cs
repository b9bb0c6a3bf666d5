/*
 * Event data for a finished processing pass over a debugger context. It carries the new context,
 * the previous one, the reason, and how the scope and nested scope changed, and gathers the visual
 * infos and expression trees that handlers add. Most properties read through to Context on every
 * access; DeclarationCache, for instance, calls GetSymbolCache each time. The lists are created on
 * the first non-null Add, and when nothing was added the properties return empty sequences instead
 * of null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    public class DebuggerContextProcessedEventArgs : EventArgs
    {
        List<ElementVisualInfo> visualInfos;
        List<ExpressionTree> expressionTrees;

        public DebuggerContextProcessedEventArgs(IDebuggerContext context, ContextProcessingReason reason, IDebuggerContext previousContext, DebugScopeChange scopeChange, DebugScopeChange nestedScopeChange)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            Context = context;
            Reason = reason;
            // previousContext is not checked and may be null; PreviousScope then returns null.
            PreviousContext = previousContext;
            ScopeChange = scopeChange;
            NestedScopeChange = nestedScopeChange;
        }

        /// <summary>
        /// A null result is ignored, and each item is copied through the single-item overloads, so
        /// null entries inside the result are dropped too.
        /// </summary>
        public void Add(DebuggerContextProcessingResult result)
        {
            if (result == null)
                return;
            foreach (var c in result.VisualInfos)
                Add(c);
            foreach (var tree in result.ExpressionTrees)
                Add(tree);
        }
        public void Add(ElementVisualInfo visualInfo)
        {
            if (visualInfo == null)
                return;
            if (visualInfos == null)
                visualInfos = new List<ElementVisualInfo>();
            visualInfos.Add(visualInfo);
        }
        public void Add(ExpressionTree tree)
        {
            if (tree == null)
                return;
            if (expressionTrees == null)
                expressionTrees = new List<ExpressionTree>();
            expressionTrees.Add(tree);
        }

        public IDebuggerContext Context { get; }
        public IDebugScope Scope { get { return Context.Scope; } }
        public IDebuggerContext PreviousContext { get; }
        public IDebugScope PreviousScope { get { return PreviousContext?.Scope; } }
        public DebugScopeChange ScopeChange { get; }
        public DebugScopeChange NestedScopeChange { get; }
        public ContextProcessingReason Reason { get; }
        /// <summary>
        /// This is the context's first stack frame, so it is null when the call stack has no
        /// frames.
        /// </summary>
        public IExpressionEvaluator Evaluator { get { return Context.StackFrame; } }
        public ICodeGenerator CodeGenerator { get { return Context.CodeGenerator; } }
        public ISymbolCache DeclarationCache { get { return Context.GetSymbolCache(); } }
        public ITextDocument TextDocument { get { return Context.TextDocument; } }
        public Microsoft.CodeAnalysis.Document Document { get { return Context.Document; } }
        public string DocumentFilePath { get { return Context.Document.FilePath; } }
        public TextSpan StatementSpan { get { return Context.CurrentStatementSpan; } }
        public LinePositionSpan StatementLineSpan { get { return Context.CurrentStatementLineSpan; } }
        public TextSpan ArgumentsSpan { get { return Context.ArgumentsSpan; } }
        public IEnumerable<ExpressionTree> ExpressionTrees { get { return expressionTrees ?? Enumerable.Empty<ExpressionTree>(); } }
        public IEnumerable<ElementVisualInfo> VisualInfos { get { return visualInfos ?? Enumerable.Empty<ElementVisualInfo>(); } }
    }
}
