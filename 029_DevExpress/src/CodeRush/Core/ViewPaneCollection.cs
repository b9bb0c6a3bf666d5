/*
 * Keeps view panes in an untyped CollectionBase list and wraps it with typed add, insert, remove,
 * lookup and indexing, with Contains built on Find.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Platform;
using Image = System.Drawing.Image;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using TreeNode = System.Windows.Forms.TreeNode;

namespace DevExpress.CodeRush.Core {
    public class ViewPaneCollection : System.Collections.CollectionBase {
        public int Add(ViewPaneBase viewPaneBase) {
            // Returns the zero-based index at which the pane was appended.
            return List.Add(viewPaneBase);
        }
        public int IndexOf(ViewPaneBase viewPaneBase) {
            // Scans linearly comparing with ==, so the first matching position is returned; -1
            // means no match.
            for (int i = 0; i < List.Count; i++)
                if (this[i] == viewPaneBase)
                    return i;
            return -1;
        }
        public void Insert(int index, ViewPaneBase viewPaneBase) {
            List.Insert(index, viewPaneBase);
        }
        public void Remove(ViewPaneBase viewPaneBase) {
            List.Remove(viewPaneBase);
        }
        public ViewPaneBase Find(ViewPaneBase viewPaneBase) {
            foreach (ViewPaneBase item in this) {
                if (item == viewPaneBase)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// Find returns null both when nothing matches and when a stored null matches, so
        /// Contains(null) is always false.
        /// </summary>
        public bool Contains(ViewPaneBase viewPaneBase) {
            return Find(viewPaneBase) != null;
        }
        public ViewPaneBase this[int index] {
            get {
                // The cast throws if an entry of another type was added through the untyped IList
                // interface.
                return (ViewPaneBase)List[index];
            }
            set {
                List[index] = value;
            }
        }
    }
}
