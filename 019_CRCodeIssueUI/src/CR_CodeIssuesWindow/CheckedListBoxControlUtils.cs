/*
 * Extension helpers fill a DevExpress CheckedListBoxControl from a sequence or a
 * key-to-checked-state dictionary, optionally putting a "{Select All}" item first, and read back
 * the checked values of one exact type. Both AddRange overloads call Stop on any existing
 * SelectAllItem before clearing the items. They call Start on the new one only after every item
 * has been added. ToggleSelectAllItem finds that item again by its Value and flips its check
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace CR_CodeIssuesWindow {
    public static class CheckedListBoxControlUtils {
        /// <summary>
        /// The item is added unchecked, and since callers clear the list first, it becomes the
        /// first row.
        /// </summary>
        static SelectAllItem AddSelectAllItem(CheckedListBoxControl control) {
            if(control == null)
                return null;
            SelectAllItem selectAllItem = new SelectAllItem(control, "{Select All}");
            control.Items.Add(selectAllItem, false);
            return selectAllItem;
        }
        /// <summary>
        /// Returns the SelectAllItem held in a row's Value together with the row that wraps it. If
        /// no row holds one, both are null.
        /// </summary>
        static SelectAllItem FindExistingSelectAllItem(CheckedListBoxControl control, out CheckedListBoxItem item) {
            item = null;
            foreach(CheckedListBoxItem clbItem in control.Items) {
                SelectAllItem result = clbItem.Value as SelectAllItem;
                if(result != null) {
                    item = clbItem;
                    return result;
                }
            }
            return null;
        }
        internal static void ToggleSelectAllItem(CheckedListBoxControl control) {
            if(control == null)
                return;
            CheckedListBoxItem item;
            FindExistingSelectAllItem(control, out item);
            if(item == null)
                return;
            int itemIndex = control.Items.IndexOf(item);
            CheckState itemState = item.CheckState;
            // Any state other than Checked, including Indeterminate, becomes Checked.
            if(itemState == CheckState.Checked)
                control.SetItemCheckState(itemIndex, CheckState.Unchecked);
            else
                control.SetItemCheckState(itemIndex, CheckState.Checked);
        }
        public static void AddRange<T>(this CheckedListBoxControl control, IEnumerable<T> items, bool addSelectAllItem, bool selectItems, Predicate<T> predicate) {
            if(control == null)
                return;
            CheckedListBoxItem existingSelectAllItem;
            SelectAllItem selectAllItem = FindExistingSelectAllItem(control, out existingSelectAllItem);
            if(selectAllItem != null)
                selectAllItem.Stop();
            control.Items.Clear();
            SelectAllItem newSelectAllItem = null;
            if(addSelectAllItem)
                newSelectAllItem = AddSelectAllItem(control);
            // With null items, the list keeps only the select-all row, if one was requested, and
            // the method returns before Start is called.
            if(items == null)
                return;
            foreach(T item in items) {
                // A null predicate accepts every item. Each accepted item starts with the same
                // check state, selectItems.
                if(predicate == null || predicate(item))
                    control.Items.Add(item, selectItems);
            }
            if(newSelectAllItem != null)
                newSelectAllItem.Start();
        }
        public static void AddRange<T>(this CheckedListBoxControl control, Dictionary<T, bool> items, bool addSelectAllItem, Predicate<T> predicate) {
            if(control == null)
                return;
            CheckedListBoxItem existingSelectAllItem;
            SelectAllItem selectAllItem = FindExistingSelectAllItem(control, out existingSelectAllItem);
            if(selectAllItem != null)
                selectAllItem.Stop();
            control.Items.Clear();
            SelectAllItem newSelectAllItem = null;
            if(addSelectAllItem)
                newSelectAllItem = AddSelectAllItem(control);
            if(items == null)
                return;
            // Each key's dictionary value becomes that row's initial check state.
            foreach(T item in items.Keys) {
                if(predicate == null || predicate(item))
                    control.Items.Add(item, items[item]);
            }
            if(newSelectAllItem != null)
                newSelectAllItem.Start();
        }
        /// <summary>
        /// Values are yielded lazily while the caller enumerates. The type test is exact, so for
        /// example GetCheckedValues&lt;object&gt; yields nothing for string values. The
        /// SelectAllItem row is excluded unless T is SelectAllItem.
        /// </summary>
        public static IEnumerable<T> GetCheckedValues<T>(this CheckedListBoxControl control) {
            if(control == null)
                yield break;
            foreach(CheckedListBoxItem item in control.Items) {
                if(item.CheckState == CheckState.Checked && item.Value.GetType() == typeof(T))
                    yield return (T)item.Value;
            }
        }
    }
}
