using System;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// An open transaction of a buffer's undo history: the edits made until it is completed undo as one step; one
	/// disposed before it is completed is canceled.
	/// </summary>
	class CRTextUndoTransaction : ITextUndoTransaction, IDisposable {
		readonly Microsoft.VisualStudio.Text.Operations.ITextUndoTransaction transaction;
		public CRTextUndoTransaction(Microsoft.VisualStudio.Text.Operations.ITextUndoTransaction transaction) {
			this.transaction = transaction;
		}
		public void Complete() {
			transaction.Complete();
		}
		public void Dispose() {
			transaction.Dispose();
		}
	}
}
