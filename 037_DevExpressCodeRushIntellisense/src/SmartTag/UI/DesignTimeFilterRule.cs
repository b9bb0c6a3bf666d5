/*
 * Filter rule with settable KeyChar and Name whose matching never succeeds. Both
 * IsBetterFilterMatch and MatchesFilter return false rather than null, so every item checked
 * against it is reported as not matching.
 */
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    /// <summary>
    /// Used for design time only.
    /// </summary>
    public class DesignTimeFilterRule : IFilterRule, ISearchRule
    {
        public int KeyChar { get; set; }
        public string Name { get; set; }
        public bool? IsBetterFilterMatch(ISearchItem item1, ISearchItem item2, ISearchContext context)
        {
            return false;
        }

        public bool? MatchesFilter(ISearchItem item, ISearchContext context)
        {
            return false;
        }
    }
}
