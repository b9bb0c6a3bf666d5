namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>What a key or editor command asks of the completion list.</summary>
	public enum KeyboardCommand {
		CommitCompletion,
		SelectNextCompletion,
		SelectPreviousCompletion,
		SelectNextPage,
		SelectPreviousPage,
		Undo,
		Redo,
		Cut,
		Paste,
		ContextHelp
	}
}
