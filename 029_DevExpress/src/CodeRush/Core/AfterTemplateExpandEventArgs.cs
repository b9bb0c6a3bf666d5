using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region AfterTemplateExpandEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the expansion arguments.
	/// </summary>
	public delegate void AfterTemplateExpandEventHandler(AfterTemplateExpandEventArgs ea);
	#endregion

	/// <summary>
	/// Tells which template expanded where: the document and view, the template's name, the line it
	/// was expanded on and the range its text took. One instance is reused by the template engine:
	/// SetValues fills it before the event and ClearValues empties it after.
	/// </summary>
	public class AfterTemplateExpandEventArgs : System.EventArgs {
		private TextDocument _TextDocument;
		private TextView _TextView;
		private string _TemplateName;
		private int _Line;
		private SourceRange _Range;

		public AfterTemplateExpandEventArgs() {
			ClearValues();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearValues() {
			_TextDocument = null;
			_TextView = null;
			_TemplateName = string.Empty;
			_Line = 0;
			_Range = SourceRange.Empty;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetValues(TextDocument textDocument, TextView textView, string templateName, int line, SourceRange range) {
			_TextDocument = textDocument;
			_TextView = textView;
			_TemplateName = templateName;
			_Line = line;
			_Range = range;
		}
		public TextDocument TextDocument { get { return _TextDocument; } }
		public TextView TextView { get { return _TextView; } }
		public string TemplateName { get { return _TemplateName; } }
		public int Line { get { return _Line; } }
		public SourceRange Range { get { return _Range; } }
	}
}
