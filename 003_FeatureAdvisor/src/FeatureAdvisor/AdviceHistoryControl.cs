/*
 * Shows the feature-advice history as a stack of item controls, with an empty-state screen when
 * the list is empty. The history singleton raises updates, and UpdateHistory turns them into
 * deletions, insertions at the top and refreshes, then restores the previous selection. Items
 * report their own selection back through ehItemSelected, which keeps _SelectedIndex in sync and
 * raises SelectionChanged. Changes to the options page reload the cached options and switch the
 * empty-state text between "no suggestions" and "disabled".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace FeatureAdvisor
{
    public partial class AdviceHistoryControl : UserControl
    {
        #region Private/Internal fields
        const String STR_AdvisorIsDisabled_1 = "<b>The Feature advisor is disabled now</b>";
        const String STR_AdvisorIsDisabled_2 = "To enable it, you can go to the following <u><b>option page</b></u>";
        const String STR_NoAdvice_1 = "<b>No suggestions yet…</b>";
        const String STR_NoAdvice_2 = "Start coding to see template-driven tips and advice for using CodeRush.";
        /// <summary>
        /// Kept in display order: index 0 is the item shown at the top of the container.
        /// </summary>
        List<AdviceItemControl> _Items = new List<AdviceItemControl>();
        /// <summary>
        /// -1 means nothing is selected, and so does any index outside _Items.
        /// </summary>
        int _SelectedIndex = -1;
        /// <summary>
        /// Set while UpdateHistory runs, so that re-entrant updates return early and item selection
        /// does not scroll the view.
        /// </summary>
        bool _FromUpdateHistory;
        FeatureAdvisorOptions _Options;
        #endregion
        #region Properties
        FeatureAdvisorOptions Options {
            get {
                // Loaded lazily; ehOptionsChanged clears it so that the next read picks up the
                // saved settings.
                if (_Options == null)
                    _Options = FeatureAdvisorOptions.Load();
                return _Options;
            }
        }
        public int SelectedIndex {
            get {
                return _SelectedIndex;
            }
            set {
                SelectItem(value);
            }
        }
        public AdviceItemControl SelectedItem {
            get {
                if (_SelectedIndex >= 0 && _SelectedIndex < _Items.Count)
                    return _Items[_SelectedIndex];
                return null;
            }
        }
        /// <summary>
        /// Unselects the old item before selecting the new one; an out-of-range index leaves
        /// nothing selected. SelectionChanged is not raised from here.
        /// </summary>
        public void SelectItem(int index) {
            if (_SelectedIndex == index)
                return;
            if(SelectedItem != null)
                SelectedItem.Unselect();
            _SelectedIndex = index;
            if(SelectedItem != null)
                SelectedItem.Select();
        }
        #endregion

        private void ehItemSelected(object sender) {
            AdviceItemControl prevSelectedItem = SelectedItem;
            // The sender is the item that has just become selected, so every other item is cleared
            // to keep a single selection.
            foreach (AdviceItemControl item in _Items)
                if (sender != item)
                    item.Unselect();
            if (sender != prevSelectedItem) {
                _SelectedIndex = _Items.IndexOf(sender as AdviceItemControl);
                FireSelectionChanged();
            }
            // Scrolling is skipped during a history update, because items are still being moved
            // around.
            if(SelectedItem != null && !_FromUpdateHistory)
                itemsContainer.ScrollControlIntoView(SelectedItem);
        }
        private void ehHistoryUpdate(HistoryUpdateEventArgs ea) {
            UpdateHistory(ea.Deleted, ea.New, ea.Changed);
        }
        private void ehOptionsChanged(OptionsChangedEventArgs ea) {
            if (ea != null && ea.OptionsPages.Contains(typeof(OptFeatureAdvisor))) {
                _Options = null;
                UpdateNoAdviceScreen();
            }
        }
        private void ehSelectionChanged(object sender) {
        }
        public delegate void SelectionChangedEventHandler(object sender);
        public event SelectionChangedEventHandler SelectionChanged;
        private void FireSelectionChanged() {
            if (SelectionChanged != null)
                SelectionChanged(this);
        }
        /// <summary>
        /// Rebuilds the whole list by treating every advice as deleted and then re-adding it.
        /// Adding in reverse while inserting each one at index 0 restores the history's order: for
        /// distinct names [A,B,C], adding C, B, A gives _Items = [A,B,C].
        /// </summary>
        public void UpdateHistory() {
            List<FeatureAdvice> backOrder = new List<FeatureAdvice>(FeatureAdvisorHistory.Instance.Advices);
            backOrder.Reverse();
            UpdateHistory(FeatureAdvisorHistory.Instance.Advices, backOrder, null);
        }
        public void UpdateHistory(IEnumerable<FeatureAdvice> deletedAdvices, IEnumerable<FeatureAdvice> newAdvices, IEnumerable<FeatureAdvice> changedAdvices) {
            // New advices are inserted to the top
            // [0] top advice
            // [1]
            // [2] the most old advice in history
            try {
                if (_FromUpdateHistory)
                    return;
                // Runs before the guard flag is set and before the deletions, so items untouched
                // by this update also drop their dead advice.
                FilterDead(deletedAdvices);
                _FromUpdateHistory = true;
                AdviceItemControl selItem = SelectedItem;
                // Cleared first so that SelectedItem cannot point at a shifted index while items
                // are removed and inserted.
                _SelectedIndex = -1;
                if (deletedAdvices != null)
                    foreach (FeatureAdvice advice in deletedAdvices)
                        DeleteItem(advice);
                if (newAdvices != null)
                    foreach (FeatureAdvice advice in newAdvices)
                        AddItem(advice);
                if(changedAdvices != null)
                    foreach (FeatureAdvice advice in changedAdvices) {
                        AdviceItemControl changedItem = GetItem(advice);
                        if (changedItem != null)
                            changedItem.UpdateInfo();
                    }
                // If the previously selected item was removed (or there was none), IndexOf gives
                // -1 and nothing stays selected.
                SelectItem(_Items.IndexOf(selItem));
            }
            finally {
                // In the finally block, so the empty-state screen is correct even if an update
                // throws.
                noAdviceLayout.Visible = _Items.Count == 0;
                _FromUpdateHistory = false;
            }
        }
        void UpdateNoAdviceScreen() {
            if (Options == null)
                return;
            bool enabled = Options.Enabled;
            lb_NoAdvice.Text = enabled ? STR_NoAdvice_1 : STR_AdvisorIsDisabled_1;
            lb_StartTyping.Text = enabled ? STR_NoAdvice_2 : STR_AdvisorIsDisabled_2;
            // The hand cursor signals that the label is clickable only in the disabled state,
            // where lb_StartTyping_Click opens the options page.
            lb_StartTyping.Cursor = enabled ? Cursors.Default : Cursors.Hand;
        }
        /// <summary>
        /// Reports whether any advice in the item's group is in the deleted set; a null set matches
        /// nothing.
        /// </summary>
        bool ContainsAdvice(AdviceItemControl ctrl, IEnumerable<FeatureAdvice> deletedAdvices) {
            if (deletedAdvices == null)
                return false;
            foreach(FeatureAdvice advice in ctrl.Advice)
                foreach(FeatureAdvice masterAdvice in deletedAdvices)
                    if(advice == masterAdvice)
                        return true;
            return false;
        }
        void FilterDead(IEnumerable<FeatureAdvice> deletedAdvices) {
            List<AdviceItemControl> toRemove = new List<AdviceItemControl>();
            // Items holding deleted advice are skipped here, because DeleteItem handles them in
            // UpdateHistory.
            foreach (AdviceItemControl item in _Items)
                if (!ContainsAdvice(item, deletedAdvices)) {
                    item.FilterDead();
                    if (item.Advice.Count == 0)
                        toRemove.Add(item);
                }
            foreach (AdviceItemControl item in toRemove) {
                _Items.Remove(item);
                itemsContainer.Controls.Remove(item);
                if (DevExpress.CodeRush.Core.CodeRush.Hints != null)
                    DevExpress.CodeRush.Core.CodeRush.Hints.Appearance.UnsubscribeFromChanges(item.ehHintsAppearanceChanged);
            }
            
        }
        /// <summary>
        /// Groups are keyed by the name of their first advice, so advice with the same name share
        /// one control.
        /// </summary>
        AdviceItemControl FindItemByAdviceName(String adviceName) {
            foreach (AdviceItemControl item in _Items)
                if (item.FirstAdvice.Name == adviceName)
                    return item;
            return null;
        }
        public void AddItem(FeatureAdvice advice) {
            AdviceItemControl AdviceItem = FindItemByAdviceName(advice.Name);
            if (AdviceItem != null)
                AdviceItem.AddAdvice(advice);
            else
                AdviceItem = new AdviceItemControl(advice);
            AdviceItem.Selected += ehItemSelected;
            // During UpdateHistory _SelectedIndex is -1, so every item added there starts
            // collapsed.
            AdviceItem.Collapsed = SelectedItem != AdviceItem;
            if (_Items.Contains(AdviceItem))
                _Items.Remove(AdviceItem);
            // An existing group is moved rather than duplicated, so a repeated advice name brings
            // its item back to the top.
            _Items.Insert(0, AdviceItem);
            if (itemsContainer.Controls.Contains(AdviceItem))
                AdviceItem.SendToBack();
            else
                itemsContainer.Controls.Add(AdviceItem);
            if (DevExpress.CodeRush.Core.CodeRush.Hints != null)
                DevExpress.CodeRush.Core.CodeRush.Hints.Appearance.SubscribeToChanges(AdviceItem, AdviceItem.ehHintsAppearanceChanged); 
            AdviceItem.Dock = DockStyle.Top;
            itemsContainer.ScrollControlIntoView(AdviceItem);
        }
        public bool ContainsAdvice(FeatureAdvice advice) {
            return GetItem(advice) != null;
        }
        public AdviceItemControl GetItem(FeatureAdvice advice) {
            foreach (AdviceItemControl item in _Items)
                if (item.Advice.Contains(advice))
                    return item;
            return null;
        }
        public void DeleteItem(FeatureAdvice advice) {
            AdviceItemControl item = GetItem(advice);
            if (item == null)
                return;
            // The control is removed only when its last advice is gone; until then it stays as a
            // group with fewer entries.
            item.DeleteAdvice(advice);
            if (item.Advice.Count > 0)
                return;
            _Items.Remove(item);
            itemsContainer.Controls.Remove(item);
            if (DevExpress.CodeRush.Core.CodeRush.Hints != null)
                DevExpress.CodeRush.Core.CodeRush.Hints.Appearance.UnsubscribeFromChanges(item.ehHintsAppearanceChanged);
        }
        void itemsContainer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            Control cont = sender as Control;
            if (e.Button == System.Windows.Forms.MouseButtons.Right && cont != null) {
                System.Drawing.Point location = cont.PointToScreen(e.Location);
                // The position is converted to screen coordinates because the menu is shown by the
                // history window rather than by this control.
                FeatureAdvisorHistoryWindow.Instance.ShowContextMenu(location, null, ContextMenuItems.ExceptAdvice, ContextMenuItems.ExceptAdvice, null);
            }
        }

        void lb_StartTyping_Click(object sender, EventArgs e) {
            if (!Options.Enabled)
                DevExpress.CodeRush.Core.CodeRush.Options.Show(typeof(OptFeatureAdvisor));
        }
        /// <summary>
        /// Global subscriptions are skipped in the designer. The empty-state screen and its labels
        /// share the right-click handler so that the context menu also works over them.
        /// </summary>
        public AdviceHistoryControl() {
            InitializeComponent();
            if (DesignMode)
                return;
            FeatureAdvisorHistory.Instance.HistoryUpdate += ehHistoryUpdate;
            SelectionChanged += ehSelectionChanged;
            EventNexus.OptionsChanged += ehOptionsChanged;
            UpdateNoAdviceScreen();
            noAdviceLayout.MouseDown += new System.Windows.Forms.MouseEventHandler(itemsContainer_MouseDown);
            lb_NoAdvice.MouseDown += new System.Windows.Forms.MouseEventHandler(itemsContainer_MouseDown);
            lb_StartTyping.MouseDown += new System.Windows.Forms.MouseEventHandler(itemsContainer_MouseDown);
        }
        // Colors
        public void ehHintsAppearanceChanged(DevExpress.CodeRush.Core.HintsAppearanceChangedEventArgs ea) {
            // The event is broadcast, so only arguments aimed at this control are applied.
            if (!ea.MustHandleBy(this))
                return;
            this.BackColor = ea.Appearance.Messages.Background;
            itemsContainer.BackColor = ea.Appearance.Messages.Background;
            noAdviceLayout.BackColor = ea.Appearance.Messages.Background;
            this.ForeColor = ea.Appearance.Messages.Foreground;
            lb_NoAdvice.ForeColor = ea.Appearance.Messages.Description;
            lb_StartTyping.ForeColor = ea.Appearance.Messages.Description;
        }
    }
}
