/*
 * Captures one debugger stop as a call stack, a Roslyn document and the editor text of the
 * statement being executed, and derives everything else from these. The constructor maps the first
 * frame's line and column range to a text span and tracks it in the buffer. It may then unwind the
 * call stack, and builds the outer scope and, when it is a different node, a nested scope.
 * Argument, local, expression-tree and declaration lookups go to injected caches, each handed this
 * context. SemanticModel and ActiveNode are computed on first read and kept, and several members
 * block on Roslyn async calls through Result.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.DebugVisualizer.Variables;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    class DebuggerContext : IDebuggerContext
    {
        /// <summary>
        /// Injected caches that hold the per-stop data; every lookup passes this context so a cache
        /// can read the document, node and stack frame.
        /// </summary>
        readonly Variables.ILocalsCache localsCache;
        readonly IArgumentsCache argumentsCache;
        readonly ExpressionTrees.IExpressionTreeCache expressionsCache;
        readonly IDeclarationsCache declarationsCache;

        /// <summary>
        /// Set once in the constructor from a tracking span over the statement;
        /// CurrentStatementSpan and CurrentStatementLineSpan both read it.
        /// </summary>
        ElementLocation currentStatementLocation;

        /// <summary>
        /// Backing fields for the lazy SemanticModel and ActiveNode properties; null until first
        /// read.
        /// </summary>
        SemanticModel semanticModel;
        SyntaxNode activeNode;

        /// <summary>
        /// Every dependency is required. The order below matters: the statement span must be
        /// tracked before ActiveNode is read, and unwinding must come before the scopes so that
        /// they get the unwound call stack.
        /// </summary>
        public DebuggerContext(ICallStack callStack, Variables.ILocalsCache localsCache, IArgumentsCache argumentsCache, ExpressionTrees.IExpressionTreeCache expressionsCache, IDeclarationsCache declarationsCache, Document document, ITextDocument textDocument, CurrentStatementAnalyzer currentStatementAnalyzer)
        {
            if (callStack == null)
                throw new ArgumentNullException(nameof(callStack));
            if (localsCache == null)
                throw new ArgumentNullException(nameof(localsCache));
            if (argumentsCache == null)
                throw new ArgumentNullException(nameof(argumentsCache));
            if (expressionsCache == null)
                throw new ArgumentNullException(nameof(expressionsCache));
            if (declarationsCache == null)
                throw new ArgumentNullException(nameof(declarationsCache));
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (textDocument == null)
                throw new ArgumentNullException(nameof(textDocument));
            if (currentStatementAnalyzer == null)
                throw new ArgumentNullException(nameof(currentStatementAnalyzer));

            CallStack = callStack;
            this.localsCache = localsCache;
            this.argumentsCache = argumentsCache;
            this.expressionsCache = expressionsCache;
            this.declarationsCache = declarationsCache;
            Document = document;
            TextDocument = textDocument;
            CurrentStatementAnalyzer = currentStatementAnalyzer;

            // With no stack frame the line span is the default (0,0)-(0,0), which maps to an empty
            // span at offset 0.
            var lineSpan = GetStatementLineSpan();
            var span = GetStatementSpan(lineSpan);
            this.currentStatementLocation = new ElementLocation(textDocument.TextBuffer.CreateTrackingSpan(span, true));

            // This is the first read of ActiveNode, so the node is resolved here from the span
            // tracked just above.
            if (CurrentStatementAnalyzer.ShouldUnwindStackTrace(ActiveNode))
                CallStack = UnwindStackTrace(CallStack);

            LinePosition scopeStart, scopeEnd;
            var scopeNode = GetActiveScopeNode(out scopeStart, out scopeEnd);
            if (scopeNode != null)
            {
                // ToFullString includes the node's leading and trailing trivia, such as comments
                // and whitespace.
                string code = scopeNode.ToFullString();
                Scope = new CodeScope(TextDocument, scopeNode, code, scopeStart, scopeEnd, CallStack);
            }

            LinePosition nestedScopeStart, nestedScopeEnd;
            var nestedScopeNode = GetActiveNestedScopeNode(out nestedScopeStart, out nestedScopeEnd);
            // If the analyzer returns the same node for both scopes, NestedScope stays null rather
            // than duplicating Scope.
            if (nestedScopeNode != null && !ReferenceEquals(scopeNode, nestedScopeNode))
            {
                string code = nestedScopeNode.ToFullString();
                NestedScope = new CodeScope(TextDocument, nestedScopeNode, code, nestedScopeStart, nestedScopeEnd, CallStack);
            }
        }

        /// <summary>
        /// Returns the stack unchanged when the first frame or its line info is null. Otherwise it
        /// checks frames from index 1 and unwinds each time the first frame's line info says it can
        /// unwind to that frame. The call stack is reassigned inside the loop, so later iterations
        /// index and count frames of the already-unwound stack, while firstLine stays the original
        /// first frame's.
        /// </summary>
        ICallStack UnwindStackTrace(ICallStack callStack)
        {
            var firstFrame = callStack.FirstFrame;
            if (firstFrame == null)
                return callStack;
            var firstLine = firstFrame.StackLineInfo;
            if (firstLine == null)
                return callStack;
            for (int i = 1; i < callStack.FrameCount; i++)
            {
                var frame = callStack[i];
                // Frames or line infos that are null are skipped rather than ending the walk.
                if (frame == null)
                    continue;
                var line = frame.StackLineInfo;
                if (line == null)
                    continue;
                if (firstLine.CanUnwindTo(line))
                    callStack = callStack.UnwindTo(i);
            }
            return callStack;
        }

        SyntaxNode GetActiveNode()
        {
            // Depends on CurrentStatementSpan, so it is only valid once currentStatementLocation
            // is set.
            return CurrentStatementAnalyzer.GetActiveNode(Document, CurrentStatementSpan);
        }
        TextSpan GetStatementSpan(LinePositionSpan lineSpan)
        {
            // Blocks on Document.GetTextAsync to turn line and column positions into absolute
            // character offsets.
            return Document.GetTextAsync().Result.Lines.GetTextSpan(lineSpan);
        }
        /// <summary>
        /// Runs in the constructor before any unwinding, so the span comes from the first frame of
        /// the call stack as it was passed in.
        /// </summary>
        LinePositionSpan GetStatementLineSpan()
        {
            if (StackFrame == null)
                return new LinePositionSpan();
            return new LinePositionSpan(
                new LinePosition(StackFrame.StartLine, StackFrame.StartColumn),
                new LinePosition(StackFrame.EndLine, StackFrame.EndColumn));
        }
        SyntaxNode GetActiveScopeNode(out LinePosition scopeStart, out LinePosition scopeEnd)
        {
            return CurrentStatementAnalyzer.GetActiveScopeNode(ActiveNode, out scopeStart, out scopeEnd);
        }
        SyntaxNode GetActiveNestedScopeNode(out LinePosition scopeStart, out LinePosition scopeEnd)
        {
            return CurrentStatementAnalyzer.GetActiveNestedScopeNode(ActiveNode, out scopeStart, out scopeEnd);
        }

        /// <summary>
        /// Falls back to the default engine info when there is no stack frame.
        /// </summary>
        public IDebuggerEngineInfo VSDebugger { get { return StackFrame?.VsDebugger ?? DefaultDebuggerEngineInfo.Instance; } }

        public CurrentStatementAnalyzer CurrentStatementAnalyzer { get; }
        public ICodeGenerator CodeGenerator { get { return CurrentStatementAnalyzer.CodeGenerator; } }

        public Document Document { get; }
        public ITextDocument TextDocument { get; }
        /// <summary>
        /// The first read blocks on GetSemanticModelAsync; later reads return the stored model.
        /// </summary>
        public SemanticModel SemanticModel { get { return semanticModel ?? (semanticModel = Document.GetSemanticModelAsync().Result); } }
        /// <summary>
        /// If GetActiveNode yields null, nothing is stored and the lookup runs again on the next
        /// read.
        /// </summary>
        public SyntaxNode ActiveNode { get { return activeNode ?? (activeNode = GetActiveNode()); } }
        public bool CanProcessPreviousFrame { get { return CurrentStatementAnalyzer.CanProcessPreviousStatement(ActiveNode); } }
        public IDebugScope Scope { get; }
        public IDebugScope NestedScope { get; }
        public TextSpan CurrentStatementSpan { get { return currentStatementLocation.Span; } }
        public LinePositionSpan CurrentStatementLineSpan { get { return currentStatementLocation.LineSpan; } }
        public TextSpan ArgumentsSpan { get { return CurrentStatementAnalyzer.GetArgumentsSpan(activeNode); } }

        /// <summary>
        /// Linear scan with an ordinal, case-sensitive name match; the first matching argument
        /// wins, and null means no match.
        /// </summary>
        public async Task<IRuntimeValue> GetCachedArgumentValueAsync(string name)
        {
            var args = await GetArgumentsInfoAsync().ConfigureAwait(false);
            foreach (var argument in args)
            {
                if (argument.Name == name)
                    return argument.Info.Evaluation.GetRuntimeValue();
            }
            return null;
        }
        public async Task<IRuntimeValue> GetCachedLocalValueAsync(string name)
        {
            var locals = await GetLocalsInfoAsync().ConfigureAwait(false);
            foreach (var local in locals)
            {
                if (local.Name == name)
                    return local.Info.Evaluation.GetRuntimeValue();
            }
            return null;
        }
        /// <summary>
        /// Lookup order is cached arguments, then cached locals, then a live evaluation of the name
        /// in the current frame. For a name that is both an argument and a local, the argument's
        /// value is returned.
        /// </summary>
        public async Task<IRuntimeValue> GetVariableValueAsync(string name)
        {
            var value = await GetCachedArgumentValueAsync(name).ConfigureAwait(false) ??
                await GetCachedLocalValueAsync(name).ConfigureAwait(false);
            if (value == null)
            {
                // EvaluateExpressionAsync returns null when there is no stack frame, so the task
                // is checked before it is awaited.
                var task = EvaluateExpressionAsync(name, EvaluationOptions.SimpleNameEvaluation);
                if (task != null)
                {
                    var result = await task.ConfigureAwait(false);
                    // An evaluation that produced no value leaves the result null.
                    if (result.HasValue)
                        value = result.Value;
                }
            }
            return value;
        }
        public Task<IEnumerable<Argument>> GetArgumentsInfoAsync()
        {
            return argumentsCache.GetActiveInfo(this);
        }
        public Task<IEnumerable<Local>> GetLocalsInfoAsync()
        {
            return localsCache.GetInfo(this);
        }
        public Task<IEnumerable<Local>> GetActiveLocalsInfoAsync()
        {
            return localsCache.GetActiveInfo(this);
        }
        public Task<IEnumerable<Local>> GetActiveLocalsInfoAsync(IEnumerable<Local> previousLocalInfos)
        {
            return localsCache.GetActiveInfo(this, previousLocalInfos);
        }
        public Task<IEnumerable<ExpressionTree>> GetExpressionTreesAsync()
        {
            return expressionsCache.GetExpressionTreesAsync(this);
        }
        public Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync()
        {
            // Same as the overload below with analyzeScope set to false.
            return GetActiveExpressionTreesAsync(false);
        }
        public Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(bool analyzeScope)
        {
            return expressionsCache.GetActiveExpressionTreesAsync(this, analyzeScope);
        }
        public Task<IEnumerable<ExpressionTree>> GetActiveExpressionTreesAsync(bool analyzeScope, IEnumerable<ExpressionTree> previousExpressionTrees)
        {
            return expressionsCache.GetActiveExpressionTreesAsync(this, analyzeScope, previousExpressionTrees);
        }
        /// <summary>
        /// Takes the top expression of every known expression tree and hands it to the analyzer
        /// together with the active node, symbol cache, statement span and first stack frame.
        /// </summary>
        public async Task<IEnumerable<DeadCodeInfo>> GetDeadCodeInfoAsync(EvaluationOptions options)
        {
            var analyzer = CurrentStatementAnalyzer;
            var node = ActiveNode;
            var cache = GetSymbolCache();
            var span = CurrentStatementSpan;
            var expressions = (await GetExpressionTreesAsync().ConfigureAwait(false)).Select(tree => tree.TopNode.Expression);
            return await analyzer.GetDeadCodeInfoAsync(node, cache, span, expressions, StackFrame, options).ConfigureAwait(false);
        }

        /// <summary>
        /// After construction this may be the unwound stack rather than the one passed in.
        /// </summary>
        public ICallStack CallStack { get; }
        /// <summary>
        /// Null when the call stack has no frames; several members check for this.
        /// </summary>
        public IStackFrame StackFrame { get { return CallStack.FirstFrame; } }

        public ISymbolCache GetSymbolCache()
        {
            return declarationsCache.GetSymbolCache(this);
        }
        public Task<IEvaluationResult> EvaluateExpressionAsync(string expression, EvaluationOptions options)
        {
            // Returns null rather than a task when there is no stack frame, so callers must check
            // before awaiting. The expression string is passed twice.
            return StackFrame?.EvaluateExpressionAsync(expression, expression, options);
        }
        public Task<ExpressionTree> GetKnownTopExpressionTreeAsync(TextSpan expressionSpan)
        {
            return expressionsCache.GetOrCreateKnownTopExpressionTreeAsync(this, expressionSpan, false);
        }
        public ITrackingSpan GetTrackingSpan(TextSpan span)
        {
            // Yields null if the text document or its buffer is null.
            return TextDocument?.TextBuffer?.CreateTrackingSpan(span, true);
        }
    }
}
