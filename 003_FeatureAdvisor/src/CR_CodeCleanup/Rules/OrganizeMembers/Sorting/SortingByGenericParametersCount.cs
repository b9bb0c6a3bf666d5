/*
 * Sorting rule that orders elements by their number of generic type parameters. One helper
 * supplies the count to both CanCompare and CompareInternal. It returns -1 for elements that are
 * not IGenericElement, so CanCompare can reject them.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Sorting
{
    public class SortingByGenericParametersCount : SortingRule
    {
        public SortingByGenericParametersCount()
            : base()
        {
        }

        private const string STR_GenericParametersCount = "Generic parameters count";

        private int GetGenericParametersCount(LanguageElement element)
        {
            IGenericElement member = element as IGenericElement;
            // -1 marks an element with no type-parameter list; a generic-capable element with zero
            // parameters still yields 0 and stays comparable.
            if (member == null) return -1;
            return member.TypeParameters.Count;
        }

        protected override int CompareInternal(LanguageElement x, LanguageElement y)
        {
            // Example: List<T> (1) against Dictionary<K,V> (2) gives 1.CompareTo(2) = -1, so fewer
            // parameters come first.
            return GetGenericParametersCount(x).CompareTo(GetGenericParametersCount(y));
        }


        protected override bool CanCompare(LanguageElement element)
        {
            return GetGenericParametersCount(element) != -1;
        }


        public override string Name
        {
            get { return STR_GenericParametersCount; }
        }
        public override List<CriteriaScope> Scopes { get { return _Scopes; } }

        private List<CriteriaScope> _Scopes = new List<CriteriaScope>() {CriteriaScope.Types,
                                                        CriteriaScope.Class,
                                                        CriteriaScope.Methods,CriteriaScope.Structs,
                                                        CriteriaScope.Interfaces};
    }
}
