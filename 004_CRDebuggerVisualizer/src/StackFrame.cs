/*
 * Wraps one debugger stack frame, made of a FRAMEINFO record and its IDebugStackFrame2 COM object,
 * and builds each costly piece only on first use. Parsed arguments and stack-line info come from
 * the frame's strings. Document and expression contexts come from the frame object, and the locals
 * and argument property lists come from the frame's debug property. EvaluateVariable searches the
 * cached locals, then the cached arguments, and then falls back to the expression context. Dispose
 * releases the COM frame and disposes whatever was cached. After that, the context getters and
 * InitializeProperties create nothing new.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;


namespace CR_DebuggerVisualizer
{
    class StackFrame : IStackFrame
    {
        private bool _Disposed;
        private FRAMEINFO _FrameInfo;
        private string _FileName;
        private IDebugStackFrame2 _Frame;
        private DebugExpressionContext _ExpressionContext;
        private DebugDocumentContext _DocumentContext;
        /// <summary>
        /// Null until InitializeProperties fills it. That method fills whichever of the two lists
        /// is still null, so one call usually fills both.
        /// </summary>
        private List<DebugProperty> _LocalsProperties;
        private List<DebugProperty> _ArgsProperties;
        /// <summary>
        /// Null means not parsed yet. A list, even an empty one, means parsing already ran and will
        /// not be repeated.
        /// </summary>
        private List<ParameterInfo> _Arguments;
        private StackLineInfo _StackLineInfo;

        internal StackFrame(FRAMEINFO frameInfo, IDebugStackFrame2 frame)
        {
            _FrameInfo = frameInfo;
            _Frame = frame;
        }

        /// <summary>
        /// Parses the frame's argument string into ParameterInfo items and stores the list even
        /// when parsing fails, so Arguments never parses twice. The work is timed only when the
        /// profiler exists and asks for debug visualizer profiling.
        /// </summary>
        private void InitializeArguments()
        {
            IProfilingTask profileTask = (DevExpress.CodeRush.Core.CodeRush.Profiling != null && DevExpress.CodeRush.Core.CodeRush.Profiling.NeedProfileDebugVisualizer) ? DevExpress.CodeRush.Core.CodeRush.Profiling.Task("Parsing stack frame arguments") : null;
            try
            {
                string framesInfoArgs = _FrameInfo.m_bstrArgs;
                _Arguments = new List<ParameterInfo>(StringParser.ParseStackFrameArguments(framesInfoArgs));
                // Only a string longer than two characters that yields no items is logged as a
                // failure. Shorter strings that parse to nothing are taken as a frame without
                // arguments.
                if (!string.IsNullOrEmpty(framesInfoArgs) && framesInfoArgs.Length > 2 && _Arguments.Count == 0)
                {
                    LogBase<DevExpress.CodeRush.Diagnostics.DebugMode.Log>.SendError("DV failed to parse stack frame arguments: {0}", framesInfoArgs);
                    return;
                }
                if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                    LogBase<DevExpress.CodeRush.Diagnostics.DebugMode.Log>.SendMsg("DV parsed stack frame arguments: {0}", framesInfoArgs);
            }
            finally
            {
                // Runs on the early return and on exceptions too, so a started profiling task is
                // always ended.
                if (profileTask != null)
                    DevExpress.CodeRush.Core.CodeRush.Profiling.EndTask(profileTask);
            }
        }


        /// <summary>
        /// Parses the raw function name using the frame's language. A null result is logged and
        /// left null, so the StackLineInfo getter repeats the parse on every later read until it
        /// succeeds.
        /// </summary>
        private void InitializeStackLineInfo()
        {
            IProfilingTask profileTask = (DevExpress.CodeRush.Core.CodeRush.Profiling != null && DevExpress.CodeRush.Core.CodeRush.Profiling.NeedProfileDebugVisualizer) ? DevExpress.CodeRush.Core.CodeRush.Profiling.Task("Parsing stack frame name") : null;
            try
            {
                _StackLineInfo = CallStackParser.ParseStackFrameName(Name, Language);
                if (_StackLineInfo == null)
                {
                    LogBase<DevExpress.CodeRush.Diagnostics.DebugMode.Log>.SendError("DV failed to parse stack frame name: {0}", Name);
                    return;
                }
                if (DebuggerVisualizerPlugIn.LogDebuggerInfo)
                    LogBase<DevExpress.CodeRush.Diagnostics.DebugMode.Log>.SendMsg("DV parsed stack frame name: {0}", Name);
            }
            finally
            {
                if (profileTask != null)
                    DevExpress.CodeRush.Core.CodeRush.Profiling.EndTask(profileTask);
            }
        }
        /// <summary>
        /// Gets the frame's debug property and reads its locals and argument children through the
        /// given engine, filling only lists that are still null. On a frame without a COM object,
        /// or after Dispose, it does nothing. Both lists then stay null and the public getters
        /// return empty sequences.
        /// </summary>
        private void InitializeProperties(IVSDebuggerEngine vsDebugger)
        {
            if (_Frame == null || _Disposed)
                return;

            IDebugProperty2 property2;
            _Frame.GetDebugProperty(out property2);

            DebugProperty frameProperty = DebugProperty.CreateFrom(property2, vsDebugger, false);
            IEnumerable<DebugProperty> localsProperties = _LocalsProperties == null ? frameProperty.GetSubProperties(DebuggerFilterGuids.FilterAllLocals) : null;
            if (localsProperties != null)
                _LocalsProperties = localsProperties.ToList();

            IEnumerable<DebugProperty> argsProperties = _ArgsProperties == null ? frameProperty.GetSubProperties(DebuggerFilterGuids.FilterArgs) : null;
            if (argsProperties != null)
                _ArgsProperties = argsProperties.ToList();

            // The lists hold the frame property's children, so only its own COM object is released.
            if (System.Runtime.InteropServices.Marshal.IsComObject(property2))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(property2);
        }

        /// <summary>
        /// Maps the source name reported by the document context to a file the IDE has open, trying
        /// each case in order. First, a name without a rooted directory that forms the tail of the
        /// active file name. Second, a name containing localhost, matched to an active script
        /// document or to an active file with the same name and a js extension. Third, a path
        /// missing from disk, matched by its bare file name. If nothing matches, the reported name
        /// is returned unchanged.
        /// </summary>
        private string GetFileName()
        {
            if (DocumentContext == null)
                return string.Empty;

            string documentFileName = DocumentContext.SourceFileName;
            if (string.IsNullOrEmpty(documentFileName)) 
                return string.Empty;

            // A missing active file becomes an empty string, so the EndsWith and StartsWith checks
            // below simply fail instead of throwing.
            string activeFileName = CodeRush.Documents.ActiveFileName ?? string.Empty;

            string path = System.IO.Path.GetDirectoryName(documentFileName);
            // Example: the name src\a.cs has the unrooted directory src, so with an active file of
            // C:\p\src\a.cs the active path is returned.
            if (string.IsNullOrEmpty(path) || !System.IO.Path.IsPathRooted(path))
            {
                if (activeFileName.EndsWith(documentFileName, StringComparison.CurrentCultureIgnoreCase))
                    return activeFileName;
            }

            if (documentFileName.Contains("localhost"))
            {
                // An active file name of this shape is accepted as-is, without comparing names.
                if (activeFileName.StartsWith("^") && activeFileName.Contains("ScriptDocument"))
                    return activeFileName;

                string javascriptFileName = System.IO.Path.GetFileName(documentFileName);
                // Example: a reported name ending in page.aspx becomes page.js, which must match
                // the end of the active file name.
                javascriptFileName = System.IO.Path.ChangeExtension(javascriptFileName, "js");
                if (!string.IsNullOrEmpty(javascriptFileName) && activeFileName.EndsWith(javascriptFileName, StringComparison.CurrentCultureIgnoreCase))
                    return activeFileName;
            }

            if (!System.IO.File.Exists(documentFileName))
            {
                string fileNameOnly = System.IO.Path.GetFileName(documentFileName);
                if (!string.IsNullOrEmpty(fileNameOnly) && activeFileName.EndsWith(fileNameOnly, StringComparison.CurrentCultureIgnoreCase))
                    return activeFileName;
            }

            return documentFileName;
        }
        /// <summary>
        /// Strips one pair of enclosing quotes from a successful, side-effect-free evaluation whose
        /// CLR type is System.String. Errors, exceptions, missing values and other types are left
        /// as they are. Example: a five-character value "abc" becomes abc, while a one-character
        /// value is left alone by the length check.
        /// </summary>
        private void UnquoteValue(EvaluateExpressionResult result)
        {
            if (result == null)
                return;
            if (string.IsNullOrEmpty(result.Type))
                return;
            if (result.IsError || result.HasSideEffects || result.EvaluationThrewException || !result.HasValue)
                return;
            if (result.ClrType != "System.String")
                return;

            IRuntimeValue value = result.Value;
            if (value == null || value.Value == null || value.Value.Length < 2)
                return;

            char quote = GetStringEnclosingCharacter();
            if (value.Value[0] != quote || value.Value[value.Value.Length - 1] != quote)
                return;
            result.SetValue(value.Value.Substring(1, value.Value.Length - 2));
        }

        /// <summary>
        /// Every branch, including the default, yields a double quote.
        /// </summary>
        private char GetStringEnclosingCharacter()
        {
            switch (Language)
            {
                case "CSharp":
                    return '\"';
                case "Basic":
                    return '\"';
                default:
                    return '\"';
                }
            }

        #region IExpressionEvaluator Members

        /// <summary>
        /// Evaluates code in the frame's expression context, using the debugger engine chosen by
        /// the frame's language. Returns null when no expression context can be obtained. Only the
        /// AllowSideEffects flag reaches the evaluator. UseClrTypeNames and NoQuotes post-process
        /// the returned result in place.
        /// </summary>
        public IEvaluationResult EvaluateExpression(string codeToEvaluate, string sourceCode, EvaluationOptions options)
        {
            if (ExpressionContext == null)
                return null;

            IVSDebuggerEngine dbgLangGuid = KnownVSDebuggerEngines.GetByLanguage(Language);

            EvaluateExpressionResult result = ExpressionContext.EvaluateExpression(codeToEvaluate, sourceCode, dbgLangGuid, options.HasFlag(EvaluationOptions.AllowSideEffects));
            if (result == null)
                return result;

            // This step runs before UnquoteValue, which decides by reading ClrType.
            if (options.HasFlag(EvaluationOptions.UseClrTypeNames))
                result.CalculateClrTypeName(Language);
            if (options.HasFlag(EvaluationOptions.NoQuotes))
                UnquoteValue(result);
            return result;
        }
        #endregion
        /// <summary>
        /// Returns the first non-null result from Evaluate on the cached locals, then on the cached
        /// arguments. These caches exist only if LocalsProperties or ArgsProperties was read
        /// earlier, because this method reads the fields directly and does not fill them. If
        /// neither yields a result, the name is evaluated as an expression.
        /// </summary>
        public IEvaluationResult EvaluateVariable(string variable, EvaluationOptions options)
        {
            List<DebugProperty> values = _LocalsProperties;
            if (values != null)
            {
                foreach (DebugProperty debugProperty in values)
                {
                    EvaluateExpressionResult result = debugProperty.Evaluate(variable, options);
                    if (result != null)
                    {
                        if (options.HasFlag(EvaluationOptions.UseClrTypeNames))
                            result.CalculateClrTypeName(Language);
                        return result;
                    }
                }
            }

            values = _ArgsProperties;
            if (values != null)
            {
                foreach (DebugProperty debugProperty in values)
                {
                    EvaluateExpressionResult result = debugProperty.Evaluate(variable, options);
                    if (result != null)
                    {
                        if (options.HasFlag(EvaluationOptions.UseClrTypeNames))
                            result.CalculateClrTypeName(Language);
                        return result;
                    }
                }
            }

            // The fallback passes the name as both the code and the source text, with
            // DereferenceForString cleared from the options.
            return EvaluateExpression(variable, variable, options & ~EvaluationOptions.DereferenceForString);
        }
        /// <summary>
        /// Frames match when member name, type, generic flag, generic arguments in order, and
        /// module are all equal. A null frame or unparsed stack-line info never matches. Arguments
        /// are then compared item by item, unless compareArguments is false and either frame is an
        /// anonymous method call, in which case they are skipped.
        /// </summary>
        public bool IsSame(IStackFrame otherFrame, bool compareArguments)
        {
            if (otherFrame == null)
                return false;

            if (otherFrame.StackLineInfo == null || StackLineInfo == null)
                return false;
            StackLineInfo otherInfo = otherFrame.StackLineInfo;

            // string.Compare treats two null names as equal and compares case-sensitively.
            if (string.Compare(StackLineInfo.MemberName, otherInfo.MemberName) != 0)
                return false;

            // A missing type counts as TypeInfo.Empty, so two frames without a type compare equal.
            if (!(StackLineInfo.Type ?? TypeInfo.Empty).Equals((otherInfo.Type ?? TypeInfo.Empty)))
                return false;

            if (StackLineInfo.MemberIsGeneric != otherInfo.MemberIsGeneric)
                return false;

            if (StackLineInfo.MemberIsGeneric)
            {
                if (StackLineInfo.MemberGenericArguments.Count != otherInfo.MemberGenericArguments.Count)
                    return false;
                for (int idx = 0; idx < StackLineInfo.MemberGenericArguments.Count; idx++)
                {
                    TypeInfo lhInfo = StackLineInfo.MemberGenericArguments[idx];
                    TypeInfo rhInfo = otherInfo.MemberGenericArguments[idx];
                    if (!lhInfo.Equals(rhInfo))
                        return false;
                }
            }

            if (string.Compare(StackLineInfo.Module, otherInfo.Module) != 0)
                return false;

            // && binds tighter than ||, so arguments are compared when compareArguments is true or
            // when neither frame is anonymous.
            if (compareArguments || !StackLineInfo.IsAnonymousMethodCall && !otherInfo.IsAnonymousMethodCall)
            {
                IList<ParameterInfo> arguments = Arguments;
                IList<ParameterInfo> otherArguments = otherFrame.Arguments;
                if (arguments == null && otherArguments == null)
                    return true;
                if (arguments == null || otherArguments == null)
                    return false;

                if (arguments.Count != otherArguments.Count)
                    return false;
                for (int idx = 0; idx < arguments.Count; idx++)
                {
                    if (!arguments[idx].Equals(otherArguments[idx]))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Hashes only the raw function name string, so a frame whose Name is null throws here.
        /// </summary>
        public override int GetHashCode() { return Name.GetHashCode(); }
        /// <summary>
        /// Fetches and wraps the document context on first read and caches it. A failed fetch
        /// returns null without caching, so later reads try again. After Dispose, nothing new is
        /// fetched.
        /// </summary>
        private DebugDocumentContext DocumentContext
        {
            get
            {
                if (_DocumentContext == null && !_Disposed)
                {
                    IDebugDocumentContext2 docCtx;
                    if (_Frame.GetDocumentContext(out docCtx) == VSConstants.S_OK && docCtx != null)
                        _DocumentContext = new DebugDocumentContext(docCtx);
                    else
                        return null;
                }

                return _DocumentContext;
            }
        }

        /// <summary>
        /// Uses the same lazy, retry-on-failure pattern as DocumentContext, but for the expression
        /// context.
        /// </summary>
        private DebugExpressionContext ExpressionContext
        {
            get
            {
                if (_ExpressionContext == null && !_Disposed)
                {
                    IDebugExpressionContext2 exprCtx;
                    if (_Frame.GetExpressionContext(out exprCtx) == VSConstants.S_OK && exprCtx != null)
                        _ExpressionContext = new DebugExpressionContext(exprCtx);
                    else
                        return null;
                }

                return _ExpressionContext;
            }
        }

        #region IStackFrame Members
        public string Module { get { return _FrameInfo.m_bstrModule; } }
        public string Name { get { return _FrameInfo.m_bstrFuncName; } }
        public string Language { get { return DebuggerServices.TranslateLanguage(_FrameInfo.m_bstrLanguage); } }
        /// <summary>
        /// The name is cached only when it is non-empty, so an empty result from GetFileName is
        /// recomputed on every read.
        /// </summary>
        public string FileName { get { if (string.IsNullOrEmpty(_FileName)) _FileName = GetFileName(); return _FileName; } }
        /// <summary>
        /// Without a document context, the range is SourceRange.Empty.
        /// </summary>
        public SourceRange StatementRange { get { if (DocumentContext == null) return SourceRange.Empty; return DocumentContext.StatementRange; } }
        public IList<ParameterInfo> Arguments { get { if (_Arguments == null) InitializeArguments(); return _Arguments; } }
        public StackLineInfo StackLineInfo { get { if (_StackLineInfo == null) InitializeStackLineInfo(); return _StackLineInfo; } }
        /// <summary>
        /// On first read, fills both property lists through the engine for the frame's language. If
        /// the frame cannot supply them, the list stays null, an empty sequence is returned, and
        /// the next read tries again.
        /// </summary>
        public IEnumerable<DebugProperty> ArgsProperties
        {
            get
            {
                IVSDebuggerEngine dbgLangGuid;
                if (_ArgsProperties == null)
                {
                    dbgLangGuid = KnownVSDebuggerEngines.GetByLanguage(Language);
                    InitializeProperties(dbgLangGuid);
                }
                var result = _ArgsProperties;
                if (result != null)
                    return result;
                return Enumerable.Empty<DebugProperty>();
            }
        }
        /// <summary>
        /// Lazily yields each argument's runtime value, skipping properties with no evaluation
        /// result or no value. Enumerating it triggers ArgsProperties.
        /// </summary>
        public IEnumerable<IRuntimeValue> EvaluatedArguments
        {
            get
            {
                foreach (DebugProperty argument in ArgsProperties)
                {
                    if (argument.EvaluationResult != null && argument.EvaluationResult.Value != null)
                        yield return argument.EvaluationResult.Value;
                }
            }
        }




        /// <summary>
        /// Mirrors ArgsProperties. Whichever of the two is read first fills both lists.
        /// </summary>
        public IEnumerable<DebugProperty> LocalsProperties
        {
            get
            {
                IVSDebuggerEngine dbgLangGuid;
                if (_LocalsProperties == null)
                {
                    dbgLangGuid = KnownVSDebuggerEngines.GetByLanguage(Language);
                    InitializeProperties(dbgLangGuid);
                }
                var result = _LocalsProperties;
                if (result != null)
                    return result;
                return Enumerable.Empty<DebugProperty>();
            }
        }
        /// <summary>
        /// Works like EvaluatedArguments but over the locals, and triggers LocalsProperties.
        /// </summary>
        public IEnumerable<IRuntimeValue> EvaluatedLocals
        {
            get
            {
                foreach (DebugProperty local in LocalsProperties)
                {
                    if (local.EvaluationResult != null && local.EvaluationResult.Value != null)
                        yield return local.EvaluationResult.Value;
                }
            }
        }

        /// <summary>
        /// Reading this may fetch and cache the document context.
        /// </summary>
        public bool HasDocumentContext => DocumentContext != null;

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the frame's COM object and disposes the cached contexts and every cached
        /// property. Pieces never fetched are not created here, and a second call returns at once.
        /// </summary>
        public void Dispose()
        {
            if (_Disposed)
                return;

            // ReleaseComObject throws on objects that are not COM objects, hence the check.
            if (_Frame != null && System.Runtime.InteropServices.Marshal.IsComObject(_Frame))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(_Frame);

            if (_ExpressionContext != null)
                _ExpressionContext.Dispose();

            if (_DocumentContext != null)
                _DocumentContext.Dispose();

            if (_ArgsProperties != null)
            {
                foreach (DebugProperty property in _ArgsProperties)
                    property.Dispose();
            }

            if (_LocalsProperties != null)
            {
                foreach (DebugProperty property in _LocalsProperties)
                    property.Dispose();
            }

            _Disposed = true;
        }
        #endregion
    }
}
