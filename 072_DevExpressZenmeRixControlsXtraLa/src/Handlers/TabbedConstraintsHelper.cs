/*
 * Works out a tabbed group's size limits from its items, taking width and height independently:
 * the minimum uses the largest item minimum per dimension, and the maximum uses the smallest item
 * maximum. Only the instance minimum calculation also records which items set the minimum width
 * and height.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraLayout.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraLayout.Handlers {
    public class TabbedConstraintsHelper {
        /// <summary>
        /// Assigned by CalculateMinSize and never reset, so an empty collection leaves values from
        /// an earlier call.
        /// </summary>
        public BaseLayoutItem minWItem;
        public BaseLayoutItem minHItem;
        public TabbedConstraintsHelper() { }

        public Size CalculateMinSize(BaseItemCollection collection) {
            int higher = int.MinValue;
            int wider = int.MinValue;
            foreach(BaseLayoutItem item in collection) {
                // Strict comparison keeps the first item when minimums tie.
                if(item.MinSize.Height > higher) {
                    higher = item.MinSize.Height;
                    minHItem = item;
                }
                if(item.MinSize.Width > wider) {
                    wider = item.MinSize.Width;
                    minWItem = item;
                }

            }
            // An empty collection returns Size.Empty rather than int.MinValue for both dimensions.
            if(collection.Count == 0) return Size.Empty;
            return new Size(wider, higher);
        }

        /// <summary>
        /// For example, maximums of 200x100 and 150x300 give 150x100.
        /// </summary>
        public static Size CalculateMaxSize(BaseItemCollection collection) {
            int higher = int.MaxValue;
            int wider = int.MaxValue;
            foreach(BaseLayoutItem item in collection) {
                if(item.MaxSize.Height < higher) {
                    higher = item.MaxSize.Height;
                }
                if(item.MaxSize.Width < wider) {
                    wider = item.MaxSize.Width;
                }
            }
            if(collection.Count == 0) return Size.Empty;
            return new Size(wider, higher);
        }
    }
}
