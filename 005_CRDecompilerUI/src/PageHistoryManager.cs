/*
 * Back and forward page history kept as two stacks: the navigation stack, whose top is the current
 * page, and a stack of pages left by Back, whose top is the next page for Forward. Visiting a new
 * page clears the forward stack, as in a web browser. Each change raises HistoryUpdate; setting
 * Enabled to false blocks Back and Forward but not AddItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.MetaData;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Snapshot of a visited tree node, with the node's Info as it was when the item was made and
    /// scroll positions that start at 0.
    /// </summary>
    public class PageHistoryItem
    {
        public PageHistoryItem(TreeNode treeNode)
        {
            this.TreeNode = treeNode;
            this.Info = treeNode.Info;
            this.ScrollPositionX = 0;
            this.ScrollPositionY = 0;
        }

        public TreeNode TreeNode { get; set; }

        public IMetaDataInfo Info { get; set; }

        public int ScrollPositionX { get; set; }

        public int ScrollPositionY { get; set; }
    }

    public class PageHistoryManager
    {
        private Stack<PageHistoryItem> _AbandonedItems = new Stack<PageHistoryItem>();
        private bool _Enabled = true;
        private Stack<PageHistoryItem> _NavigationHistory = new Stack<PageHistoryItem>();

        public event PageHistoryUpdateEventHandler HistoryUpdate;

        /// <summary>
        /// The new item becomes Current and any forward entries are dropped.
        /// </summary>
        public PageHistoryItem AddItem(TreeNode treeNode)
        {
            PageHistoryItem item = new PageHistoryItem(treeNode);
            this._NavigationHistory.Push(item);
            if (this._AbandonedItems.Count > 0)
            {
                this._AbandonedItems.Clear();
            }
            this.FireHistoryUpdate();
            return item;
        }

        public PageHistoryItem Back()
        {
            // Needs at least two entries, so the first page visited can't be left by Back.
            if (!this.CanMoveBack)
            {
                return null;
            }
            // Example: with A, B, C pushed, Back moves C to the forward stack and returns B.
            PageHistoryItem item = this._NavigationHistory.Peek();
            this._AbandonedItems.Push(item);
            this._NavigationHistory.Pop();
            this.FireHistoryUpdate();
            return this.Current;
        }

        public void Clear()
        {
            this._NavigationHistory.Clear();
            this._AbandonedItems.Clear();
            this.FireHistoryUpdate();
        }

        public void Clear(List<PageHistoryItem> deletedItems)
        {
            // ToArray lists the stack from top to bottom, so pushing its reverse rebuilds the same
            // order minus deleted items: A, B, C with B deleted gives A, C, with C still on top.
            PageHistoryItem[] array = this._NavigationHistory.ToArray();
            this._NavigationHistory.Clear();
            foreach (PageHistoryItem item in array.Reverse<PageHistoryItem>())
            {
                // deletedItems is only read, but a null list throws here.
                if (!deletedItems.Contains(item))
                {
                    this._NavigationHistory.Push(item);
                }
            }
            PageHistoryItem[] itemArray2 = this._AbandonedItems.ToArray();
            this._AbandonedItems.Clear();
            foreach (PageHistoryItem item2 in itemArray2.Reverse<PageHistoryItem>())
            {
                if (!deletedItems.Contains(item2))
                {
                    this._AbandonedItems.Push(item2);
                }
            }
            this.FireHistoryUpdate();
        }

        public PageHistoryItem Forward()
        {
            if (!this.CanMoveForward)
            {
                return null;
            }
            PageHistoryItem item = this._AbandonedItems.Peek();
            this._NavigationHistory.Push(item);
            this._AbandonedItems.Pop();
            this.FireHistoryUpdate();
            return this.Current;
        }

        public void FireHistoryUpdate()
        {
            if (this.HistoryUpdate != null)
            {
                this.HistoryUpdate();
            }
        }

        /// <summary>
        /// Returns the current page first, down to the oldest, then the next forward page, down to
        /// the furthest.
        /// </summary>
        public IEnumerable<PageHistoryItem> GetItems()
        {
            List<PageHistoryItem> items = new List<PageHistoryItem>();
            items.AddRange(this._NavigationHistory);
            items.AddRange(this._AbandonedItems);
            return items;
        }

        public bool CanMoveBack
        {
            get
            {
                return (this._Enabled && (this._NavigationHistory.Count > 1));
            }
        }

        public bool CanMoveForward
        {
            get
            {
                return (this._Enabled && (this._AbandonedItems.Count > 0));
            }
        }

        public PageHistoryItem Current
        {
            get
            {
                if (this._NavigationHistory.Count <= 0)
                {
                    return null;
                }
                return this._NavigationHistory.Peek();
            }
        }

        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            // Setting the value raises HistoryUpdate even when it is unchanged.
            set
            {
                this._Enabled = value;
                this.FireHistoryUpdate();
            }
        }
    }
}
