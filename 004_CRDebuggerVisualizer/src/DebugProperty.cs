/*
 * Wraps a Visual Studio debugger property and reads its information once, at construction, into an
 * EvaluateExpressionResult. That result records the name, type and value, plus flags for error,
 * side effects, thrown exception, out of scope, boolean and null. Child properties are fetched
 * lazily through EnumChildren for each filter Guid. Full enumerations are cached per Guid in
 * _SubProperties, while single named lookups are held in _LookedUpProperties. Dispose releases the
 * COM object and recursively disposes every wrapper held in either collection, so calling it on
 * the root releases the whole fetched tree. Instances made by CreateFrom skip CLR type-name
 * calculation, while child wrappers request it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer
{
	internal class DebugProperty
	{
		/// <summary>
		/// Attribute flags read once in InitializeProperty; HasObjectId, CanHaveObjectId and the
		/// error, side-effect and boolean checks all derive from this value.
		/// </summary>
		private enum_DBG_ATTRIB_FLAGS _Attributes;
		private bool _Disposed;
		private readonly bool _IncludeSideEffects;
		private IDebugProperty3 _Property;
		private EvaluateExpressionResult _EvaluationResult;
        private readonly IVSDebuggerEngine _VsDebugger;
		/// <summary>
		/// Full child enumerations keyed by filter Guid. An empty list means the enumeration
		/// succeeded with no children. A failed enumeration leaves no entry, so the next call
		/// retries it.
		/// </summary>
		private Dictionary<Guid, List<DebugProperty>> _SubProperties;
		/// <summary>
		/// Children found by a named lookup, kept here only so Dispose can release them. Later
		/// lookups never read this list, so asking again for the same name builds a new wrapper
		/// unless the name is already in _SubProperties.
		/// </summary>
		private List<DebugProperty> _LookedUpProperties;

		public static DebugProperty CreateFrom(IDebugProperty2 property, IVSDebuggerEngine vsDebugger, bool includeSideEffects)
		{
			return CreateFrom(property, vsDebugger, includeSideEffects, null);
		}

		/// <summary>
		/// Returns null when the property does not implement IDebugProperty3. A non-empty
		/// sourceCode replaces the faulted expression text in the value when evaluation reports an
		/// error or exception.
		/// </summary>
		public static DebugProperty CreateFrom(IDebugProperty2 property, IVSDebuggerEngine vsDebugger, bool includeSideEffects, string sourceCode)
		{
			var p = property as IDebugProperty3;
			if (p == null)
				return null;
			return new DebugProperty(p, vsDebugger, includeSideEffects, sourceCode, false);
		}

		private DebugProperty(IDebugProperty3 property, IVSDebuggerEngine vsDebugger, bool includeSideEffects, string sourceCode, bool calculateClrType )
		{
		    _VsDebugger = vsDebugger;
			_IncludeSideEffects = includeSideEffects;

			_Property = property;
			InitializeProperty(sourceCode, calculateClrType);
		}

		private void InitializeProperty(string sourceCode, bool calculateClrType)
		{
			var props = new DEBUG_PROPERTY_INFO[1];
			// Asks for full name, name, type, value, attributes, the property itself and
			// auto-expand text, using radix 10 and a 5000 ms timeout.
			_Property.GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_FULLNAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE_AUTOEXPAND, 10, 5000, null, 0, props);

			if (props == null || props.Length == 0)
				return;

			var prop = props[0];

			_Attributes = prop.dwAttrib;

			// Collect Information
			bool hasError = HasError(prop.bstrValue, _Attributes);
			// Side effects are only looked for when the wrapper was created with
			// includeSideEffects; otherwise the flag is always false.
			bool hasSideEffects = _IncludeSideEffects ? HasSideEffects(prop.bstrValue, _Attributes, _VsDebugger.Language) : false;
			bool exceptionThrown = ExceptionWasThrown(prop.bstrType, prop.bstrValue, _Attributes, _VsDebugger.Language);
			bool isOutOfScope = IsOutOfScope(prop.bstrValue, _Attributes);
			bool isBoolean = IsBoolean(prop.bstrValue, _Attributes);
			// True only when both the boolean attribute and the boolean-true attribute are set.
			bool booleanValue = isBoolean && IsBooleanTrue(prop.bstrValue, _Attributes);
            bool isNull = _VsDebugger.IsNullValue(prop.bstrValue);

			// Calculate output value
			string value = prop.bstrValue;
			// Child wrappers always pass a null sourceCode, so only root wrappers can get this
			// substitution.
			if ((hasError || exceptionThrown) && !string.IsNullOrEmpty(sourceCode))
				value = ReplaceFaultedExpressionWithSourceCode(value, sourceCode);

			_EvaluationResult = new EvaluateExpressionResult(this,
				prop.bstrFullName,
				prop.bstrName,
				prop.bstrType,
				value,
				booleanValue,
				isNull,
				hasError,
				hasSideEffects,
				exceptionThrown,
                isOutOfScope );

			// A boolean value is typed directly as System.Boolean, skipping the language-based
			// calculation. Other values get a CLR type name only when calculateClrType is set,
			// which is the case for child wrappers.
			if (isBoolean)
				_EvaluationResult.SetClrType("System.Boolean");
			else if (calculateClrType)
				_EvaluationResult.CalculateClrTypeName(_VsDebugger.Language);
        }
        
        /// <summary>
        /// Tries each Guid of DebuggerFilterGuids.AllGuids in order and returns the first match, or
        /// null when no filter yields the name.
        /// </summary>
        public DebugProperty GetSubProperty(string name)
        {
            foreach (var filterGuid in DebuggerFilterGuids.AllGuids)
            {
				DebugProperty result = GetSubProperty(name, filterGuid);
                if (result != null)
					return result;
            }

            return null;
        }


		/// <summary>
		/// First searches the cached full enumeration for this filter. Otherwise it calls
		/// EnumChildren with name as the name filter, wraps each child and returns the first whose
		/// Name equals name exactly (case-sensitive). Any nonzero HRESULT, a null enumerator or a
		/// zero count returns null, and nothing is cached.
		/// </summary>
		public DebugProperty GetSubProperty(string name, Guid filterGuid)
		{
			if (_Property == null)
				return null;

			if (_SubProperties != null)
			{
				List<DebugProperty> subProperties;
				if (_SubProperties.TryGetValue(filterGuid, out subProperties))
				{
					foreach (var property in subProperties)
					{
						if (property.Name == name)
							return property;
					}
				}
			}

			IEnumDebugPropertyInfo2 enumProperties = null;
			if (_Property.EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP, 10, ref filterGuid, enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ALL, name, 5000, out enumProperties) != 0)
				return null;
			if (enumProperties == null)
				return null;

			uint count;
			if (enumProperties.GetCount(out count) != 0)
				return null;
			if (count <= 0)
				return null;

			var props = new DEBUG_PROPERTY_INFO[count];
			uint fetched;
			if (enumProperties.Next(count, props, out fetched) != 0)
				return null;

			foreach (var prop in props)
			{
				var property = prop.pProperty as IDebugProperty3;
				if (property != null)
				{
					var subProperty = new DebugProperty(property, _VsDebugger, _IncludeSideEffects, null, true);
					if (subProperty.Name == name)
					{
						if (_LookedUpProperties == null)
							_LookedUpProperties = new List<DebugProperty>();
						_LookedUpProperties.Add(subProperty);
						return subProperty;
					}
					// A non-matching wrapper is referenced nowhere else, so its COM object is
					// released at once.
					subProperty.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Concatenates the children of every filter Guid; a Guid whose enumeration fails
		/// contributes nothing.
		/// </summary>
		public IEnumerable<DebugProperty> GetAllSubProperties()
		{
			var result = new List<DebugProperty>();
			foreach (var filterGuid in DebuggerFilterGuids.AllGuids)
			{
				IEnumerable<DebugProperty> subValues = GetSubProperties(filterGuid);
				if (subValues != null)
					result.AddRange(subValues);
			}
			return result;
		}

		/// <summary>
		/// Returns the cached list for the Guid when present, as the same list instance. Otherwise
		/// it enumerates all children with an empty name filter and wraps each one that implements
		/// IDebugProperty3. A failure returns null without caching, so the next call tries again.
		/// </summary>
		public IEnumerable<DebugProperty> GetSubProperties(Guid filterGuid)
		{
			if (_Property == null)
				return null;

            if (_SubProperties == null)
                _SubProperties = new Dictionary<Guid, List<DebugProperty>>();

            if (_SubProperties.ContainsKey(filterGuid))
				return _SubProperties[filterGuid];

			var result = new List<DebugProperty>();
			IEnumDebugPropertyInfo2 enumProperties = null;
			if (_Property.EnumChildren(enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_PROP, 10, ref filterGuid, enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_ALL, string.Empty, 5000, out enumProperties) != 0)
				return null;
			if (enumProperties == null)
				return null;

			uint count;
			if (enumProperties.GetCount(out count) != 0)
				return null;
			// A zero count is cached as an empty list so later calls skip the COM round trip.
			if (count <= 0)
			{
				_SubProperties.Add(filterGuid, result);
				return result;
			}

			var props = new DEBUG_PROPERTY_INFO[count];
			uint fetched;
			if (enumProperties.Next(count, props, out fetched) != 0)
				return null;
			foreach (var prop in props)
			{
				var property = prop.pProperty as IDebugProperty3;
                if (property != null)
					result.Add(new DebugProperty(property, _VsDebugger, _IncludeSideEffects, null, true));
			}

			_SubProperties.Add(filterGuid, result);
			return result;
		}

		/// <summary>
		/// Returns the result computed at construction, but only when variable matches Name under a
		/// case-sensitive culture comparison. For example, a property named "x" yields its result
		/// for "x" and null for "X". options is not used.
		/// </summary>
		public EvaluateExpressionResult Evaluate(string variable, EvaluationOptions options)
		{
			if (_EvaluationResult == null || string.Compare(variable, _EvaluationResult.Name) != 0)
				return null;

			return _EvaluationResult;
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
			get
			{
				return _Attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_HAS_ID);
			}
		}

		public bool CanHaveObjectId
		{
			get
			{
				return _Attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_CAN_HAVE_ID);
			}
		}

		/// <summary>
		/// Returns the value from its last "(#" to the end; for a value "abc (#1)" that is "(#1)".
		/// Returns an empty string when the id attribute is unset, there is no value, or the marker
		/// is absent.
		/// </summary>
		public string ObjectId
		{
			get
			{
				if (!HasObjectId || EvaluationResult == null || !EvaluationResult.HasValue || string.IsNullOrEmpty(EvaluationResult.Value.Value))
					return string.Empty;

				int index = EvaluationResult.Value.Value.LastIndexOf("(#", StringComparison.InvariantCulture);
				if (index == -1)
					return string.Empty;

				return EvaluationResult.Value.Value.Substring(index);
			}
		}

		public string Name
		{
			get
			{
				if (_EvaluationResult == null)
					return string.Empty;

				return _EvaluationResult.Name;
			}
		}

		/// <summary>
		/// Repeated calls do nothing after the first. The COM object is released only when it is a
		/// runtime-callable wrapper.
		/// </summary>
		public void Dispose()
		{
			if (_Disposed)
				return;

			if (_Property != null)
			{
				if (Marshal.IsComObject(_Property))
					Marshal.ReleaseComObject(_Property);
			}

			if (_SubProperties != null)
			{
				foreach (var item in _SubProperties)
				{
					foreach (var prop in item.Value)
					{
						prop.Dispose();
					}
				}
			}

			if (_LookedUpProperties != null)
			{
				foreach (var prop in _LookedUpProperties)
				{
					prop.Dispose();
				}
			}

			_Disposed = true;
		}

		public EvaluateExpressionResult EvaluationResult
		{
			get
			{
				return _EvaluationResult;
			}
		}

		/// <summary>
		/// True when the side-effect attribute is set, or when the helper recognises the value as a
		/// side-effect message; the helper is told whether the language is "Basic".
		/// </summary>
		private static bool HasSideEffects(string value, enum_DBG_ATTRIB_FLAGS attributes, string language)
		{
			return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_SIDE_EFFECT) ||
			       VisualStudioMessagesHelper.IsVBSideEffectMessage(value, HasError(value, attributes), language == "Basic");
		}

		private static bool IsOutOfScope(string value, enum_DBG_ATTRIB_FLAGS attributes)
		{
			return VisualStudioMessagesHelper.IsNameOutOfScopeMessage(value, HasError(value, attributes));
		}

		private bool IsBoolean(string value, enum_DBG_ATTRIB_FLAGS attributes)
		{
			return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_BOOLEAN);
		}

		private bool IsBooleanTrue(string value, enum_DBG_ATTRIB_FLAGS attributes)
		{
			return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_BOOLEAN_TRUE);
		}

		private static bool HasError(string value, enum_DBG_ATTRIB_FLAGS attributes)
		{
			return attributes.HasFlag(enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_ERROR);
		}

		/// <summary>
		/// Out of scope takes precedence and never counts as an exception. An error with a null
		/// type and no side effects counts as one. Otherwise the helper parses the value, and its
		/// message and type-name outputs are discarded.
		/// </summary>
		private static bool ExceptionWasThrown(string type, string value, enum_DBG_ATTRIB_FLAGS attributes,
											   string language)
		{
			if (IsOutOfScope(value, attributes))
				return false;

			bool hasError = HasError(value, attributes);
			if (hasError && type == null && !HasSideEffects(value, attributes, language))
				return true;

			string exceptionMessage, typeName;
			bool hasException = VisualStudioMessagesHelper.IsExceptionMessageDuringExpressionEvaluation(value, hasError, out exceptionMessage, out typeName);

			return hasException;
		}

		private static string ReplaceFaultedExpressionWithSourceCode(string value, string sourceCode)
		{
			return VisualStudioMessagesHelper.ReplaceFaultedExpressionWithSourceCode(value, sourceCode);
		}

		public enum_DBG_ATTRIB_FLAGS Attributes
		{
			get
			{
				return _Attributes;
			}
		}
	}
}
