/*
 * Describes a visibility criterion labelled for namespaces, with only Internal and Public as
 * values.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  internal class VisibilityCriteriaNamespace : VisibilityCriteriaBase
  {
    public override string Name
    {
      get { return "Namespace visibility"; }
    }

    public override CriteriaScope Scope
    {
      // The scope is a plain number cast to CriteriaScope, not a named member.
      get { return (CriteriaScope)353; }
    }

    public override IEnumerable<object> Values
    {
      get
      {
        // Each enumeration restarts the iterator and yields Internal, then Public.
        yield return VisibilityTypes.Internal;
        yield return VisibilityTypes.Public;
      }
    }
  }
}
