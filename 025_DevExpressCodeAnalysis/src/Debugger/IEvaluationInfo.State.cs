namespace DevExpress.CodeAnalysis.Debugger {
	public partial interface IEvaluationInfo {
		/// <summary>The value's type as the debugger gives it.</summary>
		string Type { get; }
		/// <summary>The value differs from the one taken over from the stop before.</summary>
		bool IsModified { get; }
		/// <summary>The debugger refused the expression for its side effects: it waits for an evaluation that allows them.</summary>
		bool WaitingForSecondPhase { get; }
		/// <summary>The expression can only be evaluated once its parent has a value (a conditional access's member).</summary>
		bool DependsOnParent { get; }
		/// <summary>Evaluated cleanly: no error, no refused side effect, no exception.</summary>
		bool IsFullyEvaluated { get; }
		bool IsBooleanTrueValue { get; }
		bool IsBooleanFalseValue { get; }
		/// <summary>Takes over another evaluation's result (a value kept from the stop before, for the same span).</summary>
		void Initialize(IEvaluationInfo source);
		/// <summary>Forgets the result: the expression is no longer evaluated.</summary>
		void ClearValue();
		/// <summary>The code the value is of.</summary>
		string GetSourceCode();
		/// <summary>The value's text is worth showing (an error, a refused side effect and an exception always are).</summary>
		bool IsMeaningful(string value);

		/// <summary>The value is of an assignment's target (its left side): the value it has before the assignment runs.</summary>
		bool IsLeftSideOfAssignment { get; }
	}
}
