/*
 * Wraps one debugger evaluation result as both the evaluation record and its runtime value, so
 * Value returns the object itself. The constructor splits a type string of the form "declared
 * {runtime}" into declared and evaluated types. The flags passed in drive every error, null and
 * boolean query. Callers needing CLR names run CalculateClrTypeName before UnquoteValue, because
 * UnquoteValue acts only when ClrType is exactly "System.String". Child values are fetched on
 * demand through the wrapped DebugProperty using the This filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
	class EvaluateExpressionResult : IEvaluationResult, IRuntimeValue {
		string evaluatedValue;
		string evaluatedType;
		string evaluatedClrType;
		string declaredType;
		string declaredClrType;

		readonly EvaluationResultFlags flags;
		readonly DebugProperty debugProperty;

		public EvaluateExpressionResult(DebugProperty debugProperty, string fullName, string name, string type, string value, EvaluationResultFlags flags) {
			this.debugProperty = debugProperty;
			this.FullName = fullName;
			this.Name = name;
			this.flags = flags;
			// A null type is treated as empty, so the search yields -1 and the else branch stores
			// null. Example: "object {string}" has its brace at 7 and ends with "}", giving
			// evaluatedType "string" (6 characters from index 8, since 15 - 7 - 2 = 6) and
			// declaredType "object" (the 6 characters before the space).
			int nativeSplitterPosition = (type ?? string.Empty).IndexOf("{");
			if(nativeSplitterPosition != -1 && type.EndsWith("}")) {
				evaluatedType = type.Substring(nativeSplitterPosition + 1, type.Length - nativeSplitterPosition - 2);
				declaredType = type.Substring(0, nativeSplitterPosition - 1).Trim();
			}
			else
				evaluatedType = type;
			evaluatedValue = value;
		}

		internal void SetValue(string newValue) {
			evaluatedValue = newValue;
		}

		internal void SetType(string newType) {
			evaluatedType = newType;
		}
		internal void SetClrType(string clrType) {
			evaluatedClrType = clrType;
		}

		public IRuntimeValue Value {
			get { return this; }
		}
		public string FullName { get; }
		public string Name { get; }
		public string Type {
			get { return evaluatedType; }
		}
		public string ClrType {
			get { return evaluatedClrType; }
		}
		string IRuntimeValue.Value {
			get { return evaluatedValue; }
		}
		/// <summary>
		/// False when the flags report an error or exception, even if value text was supplied, and
		/// false when there is no value text.
		/// </summary>
		public bool HasValue {
			get { return !IsError && !EvaluationThrewException && evaluatedValue != null; }
		}
		public bool IsError {
			get { return (flags & EvaluationResultFlags.IsError) != 0; }
		}
		public bool IsEvaluationEngineError {
			get { return (flags & EvaluationResultFlags.IsEvaluationEngineError) != 0; }
		}
		public bool HasSideEffects {
			get { return (flags & EvaluationResultFlags.HasSideEffects) != 0; }
		}
		public bool EvaluationThrewException {
			get { return (flags & EvaluationResultFlags.ThrewException) != 0; }
		}
		public bool IsOutOfScope {
			get { return (flags & EvaluationResultFlags.IsOutOfScope) != 0; }
		}
		public bool IsNull {
			get { return (flags & EvaluationResultFlags.IsNull) != 0; }
		}
		public bool IsBooleanTrue {
			get { return (flags & EvaluationResultFlags.IsBooleanTrue) != 0; }
		}
		public bool IsBooleanFalse {
			get { return (flags & EvaluationResultFlags.IsBooleanFalse) != 0; }
		}
		/// <summary>
		/// Falls back to the evaluated type when the constructor found no "{...}" suffix, so the
		/// two match for plain types.
		/// </summary>
		public string DeclaredType {
			get { return declaredType ?? Type; }
		}
		public string DeclaredClrType {
			get { return declaredClrType ?? ClrType; }
		}
		public bool IsMeaningful {
			get { return IsError || HasSideEffects || EvaluationThrewException || this.Value.IsMeaningful(evaluatedValue); }
		}
		/// <summary>
		/// Returns null when the sub-property lookup finds nothing; ConfigureAwait(false) lets the
		/// continuation run off the caller's context.
		/// </summary>
		public async Task<IRuntimeValue> GetChildValueAsync(string name, bool evaluate) {
			DebugProperty childProperty = await debugProperty.GetSubPropertyAsync(name, FilterGuids.This, evaluate).ConfigureAwait(false);
			return childProperty?.EvaluationResult;
		}
		public async Task<IRuntimeValue[]> GetChildValuesAsync(int count, bool evaluate) {
			IEnumerable<DebugProperty> childProperties = await debugProperty.GetSubPropertiesAsync(FilterGuids.This, evaluate, count).ConfigureAwait(false);
			return childProperties?.Select(p => p.EvaluationResult).ToArray();
		}
		public async Task<IRuntimeValue[]> GetChildValuesAsync(bool evaluate) {
			IEnumerable<DebugProperty> childProperties = await debugProperty.GetSubPropertiesAsync(FilterGuids.This, evaluate).ConfigureAwait(false);
			return childProperties?.Select(p => p.EvaluationResult).ToArray();
		}
		public Task<int> GetChildValuesCountAsync() {
			return debugProperty.GetSubPropertiesCountAsync(FilterGuids.This);
		}
		/// <summary>
		/// Skipped for failed, throwing or side-effecting results, which leaves ClrType null. The
		/// declared type is translated separately only when it differs; otherwise DeclaredClrType
		/// falls back to ClrType.
		/// </summary>
		public void CalculateClrTypeName(IDebuggerEngineInfo vsDebugger) {
			if(string.IsNullOrEmpty(Type))
				return;
			if(this.IsError || HasSideEffects || EvaluationThrewException)
				return;
			string type = vsDebugger.TranslateToClrTypeName(Type);
			SetClrType(type);
			if(Type != DeclaredType)
				declaredClrType = vsDebugger.TranslateToClrTypeName(DeclaredType);
		}

		/// <summary>
		/// Strips one enclosing character from each end, e.g. "\"abc\"" with '"' becomes "abc".
		/// Values shorter than two characters, or not enclosed at both ends, stay unchanged.
		/// </summary>
		public void UnquoteValue(char stringEnclosingCharacter) {
			if(string.IsNullOrEmpty(Type))
				return;
			if(this.IsError || HasSideEffects || EvaluationThrewException || !this.HasValue)
				return;
			if(ClrType != "System.String") 
				return;
			IRuntimeValue value = this.Value;
			if(value?.Value == null || value.Value.Length < 2)
				return;
			if(value.Value[0] != stringEnclosingCharacter || value.Value[value.Value.Length - 1] != stringEnclosingCharacter)
				return;
			SetValue(value.Value.Substring(1, value.Value.Length - 2));
		}

		public byte[] GetMemoryBytes() {
			return debugProperty.GetMemoryBytes();
		}
	}
}
