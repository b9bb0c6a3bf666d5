/*
 * Reports field initializers that the content service considers redundant and marks the
 * initializer text as dead code. GetIssueElements collects the qualifying fields from the scope,
 * and CheckCodeIssues computes each field's range with GetIssueRange, then adds it unless the
 * field is suppressed.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class RedundantFieldInitializationSearcher : BaseCodeIssueSearcher
  {
    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IFieldElement))))
      {
        IFieldElement fieldElement = element as IFieldElement;
        if (fieldElement == null)
          continue;

        if (ParserServices.ContentService.IsAvailable("Redundant field initialization", fieldElement, false))
          result.Add(fieldElement);
      }

      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IFieldElement fieldElement in GetIssueElements(ea.Scope))
      {
        SourceRange issueRange = GetIssueRange(fieldElement);

        if (ea.IsSuppressed(fieldElement))
          continue;

        ea.AddDeadCode(issueRange, "Redundant field initialization");
      }
    }

    /// <summary>
    /// The range runs from the end of the declared name to the end of the expression, so for C# int
    /// count = 0; it covers " = 0". In Visual Basic with an As clause the start moves to the end of
    /// the type name, so Dim count As Integer = 0 also gives " = 0" rather than " As Integer = 0".
    /// </summary>
    SourceRange GetIssueRange(IFieldElement element)
    {
      if (element == null)
        return SourceRange.Empty;

      if (ParserServices.LanguageService.IsBasic && element.Type != null)
        return new SourceRange(element.Type.FirstNameRange.End, element.Expression.FirstNameRange.End);
      else
        return new SourceRange(element.FirstNameRange.End, element.Expression.FirstNameRange.End);
    }
  }
}
