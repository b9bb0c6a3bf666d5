using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Renaming.Safe
{
  public partial class SafeRenamePlugIn
  {
    /// <summary>
    /// The method or property the element belongs to (itself, or the member whose declaration or body holds it);
    /// its caller is the availability check, which then asks the caret to stand on its declaration.
    /// </summary>
    private Member GetActiveMember(LanguageElement active)
    {
      for (LanguageElement element = active; element != null; element = element.Parent)
        if (element is Method || element is DevExpress.CodeRush.StructuralParser.Property)
          return (Member)element;
      return null;
    }
  }
}
