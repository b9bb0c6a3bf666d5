/*
 * Base class for the nodes of a tree view, where each subclass passes its own type as TNode. Each
 * node keeps a list of parent nodes and a child collection, and setting Model copies the same
 * model onto that collection. Expanding a node raises PropertyChanged and, by default, expands the
 * first child. Selection is held in a WPF dependency property rather than a plain field. Cleanup
 * detaches the model and tears down the subtree recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy
{

    public abstract class HierarchyNode<TNode> : DependencyObject, IComparable<TNode>, IHierarchyNode, INotifyPropertyChanged
        where TNode : HierarchyNode<TNode>
    {
        /// <summary>
        /// IsSelected lives in the dependency property system, so its changes are not raised
        /// through this class's PropertyChanged event.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(HierarchyNode<TNode>));

        public abstract string Icon { get; }
        public abstract bool RemoveOnZeroChildren { get; }

        protected abstract IEnumerable<IEnumerable<TNode>> GetRootTrees(IGroupMode groupMode);
        public abstract int CompareTo(TNode other);
        public abstract bool EqualsTo(TNode node);

        private bool isExpanded;
        private HierarchyModel<TNode> model;

        public event PropertyChangedEventHandler PropertyChanged;

        public HierarchyNode()
        {
            Parents = new List<TNode>();
            Children = new HierarchyNodeCollection<TNode>();
        }

        internal HierarchyModel<TNode> Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
                // The child collection keeps its own model reference, so it must be updated
                // together with this node's.
                Children.Model = value;
            }
        }

        /// <summary>
        /// A list rather than a single parent, so one node can sit under several parents.
        /// </summary>
        internal List<TNode> Parents { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }

            set
            {
                // Returning early on an unchanged value avoids a redundant notification and a
                // second run of ExpandedAction.
                if (isExpanded == value) return;

                isExpanded = value;

                OnPropertyChanged("IsExpanded");
                ExpandedAction(isExpanded);
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }

            set
            {
                if (IsSelected == value) return;
                SetValue(IsSelectedProperty, value);
            }
        }

        public IEnumerable<TNode> ParentNodes
        {
            get { return Parents; }
        }

        public HierarchyNodeCollection<TNode> Children { get; private set; }

        protected virtual void ExpandedAction(bool value)
        {
            // Collapsing leaves the children as they are; only expanding cascades.
            if (!value) return;
            Children.ExpandFirst();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void AddChild(TNode node)
        {
            Children.Add(node);
        }

        internal IEnumerable<IEnumerable<TNode>> GetRootTreesInternal(IGroupMode groupMode)
        {
            return GetRootTrees(groupMode);
        }

        public void Cleanup()
        {
            // Setting Model to null also clears the child collection's model.
            Model = null;

            Parents.Clear();

            // Each child is cleaned before the collection is emptied, so the whole subtree is torn
            // down depth-first.
            foreach (var node in Children) node.Cleanup();
            Children.Clear();
        }

        public ImageSource GetIcon()
        {
            // A null or empty Icon gives a null image without calling ImageHelper.
            return string.IsNullOrEmpty(Icon) ? null : ImageHelper.CreateImage(Icon, true);
        }
    }

}
