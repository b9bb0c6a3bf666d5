/*
 * Decides whether a code element carries a given modifier. Match turns the stored value into a
 * Specifiers member, reads the matching flag from the element, and compares that flag with whether
 * the operator is Equal. Derived classes add only a name, a scope and the list of modifiers they
 * offer.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using BinaryOperatorType = DevExpress.ZenmeRix.Controls.Data.Filtering.BinaryOperatorType;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
  public abstract class SpecifierCriteriaBase : BinaryCriteria
  {
    /// <summary>
    /// Implicit has no flag on the element, so it is read from a Method's IsImplicitCast and is
    /// false for any other element. Async is read from AccessSpecifiers, and any value not listed
    /// here yields false.
    /// </summary>
    bool Equals(AccessSpecifiedElement ase, Specifiers specValue)
    {
      switch (specValue)
      {
        case Specifiers.Static:
          return ase.IsStatic;
        case Specifiers.Readonly:
          return ase.IsReadOnly;
        case Specifiers.Const:
          return ase.IsConst;
        case Specifiers.Volatile:
          return ase.IsVolatile;
        case Specifiers.Abstract:
          return ase.IsAbstract;
        case Specifiers.Virtual:
          return ase.IsVirtual;
        case Specifiers.Override:
          return ase.IsOverride;
        case Specifiers.Sealed:
          return ase.IsSealed;
        case Specifiers.Extern:
          return ase.IsExtern;
        case Specifiers.Unsafe:
          return ase.IsUnsafe;
        case Specifiers.New:
          return ase.IsNew;
        case Specifiers.Explicit:
          return ase.IsExplicit;
        case Specifiers.Implicit:
          var method = ase as Method;
          return method != null && method.IsImplicitCast;
        case Specifiers.Partial:
          return ase.IsPartial;
        case Specifiers.Async:
          return ase.AccessSpecifiers.IsAsynchronous;
        default:
          return false;
      }
    }

    public override bool Match(LanguageElement element, BinaryOperatorType oper, object value)
    {
      var ase = element as AccessSpecifiedElement;
      if (ase == null || value == null)
        return false;
      // Any operator other than Equal acts as not-equal. For example, a static field tested
      // against Static gives true under Equal and false under any other operator. An element that
      // is not an AccessSpecifiedElement fails under both.
      var equals = oper == BinaryOperatorType.Equal;
      var specValue = OrganizeMembersHelper.GetValueByName<Specifiers>(value);
      return Equals(ase, specValue) == equals;
    }

    public override CriteriaType Type
    {
      get { return CriteriaType.Condition; }
    }
  }
}
