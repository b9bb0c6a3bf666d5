/*
 * Scans a scope for fields, filtered by the IFieldElement interface rather than by a language
 * element type, and runs FieldIsAppropriate and then FieldHasIssue on each one. By default every
 * field passes the first check and none is reported, so subclasses override FieldHasIssue to flag
 * fields.
 */
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public abstract class BaseFieldsCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
    protected override ElementTypeFilter GetElementTypeFilter() {
      return new ElementTypeFilter(typeof(IFieldElement));
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementIsAppropriate(IElement element) {
      IFieldElement variable = element as IFieldElement;
      if (variable == null)
        return false;
      return FieldIsAppropriate(variable);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
      return FieldHasIssue(element as IFieldElement);
    }

    protected virtual bool FieldIsAppropriate(IFieldElement variable) {
      return true;
    }

    protected virtual bool FieldHasIssue(IFieldElement variable) {
      return false;
    }
  }
}
