/*
 * Extends SetTextChange so the new text can be surrounded by line breaks at the start and end of
 * the replaced range. The start and end options are resolved before the change runs or is
 * described: NeverInsert and AlwaysInsert decide directly, and Detect asks CodeRush.StrUtil about
 * the buffer at each border. Each resolved break becomes a separate InsertTextChange. The breaks
 * are executed after the main replacement, or added around its file change with weights 0 and 2 on
 * either side of the base weight of 1.
 */
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.CodeRush.Core.Replacement {
	public class IndentionSetTextChange : SetTextChange {
		private LineTerminatorOptions _StartTerminatorOptions;
		private LineTerminatorOptions _EndTerminatorOptions;
		private InsertTextChange _StartTerminatorChange;
		private InsertTextChange _EndTerminatorChange;

		public IndentionSetTextChange(DocChangeElement parent)
			: base(parent) {
		}
		public IndentionSetTextChange(DocChangeElement parent, SourceRange range, string newText)
			: base(parent, range, newText) {
			_StartTerminatorOptions = LineTerminatorOptions.Detect;
			_EndTerminatorOptions = LineTerminatorOptions.Detect;
		}

		/// <summary>
		/// Uses the parent's open document and falls back to opening the file by path when only the
		/// file node is known. Returns null when neither is available, and the Detect case then
		/// inserts no break.
		/// </summary>
		private ITextBuffer GetBuffer(){
			ITextBuffer buffer = Parent.Document;
			if (buffer == null && Parent.FileNode != null){
				buffer = CodeRush.TextBuffers.Open(((PathElement)Parent.FileNode).FilePath);
			}
			return buffer;
		}
		private bool GetStartTerminatorNecessity(){
			if (_StartTerminatorOptions == LineTerminatorOptions.NeverInsert){
				return false;
			}
			if (_StartTerminatorOptions == LineTerminatorOptions.AlwaysInsert){
				return true;
			}
			ITextBuffer buffer = GetBuffer();
			if (buffer == null){
				return false;
			}
      SourcePoint point = Range.Start;
			return CodeRush.StrUtil.IsStartLineTerminatorNeeded(buffer, point);
		}
		private bool GetEndTerminatorNecessity(){
			if (_EndTerminatorOptions == LineTerminatorOptions.NeverInsert){
				return false;
			}
			if (_EndTerminatorOptions == LineTerminatorOptions.AlwaysInsert){
				return true;
			}
			ITextBuffer buffer = GetBuffer();
			if (buffer == null){
				return false;
			}
      SourcePoint point = Range.End;
			return CodeRush.StrUtil.IsEndLineTerminatorNeeded(buffer, point);
		}
		private void DefineStartTerminatorChange(){
			// Reset to null first, so a break planned by an earlier call is dropped when this call
			// decides against one.
			_StartTerminatorChange = null;
			bool insertStartTerminator = GetStartTerminatorNecessity();
			if (insertStartTerminator){
				SourcePoint point = Range.Start;
				_StartTerminatorChange = new InsertTextChange(Parent, point, "\r\n");
				// The start break has both borders set not pushable, while the end break below has
				// both set pushable.
				_StartTerminatorChange.PushStartBorder = false;
				_StartTerminatorChange.PushEndBorder = false;
			}
		}
		private void DefineEndTerminatorChange(){
			_EndTerminatorChange = null;
			bool insertEndTerminator = GetEndTerminatorNecessity();
			if (insertEndTerminator){
				SourcePoint point = Range.End;
				_EndTerminatorChange = new InsertTextChange(Parent, point, "\r\n");
				_EndTerminatorChange.PushStartBorder = true;
				_EndTerminatorChange.PushEndBorder = true;
			}
		}
		private void DefineTerminatorChanges(){
			// With null or empty new text, this call plans no breaks.
			if (NewText == null || NewText == string.Empty){
				return;
			}
			DefineStartTerminatorChange();
			DefineEndTerminatorChange();
		}
		private void AddLineTerminators(){
			if (_StartTerminatorChange != null){
				_StartTerminatorChange.Execute();
			}
			if (_EndTerminatorChange != null){
				_EndTerminatorChange.Execute();
			}
		}
		private void AddStartTerminatorFileChanges(FileChangeCollection fileChanges, DocChangeContext context){
			if (_StartTerminatorChange == null){
				return;
			}
			// Weight becomes the FileChange Order. With 0, ReverseFileChangeSorter places the
			// start break ahead of the main change's default 1 when both start at the same point.
			_StartTerminatorChange.Weight = 0;
			_StartTerminatorChange.AddFileChanges(fileChanges, context);
		}
		private void AddEndTerminatorFileChanges(FileChangeCollection fileChanges, DocChangeContext context){
			if (_EndTerminatorChange == null){
				return;
			}
			// Weight 2 sorts the end break after the main change when both start at the same
			// point, as for an insertion, where the range is empty and the three changes get
			// orders 0, 1 and 2.
			_EndTerminatorChange.Weight = 2;
			_EndTerminatorChange.AddFileChanges(fileChanges, context);
		}

		public override void Execute(){
			Execute(null);
		}
		public override void Execute(DocChangeContext context) {
			if (!CanBeExecuted()) {
				return;
			}
			// Breaks are planned against the text as it is before the replacement. The finally
			// block inserts them even when the base replacement throws.
			DefineTerminatorChanges();
			try {
				base.Execute(context);
			}
			finally {
				AddLineTerminators();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void AddFileChanges(FileChangeCollection fileChanges, DocChangeContext context) {
			if (!CanFormFileChange()) {
				return;
			}
			DefineTerminatorChanges();
			// The file change list receives the start break, the main change and the end break, in
			// that order.
			AddStartTerminatorFileChanges(fileChanges, context);
			base.AddFileChanges(fileChanges, context);
			AddEndTerminatorFileChanges(fileChanges, context);
		}

		public LineTerminatorOptions StartTerminatorOptions {
			get { return _StartTerminatorOptions; }
			set { _StartTerminatorOptions = value; }
		}
		public LineTerminatorOptions EndTerminatorOptions {
			get { return _EndTerminatorOptions; }
			set { _EndTerminatorOptions = value; }
		}
	}
}
