/*
 * Narrows the method search so that subclasses only check methods that are extension methods.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseExtensionMethodsCodeIssueSearcher : BaseMethodsCodeIssueSearcher {
    protected override bool MethodIsAppropriate(IMethodElement method) {
      return method.IsExtensionMethod();
    }
  }
}
