/*
 * Holds the filter entries of a smart-tag session and tracks which one is active. The constructor
 * keeps every search rule from the session and passes only the IFilterRule ones to Rules. The
 * Rules setter wraps each rule in a FilterItemViewModel and splits the entries into column groups.
 * Items flattens those groups behind the AllItem entry, and SetFilter, the AllItemSelected command
 * and SetActiveFilter all go through that sequence to make a single entry active and raise
 * FilterChanged. GetActiveSearchRules then combines the active entry's rule with every non-filter
 * rule from the session.
 */
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class DefaultFiltersLayoutViewModel : PresenterPropertiesOwner, IFiltersLayoutViewModel, ISupportParentViewModel
    {
        IEnumerable<ItemsGroup> groups;
        /// <summary>
        /// From 14 filters up, each group holds this many entries. Smaller sets are split into at
        /// most two groups.
        /// </summary>
        internal const int maxNumberElementsInGroup = 7;
        IEnumerable<IFilterRule> rules;
        IEnumerable<ISearchRule> allSearchRules;
        public event EventHandler<EventArgs> ApplyFilter;
        public event EventHandler<EventArgs> FilterChanged;

        public DefaultFiltersLayoutViewModel() : this(null) { }

        public DefaultFiltersLayoutViewModel(ISmartTagSession session)
        {
            // A null session, or a session without rules, yields an empty array, so the LINQ calls
            // below and in GetActiveSearchRules never see null.
            allSearchRules = session?.Properties?.FilterRules;
            if (allSearchRules == null)
                allSearchRules = new IFilterRule[0];
            // Assigning through the Rules setter runs InitGroups, so Groups is built before
            // AllItem exists; InitGroups does not touch AllItem.
            this.Rules = allSearchRules.Where(x => x is IFilterRule).Select(x => x as IFilterRule).ToList();
            this.AllItem = new AllFilterItemViewModel();
            AllItemSelected = new DelegateCommand(OnAllItemSelected);
        }

        void InitGroups()
        {
            var items = this.rules != null ?  this.rules.Select(x => { return new FilterItemViewModel(x); }).ToList() : new List<FilterItemViewModel>();
            int countOfItems = items.Count();
            var itemsInGroup = maxNumberElementsInGroup;
            // No rules give an empty group list, which also makes Items yield nothing, not even
            // AllItem.
            if (countOfItems == 0)
            {
                Groups = new ItemsGroup[] { };
                return;
            }
            if (countOfItems == 1)
            {
                Groups = new ItemsGroup[] { new ItemsGroup(items[0]) { IsLast = true } };
                return;
            }
            // Up to seven entries are split into two columns. Four to seven entries give ceil(n/2)
            // per group, so 5 gives groups of 3 and 2. Two or three entries give groups of two, so
            // 3 gives 2 and 1.
            if (countOfItems <= maxNumberElementsInGroup)//torn in half
            {
                if (countOfItems / 2 > 1)
                {
                    int result;
                    itemsInGroup = Math.DivRem(countOfItems, 2, out result);
                    itemsInGroup += result;
                }
                else
                {
                    itemsInGroup = 2;
                }
            }
            else
            { // add two column if necessary
                // From 8 to 13 entries, groups of ceil(n/2) still give two columns, so 10 gives 5
                // and 5. From 14 on the size stays at 7, so 20 gives 7, 7 and 6.
                if (countOfItems / 2 < maxNumberElementsInGroup)
                {
                    int result;
                    itemsInGroup = Math.DivRem(countOfItems, 2, out result);
                    itemsInGroup += result;
                }
            }
            List<ItemsGroup> groups = new List<ItemsGroup>();
            int currentCountInGroup = 0;
            ItemsGroup currentGroup = new ItemsGroup();
            groups.Add(currentGroup);
            // Fills groups in order and opens a new group whenever the current one reaches
            // itemsInGroup. Only the final group is marked IsLast.
            for (int i = 0; i < countOfItems; i++)
            {
                if (currentCountInGroup >= itemsInGroup)
                {
                    currentCountInGroup = 0;
                    currentGroup = new ItemsGroup();
                    groups.Add(currentGroup);
                }
                currentGroup.Add(items[i]);
                currentCountInGroup++;
            }
            var lastIndex = groups.Count - 1;
            if (lastIndex >= 0)
                groups[lastIndex].IsLast = true;
            Groups = groups;
        }

        public IEnumerable<ItemsGroup> Groups
        {
            get { return groups; }
            private set
            {
                SetProperty(ref groups, value, () => Groups);
            }
        }

        public IEnumerable<IFilterRule> Rules
        {
            get { return rules; }
            set
            {
                rules = value;
                InitGroups();
            }
        }

        internal IEnumerable<FilterItemViewModel> Items
        {
            get
            {
                // AllItem comes first, and only when at least one group exists. The sequence is
                // lazy, so it reflects the current Groups each time it is enumerated.
                if(Groups != null)
                {
                    if (Groups.Count() == 0)
                        yield break;
                    yield return AllItem;
                    foreach (var group in Groups)
                        foreach (var item in group)
                            yield return item;
                }
            }
        }
        public AllFilterItemViewModel AllItem { get; private set; }

        public bool HideAfterApplyFilter { get { return true; } }

        public bool ApplyFilterImmediately { get { return false; } }

        public bool ChangeStatusOnFilterChanged { get { return true; } }

        public bool EatKeysInActiveState { get { return false; } }

        public IEnumerable<ISearchRule> GetActiveSearchRules()
        {
            // Entries with a null Item are skipped. The session's non-filter rules are always
            // appended, so they apply whichever filter is active.
            var rules = Items.Where(x => x.IsActive && x.Item != null).Select(x => x.Item).ToList<ISearchRule>();
            rules.AddRange(this.allSearchRules.Where(x => !(x is IFilterRule)));
            return rules;
        }

        public bool SetFilter(char ch)
        {
            FilterItemViewModel rule = null;
            // The first entry in Items order whose key character matches wins, and AllItem is
            // checked first. No match returns false and leaves every entry unchanged.
            foreach (var filter in Items)
            {
                if (filter.IsKey(ch))
                {
                    rule = filter;
                    break;
                }
            }
            if (rule == null)
                return false;
            return SetActiveFilter(rule);
        }

        void OnAllItemSelected()
        {
            // Runs from the AllItemSelected command; exceptions are logged and not passed on to
            // the command's caller.
            try
            {
                SetActiveFilter(AllItem);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        internal bool SetActiveFilter(FilterItemViewModel filter)
        {
            // Selecting the entry that is already active reports true and raises no FilterChanged.
            if (filter.IsActive)
                return true;
            foreach (var item in Items)
            {
                var prev = item.IsActive;
                // Every other entry is switched off. A tracking event such as
                // Navigation_Filters_<DisplayText>_Enabled is sent only for entries whose state
                // actually flipped.
                item.IsActive = item == filter;
                var current = item.IsActive;
                if (prev != current)
                    EventTracker.Send(string.Format("Navigation_Filters_{0}_{1}", item.DisplayText, current ? "Enabled" : "Disabled"));
            }
            OnFilterChanged();
            return true;
        }

        private void OnFilterChanged()
        {
            try
            {
                // Handler exceptions are logged, so a failing subscriber does not undo or
                // interrupt the selection already made.
                FilterChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public ICommand AllItemSelected { get; private set; }
    }
}
