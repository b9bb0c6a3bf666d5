using System;

namespace DevExpress.CodeRush.Platform.Debugger {
	/// <summary>How an expression is evaluated and what is done to its result.</summary>
	[Flags]
	public enum EvaluationOptions {
		None = 0,
		/// <summary>Lets the evaluation run code with side effects.</summary>
		HandleSideEffects = 1,
		/// <summary>Translates the result's type names to CLR names.</summary>
		PopulateClrTypeName = 2,
		/// <summary>Strips the quotes around a string result.</summary>
		UnquoteValue = 4,
	}
}
