namespace DevExpress.CodeAnalysis.ParameterSelector {
	/// <summary>
	/// The parameter selector: shows a signature's parameters (or a call's arguments) under the code, one of them
	/// focused, lets the user focus another and move the focused one left or right, and hands the new order to the
	/// applier on Accept.
	/// </summary>
	public interface IParameterSelectorService {
		void Start(ParameterSelectorContext context, IParameterSelectorApplier applier);
		void Accept();
		void Cancel();
		void FocusNext();
		void FocusPrevious();
		void MoveLeft();
		void MoveRight();
		bool IsActive { get; }
	}
}
