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
		/// <summary>The debug visualizer's name for <see cref="HandleSideEffects"/> (an expression tree's evaluation).</summary>
		EvaluateWithSideEffect = HandleSideEffects,
		/// <summary>A plain name: read as a local or argument of the frame before it is evaluated as an expression.</summary>
		SimpleNameEvaluation = 8,
		/// <summary>The value itself is asked for, not the debugger's text of it (an expression tree's node).</summary>
		CalculateRealValue = 16,
		/// <summary>Evaluates again what was evaluated before (a manual refresh).</summary>
		Recalculate = 32,
		/// <summary>Waits for the debugger's answer spinning in parallel (the statement being left).</summary>
		UseParallelSpinWait = 64,
		/// <summary>The value's text representation is asked for (a variable's value).</summary>
		RequestRepresentation = 128,
		/// <summary>The text representation is formatted for display (a variable's value).</summary>
		FormatTextRepresentation = 256,
	}
}
