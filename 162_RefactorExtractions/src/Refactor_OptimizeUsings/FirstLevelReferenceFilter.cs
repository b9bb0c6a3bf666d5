using DevExpress.CodeRush.StructuralParser;

namespace Refactor_OptimizeUsings {
  /// <summary>
  /// Keeps the references that stand at the first level: those that are not the qualifier of
  /// another reference (in "System.Text.StringBuilder" only the whole, not "System.Text" or
  /// "System"), so each name that needs an import is resolved once.
  /// </summary>
  public class FirstLevelReferenceFilter : ElementFilterBase {
    public override bool Apply(IElement element) {
      if (element == null)
        return false;
      IWithSource parent = element.Parent as IWithSource;
      return parent == null || parent.Source != element;
    }
  }
}
