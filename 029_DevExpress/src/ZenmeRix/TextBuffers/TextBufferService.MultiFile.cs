namespace DevExpress.ZenmeRix.TextBuffers
{
	internal partial class TextBufferService
	{
		/// <summary>
		/// Every multi-file action opens the IDE's linked undo as a global one (MultiFileCompoundAction.LinkedUndoFlags),
		/// which takes in the documents that its edits open for writing: the files not open yet need no other mode.
		/// </summary>
		public ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection, bool openNoneExistingForWrite)
		{
			return NewMultiFileCompoundAction(description, saveSelection);
		}
	}
}
