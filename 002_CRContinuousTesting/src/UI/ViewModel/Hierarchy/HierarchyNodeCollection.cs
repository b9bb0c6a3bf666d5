/*
 * An observable collection that keeps nodes in CompareTo order. While its model is updating, it
 * holds newly added nodes aside instead of inserting them. When the model raises
 * BeforeEndUpdating, the held nodes are merged in at their sorted positions, so listeners see the
 * inserts at the end of the outermost update. Count and FirstOrDefault include held nodes, so
 * lookups during an update still find them. Add hides the base method, so an add through a
 * Collection or IList reference skips sorting and holding.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public class HierarchyNodeCollection<TNode> : ObservableCollection<TNode>, IComparer<TNode> where TNode : HierarchyNode<TNode>
    {
        private List<TNode> addedNodes;
        private HierarchyModel<TNode> model;

        int IComparer<TNode>.Compare(TNode x, TNode y)
        {
            return x.CompareTo(y);
        }

        /// <summary>
        /// The handler unsubscribes itself so it runs once per batch; the next held add subscribes
        /// it again.
        /// </summary>
        private void ehModelEndUpdating(object sender, System.EventArgs e)
        {
            HierarchyModel<TNode> model = sender as HierarchyModel<TNode>;
            if (model != null)
                model.BeforeEndUpdating -= ehModelEndUpdating;
            RaiseChanges();
        }

        /// <summary>
        /// With items [B, D] and held [C, A], the sorted list is [A, B, C, D] and the held indexes
        /// [2, 0] sort to [0, 2]. Inserting A at 0 gives [A, B, D], then C at 2 gives [A, B, C, D].
        /// Ascending order lets each insert shift the later items into place.
        /// </summary>
        private void RaiseChanges()
        {
            if (addedNodes == null)
                return;
                
            List<TNode> items = this.ToList();
            items.AddRange(addedNodes);
            var sortedItems = items.OrderBy(x => x, this).ToList();
            if (base.Count == 0)
            {
                foreach (var node in sortedItems)
                    base.Add(node);
            }
            else
            {
                var indexes = new List<int>();
                foreach (var node in addedNodes)
                    indexes.Add(sortedItems.IndexOf(node));
                indexes.Sort();
                foreach (var index in indexes)
                    Insert(index, sortedItems[index]);
            }
            addedNodes = null;
        }

        /// <summary>
        /// Expands the sole node, whether it is still held or already inserted.
        /// </summary>
        internal void ExpandFirst()
        {
            if (base.Count == 0)
            {
                if (addedNodes != null && addedNodes.Count == 1)
                    addedNodes[0].IsExpanded = true;
            }
            else if (Count == 1)
                this[0].IsExpanded = true;
        }

        internal HierarchyModel<TNode> Model 
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// Outside an update, the insert position comes from sorting a copy with the new node;
        /// OrderBy is stable, so the node lands after existing nodes that compare equal.
        /// </summary>
        public void Add(TNode node)
        {
            if (model == null || !model.Updating)
            {
                List<TNode> items = this.ToList();
                items.Add(node);
                var sortedItems = items.OrderBy(x => x, this).ToList();
                Insert(sortedItems.IndexOf(node), node);
                return;
            }

            if (addedNodes == null)
            {
                addedNodes = new List<TNode>();
                model.BeforeEndUpdating += ehModelEndUpdating;
            }
            addedNodes.Add(node);
        }

        /// <summary>
        /// Searches the shown items first and the held ones second.
        /// </summary>
        public TNode FirstOrDefault(Func<TNode, bool> predicate)
        {
            TNode result = Enumerable.FirstOrDefault(this, predicate);
            if (result != null)
                return result;
            if (addedNodes != null)
                return addedNodes.FirstOrDefault(predicate);
            return null;
        }

        /// <summary>
        /// Hides the base Count, so only callers typed as this collection see the held nodes
        /// counted.
        /// </summary>
        public new int Count
        {
            get
            {
                int count = base.Count;
                if (addedNodes != null)
                    count += addedNodes.Count;
                return count;
            }
        }
    }
}
