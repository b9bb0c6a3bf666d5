/*
 * Wraps one duplicate-code cluster as the tag of a tree-list node and supplies that node's
 * caption, state image, height and custom painting. Construction builds or receives a
 * DuplicateCodeClusterInfo and derives the caption from its duplicate count at once; assigning
 * DuplicateCodeCluster rebuilds both. With CanShowExtendedInfo set, CalculateNodeHeight reserves
 * two text lines and PaintTreeListNode draws an index box, a "Redundancy:" label with a complexity
 * bar, and the info string. Otherwise the base height and painting apply. Highlighting and
 * consolidation calls go straight to the cluster info, and static helpers find cluster nodes in a
 * tree.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using  DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Paint;

namespace CR_DuplicateCodeUI {
    public class DuplicateCodeClusterTreeListNodeTag : AbstractTreeListNodeTag {
        /// <summary>
        /// Horizontal gap in pixels, used both to inset the painted area and to separate the index
        /// box from the text after it.
        /// </summary>
        const int INT_LinearTextMargin = 3;
        /// <summary>
        /// Vertical inset applied at top and bottom, so CalculateNodeHeight adds it twice.
        /// </summary>
        const int INT_LinearTextTopBottomMargin = 6;
        /// <summary>
        /// Every delegating member reads this object; the DuplicateCodeCluster setter replaces it
        /// and must recompute the caption.
        /// </summary>
        DuplicateCodeClusterInfo _DuplicateCodeClusterInfo;
        string _DisplayText;
        /// <summary>
        /// Both view flags start false and are carried into a replacement tag by
        /// CreateFromTreeNode.
        /// </summary>
        bool _IsLinearView;
        bool _CanShowExtendedInfo;
        public DuplicateCodeClusterTreeListNodeTag(TreeListNode treeNode, DuplicateCodeCluster duplicateCodeCluster)
            : this(treeNode, new DuplicateCodeClusterInfo(duplicateCodeCluster)) { }

        public DuplicateCodeClusterTreeListNodeTag(TreeListNode treeNode, DuplicateCodeClusterInfo info)
            : base(treeNode) {
            _DuplicateCodeClusterInfo = info;
            CalcDisplayText();
        }
        /// <summary>
        /// A zero or negative count gives "No duplicates", and a count of 3 gives "3 Duplicates";
        /// this must rerun whenever the info object changes.
        /// </summary>
        void CalcDisplayText() {
            if (_DuplicateCodeClusterInfo.DuplicatesCount <= 0) {
                _DisplayText = "No duplicates";
                return;
            }
            _DisplayText = String.Format("{0} Duplicates", _DuplicateCodeClusterInfo.DuplicatesCount);
        }

        /// <summary>
        /// Draws one formatted line in bounds without wrapping, trimmed with an ellipsis, and does
        /// nothing for null args or an empty format. Alignment sets the vertical placement, so Near
        /// and Far put two lines at the top and bottom of the same rectangle. An empty color keeps
        /// the current fore color. Any other color is applied only for this call and then restored,
        /// so later drawing through the shared Appearance is unchanged.
        /// </summary>
        void DrawLinearLine(CustomDrawNodeCellEventArgs args, StringAlignment alignment, Color color, Rectangle bounds, string format, params object[] formatArgs) {
            if (args == null || String.IsNullOrEmpty(format))
                return;
            Color initialColor = args.Appearance.ForeColor;
            if (!color.IsEmpty)
                args.Appearance.ForeColor = color;

            // Works on a copy so these settings apply only to this call; the using block disposes
            // it.
            using (StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone()) {
                sf.LineAlignment = alignment;
                sf.FormatFlags = StringFormatFlags.NoWrap;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                args.Appearance.DrawString(args.Cache, String.Format(format, formatArgs), bounds, sf);
            }
            if (!color.IsEmpty)
                args.Appearance.ForeColor = initialColor;
        }

        /// <summary>
        /// Draws the cluster's Index centred in a box at the left of textBounds, as wide as "1234"
        /// in the node font. It then moves textBounds past the box and margin. For example, a
        /// 28-pixel box with textBounds at X 10 and width 200 leaves X 41 and width 169.
        /// </summary>
        void DrawIndex(CustomDrawNodeCellEventArgs args, ref Rectangle textBounds) {
            int index = DuplicateCodeCluster.Index;
            SizeF measureResult = args.Graphics.MeasureString("1234", args.Appearance.Font);
            Rectangle indexRect = new Rectangle(textBounds.Left, textBounds.Top, (int)measureResult.Width, textBounds.Height);
            // A faint tint of the node background by default, and a stronger green when
            // consolidations are available.
            Color backColor = Color.FromArgb(20, args.Appearance.BackColor);
            if (HasConsolidationsAvailable)
                backColor = Color.FromArgb(100, Color.Green);
            using (Brush backBrush = new SolidBrush(backColor)) {
                using (StringFormat sf = (StringFormat)StringFormat.GenericDefault.Clone()) {
                    args.Graphics.FillRectangle(backBrush, indexRect);
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    args.Appearance.DrawString(args.Cache, index.ToString(), indexRect, sf);
                }
            }
            textBounds.X = indexRect.Right + INT_LinearTextMargin;
            textBounds.Width -= indexRect.Width + INT_LinearTextMargin;
        }


        /// <summary>
        /// Without extended info the base painting is used. Otherwise it fills the whole cell, adds
        /// a focus rectangle when focused, and draws the index box. The label goes at the top of
        /// the inner rectangle and InfoString at its bottom. The complexity bar sits beside the
        /// label, and Handled is set so default drawing does not paint over it.
        /// </summary>
        protected override void PaintTreeListNode(CustomDrawNodeCellEventArgs args) {
            if (!CanShowExtendedInfo) {
                base.PaintTreeListNode(args);
                return;
            }
            
            Color backColor = args.Appearance.BackColor;
            Color tickLineColor = Color.FromArgb(212, 232, 249);
            using (Brush fillBrush = new SolidBrush(Color.FromArgb(90, args.Appearance.BackColor)))
            using (Brush backBrush = new SolidBrush(backColor)) {
                Rectangle bounds = args.Bounds;
                // Moving by the margins and shrinking by twice each margin (12 and 6) leaves an
                // equal gap on every side of the cell.
                bounds.Offset(INT_LinearTextMargin, INT_LinearTextTopBottomMargin);
                bounds.Height -= 12;
                bounds.Width -= 6;

                args.Graphics.FillRectangle(backBrush, args.Bounds);
                if (args.Focused)
                    XPaint.Graphics.DrawFocusRectangle(args.Graphics, args.Bounds, args.Appearance.GetForeColor(), args.Appearance.GetBackColor());

                DrawIndex(args, ref bounds);
                Color textColor = args.Appearance.ForeColor;
                DrawLinearLine(args, StringAlignment.Near, textColor, bounds,  "Redundancy:");
                DrawLinearLine(args, StringAlignment.Far, textColor, bounds,  _DuplicateCodeClusterInfo.InfoString);
                // The bar starts after the measured width of "Redundancy: " plus the margin. It is
                // one text line tall, and its width is reduced by the same offset so it ends at
                // the right edge of bounds.
                SizeF size = args.Graphics.MeasureString("Redundancy: ", args.Appearance.Font);
                Rectangle complexityBounds = bounds;
                int offsetBy = (int)size.Width + INT_LinearTextMargin;
                complexityBounds.Offset(offsetBy, 0);
                complexityBounds.Height = (int)size.Height;
                complexityBounds.Width -= offsetBy;
                // Both maxima are the same constants for every node, so each cluster's
                // LineCountComplexity is drawn against one fixed scale.
                ComplexityPainter painter = new ComplexityPainter() { MaxComplexity = 150, MaxComplexityWithinSet = 150, BackgroundColor = Color.Transparent };
                painter.PaintComplexity(_DuplicateCodeClusterInfo.LineCountComplexity, args.Graphics, complexityBounds, Color.FromArgb(0, 107, 197), Color.Red, null);
                args.Handled = true;
            }
        }
        /// <summary>
        /// Leaves the height untouched for incomplete args or when extended info is off. Otherwise
        /// it measures the tree font on a throwaway bitmap's Graphics and allows two lines plus
        /// both margins, so a 13-pixel line gives 13 * 2 + 12 = 38. That matches the two lines
        /// PaintTreeListNode places in a rectangle shrunk by 12.
        /// </summary>
        protected override void CalculateNodeHeight(CalcNodeHeightEventArgs args) {
            if (args == null || args.Node == null || args.Node.TreeList == null)
                return;
            if (!CanShowExtendedInfo)
                return;
            using (Bitmap bmp = new Bitmap(10, 10))
            using (Graphics graph = Graphics.FromImage(bmp)) {
                SizeF size = graph.MeasureString("ABCD", args.Node.TreeList.Font);
                args.NodeHeight = ((int)size.Height) * 2 + INT_LinearTextTopBottomMargin * 2;
            }
        }
        /// <summary>
        /// Builds a fresh tag for the cluster and copies the view flags from the node's current
        /// cluster tag, if it has one. The result is returned without setting clusterNode.Tag.
        /// </summary>
        public static DuplicateCodeClusterTreeListNodeTag CreateFromTreeNode(TreeListNode clusterNode, DuplicateCodeCluster cluster) {
            DuplicateCodeClusterTreeListNodeTag clusterTag = clusterNode.Tag as DuplicateCodeClusterTreeListNodeTag;
            DuplicateCodeClusterTreeListNodeTag newClusterTag = new DuplicateCodeClusterTreeListNodeTag(clusterNode, cluster);
            if (clusterTag != null) {
                newClusterTag.IsLinearView = clusterTag.IsLinearView;
                newClusterTag.CanShowExtendedInfo = clusterTag.CanShowExtendedInfo;
            }
            return newClusterTag;
        }

        public IEnumerable<HighlightingInfo> GetVariableHighlightings(SourcePoint offset, DuplicateCodeItem item) {
            return _DuplicateCodeClusterInfo.GetVariableHighlightings(offset, item);
        }
        public HighlightingInfo GetVariableHighlightingRelativeToBlock(DuplicateCodeItemTreeListNodeTag activeItemTag, DuplicateCodeItemTreeListNodeTag itemTag, HighlightingInfo selectedHighlighting, SourceRange range) {
            return _DuplicateCodeClusterInfo.GetVariableHighlightingRelativeToBlock(activeItemTag, itemTag, selectedHighlighting, range);
        }

        public void CalcCanDrawHighlightingRectFlag() {
            _DuplicateCodeClusterInfo.CalcCanDrawHighlightingRectFlag();
        }

        public Refactor_Consolidation.ConsolidateCodeAvailabilityCheckResult CalculateConsolidationAvailability() {
            return _DuplicateCodeClusterInfo.CalculateConsolidationAvailability();
        }
        public void CheckConsolidationAvailability() {
            _DuplicateCodeClusterInfo.CheckConsolidationAvailability();
        }

        public static IEnumerable<TreeListNode> GetClusterNodes(TreeList treeList) {
            return GetClusterNodes(treeList.Nodes);
        }
        /// <summary>
        /// A null collection yields null rather than an empty sequence; only nodes whose tag is
        /// this class are selected.
        /// </summary>
        public static IEnumerable<TreeListNode> GetClusterNodes(TreeListNodes treeListNodes) {
            if (treeListNodes == null)
                return null;
            Predicate<TreeListNode> predicate = delegate(TreeListNode node) {
                return node != null && node.Tag is DuplicateCodeClusterTreeListNodeTag;
            };
            return TreeListNodeUtils.GetNodes(treeListNodes, predicate);
        }

        /// <summary>
        /// A null node counts as not a cluster node.
        /// </summary>
        public static bool IsDuplicateCodeClusterTag(TreeListNode node) {
            if (node == null)
                return false;
            return node.Tag is DuplicateCodeClusterTreeListNodeTag;
        }
    #region Properties
        public override string DisplayText {
                get { return _DisplayText; }
        }

        /// <summary>
        /// Linear view returns -1 so no state image is shown; other views use the fixed index.
        /// </summary>
        public override int StateImageIndex {
            get {
                if (IsLinearView) return -1;
                return 411;
            }
        }
        public bool IsLinearView {
            get { return _IsLinearView; }
            set { _IsLinearView = value; }
        }

        public bool CanShowExtendedInfo {
            get { return _CanShowExtendedInfo; }
            set { _CanShowExtendedInfo = value; }
        }

        public bool HasConsolidationsAvailable {
            get { return _DuplicateCodeClusterInfo.HasConsolidationsAvailable;  }
        }
        public DuplicateCodeClusterInfo DuplicateCodeClusterInfo {
            get { return _DuplicateCodeClusterInfo; }
        }
        /// <summary>
        /// The setter discards the previous info object in favour of one built from the new cluster
        /// and recomputes the caption.
        /// </summary>
        public DuplicateCodeCluster DuplicateCodeCluster {
            get { return _DuplicateCodeClusterInfo.Cluster; }
            set {
                _DuplicateCodeClusterInfo = new DuplicateCodeClusterInfo(value);
                CalcDisplayText();
            }
        }
        #endregion
    }
}
