/*
 * Static helpers for the vertical grid's accessibility code that fetch localized accessibility
 * strings and treat the properties of all visible rows as one flat list, in which each row
 * supplies RowPropertiesCount entries.
 */
using DevExpress.ZenmeRix.Controls.Accessibility;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Accessibility
{
    class AccessibleHelper 
    {
        static public string GetString(AccStringId id)
        {
            return AccLocalizer.Active.GetLocalizedString(id);
        }
        /// <summary>
        /// Walks the visible rows while adding up their property counts; for example, with counts 1
        /// and 3, index 2 passes the first row and returns GetRowProperties(1) of the second.
        /// Returns null when index is past the total.
        /// </summary>
        static public RowProperties GetVisibleRowProperties(VGridControlBase vGrid, int index) 
        {
            int prop = 0;
            foreach (BaseRow row in vGrid.VisibleRows)
            {
                int oldProp = prop;
                if (prop <= index) prop += row.RowPropertiesCount;
                if (index < prop)
                {
                    return row.GetRowProperties(index - oldProp);
                }                
            }
            return null;
        }
        static public int GetVisibleRowPropertiesCount(VGridControlBase vGrid)
        {
            int prop = 0;
            foreach (BaseRow row in vGrid.VisibleRows)
            {
                prop += row.RowPropertiesCount;
            }
            return prop;
        }
        /// <summary>
        /// Converts an offset counted from the leftmost visible record into an absolute record
        /// index.
        /// </summary>
        static public int ToRecordIndex(VGridControlBase vGrid, int index)
        {
            return vGrid.LeftVisibleRecord + index;
        }
    }
}
