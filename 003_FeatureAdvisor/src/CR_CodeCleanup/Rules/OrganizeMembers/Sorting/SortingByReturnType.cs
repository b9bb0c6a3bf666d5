/*
 * Sorting rule that orders members by their declared type. CanCompare accepts only Member
 * instances with a non-null MemberType. CompareInternal relies on those same conditions and
 * delegates the ordering to MemberType's CompareTo.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Sorting
{
    public class SortingByReturnType : SortingRule
    {
        public SortingByReturnType()
            : base()
        {
        }

        private const string STR_ReturnTypeName = "Return type name";

        protected override int CompareInternal(LanguageElement x, LanguageElement y)
        {
            // Both elements must be ones CanCompare accepts; a non-Member here leaves a null
            // reference that the next line dereferences.
            Member firstMember = x as Member;
            Member secondMember = y as Member;
            return firstMember.MemberType.CompareTo(secondMember.MemberType);
        }

        protected override bool CanCompare(LanguageElement element)
        {
            Member member = element as Member;
            // Elements whose MemberType is null are rejected, so CompareInternal has a type to
            // compare.
            return (member != null) && (member.MemberType != null);
        }


        public override string Name
        {
            get { return STR_ReturnTypeName; }
        }


        public override List<CriteriaScope> Scopes { get { return _Scopes; } }

        private List<CriteriaScope> _Scopes = new List<CriteriaScope>() {CriteriaScope.Types,
                                                        CriteriaScope.Class,
                                                        CriteriaScope.Methods,CriteriaScope.Structs,
                                                        CriteriaScope.Interfaces};
    }
}
