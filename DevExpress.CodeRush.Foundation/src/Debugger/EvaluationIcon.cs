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
		/// <summary>The name the visual info factory gives <see cref="Error"/>.</summary>
		ERROR = Error,
		/// <summary>The name the visual info factory gives <see cref="Mutative"/>.</summary>
		SIDE_EFFECT = Mutative,
	}
}
