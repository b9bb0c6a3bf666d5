/*
 * Wraps one Visual Studio debugger stack frame, meaning its FRAMEINFO snapshot and its
 * IDebugStackFrame2 pointer, for the call-stack and evaluation layer. Everything costly is built
 * on first use and cached: the parsed frame name, the parsed argument list, the document and
 * expression contexts, and the locals and argument properties. Expression evaluation goes through
 * the expression context. Variable evaluation searches the loaded locals, then the loaded
 * arguments, and only then falls back to expression evaluation. Dispose releases the COM frame and
 * every cached wrapper, and the disposed flag stops the loaders and the expression context getter
 * from producing anything afterwards.
 */
using DevExpress.CodeRush.Platform.CallStack;
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Platform.Debugger;
using System.Linq;
using System.Collections;
using DevExpress.CodeRush.Win32;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    internal class StackFrame : IStackFrame, IExpressionEvaluator
    {
        /// <summary>
        /// Set only at the end of Dispose. InitializePropertiesAsync and both context getters check
        /// it so that no new wrapper is built around a frame that has already been released.
        /// </summary>
        bool disposed;
        /// <summary>
        /// Debugger-filled snapshot that supplies Name, Module, the language string and the raw
        /// argument text, so these stay readable without calling into the frame pointer.
        /// </summary>
        FRAMEINFO frameInfo;
        IDebugStackFrame2 frame;
        ExpressionContext expressionContext;
        DocumentContext documentContext;
        /// <summary>
        /// Null means not loaded yet rather than empty. InitializePropertiesAsync leaves it null
        /// when the debugger returns nothing, so the next access tries again.
        /// </summary>
        List<DebugProperty> localsProperties;
        List<DebugProperty> argsProperties;
        /// <summary>
        /// Parsed from the raw argument text on first access to Arguments. IsSame compares it
        /// element by element.
        /// </summary>
        List<ParameterInfo> arguments;
        StackLineInfo stackLineInfo;
        IDebuggerEngineInfo vsDebugger;
        IEvaluationOutput output;

        internal StackFrame(FRAMEINFO frameInfo, IDebugStackFrame2 frame, IEvaluationOutput output)
        {
            this.frameInfo = frameInfo;
            this.frame = frame;
            this.output = output;
        }

        /// <summary>
        /// Parses m_bstrArgs into ParameterInfo items. An error is logged only when the text is
        /// longer than two characters and still yields no argument, so a very short string that
        /// parses to nothing is accepted silently.
        /// </summary>
        void InitializeArguments()
        {
            string args = frameInfo.m_bstrArgs;
            arguments = CallStackParser.ParseStackFrameArguments(args).ToList();
            if (!string.IsNullOrEmpty(args) && args.Length > 2 && arguments.Count == 0)
                Log.SendError(string.Format("DV failed to parse stack frame arguments: {0} in language {1}", args, Language));
        }

        /// <summary>
        /// A null parse result is not cached. Every later read of StackLineInfo therefore parses
        /// again and logs the error again.
        /// </summary>
        void InitializeStackLineInfo()
        {
            stackLineInfo = CallStackParser.ParseStackFrameName(Name, Language);
            if (stackLineInfo == null)
                Log.SendError(string.Format("DV failed to parse stack frame name: {0} in language {1}", Name, Language));
        }

        /// <summary>
        /// Fills whichever of locals and arguments is not loaded yet; either list stays null when the debugger
        /// returns nothing, so the next access tries again.
        /// </summary>
        async Task InitializePropertiesAsync()
        {
            // After Dispose the frame pointer has been released, so it must not be queried again.
            if (frame == null || disposed)
                return;

            // The frame's root property is the parent whose sub-properties are filtered into
            // locals and into arguments below.
            IDebugProperty2 property;
            frame.GetDebugProperty(out property);

            DebugProperty debugProperty = DebugProperty.CreateFrom(property, VsDebugger, false);
            if (localsProperties == null)
            {
                // ConfigureAwait(false) matters here because LocalsProperties and ArgsProperties
                // block on this task with Task.WaitAll. Resuming on a captured synchronization
                // context that is itself blocked in that wait could deadlock.
                var locals = await debugProperty.GetSubPropertiesAsync(FilterGuids.AllLocals, true).ConfigureAwait(false);
                if (locals != null)
                    localsProperties = locals.ToList();
            }

            if (argsProperties == null)
            {
                var args = await debugProperty.GetSubPropertiesAsync(FilterGuids.Args, true).ConfigureAwait(false);
                if (args != null)
                    argsProperties = args.ToList();
            }
        }

        /// <summary>
        /// Returns null when the frame has no expression context. The HandleSideEffects flag is
        /// passed on as a boolean. A non-null result is then post-processed as the options request:
        /// the CLR type name is filled in, and the value's quotes are stripped using the engine's
        /// string delimiter.
        /// </summary>
        public async Task<IEvaluationResult> EvaluateExpressionAsync(string codeToEvaluate, string sourceCode, EvaluationOptions options)
        {
            if (ExpressionContext == null)
                return null;

            EvaluateExpressionResult result = await ExpressionContext.EvaluateExpressionAsync(codeToEvaluate, sourceCode, VsDebugger, options.HasFlag(EvaluationOptions.HandleSideEffects)).ConfigureAwait(false);
            if (result != null)
            {
                if (options.HasFlag(EvaluationOptions.PopulateClrTypeName))
                    result.CalculateClrTypeName(VsDebugger);

                if (options.HasFlag(EvaluationOptions.UnquoteValue))
                    result.UnquoteValue(VsDebugger.StringEnclosingCharacter);
            }

            return result;
        }

        /// <summary>
        /// Reads the locals and arguments fields directly and never triggers loading. If neither
        /// list has been loaded, the call goes straight to expression evaluation. The first
        /// property whose EvaluateAsync returns a non-null result wins, so a local hides an
        /// argument that has the same name.
        /// </summary>
        public async Task<IEvaluationResult> EvaluateVariableAsync(string variable, EvaluationOptions options)
        {
            if (localsProperties != null)
            {
                foreach (DebugProperty property in localsProperties)
                {
                    EvaluateExpressionResult result = await property.EvaluateAsync(variable, options).ConfigureAwait(false);
                    if (result != null)
                    {
                        if (options.HasFlag(EvaluationOptions.PopulateClrTypeName))
                            result.CalculateClrTypeName(VsDebugger);

                        return result;
                    }
                }
            }

            if (argsProperties != null)
            {
                foreach (DebugProperty property in argsProperties)
                {
                    EvaluateExpressionResult result = await property.EvaluateAsync(variable, options).ConfigureAwait(false);
                    if (result != null)
                    {
                        if (options.HasFlag(EvaluationOptions.PopulateClrTypeName))
                            result.CalculateClrTypeName(VsDebugger);

                        return result;
                    }
                }
            }

            // Fallback: the variable text serves as both the code and the source code, and
            // HandleSideEffects is cleared. For example, options PopulateClrTypeName |
            // HandleSideEffects arrive here as PopulateClrTypeName alone.
            return await EvaluateExpressionAsync(variable, variable, options & ~EvaluationOptions.HandleSideEffects).ConfigureAwait(false);
        }

        /// <summary>
        /// Two frames match on parsed name data: member name, declaring type, generic arity and
        /// arguments, module, and then the argument list. It returns false when either frame's name
        /// could not be parsed. The string comparisons use string.Compare without options, so they
        /// are case-sensitive and culture-sensitive.
        /// </summary>
        public bool IsSame(IStackFrame otherFrame, bool compareArguments)
        {
            if (otherFrame == null || otherFrame.StackLineInfo == null || StackLineInfo == null)
                return false;

            StackLineInfo otherStackLine = otherFrame.StackLineInfo;

            if (string.Compare(StackLineInfo.MemberName, otherStackLine.MemberName) != 0)
                return false;

            // A missing type is treated as TypeInfo.Empty, so two frames without a parsed type
            // count as the same type.
            if (!(StackLineInfo.Type ?? TypeInfo.Empty).Equals(otherStackLine.Type ?? TypeInfo.Empty))
                return false;

            if (StackLineInfo.MemberIsGeneric != otherStackLine.MemberIsGeneric)
                return false;

            if (StackLineInfo.MemberIsGeneric)
            {
                if (StackLineInfo.MemberGenericArguments.Count != otherStackLine.MemberGenericArguments.Count)
                    return false;

                for (int i = 0; i < StackLineInfo.MemberGenericArguments.Count; i++)
                {
                    var first = StackLineInfo.MemberGenericArguments[i];
                    var second = otherStackLine.MemberGenericArguments[i];
                    if (!first.Equals(second))
                        return false;
                }
            }

            if (string.Compare(StackLineInfo.Module, otherStackLine.Module) != 0)
                return false;

            // Arguments are skipped only when compareArguments is false and at least one frame is
            // an anonymous method call. In every other case the lists must match in count and
            // pairwise Equals.
            if (compareArguments || (!StackLineInfo.IsAnonymousMethodCall && !otherStackLine.IsAnonymousMethodCall))
            {
                var first = Arguments;
                var second = otherFrame.Arguments;
                // Two frames whose argument lists are both null count as equal.
                if (first == null && second == null)
                    return true;
                if (first == null || second == null)
                    return false;
                if (first.Count != second.Count)
                    return false;

                for (int i = 0; i < first.Count; i++)
                {
                    if (!first[i].Equals(second[i]))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps the frame's document context on first successful request. A failed HRESULT or a
        /// null context is not cached, so every access asks the frame again.
        /// </summary>
        DocumentContext DocumentContext
        {
            get
            {
                if (documentContext == null && !disposed)
                {
                    IDebugDocumentContext2 visualStudioDocumentContext;
                    if (frame.GetDocumentContext(out visualStudioDocumentContext) == HResult.S_OK && visualStudioDocumentContext != null)
                        documentContext = new DocumentContext(visualStudioDocumentContext);
                    else
                        return null;
                }
                return documentContext;
            }
        }

        /// <summary>
        /// Same lazy pattern as DocumentContext, with the evaluation output handed to the wrapper.
        /// Once disposed it returns null even if a context was cached.
        /// </summary>
        ExpressionContext ExpressionContext
        {
            get
            {
                if (expressionContext == null && !disposed)
                {
                    IDebugExpressionContext2 xpressionContext;
                    if (frame.GetExpressionContext(out xpressionContext) == HResult.S_OK && xpressionContext != null)
                        expressionContext = new ExpressionContext(xpressionContext, output);
                    else
                        return null;
                }
                return disposed ? null : expressionContext;
            }
        }

        public string Module { get { return frameInfo.m_bstrModule; } }
        public string Name { get { return frameInfo.m_bstrFuncName; } }

        /// <summary>
        /// Resolved from the frame's language string on first use. Language and
        /// StringEnclosingCharacter both come from this engine info.
        /// </summary>
        public IDebuggerEngineInfo VsDebugger
        {
            get
            {
                if (vsDebugger == null)
                    vsDebugger = KnownVsDebuggerEngines.GetByDebuggerLanguage(frameInfo.m_bstrLanguage);

                return vsDebugger;
            }
        }

        public string Language { get { return VsDebugger.Language; } }

        public string SourceFileName { get { return DocumentContext?.SourceFileName; } }
        /// <summary>
        /// The position properties read 0 when the frame has no source document.
        /// </summary>
        public int StartLine { get { return (int?)DocumentContext?.StartLine ?? 0; } }
        public int StartColumn { get { return (int?)DocumentContext?.StartColumn ?? 0; } }
        public int EndLine { get { return (int?)DocumentContext?.EndLine ?? 0; } }
        public int EndColumn { get { return (int?)DocumentContext?.EndColumn ?? 0; } }

        public IList<ParameterInfo> Arguments
        {
            get
            {
                if (arguments == null)
                    InitializeArguments();

                return arguments;
            }
        }
        public StackLineInfo StackLineInfo
        {
            get
            {
                if (stackLineInfo == null)
                    InitializeStackLineInfo();

                return stackLineInfo;
            }
        }

        /// <summary>
        /// Blocks until InitializePropertiesAsync finishes. That call loads whichever of the two
        /// lists is still missing. It returns an empty sequence rather than null when the debugger
        /// supplied nothing.
        /// </summary>
        public IEnumerable<DebugProperty> ArgsProperties
        {
            get
            {
                if (argsProperties == null)
                    Task.WaitAll(InitializePropertiesAsync());

                return argsProperties ?? Enumerable.Empty<DebugProperty>();
            }
        }

        /// <summary>
        /// Lazy iterator: enumerating it triggers ArgsProperties loading. It yields only properties
        /// that have an evaluation result with a non-null value.
        /// </summary>
        public IEnumerable<IRuntimeValue> EvaluatedArguments
        {
            get
            {
                foreach (DebugProperty property in ArgsProperties)
                {
                    if (property.EvaluationResult != null && property.EvaluationResult.Value != null)
                        yield return property.EvaluationResult.Value;
                }
            }
        }

        public IEnumerable<DebugProperty> LocalsProperties
        {
            get
            {
                if (localsProperties == null)
                    Task.WaitAll(InitializePropertiesAsync());

                return localsProperties ?? Enumerable.Empty<DebugProperty>();
            }
        }

        public IEnumerable<IRuntimeValue> EvaluatedLocals
        {
            get
            {
                foreach (DebugProperty property in LocalsProperties)
                {
                    if (property.EvaluationResult != null && property.EvaluationResult.Value != null)
                        yield return property.EvaluationResult.Value;
                }
            }
        }

        /// <summary>
        /// Hashes only the function name, so frames of the same function hash alike whatever their
        /// arguments or module.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public bool HasDocumentContext { get { return DocumentContext != null; } }
        public IDebugStackFrame2 VisualStudioStackFrame { get { return frame; } }
        public IDebugDocumentContext2 VisualStudioDocumentContext { get { return DocumentContext?.VisualStudioDocumentContext; } }

        /// <summary>
        /// Walks from the frame to its thread and then to the thread's program. It returns null if
        /// either call fails or yields null, and otherwise builds a new DebugProgram on each call.
        /// </summary>
        public IProgram GetProgram()
        {
            IDebugThread2 thread;
            if (frame.GetThread(out thread) != HResult.S_OK || thread == null)
                return null;

            IDebugProgram2 program;
            if (thread.GetProgram(out program) != HResult.S_OK || program == null)
                return null;

            return new DebugProgram(program, thread);
        }

        /// <summary>
        /// Repeated calls are ignored. It releases the COM frame, then disposes the expression and
        /// document contexts and every loaded property. The flag is set last, after all releases.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            if (frame != null && Marshal.IsComObject(frame))
                Marshal.ReleaseComObject(frame);

            if (expressionContext != null)
                expressionContext.Dispose();

            if (documentContext != null)
                documentContext.Dispose();

            if (argsProperties != null)
            {
                foreach (DebugProperty property in argsProperties)
                    property.Dispose();
            }

            if (localsProperties != null)
            {
                foreach (DebugProperty property in localsProperties)
                    property.Dispose();
            }

            disposed = true;
        }
    }
}
