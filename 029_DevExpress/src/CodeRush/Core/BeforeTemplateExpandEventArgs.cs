/*
 * Carries a template about to be expanded: its document, view and line, the text to its left and
 * right, and the expanded text. A handler can veto the expansion through CancelExpansion, and
 * every other value is read-only to handlers. The same instance can be refilled with SetValues or
 * reset with ClearValues.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	public class BeforeTemplateExpandEventArgs : System.EventArgs {
		private TextDocument _TextDocument;
		private TextView _TextView;
		private string _TemplateName;
		private int _Line;
		private string _LeftText;
		private string _RightText;
		private string _ExpandedTemplate;
		private bool _CancelExpansion;

		public BeforeTemplateExpandEventArgs() {
			ClearValues();
		}
		public BeforeTemplateExpandEventArgs(TextDocument textDocument, TextView textView, string templateName, int line, string leftText, string rightText, string expandedTemplate) {
			SetValues(textDocument, textView, templateName, line, leftText, rightText, expandedTemplate);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearValues() {
			_TextDocument = null;
			_TextView = null;
			// Strings reset to empty rather than null, so readers after a clear get empty text
			// instead of null.
			_TemplateName = string.Empty;
			_Line = 0;
			_LeftText = string.Empty;
			_RightText = string.Empty;
			_ExpandedTemplate = string.Empty;
			_CancelExpansion = false;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetValues(TextDocument textDocument, TextView textView, string templateName, int line, string leftText, string rightText, string expandedTemplate) {
			_TextDocument = textDocument;
			_TextView = textView;
			_TemplateName = templateName;
			_Line = line;
			_LeftText = leftText;
			_RightText = rightText;
			_ExpandedTemplate = expandedTemplate;
			// Resetting the flag here means a cancel set during an earlier use of the instance
			// does not carry into the next expansion.
			_CancelExpansion = false;
		}
		public TextDocument TextDocument { get { return _TextDocument; } }
		public TextView TextView { get { return _TextView; } }
		public string TemplateName { get { return _TemplateName; } }
		public int Line { get { return _Line; } }
		public string LeftText { get { return _LeftText; } }
		public string RightText { get { return _RightText; } }
		public string ExpandedTemplate { get { return _ExpandedTemplate; } }
		public bool CancelExpansion { get { return _CancelExpansion; } set { _CancelExpansion = value; } }
	}
}
