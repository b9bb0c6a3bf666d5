/*
 * Adds blank left and top margins inside a tree list and finds nodes by backslash-separated paths
 * of their "Name" values. The tree list creates its own view info in CreateViewInfo and keeps it,
 * so the margin properties and background painting all work on that one object. CalcViewRects
 * shrinks the client area by the margins, and OnPaintBackground fills the margin strips.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace DevExpress.CodeRush.UserControls {
    public class ViewInfoWithInsideMargins : TreeListViewInfo {
        private int _LeftMargin;
        private int _TopMargin;
        public ViewInfoWithInsideMargins(TreeList aTreeList) : base(aTreeList) { }
        /// <summary>
        /// Runs after the base layout so it can move the client's left and top edges in by the
        /// margins. The clip rectangle, column panel, footer and total column width are then set
        /// from the narrower client instead of keeping the base values.
        /// </summary>
        protected override void CalcViewRects() {
            base.CalcViewRects();
            Rectangle rec = ViewRects.Client;
            ViewRects.Client = Rectangle.FromLTRB(rec.Left + _LeftMargin, rec.Top + _TopMargin, rec.Right, rec.Bottom);
            ViewRects.ClipRectangle = ViewRects.Client;
            ViewRects.ColumnPanel.X = ViewRects.Client.X;
            ViewRects.ColumnPanel.Width = ViewRects.Client.Width;
            ViewRects.Footer.X = ViewRects.Client.X;
            ViewRects.Footer.Width = ViewRects.Client.Width;
            ViewRects.ColumnTotalWidth = ViewRects.Client.Width;
        }
        public int LeftMargin {
            get { return _LeftMargin; }
            set { _LeftMargin = value; }
        }
        public int TopMargin {
            get { return _TopMargin; }
            set { _TopMargin = value; }
        }
    }

    [ToolboxItem(false)]
    public class TreeListWithInsideMargins : TreeList {
        /// <summary>
        /// Set only by CreateViewInfo. LeftMargin, TopMargin and OnPaintBackground dereference it,
        /// so the view info must already have been created when they run.
        /// </summary>
        protected ViewInfoWithInsideMargins _ViewInfo;
        private const char separator = '\\'; // Delimiter for our tree nodes paths
        public TreeListWithInsideMargins() { }

        private static string GetNodeName(TreeListNode node) {
            if(node == null) {
                return string.Empty;
            }
            return (string)node.GetValue("Name");
        }
        protected override TreeListViewInfo CreateViewInfo() {
            _ViewInfo = new ViewInfoWithInsideMargins(this);
            return _ViewInfo;
        }
        /// <summary>
        /// Paints each non-zero margin as a strip starting at (1, 1) in the look-and-feel's Control
        /// colour, taking its length from the window rectangle's height or width.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent) {
            base.OnPaintBackground(pevent);
            Brush brush = new SolidBrush(LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control));
            if(LeftMargin > 0) {
                pevent.Graphics.FillRectangle(brush, 1, 1, LeftMargin, _ViewInfo.ViewRects.Window.Height - 1);
            }
            if(TopMargin > 0) {
                pevent.Graphics.FillRectangle(brush, 1, 1, _ViewInfo.ViewRects.Window.Width - 1, TopMargin);
            }
            brush.Dispose();
        }
        public int LeftMargin {
            get {
                return _ViewInfo.LeftMargin;
            }
            set {
                _ViewInfo.LeftMargin = value;
            }
        }
        public int TopMargin {
            get {
                return _ViewInfo.TopMargin;
            }
            set {
                _ViewInfo.TopMargin = value;
            }
        }
        /// <summary>
        /// Builds the path recursively from the root down: a root "A" with child "B" gives "A\B". A
        /// name that contains a backslash is later read by FindNodeByPath as two segments.
        /// </summary>
        public static string GetNodePath(TreeListNode node) {
            if(node == null) {
                return string.Empty;
            }
            string Name = GetNodeName(node);
            if(node.ParentNode != null) {
                return GetNodePath(node.ParentNode) + separator + Name;
            }
            return Name;
        }

        /// <summary>
        /// Searches only the given collection, not its children, and returns the first node whose
        /// "Name" equals searchName exactly. A null collection or an empty name gives null.
        /// </summary>
        public static TreeListNode FindNodeByName(TreeListNodes nodes, string searchName) {
            if(nodes == null || string.IsNullOrEmpty(searchName)) {
                return null;
            }
            foreach(TreeListNode node in nodes) {
                string nodeName = GetNodeName(node);
                if(nodeName == searchName) {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Descends one level per segment, searching each found node's children for the next name,
        /// and returns null as soon as a segment is missing. An empty path splits into one empty
        /// segment and so gives null; a null path throws.
        /// </summary>
        public static TreeListNode FindNodeByPath(TreeListNodes rootNodes, string nodePath) {
            TreeListNode node = null;
            string[] names = nodePath.Split(separator);
            foreach(string name in names) {
                node = FindNodeByName(rootNodes, name);
                if(node == null) {
                    return null;
                }
                rootNodes = node.Nodes;
            }
            return node;
        }

        public TreeListNode FindNodeByName(string name) {
            return FindNodeByName(this.Nodes, name);
        }

        public TreeListNode FindNodeByPath(string nodePath) {
            return FindNodeByPath(this.Nodes, nodePath);
        }

        /// <summary>
        /// Leaves the focus unchanged when the path matches no node.
        /// </summary>
        public void SetFocusedNode(string nodePath) {
            TreeListNode node = FindNodeByPath(nodePath);
            if(node != null) {
                base.SetFocusedNode(node);
            }
        }
    }

}
