/*
 * Warns about a partial method declaration whose type holds no other method with the same name and
 * matching parameters.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	public class PartialMethodHasOnlySinglePartSearcher : BasePartialMethodsCodeIssueSearcher {
		protected override bool MethodHasIssue(IMethodElement method) {
			if(!method.IsPartial)
				return false;
			// A method with more than one name range is not flagged.
			if(method.NameRanges.Count > 1)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// Without a resolver the parameters cannot be compared, so the method is reported.
			if(resolver == null)
				return true;
			foreach(IMemberElement member in method.ParentType.Members) {
				IMethodElement otherMethod = member as IMethodElement;
				if(otherMethod == null)
					continue;
				// Another method counts as the second part only when it has the same name and
				// matching parameters, so an overload with different parameters does not clear the
				// warning.
				if(method == otherMethod || method.Name != otherMethod.Name)
					continue;
				if(SignatureHelper.ParametersMatch(resolver, method.Parameters, otherMethod.Parameters))
					return false;
			}
			return true;
		}
		protected override CodeIssueType IssueType {
			get { return CodeIssueType.Warning; }
		}
		protected override string IssueMessage {
			get { return "Partial method has only single part"; }
		}
	}
}
