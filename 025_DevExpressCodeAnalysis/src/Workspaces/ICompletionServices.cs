namespace DevExpress.CodeAnalysis.Workspaces {
	/// <summary>
	/// The state of the IDE's completion list (and its signature help and quick info) in the active view, for features
	/// that must not fight it: whether a list is shown or still being computed, what it has selected, and dismissing it.
	/// </summary>
	public interface ICompletionServices {
		bool IsCompletionActive(bool checkCalculationTime);
		bool HasSelectedCompletion(bool checkEditorText = true);
		string GetSelectedCompletionDisplayText();
		void IsCommitCharacter(char ch, out bool handled, out bool result);
		bool IsCompletionCalculating();
		void DismissCalculatingCompletion();
		void DismissAll();
	}
}
