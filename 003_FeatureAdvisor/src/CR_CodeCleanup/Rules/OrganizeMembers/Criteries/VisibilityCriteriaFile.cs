/*
 * Describes a visibility criterion labelled for files, whose values are limited to Internal and
 * Public.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  internal class VisibilityCriteriaFile : VisibilityCriteriaBase
  {
    public override string Name
    {
      get { return "File visibility"; }
    }

    public override CriteriaScope Scope
    {
      // The scope is a plain number cast to CriteriaScope, not a named member.
      get { return (CriteriaScope)408; }
    }

    public override IEnumerable<object> Values
    {
      get
      {
        // Internal always comes before Public.
        yield return VisibilityTypes.Internal;
        yield return VisibilityTypes.Public;
      }
    }
  }
}
