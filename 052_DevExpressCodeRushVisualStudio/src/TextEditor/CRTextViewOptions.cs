using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>The editor options of one view, read from and written to the view's own options.</summary>
	class CRTextViewOptions : ITextViewOptions {
		readonly IEditorOptions options;
		public CRTextViewOptions(IEditorOptions options) {
			this.options = options;
		}
		public bool HighlightCurrentLine {
			get { return options.GetOptionValue(DefaultWpfViewOptions.EnableHighlightCurrentLineId); }
			set { options.SetOptionValue(DefaultWpfViewOptions.EnableHighlightCurrentLineId, value); }
		}
	}
}
