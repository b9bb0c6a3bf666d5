/*
 * Builds the debugging context for the current stop: the call stack, the source document and
 * syntax element at the current statement, and the scope element used to find variables. It also
 * gives access to shared caches of locals, arguments and expression trees. Each Active property
 * derives from ActiveElement, which needs File, TextDocument and the first stack frame, and each
 * caches only a non-null result. The public constructor checks its arguments, may unwind the stack
 * when stopped in a catch, builds the scope and binds the statement range. Clone reuses the same
 * stack, caches and statement location without repeating that work. Variable values come from the
 * argument cache, then the locals cache, then live evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class DebuggerContext : IDebuggerContext, IDisposable
    {
        /// <summary>
        /// The stack and the three caches are passed unchanged to every clone.
        /// </summary>
        private readonly ICallStack _CallStack;
        private readonly LocalsCache _LocalsCache;
        private readonly ArgumentsCache _ArgumentsCache;
        private readonly ExpressionTreeCache _ExpressionCache;

        /// <summary>
        /// Filled once by GetExceptionInfo and then reused. It stays null while the active element
        /// is not a Catch.
        /// </summary>
        private DebugExceptionInfo _DebugExceptionInfo;

        // Properties
        private DebugScope _Scope;
        private SourceFile _SourceFile;
        private TextDocument _TextDocument;
        private ElementLocation _CurrentStatementLocation;
        private LanguageElement _ActiveElement;
        private AnonymousMethodExpression _ActiveAnonymousMethod;
        private QueryExpression _ActiveQuery;
        private Member _ActiveMember;
        private AspCodeEmbedding _ActiveAspCode;
        private HtmlScriptDefinition _ActiveHtmlScript;
        private HtmlElement _ActiveHtmlElement;
        private SourceFile _ActiveScriptFile;
        private MarkupExtensionExpression _ActiveXamlBinding;

        /// <summary>
        /// With no stack frame the default engine is used; otherwise the engine is chosen by the
        /// frame's language.
        /// </summary>
        public IVSDebuggerEngine VSDebugger
        {
            get
            {
                return StackFrame == null ? KnownVSDebuggerEngines.Default : KnownVSDebuggerEngines.GetByLanguage(StackFrame.Language);
            }
        }
        public SourceFile File
        {
            get
            {
                // A null result is not cached, so the lookup repeats on every access until it
                // finds something. The same holds for each lazy property below.
                if (_SourceFile == null)
                    _SourceFile = GetSourceFile();

                return _SourceFile;
            }
        }
        public TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = GetTextDocument();

                return _TextDocument;
            }
        }
        public LanguageElement ActiveElement
        {
            get
            {
                if (_ActiveElement == null)
                    _ActiveElement = GetActiveElement();

                return _ActiveElement;
            }
        }
        public Member ActiveMember
        {
            get
            {
                if (_ActiveMember == null)
                    _ActiveMember = GetActiveMember();

                return _ActiveMember;
            }
        }
        public AspCodeEmbedding ActiveAspCode
        {
            get
            {
                if (_ActiveAspCode == null)
                    _ActiveAspCode = GetActiveAspCode();

                return _ActiveAspCode;
            }
        }
        public AnonymousMethodExpression ActiveAnonymousMethod
        {
            get
            {
                if (_ActiveAnonymousMethod == null)
                    _ActiveAnonymousMethod = GetActiveAnonymousMethod();

                return _ActiveAnonymousMethod;
            }
        }
        public QueryExpression ActiveQuery
        {
            get
            {
                if (_ActiveQuery == null)
                    _ActiveQuery = GetActiveQuery();

                return _ActiveQuery;
            }
        }
        public HtmlScriptDefinition ActiveHtmlScript
        {
            get
            {
                if (_ActiveHtmlScript == null)
                    _ActiveHtmlScript = GetActiveHtmlScript();

                return _ActiveHtmlScript;
            }
        }
        public HtmlElement ActiveHtmlElement
        {
            get
            {
                if (_ActiveHtmlElement == null)
                    _ActiveHtmlElement = GetActiveHtmlElement();

                return _ActiveHtmlElement;
            }
        }
        public SourceFile ActiveScriptFile
        {
            get
            {
                if (_ActiveScriptFile == null)
                    _ActiveScriptFile = GetActiveScriptFile();

                return _ActiveScriptFile;
            }
        }
        public MarkupExtensionExpression ActiveXamlBinding
        {
            get
            {
                if (_ActiveXamlBinding == null)
                    _ActiveXamlBinding = GetActiveXamlBinding();

                return _ActiveXamlBinding;
            }
        }
        /// <summary>
        /// False when there is no active element or the current element is a catch statement.
        /// </summary>
        public bool CanProcessPreviousFrame
        {
            get { return ActiveElement != null && !(ActiveElement is ICatchStatement); }
        }
        // Accessors
        public IDebugScope Scope
        {
            get { return _Scope; }
        }
        public SourceRange StatementRange
        {
            get { return _CurrentStatementLocation.Range; }
        }
        public SourceRange ArgumentsRange
        {
            get
            {
                if (StackFrame == null)
                    return SourceRange.Empty;

                LanguageElement activeScopeElement = GetActiveScopeElement();
                var hasParens = activeScopeElement as IHasParens;
                if (hasParens != null)
                    return hasParens.ParensRange;

                var hasParameters = activeScopeElement as IHasParameters;
                if ((hasParameters == null) || (hasParameters.ParameterCount == 0))
                    return SourceRange.Empty;

                SourcePoint start = SourcePoint.Empty;
                SourcePoint end = SourcePoint.Empty;

                foreach (LanguageElement param in hasParameters.Parameters)
                {
                    // An empty point means no parameter has been seen yet, so the first parameter
                    // sets both ends.
                    if (start.IsEmpty || (param.Range.Start < start))
                        start = param.Range.Start;
                    if (end.IsEmpty || (param.Range.End > end))
                        end = param.Range.End;
                }

                return new SourceRange(start, end);
            }
        }
        public int ActiveLine
        {
            get
            {
                SourceRange statementRange = StatementRange;
                return statementRange.Start.Line;
            }
        }

        /// <summary>
        /// Collects elements under the active scope element, always leaving out Member nodes. An
        /// element with a block is kept when it starts at or before the range end, even if it
        /// extends past it; every other element must lie fully inside the range. A null collection
        /// from the collector becomes an empty sequence.
        /// </summary>
        public IEnumerable<LanguageElement> GetElements(SourceRange range)
        {
            var collection = ElementCollector.Collect(GetActiveScopeElement(), new PredicateElementFilter(
                element =>
                {
                    var le = element as LanguageElement;

                    if (le == null || le is Member)
                        return false;

                    var hasBlock = le as IHasBlock;
                    if (hasBlock != null)
                        return le.Range.Start <= range.End;

                    return range.Contains(le.Range);
                }));

            return collection == null ? Enumerable.Empty<LanguageElement>() : collection.Cast<LanguageElement>();
        }

        /// <summary>
        /// Linear search by exact name over the active arguments; the first match wins. Null means
        /// no cached argument has that name.
        /// </summary>
        public IRuntimeValue GetCachedArgumentValue(string name)
        {
            IEnumerable<DebugLocalInfo> infos = GetArgumentsInfo();
            foreach (DebugLocalInfo info in infos)
            {
                if (info.Name == name)
                    return info.Value.GetRuntimeValue();
            }

            return null;
        }
        /// <summary>
        /// Same search, but over all locals from the locals cache rather than only the active ones.
        /// </summary>
        public IRuntimeValue GetCachedLocalValue(string name)
        {
            IEnumerable<DebugLocalInfo> infos = GetLocalsInfo();
            foreach (DebugLocalInfo info in infos)
            {
                if (info.Name == name)
                    return info.Value.GetRuntimeValue();
            }

            return null;
        }
        /// <summary>
        /// Arguments are searched first, so an argument wins over a local with the same name. Only
        /// when neither cache has the name is it evaluated by the debugger, and an evaluation
        /// without a value still gives null.
        /// </summary>
        public IRuntimeValue GetVariableValue(string name)
        {
            IRuntimeValue result = GetCachedArgumentValue(name);
            if (result == null)
                result = GetCachedLocalValue(name);
            if (result == null)
            {
                IEvaluationResult evaluation = EvaluateExpression(name, EvaluationOptions.CanCallToString | EvaluationOptions.UseClrTypeNames);
                if (evaluation != null && evaluation.HasValue)
                    result = evaluation.Value;
            }
            return result;
        }

        /// <summary>
        /// Returns the cached info when present. Otherwise it builds one only when the active
        /// element is a Catch, and returns null without caching when it is not.
        /// </summary>
        public DebugExceptionInfo GetExceptionInfo()
        {
            if (_DebugExceptionInfo != null)
                return _DebugExceptionInfo;

            var ctch = ActiveElement as Catch;
            if (ctch == null)
                return null;

            _DebugExceptionInfo = DebugExceptionInfo.FromCatch(ctch, this);
            return _DebugExceptionInfo;
        }
        public IEnumerable<DebugLocalInfo> GetArgumentsInfo()
        {
            return _ArgumentsCache.GetActiveInfo(this);
        }
        public IEnumerable<DebugLocalInfo> GetLocalsInfo()
        {
            return _LocalsCache.GetInfo(this);
        }
        public IEnumerable<DebugLocalInfo> GetActiveLocalsInfo()
        {
            return _LocalsCache.GetActiveInfo(this);
        }
        public IEnumerable<DebugLocalInfo> GetActiveLocalsInfo(IEnumerable<DebugLocalInfo> previousLocalInfos)
        {
            return _LocalsCache.GetActiveInfo(this, previousLocalInfos);
        }

        public IEnumerable<ExpressionTree> GetExpressionTrees()
        {
            return _ExpressionCache.GetExpressionTrees(this);
        }
        public IEnumerable<ExpressionTree> GetActiveExpressionTrees()
        {
            return _ExpressionCache.GetActiveExpressionTrees(this, SimpleExpressionResultFactory.Instance);
        }
        public IEnumerable<ExpressionTree> GetActiveExpressionTrees(IEnumerable<ExpressionTree> previousExpressionTrees)
        {
            return _ExpressionCache.GetActiveExpressionTrees(this, previousExpressionTrees, SimpleExpressionResultFactory.Instance);
        }

        public ICallStack CallStack
        {
            get { return _CallStack; }
        }
        /// <summary>
        /// The first frame of the stack, after any unwinding done in the constructor. Most lookups
        /// below start from it.
        /// </summary>
        public IStackFrame StackFrame
        {
            get { return CallStack.FirstFrame; }
        }

        public IDeclarationCache GetDeclarationCache()
        {
            return _ExpressionCache.GetDeclarationCache(this);
        }
        /// <summary>
        /// Returns null with no stack frame. The expression text is passed as both text arguments
        /// of the frame's evaluation.
        /// </summary>
        public IEvaluationResult EvaluateExpression(string expression, EvaluationOptions options)
        {
            if (StackFrame == null)
                return null;

            return StackFrame.EvaluateExpression(expression, expression, options);
        }
        public ExpressionTree GetKnownTopExpressionTree(SourceRange expressionRange, IExpressionResultFactory resultFactory)
        {
            return _ExpressionCache.GetOrCreateKnownTopExpressionTree(this, expressionRange, resultFactory);
        }

        public void SaveExpansionState(ExpressionTree tree, TextDocument document, SourceRange statementRange)
        {
            _ExpressionCache.SaveExpansionState(tree, document, statementRange);
        }
        public void SaveExpansionState(ExpressionTree tree, TextDocument document)
        {
            _ExpressionCache.SaveExpansionState(tree, document);
        }
        public void RestoreExpansionState(ExpressionTree tree, TextDocument document)
        {
            _ExpressionCache.RestoreExpansionState(tree, document);
        }

        /// <summary>
        /// The clone shares the stack, the three caches and the statement location instead of
        /// copying them. It uses the private constructor, which skips argument checks, unwinding
        /// and binding.
        /// </summary>
        public IDebuggerContext Clone()
        {
            return new DebuggerContext(_CallStack, _LocalsCache, _ArgumentsCache, _ExpressionCache, _CurrentStatementLocation);
        }
        /// <summary>
        /// Disposes the stack and removes the binding from the statement range.
        /// </summary>
        public void Dispose()
        {
            if (CallStack != null)
                CallStack.Dispose();
            StatementRange.RemoveBinding();
        }

        /// <summary>
        /// Moves the stack to the deepest later frame whose line info the first frame can unwind
        /// to. The loop continues after each match, so the last matching index wins. Each UnwindTo
        /// index is taken from the original stack, and FrameCount and the indexer are read from
        /// the original stack as well.
        /// </summary>
        ICallStack UnwindExceptionStackTrace(ICallStack callStack)
        {
            IStackFrame firstFrame = callStack.FirstFrame;
            if (firstFrame == null)
                return callStack;
            StackLineInfo first = firstFrame.StackLineInfo;
            if (first == null)
                return callStack;
            ICallStack result = callStack;
            // Index 0 is the first frame itself, so the search starts at 1. Frames or line infos
            // that are null are skipped.
            for (int i = 1; i < callStack.FrameCount; i++)
            {
                IStackFrame nextFrame = callStack[i];
                if (nextFrame == null)
                    continue;
                StackLineInfo info1 = nextFrame.StackLineInfo;
                if (info1 == null)
                    continue;
                if (first.CanUnwindTo(info1))
                    result = callStack.UnwindTo(i);
            }
            return result;
        }
        /// <summary>
        /// Throws ArgumentNullException for any null argument, before any other work.
        /// </summary>
        public DebuggerContext(ICallStack callStack, LocalsCache localsCache, ArgumentsCache argumentsCache, ExpressionTreeCache expressionsCache)
        {
            if (callStack == null)
                throw new ArgumentNullException("callStack");
            if (localsCache == null)
                throw new ArgumentNullException("localsCache");
            if (argumentsCache == null)
                throw new ArgumentNullException("argumentsCache");
            if (expressionsCache == null)
                throw new ArgumentNullException("expressionsCache");

            _CallStack = callStack;
            _LocalsCache = localsCache;
            _ArgumentsCache = argumentsCache;
            _ExpressionCache = expressionsCache;

            // ActiveElement, along with TextDocument and File, is read and cached here from the
            // first frame before any unwinding. After unwinding it still refers to the catch
            // element, while StackFrame and VSDebugger follow the unwound stack.
            if (ActiveElement is Catch && !VSDebugger.UnwindsCallStackOnCatch)
                _CallStack = UnwindExceptionStackTrace(_CallStack);

            // The scope element derives from the cached active element, so unwinding does not
            // change it. When none is found, _Scope stays null.
            LanguageElement scopeElement = GetActiveScopeElement();
            if (scopeElement != null)
                _Scope = new DebugScope(scopeElement, CallStack);

            // An empty range or a missing document leaves the location unbound.
            SourceRange range = GetStatementRange();
            _CurrentStatementLocation = new ElementLocation(range);
            if (!range.IsEmpty && TextDocument != null)
                _CurrentStatementLocation.BindToCode(TextDocument);
        }
        DebuggerContext(ICallStack callStack, LocalsCache localsCache, ArgumentsCache argumentsCache, ExpressionTreeCache expressionsCache, ElementLocation location)
        {
            _CallStack = callStack;
            _LocalsCache = localsCache;
            _ArgumentsCache = argumentsCache;
            _ExpressionCache = expressionsCache;

            // Fills _DebugExceptionInfo when the active element is a Catch. The location passed in
            // is used as is and not bound again.
            GetExceptionInfo();

            LanguageElement scopeElement = GetActiveScopeElement();
            if (scopeElement != null)
                _Scope = new DebugScope(scopeElement, CallStack);

            _CurrentStatementLocation = location;
        }

        SourceFile GetSourceFile()
        {
            if (TextDocument == null)
                return null;

            return TextDocument.FileNode as SourceFile;
        }
        TextDocument GetTextDocument()
        {
            // Returns null when there is no frame or the frame has no file name. Otherwise the
            // document is looked up by that path.
            if (StackFrame == null)
                return null;

            string filePath = StackFrame.FileName;
            if (String.IsNullOrEmpty(filePath))
                return null;

            return CodeRush.Documents.GetTextDocument(filePath);
        }
        LanguageElement GetActiveElement()
        {
            if (File == null || StackFrame == null || StackFrame.StatementRange.IsEmpty)
                return null;

            // Looks up the node at the statement's start line, one offset past its start offset.
            return File.GetNodeAt(StackFrame.StatementRange.Start.Line, StackFrame.StatementRange.Start.Offset + 1);
        }
        Member GetActiveMember()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            // A local variable that is itself a Member is not taken as the active member. In that
            // case, as for any non-member element, the enclosing method, property or event is used
            // instead.
            var member = activeElement as Member;
            var variable = activeElement as BaseVariable;
            if ((member == null) || (variable != null && variable.IsLocal))
                member = activeElement.GetParentMethodOrPropertyOrEvent() as Member;

            return member;
        }
        AspCodeEmbedding GetActiveAspCode()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            var code = activeElement as AspCodeEmbedding;
            if (code == null)
                code = activeElement.GetParent(LanguageElementType.AspCodeEmbedding) as AspCodeEmbedding;

            return code;
        }
        HtmlElement GetActiveHtmlElement()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            var element = activeElement as HtmlElement;
            if (element == null)
                element = activeElement.GetParent(LanguageElementType.HtmlElement) as HtmlElement;

            return element;
        }
        AnonymousMethodExpression GetActiveAnonymousMethod()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            var anon = activeElement as AnonymousMethodExpression;
            if (anon == null)
                anon = activeElement.GetParentAnonymousExpression() as AnonymousMethodExpression;

            return anon;
        }
        QueryExpression GetActiveQuery()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            var query = activeElement as QueryExpression;
            if (query == null)
                query = activeElement.GetParent(LanguageElementType.QueryExpression) as QueryExpression;

            return query;
        }
        HtmlScriptDefinition GetActiveHtmlScript()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            var script = activeElement as HtmlScriptDefinition;
            if (script == null)
                script = activeElement.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;

            return script;
        }
        SourceFile GetActiveScriptFile()
        {
            if (File == null)
                return null;

            // Only a file in a JavaScript language counts, and then the whole file serves as the
            // scope.
            if (DevExpress.CodeRush.Core.CodeRush.Language.IsJavaScriptLanguage(DevExpress.CodeRush.Core.CodeRush.Language.GetFileLanguageID(File)))
                return File;

            return null;
        }
        MarkupExtensionExpression GetActiveXamlBinding()
        {
            if (StackFrame == null)
                return null;

            LanguageElement activeElement = ActiveElement;
            if (activeElement == null)
                return null;

            // Only the element itself or its direct parent is checked, and only a markup extension
            // named "Binding" counts.
            var ext = activeElement as MarkupExtensionExpression;
            if (ext == null)
                ext = activeElement.Parent as MarkupExtensionExpression;

            if (ext == null || ext.Name != "Binding")
                return null;

            return ext;
        }
        /// <summary>
        /// Returns the first non-null in this order: anonymous method, query, member, ASP code
        /// embedding, XAML binding, HTML script, HTML element, JavaScript file. For example, when
        /// stopped inside a lambda within a method, both the anonymous method and the member are
        /// found, and the lambda is returned.
        /// </summary>
        LanguageElement GetActiveScopeElement()
        {
            LanguageElement result = ActiveAnonymousMethod;
            if (result == null)
            {
                result = ActiveQuery;
                if (result == null)
                {
                    result = ActiveMember;
                    if (result == null)
                    {
                        result = ActiveAspCode;
                        if (result == null)
                        {
                            result = ActiveXamlBinding;
                            if (result == null)
                            {
                                result = ActiveHtmlScript;
                                if (result == null)
                                {
                                    result = ActiveHtmlElement;
                                    if (result == null)
                                    {
                                        result = ActiveScriptFile;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Empty with no frame. A XAML binding replaces the frame's statement range with the
        /// binding's own range.
        /// </summary>
        SourceRange GetStatementRange()
        {
            if (StackFrame == null)
                return SourceRange.Empty;

            if (ActiveXamlBinding != null)
                return new SourceRange(ActiveXamlBinding.Range);

            return StackFrame.StatementRange;
        }

    }
}
