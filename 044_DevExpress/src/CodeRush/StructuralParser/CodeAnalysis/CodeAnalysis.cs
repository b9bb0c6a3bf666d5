namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	using System;

	/// <summary>
	/// Loads the solution tree and reports its work through the given progress sink, which can also
	/// cancel it.
	/// </summary>
	public interface ISolutionInfo {
		SolutionElement Load(ITaskProgress progress);
	}

	/// <summary>
	/// Progress contract for long tasks: Start announces the step count, UpdateProgress advances
	/// one step, and Stop ends the run.
	/// </summary>
	public interface ITaskProgress {
		void Start(int count);
		void UpdateProgress();
		void ShowMessage(string msg);
		void Cancel();
		void ProgressMessage(string msg);
		void Stop();
		/// <summary>
		/// Long-running work should poll this between steps and stop early once it is true.
		/// </summary>
		bool IsCancelled { get; }
	}

	/// <summary>
	/// PossiblyReturned sits between None and Returned for paths where only some branches return.
	/// </summary>
	public enum ReturnState { None, PossiblyReturned, Returned }
	[Flags]
	public enum InitialzeOptions { None, UseLiteralInitializer = 1, UseNullInitializer = 2, ReferenceAsNull = UseNullInitializer, /* both kinds of initializer */ Complete = UseLiteralInitializer | UseNullInitializer, /* object creations written with their parentheses (new T()), which they always are */ AddParentheses = 4 }
	/// <summary>
	/// CanNotBeDetermined is the fallback when flow analysis cannot decide the order of uses and
	/// assignments.
	/// </summary>
	public enum AssignmentAnalysisResult { NotReferencedAndNotAssigned, ReferencedOnly, AssignedOnly, FirstUseIsAssignment, FirstUseIsReference, ReferencedBeforeAssigned, AssignedBeforeReferenced, PossiblyAssigned, CanNotBeDetermined,
		// extract method's names: no use at all, only assigned, assigned before it is read
		NotFound = NotReferencedAndNotAssigned, OnlyInitializationDetected = AssignedOnly, AssignmentBeforeInitializationDetected = AssignedBeforeReferenced,
		// the script searcher's names of a name written on every path of the nodes (a read after them sees it assigned)
		AssignedByKnownValue = AssignedOnly, AssignedByUndefinedValue = FirstUseIsAssignment, AssignedByValueFromParameter = AssignedBeforeReferenced, AssignedByValueFromViaInit = ReferencedBeforeAssigned,
		// Inline Result's names of where the assignments of the nodes before a return stand: none at all; on every path and
		// not read there, so each one reaches the return (plainly or in inner scopes); the first use an assignment that
		// the rest may change; in a branch of an if or a switch (only some paths); in an order that can't be told
		SuccessSimple = AssignedOnly, InnerScopeAssigned = AssignedOnly, NoRelativeAssignments = NotReferencedAndNotAssigned,
		FirstAssignmentLocated = FirstUseIsAssignment, IfAssignment = PossiblyAssigned, SwitchAssignment = PossiblyAssigned,
		AmbiguousAssignments = CanNotBeDetermined}
	public enum FlowBreakAnalysisResult { Breaked, NotBreaked, CanNotBeDetermined,
		/// <summary>No path breaks the flow: the name of NotBreaked the conditional refactorings use.</summary>
		None = NotBreaked,
		/// <summary>Every path of the (conditional) statements breaks the flow: extract method's name for Breaked.</summary>
		ConditionalStatementWithBreaksDetected = Breaked,
		/// <summary>Inline Result's and Introduce Result Variable's names: every path breaks (BreakFlow, Success), none does (NoFlowBreak).</summary>
		BreakFlow = Breaked, Success = Breaked, NoFlowBreak = NotBreaked }
	public enum FlowBreakElementType { Continue, Break, Return, Throw, None, CanNotBeDetermined, Breaked}

	enum PGConstructorCalculationMode { Sequence, Parallel }
}
