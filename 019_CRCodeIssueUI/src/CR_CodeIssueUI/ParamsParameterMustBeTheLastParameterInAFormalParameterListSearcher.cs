/*
 * Flags a method whose params parameter is not the last one, and reports at that parameter's name
 * through a range stored between MethodHasIssue and GetIssueRange.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ParamsParameterMustBeTheLastParameterInAFormalParameterListSearcher : BaseMethodsCodeIssueSearcher {
		TextRange _IssueRange;
		protected override bool MethodIsAppropriate(IMethodElement method) {
			return method.Parameters.Count > 0;
		}
		protected override bool MethodHasIssue(IMethodElement method) {
			_IssueRange = TextRange.Empty;
			int counter = 0;
			foreach(IParameterElement parameter in method.Parameters) {
				// counter is the index of the current parameter; with three parameters a params at
				// index 1 is flagged, because the last index is 2.
				if(parameter.IsParamArray && (counter != method.Parameters.Count - 1)) {
					_IssueRange = parameter.FirstNameRange;
					break;
				}
				counter++;
			}
			return !_IssueRange.IsEmpty;
		}
		protected override TextRange GetIssueRange(IElement element) {
			return _IssueRange;
		}
		protected override string IssueMessage {
			get { return "The params parameter must be the last parameter in a formal parameter list"; }
		}
		protected override void CleanUp() {
			_IssueRange = TextRange.Empty;
		}
	}
}
