namespace DevExpress.CodeRush.Core.Replacement {
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.TextBuffers;

	/// <summary>
	/// Makes one file change in an open buffer and returns the range its new text takes up; told
	/// again once every change of the file is made and the ranges are final. A processor may take
	/// tags out of the change's text first (ProcessChangeTags): what it makes of them comes back
	/// as the range's Data.
	/// </summary>
	public abstract class FileChangeProcessor {
		public virtual FileSourceRange ChangeTextBuffer(ITextBuffer textBuffer, SourceFile fileNode, FileChange change) {
			if (textBuffer == null || change == null)
				return null;
			object data;
			string text = ProcessChangeTags(change, out data);
			SourceRange range = textBuffer.SetText(change.Range, text ?? string.Empty);
			FileSourceRange result = new FileSourceRange(fileNode, range);
			result.Data = data;
			return result;
		}
		/// <summary>The text to put in the buffer for the change, and the data it carried.</summary>
		protected virtual string ProcessChangeTags(FileChange change, out object data) {
			data = null;
			return change.Text;
		}
		public virtual void AfterTextBufferChanged(FileSourceRange range) {
		}
	}

	/// <summary>Replaces the change's range with its text.</summary>
	public class DefaultFileChangeProcessor : FileChangeProcessor {
	}
}
