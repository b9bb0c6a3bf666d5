/*
 * Sorts a list of language elements in place by a caller-supplied sequence of rules; SortByRules
 * stores the rules that Compare reads, so it must run first.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
namespace CR_CodeCleanup.Rules.OrganizeMembers
{
    class Sorter : IComparer<LanguageElement>
    {

        private List<SortingRule> _SortingRules;

        internal void SortByRules(List<LanguageElement> chields, List<SortingRule> sRules)
        {
            if ((chields == null) || (sRules == null)) return;
            _SortingRules = sRules;
            chields.Sort(this);
        }


        public int Compare(LanguageElement e1, LanguageElement e2)
        {
            if ((e1 == null) || (e2 == null)) return 0;
            foreach (SortingRule rule in _SortingRules)
                if (rule.Enabled)
                {
                    int res = rule.Compare(e1, e2);
                    if (res != 0)
                        return res;
                }

            // No enabled rule decided, so source start position breaks the tie, keeping equal
            // elements in their original order even though List.Sort is unstable.
            return e1.Range.Start.CompareTo(e2.Range.Start);
        }
    }

}
