/*
 * Opens a popup menu on a right-click over a tree list cell, first moving focus to the clicked
 * node, and restores the earlier focused node when the menu closes. A focus change made elsewhere
 * hides the menu. Close detaches every handler and drops the held references.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
namespace CR_DuplicateCodeUI {
    public class TreeListPopupMenuHelper {
        TreeList _TreeList;
        PopupMenu _PopupMenu;
        TreeListNode _SavedFocused;
        bool _NeedRestoreFocused;
        public TreeListPopupMenuHelper(TreeList treeList, PopupMenu menu) {
            _TreeList = treeList;
            _PopupMenu = menu;
            treeList.MouseUp += ehTreeListMouseUp;
            treeList.FocusedNodeChanged += ehTreeListFocusedNodeChanged;
            menu.CloseUp += ehMenuCloseUp;
        }
        void ehTreeListMouseUp(object sender, MouseEventArgs e) {
            TreeList lv = sender as TreeList;
            // Only a plain right-click with no modifier keys, made while the tree list is in its
            // regular state, opens the menu; the hit test uses the current cursor position rather
            // than e.
            if(e.Button == MouseButtons.Right && Control.ModifierKeys == Keys.None && lv.State == TreeListState.Regular) {
                Point pt = lv.PointToClient(Control.MousePosition);
                TreeListHitInfo hi = lv.CalcHitInfo(pt);
                if(hi.HitInfoType == HitInfoType.Cell) {
                    _SavedFocused = lv.FocusedNode;
                    // Setting focus fires FocusedNodeChanged, which hides any open menu before
                    // this one is shown.
                    lv.FocusedNode = hi.Node;
                    _NeedRestoreFocused = true;
                    _PopupMenu.ShowPopup(Control.MousePosition);
                }
            }
        }
        void ehTreeListFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if(_PopupMenu != null)
                _PopupMenu.HidePopup();
        }
        void ehMenuCloseUp(object sender, EventArgs e) {
            if(NeedRestoreFocused) {
                // Puts back the node that was focused before the right-click, then forgets it.
                _TreeList.FocusedNode = SavedFocused;
                _SavedFocused = null;
            }
        }
        public void Close() {
            _TreeList.FocusedNodeChanged -= ehTreeListFocusedNodeChanged;
            _TreeList.MouseUp -= ehTreeListMouseUp;
            _PopupMenu.CloseUp -= ehMenuCloseUp;
            _TreeList = null;
            _PopupMenu = null;
            _SavedFocused = null;
        }
        public TreeListNode SavedFocused { get { return _SavedFocused; } }
        public bool NeedRestoreFocused { get { return _NeedRestoreFocused; } }
    }
}
