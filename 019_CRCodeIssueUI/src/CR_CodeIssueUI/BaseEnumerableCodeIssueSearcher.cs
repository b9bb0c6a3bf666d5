/*
 * Base for searchers that report issues on matching syntax elements. CheckCodeIssues resolves the
 * scope, pulls elements lazily from GetIssueElements, and turns each element into ranges and
 * messages. Subclasses supply the type filter, the two checks and the message, and may override
 * the ranges, the issue type and the message wording. The scope name is stored when the
 * enumeration starts and is read by GetIssueRange while elements are still being yielded, so both
 * steps share that field within one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
  /// <summary>
  /// Walks the elements in a scope that match the type filter and pass both checks, and reports
  /// one issue per range, each element's ranges taken right after its check.
  /// </summary>
  public abstract class BaseEnumerableCodeIssueSearcher : BaseCodeIssueSearcher {
    /// <summary>
    /// The scanned scope's name; GetIssueRange uses it to pick the name range in the matching file.
    /// </summary>
    string scopeFileName;
    protected abstract ElementTypeFilter GetElementTypeFilter();
    protected abstract bool ElementIsAppropriate(IElement element);
    protected abstract bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element);

    /// <summary>
    /// Yields nothing for a null scope or a null filter. Without a resolve result it walks the
    /// source model directly, so ElementHasIssue may receive a null resolveResult.
    /// </summary>
    IEnumerable<IElement> GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
      if (scope == null)
        yield break;
      scopeFileName = scope.Name;
      ElementTypeFilter filter = GetElementTypeFilter();
      if (filter == null)
        yield break;
      IEnumerable<IElement> elements = resolveResult != null 
        ? resolveResult.GetElementEnumerator(scope, filter) 
        : SourceModelUtils.GetElementEnumerator(scope, filter) ;
      // Elements flagged IsFakeNode are skipped. The checks short-circuit in order, so
      // ElementHasIssue only sees elements that passed ElementIsAppropriate.
      foreach (IElement element in elements)
        if (!element.IsFakeNode && ElementIsAppropriate(element) && ElementHasIssue(resolveResult, element))
          yield return element;
    }
    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
      ScopeResolveResult resolveResult = ea.ResolveScope();
      foreach (IElement element in GetIssueElements(resolveResult, ea.Scope)) {
        foreach (TextRange range in GetIssueRanges(element)) {
          string message = IssueMessage;
          if (IssueMessageIsLanguageSpecific)
            message = GetLanguageSpecificIssueMessage(element);
          if (ea.IsSuppressed(element))
            continue;
          ea.AddIssue(IssueType, range, message);
        }
      }
      // Runs once per call, after every element and range has been handled, so a subclass can
      // reset any state it built up during the scan.
      CleanUp();
    }
    protected virtual IEnumerable<TextRange> GetIssueRanges(IElement element) {
      yield return GetIssueRange(element);
    }
    /// <summary>
    /// Example: for an element declared in two files where the scope name matches Files[1], the
    /// method returns NameRanges[1]. With one file, no matching name, or too few name ranges, it
    /// falls back to the first name range.
    /// </summary>
    protected virtual TextRange GetIssueRange(IElement element) {
      int filesCount = element.Files.Count;
      if (filesCount > 1)
        for (int i = 0; i < filesCount; i++)
          if (element.Files[i].Name == scopeFileName && i < element.NameRanges.Count)
            return element.NameRanges[i];
      return element.FirstNameRange;
    }

    protected virtual void CleanUp() {
    }

    protected virtual string GetLanguageSpecificIssueMessage(IElement element) {
      return IssueMessage;
    }
    protected abstract string IssueMessage { get; }
    protected virtual CodeIssueType IssueType { get { return CodeIssueType.Warning; } }
    protected virtual bool IssueMessageIsLanguageSpecific { get { return false; } }
  }
}
