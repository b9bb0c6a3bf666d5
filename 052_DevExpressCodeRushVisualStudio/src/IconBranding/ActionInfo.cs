/*
 * Wraps one WPF menu item of a suggested-actions menu with the data used to sort it: priority,
 * usage counter, conflicting action titles, provider and flags for Visual Studio top and rename
 * actions. An item with NestedActions acts as a group. Its TopPriority is the maximum and its
 * Counter the sum of its children's values, recomputed on every read. SortNestedActions orders the
 * children with ActionsComparer, highest first, then moves their menu items to the start of the
 * parent menu. ActionsComparer ranks by priority and breaks ties by counter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.VisualStudio.Language.Intellisense;
using System;
using DevExpress.CodeAnalysis.Refactorings;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    class ActionInfo {
        public ActionInfo(MenuItem mi) {
            MenuItem = mi;
        }
        public int Index { get; set; }

        public void SetProvider(ISuggestedAction suggestedAction) {
            if(suggestedAction == null)
                return;
            Provider = MenuSortingHelper.GetProvider(suggestedAction);
        }
        /// <summary>
        /// A null action gets priority 50. Otherwise attributes are read first from the action's
        /// runtime type and then from the type it exposes through IHasType. Conflict titles from
        /// both types are merged, and a non-null second type overwrites the priority set from the
        /// first.
        /// </summary>
        public void SetPriority_ConflictedInfo(object refactoringCodeAction) {
            if(refactoringCodeAction == null) {
                TopPriority = 50;
                return;
            }
            SetPriorityConflictedInfoCore(refactoringCodeAction.GetType());
            SetPriorityConflictedInfoCore((refactoringCodeAction as IHasType)?.Type);
        }

        void SetPriorityConflictedInfoCore(Type type) {
            // A null type, such as an action that does not implement IHasType, leaves titles and
            // priority unchanged.
            if(type == null)
                return;
            ConflictedNames.UnionWith(DevExpress.CodeAnalysis.Refactorings.Actions.ConflictedActionsAttribute.GetConflictedActionsTitles(type));
            TopPriority = DevExpress.CodeAnalysis.Refactorings.Actions.CRPriorityAttribute.GetPriority(type);
        }
        public void SortNestedActions() {
            // The sort is descending, so priority 80 comes before 50, and at equal priority a
            // counter of 7 comes before 3. A null NestedActions stays null.
            NestedActions = NestedActions?.OrderByDescending(ai => ai, new ActionsComparer()).ToList();
            // The sorted children's items are removed from the parent menu and inserted again at
            // its start. A null MenuItem passes null Items to both helpers.
            MenuSortingHelper.RemoveItems(MenuItem?.Items, NestedActions);
            MenuSortingHelper.InsertItemsAtStart(MenuItem?.Items, NestedActions);
        }

        public HashSet<string> ConflictedNames { get; } = new HashSet<string>();
        public void CheckIsTopVsAction(string providerName) {
            // Only provider names in topVSProviderNames count. Rename tracking is recognized under
            // both spellings and is also marked as a top action.
            if(string.IsNullOrEmpty(providerName) || !MenuSortingHelper.topVSProviderNames.Contains(providerName))
                return;
            if(providerName == "RenameTracking" || providerName == "Rename Tracking")
                IsVsRenameAction = true;
            IsTopVsAction = true;
        }
        uint topPriority;
        public uint TopPriority {
            get {
                // For a group the stored value is replaced by the children's maximum on each read,
                // so a value set on a group does not survive the next read. HasNestedActions
                // guards Max against an empty sequence.
                if(HasNestedActions)
                    topPriority = NestedActions.Max(ai => ai.TopPriority);
                return topPriority;
            }
            set {
                topPriority = value;
            }
        }
        public bool IsCRAction { get; set; }
        public bool HasNestedActions => NestedActions != null && NestedActions.Any();
        public IEnumerable<ActionInfo> NestedActions { get; set; }
        public bool IsCRRenameAction { get; set; }
        public bool IsVsRenameAction { get; private set; }
        public bool IsTopVsAction { get; private set; }
        public MenuItem MenuItem { get; set; }
        public string Name { get; set; }
        uint counter;
        public uint Counter {
            get {
                // A group's counter is the recursive sum of its children's counters. For example,
                // children with 2 and 3 give 5, whatever was assigned before.
                if(HasNestedActions) {
                    counter = 0;
                    foreach(var ai in NestedActions) {
                        counter += ai.Counter;
                    }
                }
                return counter;
            }
            set {
                counter = value;
            }
        }
        public object Provider { get; set; }
    }
    class ActionsComparer : IComparer<ActionInfo> {
        public int Compare(ActionInfo x, ActionInfo y) {
            // A null on either side compares as equal rather than throwing.
            if(x == null || y == null)
                return 0;
            if(x.TopPriority > y.TopPriority)
                return 1;
            if(x.TopPriority < y.TopPriority)
                return -1;
            if(x.Counter > y.Counter)
                return 1;
            if(x.Counter < y.Counter)
                return -1;
            return 0;
        }
    }
}
