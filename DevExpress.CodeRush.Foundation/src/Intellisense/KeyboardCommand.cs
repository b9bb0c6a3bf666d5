namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>What a key or editor command asks of the completion list or the smart-tag menu.</summary>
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
		ContextHelp,
		// The smart-tag menu's (061's VSSmartTagCommandFactory).
		DeleteBackChar,
		InsertSelection,
		SelectNextSmartTagItem,
		SelectNextPageSmartTagItem,
		SelectPreviousSmartTagItem,
		SelectPreviousPageSmartTagItem,
		ExpandSmartTag,
		CollapseSmartTag,
		SmartTagPaste,
		SmartTagType,
		ScrollToFirst,
		ScrollToLast,
		Cancel
	}
}
