using System;

namespace CR_OpenFilePicker
{
	/// <summary>
	/// What the open-files window keeps in a document's storage slot ("OpenFiles"): when the
	/// document was last changed and how many changes were committed since it was last saved.
	/// </summary>
	public class DocumentData
	{
		public DateTime LastModify;
		public int NumModifiedLines;
	}
}
