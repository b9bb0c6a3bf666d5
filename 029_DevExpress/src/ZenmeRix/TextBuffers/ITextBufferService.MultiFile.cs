namespace DevExpress.ZenmeRix.TextBuffers {
	public partial interface ITextBufferService {
		/// <summary>
		/// A multi-file action whose edits may reach files not open yet (openNoneExistingForWrite): create method
		/// stub's, which writes the stub's implementations into the descendants' files.
		/// </summary>
		ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection = false, bool openNoneExistingForWrite = false);
	}
}
