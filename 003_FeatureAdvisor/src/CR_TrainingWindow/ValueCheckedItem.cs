using DevExpress.ZenmeRix.Controls.XtraBars;

namespace CR_TrainingWindow {
    /// <summary>
    /// A check item of the training window's zoom menu that stands for a value (a zoom percentage);
    /// the items of one GroupIndex are checked one at a time.
    /// </summary>
    public class ValueCheckedItem : BarCheckItem {
        public int Value { get; set; }

        /// <summary>
        /// Unchecks this item and every other check item of its group (when the custom value is
        /// typed, no preset is checked).
        /// </summary>
        public void UnToggleAllItems() {
            if (Manager != null && GroupIndex > 0)
                foreach (BarItem item in Manager.Items) {
                    BarCheckItem checkItem = item as BarCheckItem;
                    if (checkItem != null && checkItem.GroupIndex == GroupIndex)
                        checkItem.Checked = false;
                }
            Checked = false;
        }
    }
}
