/*
 * Adds the code issue being decorated to the document, adornment factory and binding manager kept
 * by the base arguments.
 */
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core {
	public class DecorateCodeIssueEventArgs : BaseDecorateEventArgs {
		CodeIssue _Issue;
		public DecorateCodeIssueEventArgs(TextDocument document, AdornmentFactory factory, BindingManager bindingManager, CodeIssue issue)
			: base(document, factory, bindingManager) {
			_Issue = issue;
		}
		public CodeIssue Issue {
			get { return _Issue; }
		}
	}
}
