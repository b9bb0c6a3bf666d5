/*
 * Reports setters of properties that the content service marks as an unused setter, as dead code
 * at the setter's name range. CanCheckPropertySetter first limits the search to properties whose
 * setter or declaration is visible enough, and GetIssueElements collects those property elements.
 * CheckCodeIssues then marks each setter, checking suppression on the setter rather than the
 * property.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
  public class UnusedSetterSearcher : BaseCodeIssueSearcher
  {
    /// <summary>
    /// Returns true when the setter is public, or when the property itself is public or has default
    /// visibility. For example, a public property with a private setter qualifies, but an internal
    /// property with a private setter does not.
    /// </summary>
    bool CanCheckPropertySetter(IPropertyElement property)
    {
      if (property == null)
        return false;
      IMethodElement setter = property.SetMethod;
      if (setter == null)
        return false;
      if (setter.Visibility == MemberVisibility.Public)
        return true;
      if (property.Visibility == MemberVisibility.Public || property.Visibility == MemberVisibility.Default)
        return true;
      return false;
    }

    IElementCollection GetIssueElements(IElement scope)
    {
      IElementCollection result = new IElementCollection();
      if (scope == null)
        return result;

      foreach (IElement element in SourceModelUtils.GetElementEnumerator(scope, 
        new ElementTypeFilter(typeof(IPropertyElement))))
      {
        IPropertyElement propertyElement = element as IPropertyElement;
        if (propertyElement == null)
          continue;
        if (!CanCheckPropertySetter(propertyElement))
          continue;
        if (ParserServices.ContentService.IsAvailable("Unused setter", propertyElement, false))
          result.Add(propertyElement);
      }

      return result;
    }

    public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
    {
      foreach (IElement element in GetIssueElements(ea.Scope))
      {
        IPropertyElement property = element as IPropertyElement;
        // The collection holds properties, so the setter is fetched again here, and a property
        // without one is passed over.
        if (property != null && property.SetMethod != null)
        {
          if (ea.IsSuppressed(property.SetMethod))
            continue;
          ea.AddDeadCode(property.SetMethod.FirstNameRange, "Unused setter");
        }
      }
    }
  }
}
