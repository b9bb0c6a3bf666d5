/*
 * Hints that an if statement could be written as a case statement. It asks
 * ParserServices.ContentService whether the provider named "Case statement can be used" is
 * available for each if statement in the scope. Each hint that is not suppressed is anchored at
 * the if's name and highlights from the statement's start to just past its condition. An if
 * statement without a condition is skipped.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  public class CaseStatementCanBeUsedSearcher : BaseCodeIssueSearcher {
    private IElementCollection GetIssueElements(IElement scope) {
      IElementCollection elements = new IElementCollection();

      if ((scope == null)) {
        return elements;
      }

      foreach (IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.If))) {
        IIfStatement issue = (child as IIfStatement);

        if ((issue != null && ParserServices.ContentService.IsAvailable("Case statement can be used", issue, false))) {
          elements.Add(issue);
        }
      }

      return elements;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {

      foreach (IIfStatement element in GetIssueElements(ea.Scope)) {
        IExpression expression = element.Condition;
        if ((expression == null))
          continue;
        
        SourceRange highlightRange;
        GetIssueRange(element, expression, out highlightRange);
        
        if ((ea.IsSuppressed((IElement)element) == false))
          ea.AddHint(element.FirstNameRange, highlightRange, "Case statement can be used", null);

      }
    }

    /// <summary>
    /// The returned range spans two characters from the statement's start, for example 5:9 to 5:11;
    /// the caller uses only the out range.
    /// </summary>
    private SourceRange GetIssueRange(IIfStatement element, IExpression condition, out SourceRange highlightRange) { 
      SourcePoint start = ((SourcePoint)(element.FirstNameRange.Start)); 
      SourcePoint nameEnd = new SourcePoint(start.Line, (start.Offset + 2)); 
      SourceRange result = new SourceRange(start, nameEnd); 
      TextPoint highlightEnd = condition.FirstNameRange.End; 
      // Ends the highlight one character past the condition's name range, for example a condition
      // ending at 5:20 gives 5:21.
      SourcePoint tmp = new SourcePoint(highlightEnd.Line, (highlightEnd.Offset + 1)); 
      highlightRange = new SourceRange(start, tmp); 
      return result; 
    }
  }
}
