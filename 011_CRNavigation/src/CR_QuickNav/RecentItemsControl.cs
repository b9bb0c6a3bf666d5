/*
 * Shows a popup list of recently used elements that match the text typed into an edit box, placed
 * just below that box. Update reads the box's text and filters the given wrappers through a shared
 * string filter, newest use first, keeping at most ten. It then refills a borderless single-column
 * tree list and sizes the popup to its rows. Each row's Tag holds its wrapper: focus changes raise
 * SuggestItem with it, and custom drawing hands row painting to it. Mouse clicks are passed on as
 * TreeListMouseClick with the tree list as sender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

namespace CR_QuickNav
{
    /// <summary>
    /// Carries the wrapper of the newly focused row to SuggestItem handlers.
    /// </summary>
    public class WrapperEventArgs : EventArgs
    {
        private ElementWrapper _Wrapper;

        public WrapperEventArgs(ElementWrapper wrapper)
        {
            _Wrapper = wrapper;
        }
        public ElementWrapper Wrapper { get { return _Wrapper; } }
    }

    public class RecentItemsControl : PopupControlContainer
    {
        private const int MaxItemsCount = 10;
        private TreeListColumn treeListColumn1;
        private TreeList trvRecentItems;

        /// <summary>
        /// Orders wrappers by UsageDate, latest first.
        /// </summary>
        private class DateComparer : IComparer<ElementWrapper>
        {

            /// <summary>
            /// Compares y against x, the reverse of natural order, so a later UsageDate sorts
            /// before an earlier one.
            /// </summary>
            public int Compare(ElementWrapper x, ElementWrapper y)
            {
                if(x == null || y == null) return 0;
                if(x == null) return 1;
                if(y == null) return -1;
                return y.UsageDate.CompareTo(x.UsageDate);
            }
        }

        public RecentItemsControl()
        {
            _StringFilter = new CStringFilter();
            InitializeComponent();
        }
        
        private void InitializeComponent()
        {
            this.treeListColumn1 = new TreeListColumn();
            this.trvRecentItems = new TreeList();

            ((System.ComponentModel.ISupportInitialize)(this.trvRecentItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "Element";
            this.treeListColumn1.FieldName = "Element";
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.OptionsColumn.AllowEdit = false;
            this.treeListColumn1.OptionsColumn.AllowMove = false;
            this.treeListColumn1.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumn1.OptionsColumn.AllowSort = false;
            this.treeListColumn1.OptionsColumn.ReadOnly = true;
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            this.treeListColumn1.Width = 260;
            // 
            // trvRecentItems
            // 
            this.trvRecentItems.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.trvRecentItems.Columns.AddRange(new TreeListColumn[] {
            this.treeListColumn1});
            this.trvRecentItems.Dock = DockStyle.Fill;
            this.trvRecentItems.Location = new Point(0, 0);
            this.trvRecentItems.Name = "trvRecentItems";
            this.trvRecentItems.OptionsBehavior.AutoChangeParent = false;
            this.trvRecentItems.OptionsBehavior.AutoSelectAllInEditor = false;
            this.trvRecentItems.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.trvRecentItems.OptionsBehavior.Editable = false;
            this.trvRecentItems.OptionsBehavior.ExpandNodeOnDrag = false;
            this.trvRecentItems.OptionsBehavior.MoveOnEdit = false;
            this.trvRecentItems.OptionsBehavior.ShowToolTips = false;
            this.trvRecentItems.OptionsView.ShowButtons = false;
            this.trvRecentItems.OptionsView.ShowColumns = false;
            this.trvRecentItems.OptionsView.ShowFocusedFrame = false;
            this.trvRecentItems.OptionsView.ShowHorzLines = false;
            this.trvRecentItems.OptionsView.ShowIndicator = false;
            this.trvRecentItems.OptionsView.ShowRoot = false;
            this.trvRecentItems.PreviewLineCount = MaxItemsCount;
            this.trvRecentItems.RowHeight = 20;
            this.trvRecentItems.Size = new Size(261, 214);
            this.trvRecentItems.TabIndex = 4;
            this.trvRecentItems.TreeLineStyle = DevExpress.ZenmeRix.Controls.XtraTreeList.LineStyle.Percent50;
            this.trvRecentItems.FocusedNodeChanged += trvRecentItems_FocusedNodeChanged;
            this.trvRecentItems.CustomDrawNodeCell += trvRecentItems_CustomDrawNodeCell;
            this.trvRecentItems.MouseClick += trvRecentItems_MouseClick;
            // 
            // RecentItemsControl
            // 
            this.Controls.Add(this.trvRecentItems);
            this.Size = new Size(261, 214);
            ((System.ComponentModel.ISupportInitialize)(this.trvRecentItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Lazily yields at most maxItemsCount items in their given order; a limit of zero or less
        /// yields nothing.
        /// </summary>
        private IEnumerable<ElementWrapper> TakeFirst(IEnumerable<ElementWrapper> elements, int maxItemsCount)
        {
            int elementsTaken = 0;
            foreach (ElementWrapper element in elements)
            {
                if(elementsTaken >= maxItemsCount)
                    break;
                elementsTaken++;
                yield return element;
            }
        }

        /// <summary>
        /// Returns nothing when the text is empty or the filter rejects it as a pattern, which
        /// makes Update close the popup. Init also leaves the filter's state for the custom drawing
        /// to read.
        /// </summary>
        private IEnumerable<ElementWrapper> FilterElements(string filterText, IEnumerable<ElementWrapper> elements, int maxItemsCount)
        {
            List<ElementWrapper> result = new List<ElementWrapper>();
            if(String.IsNullOrEmpty(filterText) || !_StringFilter.Init(filterText)) return result;
            foreach (ElementWrapper element in elements)
            {
                if(element != null && (ElementFilter.Accept(true, filterText, _StringFilter, element)))
                    result.Add(element);
            }
            // Sorts descending by UsageDate, so the latest use comes first, before the list is
            // cut to the first maxItemsCount items.
            result.Sort(new DateComparer());
            return TakeFirst(result, maxItemsCount);
        }

        /// <summary>
        /// BeginUpdate and EndUpdate wrap the refill so the tree repaints once. The finally
        /// releases the update lock even if filtering or appending throws.
        /// </summary>
        private void UpdateListContol(string filterText, IEnumerable<ElementWrapper> elements)
        {
            IEnumerable<ElementWrapper> filtered = FilterElements(filterText, elements, MaxItemsCount);
            trvRecentItems.BeginUpdate();
            try
            {
                trvRecentItems.Nodes.Clear();
                foreach(ElementWrapper element in filtered)
                {
                    if(element != null)
                        trvRecentItems.AppendNode(new object[] { element.Name }, null).Tag = element;
                }
            }
            finally
            {
                trvRecentItems.EndUpdate();
            }
        }

        /// <summary>
        /// Null wrappers are dropped, so rows without a wrapper Tag raise no suggestion.
        /// </summary>
        protected void OnSuggestItem(ElementWrapper wrapper)
        {
            if (wrapper == null) return;
            if (SuggestItem != null)
                SuggestItem(this, new WrapperEventArgs(wrapper));
        }

        protected void OnTreeListMouseClick(MouseEventArgs args)
        {
            if (args == null) return;
            if (TreeListMouseClick != null)
                TreeListMouseClick(trvRecentItems, args);
        }

        public event EventHandler<WrapperEventArgs> SuggestItem;
        public event EventHandler<MouseEventArgs> TreeListMouseClick;

        /// <summary>
        /// Acts only when the tree lacks focus, then moves focus to the second row when there are
        /// at least two. A change of focused node goes through FocusedNodeChanged and so raises
        /// SuggestItem.
        /// </summary>
        public void CheckFocus()
        {
            if(!trvRecentItems.Focused)
            {
                trvRecentItems.Focus();
                if(trvRecentItems.Nodes.Count > 1)
                    trvRecentItems.FocusedNode = trvRecentItems.Nodes[1];
            }
        }
        /// <summary>
        /// A null edit box simply closes the popup.
        /// </summary>
        public void Update(TextEdit filterControl, IEnumerable<ElementWrapper> elements)
        {
            if(filterControl == null)
            {
                Close();
                return;
            }
            // Kept so the drawing handler can highlight the typed text.
            _FilterText = filterControl.Text;
            UpdateListContol(_FilterText, elements);
            if(ElementsCount > 0)
            {
                // One row height per item plus two pixels; three rows of 20 give a height of 62.
                Height = (trvRecentItems.RowHeight * ElementsCount) + 2;
                // Width and position are set only when the popup first opens. While it stays
                // visible, later updates refill the rows and height but keep the earlier location.
                if (!Visible)
                {
                    Width = filterControl.Width;
                    // Screen point two pixels under the edit box's bottom-left corner.
                    Point pt = filterControl.PointToScreen(new Point(0, filterControl.Height + 2));
                    ShowPopup(pt);
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Does nothing when already hidden.
        /// </summary>
        public void Close()
        {
            if (!Visible) return;
            HidePopup();
            Hide();
        }

        /// <summary>
        /// Escape-style behaviour: the first call moves focus back to the top row, and a call with
        /// the top row already focused, or with no rows, closes the popup.
        /// </summary>
        public void Cancel()
        {
            if (!Visible) return;
            if (trvRecentItems.Nodes.Count == 0 || ReferenceEquals(trvRecentItems.FocusedNode, trvRecentItems.Nodes.FirstNode))
                Close();
            else
                trvRecentItems.FocusedNode = trvRecentItems.Nodes.FirstNode;
        }

        public void FocusFirst()
        {
            trvRecentItems.FocusedNode = trvRecentItems.Nodes.FirstNode;
        }


        /// <summary>
        /// When the camel-case filter is valid, its upper-case mask is passed as the highlight text
        /// instead of the raw typed text. Setting Handled skips the default painting; rows without
        /// a wrapper keep the default painting.
        /// </summary>
        private void trvRecentItems_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (!(sender is TreeList)) return;
            string filter = _FilterText;
            if (_StringFilter.CamelCaseFilter.IsValid)
                filter = _StringFilter.CamelCaseFilter.UpperCaseMask;
            var wrapper = e.Node.Tag as ElementWrapper;
            if (wrapper == null) return;
            wrapper.Draw(e.Graphics, e.Bounds, e.Appearance.ForeColor, filter, false, e.Node.Focused, true);
            e.Handled = true;
        }

        private void trvRecentItems_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (e.Node == null) return;
            OnSuggestItem(e.Node.Tag as ElementWrapper);
        }

        private void trvRecentItems_MouseClick(object sender, MouseEventArgs e)
        {
            if (e == null) return;
            OnTreeListMouseClick(e);
        }

        /// <summary>
        /// Null when the tree is hidden or no row is focused.
        /// </summary>
        public ElementWrapper ActiveElement
        {
            get
            {
                if (trvRecentItems.Visible && trvRecentItems.FocusedNode != null)
                    return trvRecentItems.FocusedNode.Tag as ElementWrapper;
                return null;
            } 
        }

        /// <summary>
        /// Unlike HasFocus, also requires the popup to be visible.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return Visible && trvRecentItems.Focused;
            }
        }

        public int ElementsCount
        {
            get { return trvRecentItems.Nodes.Count; }
        }

        public bool HasFocus
        {
            get { return Focused || trvRecentItems.Focused; }
        }

        public bool FirstItemIsFocused
        {
            get { return ReferenceEquals(trvRecentItems.FocusedNode, trvRecentItems.Nodes.FirstNode); }
        }

        /// <summary>
        /// Created once in the constructor and re-initialized with each new text in FilterElements,
        /// so drawing always reflects the latest Update.
        /// </summary>
        private CStringFilter _StringFilter;
        private string _FilterText;
    }
}
