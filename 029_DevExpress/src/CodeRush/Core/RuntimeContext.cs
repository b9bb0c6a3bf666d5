
/*
 * Carries one debugger value and its flags to preview providers; only internal code creates it,
 * and SetValues replaces every field at once, so one instance can be refilled for each value.
 */
namespace DevExpress.CodeRush.Core
{
	///<summary>
	///The context for Debug Visualizer extensions
	///</summary>
	public sealed class RuntimeContext
	{
		private IRuntimeValue _RuntimeValue;
		private bool _IsValueModified;
		private bool _IsValueConclusiveBoolean;
		private bool _HasSideEffects;
		private string _Language;

		#region Construction/Destruction
		internal RuntimeContext()
		{
		}
		#endregion

		#region Public Interface
		public string Language
		{
			get { return _Language; }
		}
		public IRuntimeValue RuntimeValue
		{
			get { return _RuntimeValue; }
		}
		public bool IsValueModified
		{
			get { return _IsValueModified; }
		}
		public bool IsValueConclusiveBoolean
		{
			get { return _IsValueConclusiveBoolean; }
		}
		public bool HasSideEffects
		{
			get { return _HasSideEffects; }
		}
		#endregion

		#region Services
		/// <summary>
		/// Returns null until SetValues has supplied a value; otherwise it forwards to
		/// CodeRush.DebugVisualizer rather than evaluating against the stored value.
		/// </summary>
		public IEvaluationResult EvaluateExpression(string code, bool evaluateSideEffects, bool skipQuotes)
		{
			if (_RuntimeValue == null)
				return null;
			return CodeRush.DebugVisualizer.EvaluateExpression(code, evaluateSideEffects, skipQuotes);
		}
		#endregion

		#region Internal Interface
		internal void SetValues(string language, RuntimeValue runtimeValue, bool isModified, bool isConclusiveBoolean, bool hasSideEffects)
		{
			_Language = language;
			_RuntimeValue = runtimeValue;
			_IsValueModified = isModified;
			_IsValueConclusiveBoolean = isConclusiveBoolean;
			_HasSideEffects = hasSideEffects;
		}
		#endregion
	}
}
