using System;

namespace DevExpress.CodeRush.Foundation.Debugger {
	/// <summary>The icons shown before a value's text; they combine.</summary>
	[Flags]
	public enum EvaluationIcon {
		None = 0,
		/// <summary>The evaluation failed.</summary>
		Error = 1,
		/// <summary>The evaluation would change the program's state (it was not run).</summary>
		Mutative = 2,
		Warning = 4,
	}
}
