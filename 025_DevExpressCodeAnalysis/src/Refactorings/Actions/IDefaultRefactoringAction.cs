namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>
	/// A refactoring that the smart-tag menu runs with the filter text the user typed (a name, say): its caption, the menu's
	/// header lines, whether a text suits it, and the text to run with.
	/// </summary>
	public interface IDefaultRefactoringAction {
		string Caption { get; }
		/// <summary>The lines the menu shows above the filter box while it takes this refactoring's text.</summary>
		string[] HeaderLines { get; }
		bool IsCorrect(string text);
		void SetText(string text);
	}
}
