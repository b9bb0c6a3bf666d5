namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>
	/// A refactoring that the smart-tag menu runs with the filter text the user typed (a name, say): its caption, whether
	/// a text suits it, and the text to run with.
	/// </summary>
	public interface IDefaultRefactoringAction {
		string Caption { get; }
		bool IsCorrect(string text);
		void SetText(string text);
	}
}
