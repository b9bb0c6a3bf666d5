using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations
{
  public partial class MoveDeclarationNearReference
  {
    /// <summary>The local declaration the element is, or stands in.</summary>
    Variable GetActiveVariable(LanguageElement element)
    {
      return DeclarationsHelper.GetActiveVariable(element);
    }
  }
}
