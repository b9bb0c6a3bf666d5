/*
 * Keeps every registered node, the subset actually shown, and the displayed forest in Roots.
 * Adding a node records it and applies FilterAction. Unless FlatView is set, the node then asks
 * for its parent chains under CurrentGroup: parents already present and matched by EqualsTo are
 * reused, missing ones are created, and the node is attached under the last parent of each chain.
 * A node with no chain becomes a root. Removal detaches the node and cascades to parents that ask
 * to be dropped when empty. BeginUpdate and EndUpdate nest through a counter, and UpdateTree
 * rebuilds everything inside one such pair.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{
    public class HierarchyModel<TNode> : NotifyPropertyChanged where TNode : HierarchyNode<TNode>
    {
        /// <summary>
        /// Every node added through the model, including filtered-out ones; UpdateTree re-adds all
        /// of them.
        /// </summary>
        private HashSet<TNode> allNodes = new HashSet<TNode>();
        /// <summary>
        /// Nodes that passed the filter and were placed, used to reject a second add of the same
        /// node.
        /// </summary>
        private HashSet<TNode> visibleNodes = new HashSet<TNode>();
        private IGroupMode currentGroup;
        private int updateCount;

        public event EventHandler BeginUpdating;
        public event EventHandler EndUpdating;
        /// <summary>
        /// Raised before EndUpdating when the outermost update ends; node collections subscribe to
        /// it to flush their held additions before outside listeners run.
        /// </summary>
        internal event EventHandler BeforeEndUpdating;
        public ICommand CollapseAllCommand { get; set; }
        public ICommand ExpandAllCommand { get; set; }
        public bool Updating => updateCount > 0;

        public IGroupMode CurrentGroup
        {
            get { return currentGroup; }
            // A new grouping mode is applied by rebuilding the whole tree.
            set { SetProperty(ref currentGroup, value, "CurrentGroup", () => UpdateTree()); }
        }

        /// <summary>
        /// When null, every node is shown.
        /// </summary>
        public Func<TNode, bool> FilterAction { get; set; }
        public bool FlatView { get; set; }
        public HierarchyNodeCollection<TNode> Roots { get; private set; }

        public HierarchyModel()
        {
            ExpandAllCommand = new DevExpress.Mvvm.DelegateCommand(ExpandAll);
            CollapseAllCommand = new DevExpress.Mvvm.DelegateCommand(CollapseAll);
            Roots = new HierarchyNodeCollection<TNode>();
        }

        /// <summary>
        /// A node rejected by the filter still stays in allNodes, so a later rebuild can show it.
        /// </summary>
        private void AddNodeInternal(TNode node, ObservableCollection<TNode> roots)
        {
            if (node == null)
                return;
            allNodes.Add(node);
            AddToVisualTree(node, roots);
        }

        private void AddNodesInternal(IEnumerable<TNode> nodes, ObservableCollection<TNode> roots)
        {
            if (nodes == null)
                return;
            foreach (var node in nodes)
                AddNodeInternal(node, roots);
        }

        /// <summary>
        /// Lazily walks each chain from Roots downward. At each level it looks for an equal
        /// existing node, including ones a collection is still holding during an update. For
        /// example, with chain Asm, Ns, T where only Asm exists, Ns is created under Asm and T
        /// under Ns, and T is yielded. The tree is changed only as the caller enumerates, and a
        /// chain with no non-null parents yields null.
        /// </summary>
        private IEnumerable<TNode> BuildParentsAndGetLast(TNode node)
        {
            IEnumerable<IEnumerable<TNode>> rootTrees = node.GetRootTreesInternal(CurrentGroup);
            if (rootTrees == null)
                yield break;

            foreach (IEnumerable<TNode> parents in rootTrees)
            {
                HierarchyNodeCollection<TNode> collection = Roots;
                TNode parentNode = null;
                foreach (TNode parent in parents)
                {
                    if (parent == null)
                        continue;
                    TNode existParent = collection.FirstOrDefault(exist => exist.EqualsTo(parent));
                    if (existParent == null)
                    {
                        if (parentNode != null)
                        {
                            parent.Parents.Add(parentNode);
                            parentNode.AddChild(parent);
                        }
                        else
                            collection.Add(parent);
                        parentNode = parent;
                        parent.Model = this;
                    }
                    else
                        parentNode = existParent;
                    collection = parentNode.Children;
                }
                yield return parentNode;
            }
        }

        /// <summary>
        /// checkVisual is false for cascaded parent removal, because parents are never entered in
        /// visibleNodes.
        /// </summary>
        private void RemoveNodeInternal(TNode node, ObservableCollection<TNode> roots, bool checkVisual = true)
        {
            if (node == null)
                return;
            allNodes.Remove(node);
            RemoveFromVisualTree(node, roots, checkVisual);
        }

        private void VisitNodes(Action<TNode> visitor)
        {
            if (visitor == null)
                return;
            VisitNodes(Roots, visitor);
        }

        /// <summary>
        /// Visits depth-first, each parent before its children.
        /// </summary>
        private void VisitNodes(ObservableCollection<TNode> nodes, Action<TNode> visitor)
        {
            if (nodes == null || visitor == null)
                return;
            foreach (TNode node in nodes)
            {
                visitor(node);
                VisitNodes(node.Children, visitor);
            }
        }

        /// <summary>
        /// Model is assigned even when the node is then rejected as already visible or filtered. A
        /// node is added to roots only when no chain is produced, for example in FlatView.
        /// </summary>
        protected bool AddToVisualTree(TNode node, ObservableCollection<TNode> roots)
        {
            node.Model = this;
            if (InVisualTree(node))
                return false;

            // Apply filter
            if (FilterAction != null && !FilterAction(node))
                return false;

            visibleNodes.Add(node);

            IEnumerable<TNode> nodeParents = FlatView ? new TNode[0] : BuildParentsAndGetLast(node);
            bool hasParent = false;
            foreach (var parent in nodeParents)
            {
                hasParent = true;
                // Skips a parent the node already sits under, so two chains ending at the same
                // parent do not attach it twice.
                if (parent == null || node.Parents.Contains(parent))
                    continue;
                node.Parents.Add(parent);
                parent.AddChild(node);
            }

            if (hasParent)
                return true;

            node.Parents.Clear();
            roots.Add(node);
            return true;
        }

        /// <summary>
        /// After the node leaves each parent, any parent that asks to be removed on zero children
        /// and has none left is removed too. This can cascade up to the root. Count there includes
        /// children still held during an update, so such a parent survives.
        /// </summary>
        protected bool RemoveFromVisualTree(TNode node, ObservableCollection<TNode> roots, bool checkVisual = true)
        {
            if (checkVisual && !InVisualTree(node))
                return false;
            
            visibleNodes.Remove(node);
            List<TNode> parents = node.Parents;
            node.Model = null;

            if (parents.Count == 0)
            {
                if (roots != null)
                    roots.Remove(node);
            }
            else
            {
                foreach (TNode parent in parents)
                {
                    parent.Children.Remove(node);
                    if (parent.RemoveOnZeroChildren && parent.Children.Count == 0)
                    {
                        parent.Model = null;
                        RemoveNodeInternal(parent, roots, false);
                    }
                }
            }
            node.Parents.Clear();
            return true;
        }

        protected bool InVisualTree(TNode node)
        {
            return visibleNodes.Contains(node);
        }

        public void AddNode(TNode node)
        {
            AddNodeInternal(node, Roots);
        }

        public void AddNodes(IEnumerable<TNode> nodes)
        {
            AddNodesInternal(nodes, Roots);
        }

        /// <summary>
        /// The lock guards the counter, and BeginUpdating fires only for the outermost call.
        /// </summary>
        public void BeginUpdate()
        {
            lock (this)
            {
                if (updateCount == 0 && BeginUpdating != null)
                    BeginUpdating(this, System.EventArgs.Empty);
                updateCount++;
            }
        }

        /// <summary>
        /// An unmatched EndUpdate at depth zero is ignored; the handlers run while the lock is
        /// held.
        /// </summary>
        public void EndUpdate()
        {
            lock (this)
            {
                if (updateCount == 0)
                    return;
                updateCount--;

                if (updateCount == 0)
                {
                    EventHandler handler = BeforeEndUpdating;
                    if (handler != null)
                        handler(this, System.EventArgs.Empty);
                    handler = EndUpdating;
                    if (handler != null)
                        handler(this, System.EventArgs.Empty);
                }
            }
        }

        public void Clear()
        {
            allNodes.Clear();
            visibleNodes.Clear();
            Roots.Clear();
        }

        public void CollapseAll()
        {
            VisitNodes(node => node.IsExpanded = false);
        }

        public void ExpandAll()
        {
            VisitNodes(node => node.IsExpanded = true);
        }

        public void RemoveNode(TNode node)
        {
            RemoveNodeInternal(node, Roots, true);
        }

        public void RemoveNodes(IEnumerable<TNode> nodes)
        {
            if (nodes == null)
                return;
            foreach (var node in nodes)
                RemoveNode(node);
        }

        /// <summary>
        /// Running inside an update makes collections hold and merge their changes once, at the
        /// end.
        /// </summary>
        public void ResetSelection()
        {
            try
            {
                BeginUpdate();

                VisitNodes(node => node.IsSelected = false);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Removals run before additions, so a node listed in both ends up shown again.
        /// </summary>
        public void UpdateNodes(IEnumerable<TNode> removed, IEnumerable<TNode> added)
        {
            RemoveNodes(removed);
            AddNodes(added);
        }

        /// <summary>
        /// Snapshots the registered nodes, tears down the old roots from last to first, and clears
        /// both sets before re-adding every node. Parentless nodes collect in a fresh list and are
        /// copied into Roots. Created parents go straight into Roots, where the collection holds
        /// them until the update ends.
        /// </summary>
        public virtual void UpdateTree()
        {
            try
            {
                BeginUpdate();

                var nodes = new List<TNode>(allNodes);
                var oldRoots = new List<TNode>(Roots);
                Roots.Clear();
                for (var i = oldRoots.Count - 1; i >= 0; i--)
                    oldRoots[i].Cleanup();
                allNodes.Clear();
                visibleNodes.Clear();

                ObservableCollection<TNode> newRoots = new ObservableCollection<TNode>();
                AddNodesInternal(nodes, newRoots);
                foreach (var node in newRoots)
                    Roots.Add(node);
            }
            finally
            {
                EndUpdate();
            }
        }
    }
}
