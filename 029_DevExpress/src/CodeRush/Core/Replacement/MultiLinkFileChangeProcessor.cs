namespace DevExpress.CodeRush.Core.Replacement {
	using System.Collections;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// The processor of changes applied with multi-links (FileChangeExecutor.ApplyChanges with
	/// withMultiLinks): it takes the MultiLink text commands («MultiLink(text)») out of a change's
	/// text, so the buffer gets their text, and gives where each text now stands in the document as
	/// the range's Data, which the executor links.
	/// </summary>
	public class MultiLinkFileChangeProcessor : DefaultFileChangeProcessor {
		protected override string ProcessChangeTags(FileChange change, out object data) {
			string text = change.Text ?? string.Empty;
			ArrayList tags = CodeRush.StrUtil.RemoveMultiLinkTags(ref text);
			SourceRange[] ranges = new SourceRange[tags.Count];
			for (int i = 0; i < tags.Count; i++) {
				DevExpress.CodeRush.Text.TagText tag = (DevExpress.CodeRush.Text.TagText)tags[i];
				ranges[i] = CodeRush.StrUtil.ToSourceRange(text, tag.StartIndex, tag.EndIndex);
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
