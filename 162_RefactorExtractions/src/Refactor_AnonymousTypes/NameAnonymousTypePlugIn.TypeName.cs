using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_AnonymousTypes
{
  public partial class NameAnonymousTypePlugIn
  {
    /// <summary>
    /// The name of the type that replaces the anonymous one: the default name, numbered from 2 where a type of
    /// that name already stands in the active namespace.
    /// </summary>
    string GetNamedTypeName(ObjectInitializerExpression active)
    {
      if(active == null)
        return string.Empty;
      string name = STR_DefaultTypeName;
      for(int number = 2; CodeRush.Source.FindType(GetNamedTypeFullName(name)) != null || CodeRush.Source.FindType(name) != null; number++)
        name = STR_DefaultTypeName + number;
      return name;
    }
  }
}
