/*
 * Describes a visibility criterion labelled for structs. Like the class criterion, it offers all
 * five access levels but has its own numeric scope.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  internal class VisibilityCriteriaStruct : VisibilityCriteriaBase
  {
    public override string Name
    {
      get { return "Struct visibility"; }
    }

    public override CriteriaScope Scope
    {
      // The scope is a plain number cast to CriteriaScope, not a named member.
      get { return (CriteriaScope)355; }
    }

    public override IEnumerable<object> Values
    {
      get
      {
        // The levels are yielded lazily in the same order as for classes, from Private to Public.
        yield return VisibilityTypes.Private;
        yield return VisibilityTypes.Protected;
        yield return VisibilityTypes.Internal;
        yield return VisibilityTypes.ProtectedInternal;
        yield return VisibilityTypes.Public;
      }
    }
  }
}
