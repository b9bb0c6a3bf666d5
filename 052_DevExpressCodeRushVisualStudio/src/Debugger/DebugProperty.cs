/*
 * Wraps a Visual Studio debugger property (IDebugProperty3) as an expression evaluation result and
 * as a tree of child properties that is expanded lazily. CreateFrom builds a wrapper, and its
 * constructor immediately asks the engine for the property's info. It turns the attribute flags
 * and value text into an EvaluateExpressionResult with result flags. Children are enumerated per
 * filter GUID on a thread-pool task and wrapped as further DebugProperty instances. They are
 * cached in a dictionary behind a lock, so later lookups by name or by filter reuse the same
 * children. Dispose releases the COM object and, recursively, every cached child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    class DebugProperty
    {
        /// <summary>
        /// Attribute flags reported by the engine during initialization. Every flag test below, and
        /// HasObjectId/CanHaveObjectId, read this copy rather than querying the engine again.
        /// </summary>
        private enum_DBG_ATTRIB_FLAGS _Attributes;
        private bool _Disposed;
        private IDebugProperty3 _Property;
        private EvaluateExpressionResult evaluationResult;
        /// <summary>
        /// Children already wrapped, keyed by the filter GUID they were enumerated with. The
        /// dictionary is created on the first fill, and lookups and fills touch it only under
        /// subPropertyAccessSyncRoot.
        /// </summary>
        private Dictionary<Guid, List<DebugProperty>> subProperties;
        /// <summary>
        /// When false, the HasSideEffects result flag is never set, even if the engine reports a
        /// side effect.
        /// </summary>
        private readonly bool _IncludeSideEffects;
        private readonly IDebuggerEngineInfo _VsDebugger;
        public static DebugProperty CreateFrom(IDebugProperty2 property, IDebuggerEngineInfo vsDebugger, bool includeSideEffects)
        {
            return CreateFrom(property, vsDebugger, includeSideEffects, null);
        }

        /// <summary>
        /// Returns null when the engine property does not implement IDebugProperty3. When
        /// sourceCode is given, it replaces the engine's name in the result and is substituted into
        /// error or exception messages. Top-level wrappers skip the CLR type name calculation that
        /// child wrappers perform.
        /// </summary>
        public static DebugProperty CreateFrom(IDebugProperty2 property, IDebuggerEngineInfo vsDebugger, bool includeSideEffects, string sourceCode)
        {
            IDebugProperty3 vsProperty = property as IDebugProperty3;
            if (vsProperty == null)
                return null;
            return new DebugProperty(vsProperty, vsDebugger, includeSideEffects, sourceCode, false);
        }

        private readonly object subPropertyAccessSyncRoot = new object();

        private DebugProperty(IDebugProperty3 property, IDebuggerEngineInfo vsDebugger, bool includeSideEffects, string sourceCode, bool calculateClrType)
        {
            _VsDebugger = vsDebugger;
            _IncludeSideEffects = includeSideEffects;
            _Property = property;
            InitializeProperty(sourceCode, calculateClrType);
        }

        private void InitializeProperty(string sourceCode, bool calculateClrType)
        {
            // GetPropertyInfo fills a one-element array, using radix 10 and a 5000 ms timeout. The
            // requested fields cover everything the result and the flag tests below need.
            DEBUG_PROPERTY_INFO[] info = new DEBUG_PROPERTY_INFO[1];
            enum_DEBUGPROP_INFO_FLAGS infoFlags = enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME
                | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE
                | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB
                | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE_AUTOEXPAND;
            _Property.GetPropertyInfo(infoFlags, 10, 5000, null, 0, info);
            if (info == null || info.Length == 0)
                return;
            DEBUG_PROPERTY_INFO debuggerInfo = info[0];

            _Attributes = debuggerInfo.dwAttrib;

            // Out-of-scope takes precedence over engine error, and both rule out a thrown
            // exception. A failed evaluation therefore gets at most one of IsOutOfScope,
            // IsEvaluationEngineError and ThrewException, while IsError can accompany any of them.
            bool error = HasError(Attributes);
            bool engineError = HasEngineError(debuggerInfo.bstrValue, Attributes);
            bool exceptionWasThrown = ExceptionWasThrown(debuggerInfo.bstrType, debuggerInfo.bstrValue, Attributes);

            EvaluationResultFlags resultFlags = EvaluationResultFlags.None;
            if (error)
                resultFlags |= EvaluationResultFlags.IsError;
            if (engineError)
                resultFlags |= EvaluationResultFlags.IsEvaluationEngineError;
            if (_IncludeSideEffects && HasSideEffects(Attributes))
                resultFlags |= EvaluationResultFlags.HasSideEffects;
            if (exceptionWasThrown)
                resultFlags |= EvaluationResultFlags.ThrewException;
            if (IsOutOfScope(debuggerInfo.bstrValue, Attributes))
                resultFlags |= EvaluationResultFlags.IsOutOfScope;
            if (_VsDebugger.IsNullValue(debuggerInfo.bstrValue))
                resultFlags |= EvaluationResultFlags.IsNull;
            // Exactly one of IsBooleanTrue and IsBooleanFalse is set for boolean values;
            // non-boolean values get neither.
            if (IsBoolean(Attributes))
            {
                if (IsBooleanTrue(Attributes))
                    resultFlags |= EvaluationResultFlags.IsBooleanTrue;
                else
                    resultFlags |= EvaluationResultFlags.IsBooleanFalse;
            }
            string value = debuggerInfo.bstrValue;
            // The message is rewritten to refer to the caller's expression only for faulted
            // results with known source text. Successful values pass through untouched.
            if ((error || exceptionWasThrown) && !string.IsNullOrEmpty(sourceCode))
            {
                value = ReplaceFaultedExpressionWithSourceCode(value, sourceCode);
            }
            // The name prefers the caller's source text over the engine-reported name. This
            // matters because EvaluateAsync and the sub-property lookups match on this name.
            evaluationResult = new EvaluateExpressionResult(this, debuggerInfo.bstrFullName, sourceCode ?? debuggerInfo.bstrName, debuggerInfo.bstrType, value, resultFlags);

            // Child wrappers pass true here, so their result also carries a CLR type name resolved
            // through the engine info.
            if (calculateClrType)
                evaluationResult.CalculateClrTypeName(_VsDebugger);
        }

        /// <summary>
        /// Tries the filter GUIDs in FilterGuids.AllGuids order and returns the first match. Each
        /// attempt may enumerate and cache that filter's children, so a miss still fills the cache
        /// for every filter tried.
        /// </summary>
        public async Task<DebugProperty> GetSubPropertyAsync(string name, bool evaluate)
        {
            foreach (var guid in FilterGuids.AllGuids)
            {
                var subProperty = await GetSubPropertyAsync(name, guid, evaluate).ConfigureAwait(false);
                if (subProperty != null)
                    return subProperty;
            }
            return null;
        }

        public async Task<DebugProperty> GetSubPropertyAsync(string name, Guid filterGuid, bool evaluate)
        {
            if (_Property == null)
                return null;

            List<DebugProperty> cachedProperties = null;
            bool isCached;
            // Only the dictionary lookup is locked. A cached list, even an empty one, answers the
            // query without asking the engine again, so a name absent at first enumeration stays
            // absent.
            lock (subPropertyAccessSyncRoot)
                isCached = subProperties != null && subProperties.TryGetValue(filterGuid, out cachedProperties);
            if (isCached)
            {
                // Iterates a snapshot copy, so the loop does not depend on the list once the lock
                // is released.
                foreach (var property in cachedProperties.ToArray())
                    if (property.Name == name)
                        return property;
                return null;
            }

            // Every child of this filter is fetched (maxCount -1) and cached, and the match is
            // picked out while filling.
            var debugPropertyInfos = await GetSubPropertiesAsync(filterGuid, name, evaluate, -1).ConfigureAwait(false);
            // A null here (no children, or an engine failure) is not cached, so the next call
            // queries the engine again.
            if (debugPropertyInfos == null)
                return null;

            DebugProperty matchingSubProperty;
            FillSubProperties(filterGuid, debugPropertyInfos, out cachedProperties, name, out matchingSubProperty);

            return matchingSubProperty;
        }

        /// <summary>
        /// Counts children without function evaluation and without touching the cache. Any
        /// enumeration failure yields 0.
        /// </summary>
        public Task<int> GetSubPropertiesCountAsync(Guid filterGuid)
        {
            return Task.Run(() =>
            {
                IEnumDebugPropertyInfo2 ppEnum;
                var count = GetSubPropertiesCount(filterGuid, false, out ppEnum);
                if (count == null)
                    return 0;
                return (int)count.GetValueOrDefault();
            });
        }

        /// <summary>
        /// Concatenates the children of each filter GUID in FilterGuids.AllGuids order, filling
        /// each filter's cache along the way. Filters with no children contribute nothing.
        /// </summary>
        public async Task<IEnumerable<DebugProperty>> GetSubPropertiesAsync(bool evaluate)
        {
            List<DebugProperty> result = new List<DebugProperty>();
            foreach (var guid in FilterGuids.AllGuids)
            {
                var subProperties = await GetSubPropertiesAsync(guid, evaluate).ConfigureAwait(false);
                if (subProperties != null)
                    result.AddRange(subProperties);
            }

            return result;
        }

        public async Task<IEnumerable<DebugProperty>> GetSubPropertiesAsync(Guid filterGuid, bool evaluate)
        {
            if (_Property == null)
                return null;

            List<DebugProperty> cachedProperties = null;
            // Returns the cached list instance itself, not a copy.
            lock (subPropertyAccessSyncRoot)
                if (subProperties != null && subProperties.TryGetValue(filterGuid, out cachedProperties))
                    return cachedProperties;

            var debugPropertyInfos = await GetSubPropertiesAsync(filterGuid, string.Empty, evaluate, -1).ConfigureAwait(false);
            if (debugPropertyInfos == null)
                return Enumerable.Empty<DebugProperty>();

            DebugProperty matchingSubProperty;
            FillSubProperties(filterGuid, debugPropertyInfos, out cachedProperties, null, out matchingSubProperty);
            return cachedProperties;
        }

        /// <summary>
        /// A cache hit returns at most count items. After a fresh enumeration, the fetched prefix
        /// becomes the filter's cached entry, so later calls for the same filter are served from
        /// it.
        /// </summary>
        public async Task<IEnumerable<DebugProperty>> GetSubPropertiesAsync(Guid filterGuid, bool evaluate, int count)
        {
            if (_Property == null)
                return null;

            List<DebugProperty> cachedProperties = null;
            lock (subPropertyAccessSyncRoot)
                if (subProperties != null && subProperties.TryGetValue(filterGuid, out cachedProperties))
                    return cachedProperties.Take(count);

            var debugPropertyInfos = await GetSubPropertiesAsync(filterGuid, string.Empty, evaluate, count).ConfigureAwait(false);
            if (debugPropertyInfos == null)
                return Enumerable.Empty<DebugProperty>();

            DebugProperty matchingSubProperty;
            FillSubProperties(filterGuid, debugPropertyInfos, out cachedProperties, null, out matchingSubProperty);
            return cachedProperties;
        }

        /// <summary>
        /// No evaluation happens here. The result cached at construction is returned only when
        /// variable equals its Name under a case-sensitive comparison. Any other name, or a
        /// property whose info could not be read, gives a completed task with null.
        /// </summary>
        public Task<EvaluateExpressionResult> EvaluateAsync(string variable, EvaluationOptions options)
        {
            if (evaluationResult == null || string.Compare(variable, evaluationResult.Name, false) != 0)
                return Task.FromResult<EvaluateExpressionResult>(null);
            return Task.FromResult(evaluationResult);
        }

        /// <summary>
        /// Reads raw memory from the property's memory context in 100-byte chunks, advancing the
        /// context by the bytes read. It stops when a read fails, reports unreadable bytes, or the
        /// context cannot be advanced. For example, reads of 100, 100 and 40 bytes followed by a
        /// failing read give a 240-byte array. Returns null when nothing was read or either
        /// interface is unavailable.
        /// </summary>
        public byte[] GetMemoryBytes()
        {
            IDebugMemoryContext2 context;
            int errorCode = _Property.GetMemoryContext(out context);
            if (errorCode != VSConstants.S_OK || context == null)
                return null;

            IDebugMemoryBytes2 memoryBytes;
            errorCode = _Property.GetMemoryBytes(out memoryBytes);
            if (errorCode != VSConstants.S_OK || memoryBytes == null)
                return null;

            uint count = 100;
            byte[] memoryChunk = new byte[count];
            var result = new List<byte>();
            uint read = 0;
            uint unreadable = 0;
            while (memoryBytes.ReadAt(context, count, memoryChunk, out read, ref unreadable) == VSConstants.S_OK && unreadable == 0)
            {
                // A short read copies only the first read bytes, so leftover data from a previous
                // chunk in the buffer is not appended.
                if (read == count)
                    result.AddRange(memoryChunk);
                else for (int i = 0; i < read; i++)
                        result.Add(memoryChunk[i]);
                if (context.Add(read, out context) != VSConstants.S_OK)
                    break;
            }

            if (result.Count > 0)
                return result.ToArray();
            return null;
        }

        public void CreateObjectId()
        {
            _Property.CreateObjectID();
        }

        public void DestroyObjectId()
        {
            _Property.DestroyObjectID();
        }

        public bool HasObjectId
        {
            get { return Attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_HAS_ID); }
        }

        public bool CanHaveObjectId
        {
            get { return Attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_CAN_HAVE_ID); }
        }

        public string ObjectId
        {
            get
            {
                if (!HasObjectId || EvaluationResult == null || !EvaluationResult.HasValue || String.IsNullOrEmpty(EvaluationResult.Value.Value))
                    return string.Empty;
                // The id is the text from the last "(#" to the end of the displayed value. For
                // example, a value ending in "(#3)" yields "(#3)", and a value without that marker
                // yields an empty string.
                int indexOfStartIdSign = EvaluationResult.Value.Value.LastIndexOf("(#", StringComparison.InvariantCulture);
                if (indexOfStartIdSign == -1)
                    return string.Empty;
                return EvaluationResult.Value.Value.Substring(indexOfStartIdSign);
            }
        }

        public string Name
        {
            get
            {
                if (evaluationResult == null)
                    return string.Empty;
                return evaluationResult.Name;
            }
        }

        /// <summary>
        /// Repeated calls do nothing. Every cached child is disposed too, so children handed out by
        /// the sub-property methods have their COM objects released along with the parent's.
        /// </summary>
        public void Dispose()
        {
            if (_Disposed)
                return;

            if (_Property != null && Marshal.IsComObject(_Property))
                Marshal.ReleaseComObject(_Property);

            if (subProperties != null)
            {
                foreach (var kvp in subProperties)
                {
                    foreach (var debugProperty in kvp.Value)
                        debugProperty.Dispose();
                }
            }
            _Disposed = true;
        }
        public EvaluateExpressionResult EvaluationResult { get { return evaluationResult; } }

        static bool HasSideEffects(enum_DBG_ATTRIB_FLAGS attributes)
        {
            return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_SIDE_EFFECT);
        }

        static bool IsOutOfScope(string value, enum_DBG_ATTRIB_FLAGS attributes)
        {
            if (!HasError(attributes))
                return false;
            return VsEvaluationErrorMessagesHelper.IsNameOutOfScopeMessage(value);
        }

        static bool IsBoolean(enum_DBG_ATTRIB_FLAGS attributes)
        {
            return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_BOOLEAN);
        }

        static bool IsBooleanTrue(enum_DBG_ATTRIB_FLAGS attributes)
        {
            return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_BOOLEAN_TRUE);
        }

        static bool HasError(enum_DBG_ATTRIB_FLAGS attributes)
        {
            return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_ERROR);
        }

        static bool HasEngineError(string value, enum_DBG_ATTRIB_FLAGS attributes)
        {
            if (!HasError(attributes))
                return false;
            if (IsOutOfScope(value, attributes))
                return false;
            return VsEvaluationErrorMessagesHelper.IsCompilerErrorMessage(value) ||
                VsEvaluationErrorMessagesHelper.IsEvaluationEngineError(value);
        }

        private static bool ExceptionWasThrown(string type, string value, enum_DBG_ATTRIB_FLAGS attributes)
        {
            // Out-of-scope and engine-error results are reported by their own flags, so they never
            // count as a thrown exception.
            if (IsOutOfScope(value, attributes))
                return false;

            if (HasEngineError(value, attributes))
                return false;

            bool error = HasError(attributes);

            // Some exceptions has null type and not "ThrewException" flag
            if (error && type == null && !HasSideEffects(attributes))
                return true;

            string _;
            // Otherwise the value text decides; the helper's out parameters are not needed here.
            return VsEvaluationErrorMessagesHelper.IsExceptionMessageDuringExpressionEvaluation(value, error, out _, out _);
        }

        static string ReplaceFaultedExpressionWithSourceCode(string value, string sourceCode)
        {
            return VsEvaluationErrorMessagesHelper.ReplaceFaultedExpressionWithSourceCode(value, sourceCode);
        }

        /// <summary>
        /// Runs the COM enumeration on a thread-pool task. A maxCount below zero means fetch every
        /// child; otherwise the fetch is capped, e.g. 8 children with maxCount 3 fetches 3. Zero
        /// children or any failure yields null.
        /// </summary>
        Task<DEBUG_PROPERTY_INFO[]> GetSubPropertiesAsync(Guid filterGuid, string name, bool evaluate, int maxCount)
        {
            return Task.Run(() =>
            {
                IEnumDebugPropertyInfo2 ppEnum;
                var count = GetSubPropertiesCount(filterGuid, evaluate, out ppEnum);
                if (count == null || count.Value == 0)
                    return null;

                uint countToGet = maxCount < 0 ? count.Value : Math.Min(count.Value, (uint)maxCount);
                var elements = new DEBUG_PROPERTY_INFO[countToGet];
                uint fetched;
                int errorCode = ppEnum.Next(countToGet, elements, out fetched);
                if (errorCode != VSConstants.S_OK)
                    return null;
                return elements;
            });
        }

        /// <summary>
        /// Starts the engine's child enumeration with radix 10 and a 5000 ms timeout, requesting
        /// only name and attributes per child. When evaluate is false, NOFUNCEVAL asks the engine
        /// not to run functions to produce child values. Returns the enumerator's count, or null
        /// when either call fails, and leaves ppEnum for the caller to fetch from.
        /// </summary>
        uint? GetSubPropertiesCount(Guid filterGuid, bool evaluate, out IEnumDebugPropertyInfo2 ppEnum)
        {
            ppEnum = null;
            enum_DEBUGPROP_INFO_FLAGS flags = enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB;
            if (!evaluate)
                flags |= enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NOFUNCEVAL;
            int errorCode = _Property.EnumChildren(flags, 10, ref filterGuid,
                    unchecked((enum_DBG_ATTRIB_FLAGS)ulong.MaxValue), null, 5000, out ppEnum);
            if (errorCode != VSConstants.S_OK || ppEnum == null)
                return null;

            uint count;
            errorCode = ppEnum.GetCount(out count);
            if (errorCode != VSConstants.S_OK)
                return null;
            return count;
        }

        /// <summary>
        /// Merges freshly enumerated infos into the filter's cache. A child whose name is already
        /// cached keeps its existing wrapper; otherwise a new wrapper with a CLR type name is
        /// created. Infos whose property is not IDebugProperty3 are skipped. matchingSubProperty
        /// ends up as the last processed child whose name equals name.
        /// </summary>
        void FillSubProperties(Guid filterGuid, DEBUG_PROPERTY_INFO[] propertyInfos, out List<DebugProperty> filteredSubProperties, string name, out DebugProperty matchingSubProperty)
        {
            matchingSubProperty = null;
            // lock is needed, this method can be called at the same time from different threads
            lock (subPropertyAccessSyncRoot)
            {
                if (subProperties == null)
                    subProperties = new Dictionary<Guid, List<DebugProperty>>();
                List<DebugProperty> newProperties = null;

                List<DebugProperty> currentProperties = null;
                subProperties.TryGetValue(filterGuid, out currentProperties);

                foreach (var propertyInfo in propertyInfos)
                {
                    DebugProperty existingProperty = null;
                    if (currentProperties != null)
                    {
                        foreach (var property in currentProperties)
                        {
                            if (property.Name == propertyInfo.bstrName)
                            {
                                existingProperty = property;
                                break;
                            }
                        }
                    }

                    if (existingProperty == null)
                    {
                        IDebugProperty3 subProperty = propertyInfo.pProperty as IDebugProperty3;
                        if (subProperty != null)
                        {
                            existingProperty = new DebugProperty(subProperty, _VsDebugger, _IncludeSideEffects, null, true);
                            newProperties = newProperties ?? new List<DebugProperty>();
                            newProperties.Add(existingProperty);
                        }
                    }

                    if (existingProperty != null && existingProperty.Name == name)
                        matchingSubProperty = existingProperty;
                }

                // New wrappers come first, followed by the previously cached ones. Storing a fresh
                // list instead of adding to the cached one leaves lists already returned to
                // callers unchanged.
                if (currentProperties != null && newProperties != null)
                    newProperties.AddRange(currentProperties);

                // When nothing is new and nothing was cached, the stored entry is an empty list.
                // TryGetValue then hits with an empty list.
                filteredSubProperties = newProperties ?? currentProperties ?? new List<DebugProperty>();
                subProperties[filterGuid] = filteredSubProperties;
            }
        }
        public enum_DBG_ATTRIB_FLAGS Attributes { get { return _Attributes; } }
    }
}
