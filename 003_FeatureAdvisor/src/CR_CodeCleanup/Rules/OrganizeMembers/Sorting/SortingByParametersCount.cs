/*
 * Sorting rule that orders members by how many parameters they take. GetParameterCount feeds both
 * CanCompare and CompareInternal, returning -1 for anything without parameters so CanCompare can
 * reject it.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Sorting
{
    public class SortingByParametersCount : SortingRule
    {
        public SortingByParametersCount()
            : base()
        {
        }

        private const string STR_ParametersCount = "Parameters count";

        private int GetParameterCount(LanguageElement element)
        {
            MemberWithParameters member = element as MemberWithParameters;
            if (member != null)
            {
                Property propr = element as Property;
                // Ordinary properties are excluded because only indexers carry parameters; a
                // method with no parameters still counts as 0.
                if ((propr == null) || (propr.IsIndexed))
                    return member.ParameterCount;
            }
            return -1;
        }

        protected override bool CanCompare(LanguageElement element)
        {
            return GetParameterCount(element) != -1;
        }
        protected override int CompareInternal(LanguageElement x, LanguageElement y)
        {
            // Example: Foo(int a) against Foo(int a, int b) gives 1.CompareTo(2) = -1, so the
            // overload with fewer parameters comes first.
            return GetParameterCount(x).CompareTo(GetParameterCount(y));    
        }

        public override string Name
        {
            get { return STR_ParametersCount; }
        }
        public override List<CriteriaScope> Scopes { get { return _Scopes; } }



        /// <summary>
        /// Fields and enums are not among the scopes.
        /// </summary>
        private List<CriteriaScope> _Scopes = new List<CriteriaScope>() {CriteriaScope.Types,
                                                        CriteriaScope.Class,
                                                        CriteriaScope.Methods,CriteriaScope.Structs,
                                                        CriteriaScope.Interfaces};

    }
}
