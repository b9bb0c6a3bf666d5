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

	/// <summary>
	/// Replaces the change's range with its text, the MultiLink text commands («MultiLink(text)») taken out: the buffer
	/// gets their text, and where each text now stands in the document is the range's Data (SourceRange[]), which the
	/// callers link.
	/// </summary>
	public class DefaultFileChangeProcessor : FileChangeProcessor {
		protected override string ProcessChangeTags(FileChange change, out object data) {
			string text = change.Text ?? string.Empty;
			System.Collections.ArrayList tags = DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveMultiLinkTags(ref text);
			SourceRange[] ranges = new SourceRange[tags.Count];
			for (int i = 0; i < tags.Count; i++) {
				DevExpress.CodeRush.Text.TagText tag = (DevExpress.CodeRush.Text.TagText)tags[i];
				ranges[i] = DevExpress.CodeRush.Core.CodeRush.StrUtil.ToSourceRange(text, tag.StartIndex, tag.EndIndex);
			}
			data = ranges.Length == 0 ? null : ranges;
			return text;
		}
		/// <summary>The links' ranges, taken in the inserted text, are moved to where it starts.</summary>
		public override void AfterTextBufferChanged(FileSourceRange range) {
			SourceRange[] ranges = range == null ? null : range.Data as SourceRange[];
			if (ranges == null)
				return;
			for (int i = 0; i < ranges.Length; i++)
				ranges[i] = ranges[i].RestoreToDocument(range.Range.Start);
		}
	}
}
