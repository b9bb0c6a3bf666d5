/*
 * Drives a select-all entry in a CheckedListBoxControl; the entry is the list item whose Value is
 * this object. Checking or clearing the entry sets every other item to match, and changing another
 * item recomputes the entry as checked, unchecked or indeterminate. _InnerChange is raised while
 * these updates run, so check events they cause are ignored by the handler. Start syncs the entry
 * and subscribes; Stop unsubscribes.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_CodeIssuesWindow
{
    public class SelectAllItem
    {
        private string _Name;
        private CheckedListBoxControl _Parent;
        private bool _InnerChange;
        /// <summary>
        /// Starts Unchecked and changes only when the select-all entry itself is checked; it
        /// decides what UpdateOtherItemsState writes.
        /// </summary>
        private System.Windows.Forms.CheckState _State;

        public SelectAllItem(CheckedListBoxControl parent, string name)
        {
            _Parent = parent;
            _Name = name;
            _State = System.Windows.Forms.CheckState.Unchecked;
        }

        /// <summary>
        /// Counts the states of all other items. With none unchecked and none indeterminate the
        /// entry becomes Checked; with none checked and none indeterminate it becomes Unchecked;
        /// otherwise it becomes Indeterminate. Example: 3 checked and 1 unchecked gives
        /// Indeterminate. With no other items the first test passes and the entry becomes Checked.
        /// If no item holds this object, nothing is changed.
        /// </summary>
        private void UpdateSelectAllItemState()
        {
            if (_Parent == null)
                return;

            _InnerChange = true;
            try
            {
                int checkedItemsCount = 0, unCheckedItemsCount = 0, intermediateItemsCount = 0;
                DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckedListBoxItem selectAllItem = null;
                foreach (DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckedListBoxItem item in _Parent.Items)
                {
                    if (item.Value == this)
                        selectAllItem = item;
                    else if (item.CheckState == System.Windows.Forms.CheckState.Checked)
                        checkedItemsCount++;
                    else if (item.CheckState == System.Windows.Forms.CheckState.Unchecked)
                        unCheckedItemsCount++;
                    else if (item.CheckState == System.Windows.Forms.CheckState.Indeterminate)
                        intermediateItemsCount++;
                }

                if (selectAllItem != null)
                {
                    if (unCheckedItemsCount == 0 && intermediateItemsCount == 0)
                        selectAllItem.CheckState = System.Windows.Forms.CheckState.Checked;
                    else if (checkedItemsCount == 0 && intermediateItemsCount == 0)
                        selectAllItem.CheckState = System.Windows.Forms.CheckState.Unchecked;
                    else
                        selectAllItem.CheckState = System.Windows.Forms.CheckState.Indeterminate;
                }
            }
            finally
            {
                _InnerChange = false;
            }
        }
        /// <summary>
        /// Any state other than Checked, including Indeterminate, clears every other item.
        /// </summary>
        private void UpdateOtherItemsState()
        {
            _InnerChange = true;
            try
            {
                for (int i = 0; i < _Parent.Items.Count; i++)
                {
                    if (_Parent.Items[i].Value != this)
                        _Parent.SetItemCheckState(i, _State == System.Windows.Forms.CheckState.Checked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked);
                }
            }
            finally
            {
                _InnerChange = false;
            }
        }

        public override string ToString()
        {
            return _Name;
        }

        /// <summary>
        /// Syncs the entry to the current items before listening for changes; the parent must be
        /// non-null here, since its event is subscribed to directly.
        /// </summary>
        public void Start()
        {
            UpdateSelectAllItemState();

            _Parent.ItemCheck += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventHandler(_Parent_ItemCheck);
        }
        public void Stop()
        {
            _Parent.ItemCheck -= new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventHandler(_Parent_ItemCheck);
        }

        /// <summary>
        /// For the select-all entry, e.State is taken as the new state and pushed to the other
        /// items; a change to any other item only recomputes the entry.
        /// </summary>
        private void _Parent_ItemCheck(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (_InnerChange)
                return;

            if (_Parent.Items[e.Index].Value == this)
            {
                _State = e.State;
                UpdateOtherItemsState();
            }
            else
            {
                UpdateSelectAllItemState();
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }
    }
}
