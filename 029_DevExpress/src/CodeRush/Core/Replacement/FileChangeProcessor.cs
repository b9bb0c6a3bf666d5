namespace DevExpress.CodeRush.Core.Replacement {
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.TextBuffers;

	/// <summary>
	/// Makes one file change in an open buffer and returns the range its new text takes up; told
	/// again once every change of the file is made and the ranges are final.
	/// </summary>
	public abstract class FileChangeProcessor {
		public abstract FileSourceRange ChangeTextBuffer(ITextBuffer textBuffer, SourceFile fileNode, FileChange change);
		public virtual void AfterTextBufferChanged(FileSourceRange range) {
		}
	}

	/// <summary>Replaces the change's range with its text.</summary>
	public class DefaultFileChangeProcessor : FileChangeProcessor {
		public override FileSourceRange ChangeTextBuffer(ITextBuffer textBuffer, SourceFile fileNode, FileChange change) {
			if (textBuffer == null || change == null)
				return null;
			SourceRange range = textBuffer.SetText(change.Range, change.Text ?? string.Empty);
			return new FileSourceRange(fileNode, range);
		}
	}
}
