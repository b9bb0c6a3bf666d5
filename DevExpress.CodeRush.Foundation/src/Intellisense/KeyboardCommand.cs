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
		Cancel,
		// The smart-tag menu's names of the commands above.
		Up = SelectPreviousSmartTagItem,
		Down = SelectNextSmartTagItem,
		PageUp = SelectPreviousPageSmartTagItem,
		PageDown = SelectNextPageSmartTagItem,
		Left = CollapseSmartTag,
		Right = ExpandSmartTag,
		Home = ScrollToFirst,
		End = ScrollToLast,
		Commit = InsertSelection,
		CharTyped = SmartTagType,
		EditorPaste = SmartTagPaste,
		// The smart-tag menu's filter palette.
		ShowFilter = Cancel + 1,
		ApplyFilter
	}
}
