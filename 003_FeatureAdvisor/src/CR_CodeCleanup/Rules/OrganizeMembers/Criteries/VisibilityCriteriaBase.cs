/*
 * Matches an element by its visibility. The value is converted to a MemberVisibility and compared
 * with the element's Visibility, and that result is then compared with whether the operator is
 * Equal.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using BinaryOperatorType = DevExpress.ZenmeRix.Controls.Data.Filtering.BinaryOperatorType;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  /// <summary>
  /// There are no methods except the standard methods of BinaryCriteria
  /// </summary>
  internal abstract class VisibilityCriteriaBase : BinaryCriteria
  {
    public override bool Match(LanguageElement element, BinaryOperatorType oper, object value)
    {
      if (element == null || value == null)
        return false;
      var visibility = OrganizeMembersHelper.GetValueByName<MemberVisibility>(value);
      var ase = element as AccessSpecifiedElement;
      // Equality operators group left to right, so this reads (Visibility == visibility) ==
      // isEqual. A private member tested against Public with a non-Equal operator gives false ==
      // false, which is true.
      return ase != null && ase.Visibility == visibility == (oper == BinaryOperatorType.Equal);
    }

    public override CriteriaType Type
    {
      get { return CriteriaType.Condition; }
    }
  } 
}
