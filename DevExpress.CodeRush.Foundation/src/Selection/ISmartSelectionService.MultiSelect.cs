namespace DevExpress.CodeRush.Foundation.Selection {
	/// <summary>
	/// The advanced selection: a list of selections per file that the user builds (multi-select), and the deletion
	/// of camel-case words at the caret.
	/// </summary>
	public partial interface ISmartSelectionService {
		/// <summary>Adds the active view's selection to its file's multi-select list.</summary>
		void MultiSelectAdd();
		/// <summary>Clears the active file's multi-select list.</summary>
		void MultiSelectClear();
		/// <summary>Clears the multi-select list of that file.</summary>
		void MultiSelectClear(string filePath);
		/// <summary>Removes the selection added last from the active file's list.</summary>
		void MultiSelectUndo();
		/// <summary>Adds the selection removed last back to the active file's list.</summary>
		void MultiSelectRedo();
		/// <summary>Forgets the removed selections that a redo would add back (the caret moved).</summary>
		void ResetSelectionState();
		void CamelCaseDeleteLeft();
		void CamelCaseDeleteRight();
		/// <summary>
		/// Whether the IDE's command about to run acts on the multi-select list instead (its default is cancelled),
		/// and whether other listeners are to skip it.
		/// </summary>
		void ProcessCommandExecuting(string commandName, out bool cancelDefault, out bool cancelEvent);
	}
}
