/*
 * Extends the WPF ListBox so the selection stays scrolled into view and the selected item's
 * container is exposed as a bindable property. Each selection change looks up the item's
 * IRListBoxItem container; when it has not been generated yet, a one-shot
 * ItemContainerGenerator.StatusChanged handler finishes the lookup and the scroll later. A
 * mouse-down on an unselected item sets UserSelectionInvoked, so the resulting scroll only brings
 * the item into view instead of centering it; mouse-up or mouse-leave clears the flag. Items
 * report wrap changes back through ItemIsWrappedChanged, which adjusts edge flags on the item and
 * its neighbours.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using DevExpress.CodeRush.Diagnostics;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;
namespace DevExpress.IntelliRush.Core {
    public class IRListBox : ListBox {
        #region private fields
        /// <summary>
        /// True between a mouse-down on an unselected item and the next mouse-up or mouse-leave;
        /// while it is set, selection scrolling skips centering.
        /// </summary>
        bool userSelectionInvoked = false;
        /// <summary>
        /// Centering choice saved for the deferred scroll in ehStatusChanged; null means that
        /// handler only refreshes the container.
        /// </summary>
        bool? statusChangedCenterItem = null;
        /// <summary>
        /// Keeps ehStatusChanged from being subscribed more than once while containers are pending.
        /// </summary>
        bool statusChangedAssigned = false;
        #endregion
        #region public properties
        public bool UserSelectionInvoked {
            get { return userSelectionInvoked; }
            set { userSelectionInvoked = value; }
        }

        #region DependencyProperties definition

        /// <summary>
        /// Kept in step with SelectedItem by OnSelectionChanged, ehStatusChanged and
        /// ValidateSelectedItemContainer; it is null while nothing is selected or the selection has
        /// no generated container.
        /// </summary>
        public static readonly DependencyProperty SelectedItemContainerProperty =
            DependencyProperty.Register("SelectedItemContainer", typeof(IRListBoxItem), typeof(IRListBox));

        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IRListBoxItem SelectedItemContainer {
            get { return (IRListBoxItem)GetValue(SelectedItemContainerProperty); }
            set { SetValue(SelectedItemContainerProperty, value); }
        }
        public static readonly DependencyProperty ItemMinHeightProperty =
            DependencyProperty.Register("ItemMinHeight", typeof(double), typeof(IRListBox));
        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ItemMinHeight {
            get { return (double)GetValue(ItemMinHeightProperty); }
            set { SetValue(ItemMinHeightProperty, value); }
        }

        #endregion


        #endregion
        #region public methods
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Makes every generated row an IRListBoxItem, which the as-casts on ContainerFromItem
            // rely on.
            return new IRListBoxItem();
        }
        protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
            base.OnSelectionChanged(e);
            IRListBoxItem container = null;
            if(this.SelectedItem != null) {
                container = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as IRListBoxItem;
                // No container yet while the generator is still working or the control is not
                // loaded, so the lookup is deferred until containers exist.
                if(container == null && !(this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated && IsLoaded)) {
                    // A second selection while a handler is already pending clears the saved
                    // choice, so that handler will only refresh the container.
                    if(!statusChangedAssigned) {
                        statusChangedCenterItem = !UserSelectionInvoked;
                        this.ItemContainerGenerator.StatusChanged += new EventHandler(ehStatusChanged);
                        statusChangedAssigned = true;
                    }
                    else
                        statusChangedCenterItem = null;
                }
                else
                    statusChangedCenterItem = null;
            }
            SelectedItemContainer = container;
            // Scrolls right away as well; a mouse-driven selection is kept in view without
            // centering.
            EnsureSelectedItemIsVisible(!UserSelectionInvoked);
        }
        void ehStatusChanged(object sender, EventArgs e) {
            if(this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
                // Unsubscribing first makes the handler run once per deferral; an equal delegate
                // for the same method and instance removes the earlier one.
                this.ItemContainerGenerator.StatusChanged -= new EventHandler(ehStatusChanged);
                SelectedItemContainer = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as IRListBoxItem;
                statusChangedAssigned = false;
                if(statusChangedCenterItem.HasValue)
                    EnsureSelectedItemIsVisible(statusChangedCenterItem.Value);
                statusChangedCenterItem = null;
            }
        }
        /// <summary>
        /// Works in item units: SelectedIndex is compared directly with VerticalOffset and
        /// ViewportHeight and passed to ScrollToVerticalOffset, which matches a viewer that scrolls
        /// by item.
        /// </summary>
        void ScrollSelectedItemIntoView(bool centerItem) {
            ListBox listBox = this;
            if(listBox == null || listBox.SelectedIndex < 0)
                return;
            ScrollViewer viewer = GetScrollViewer();
            if(viewer != null) {
                double height = viewer.ViewportHeight;
                // A zero viewport means layout has not run yet, so the scroll is retried at Render
                // priority, again and again until the viewport has a height.
                if(height == 0) {
                    Action action = () => {
                        ScrollSelectedItemIntoView(centerItem);
                    };
                    viewer.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, action);
                    return;
                }
                int? index = null;
                if(centerItem) {
                    // Places the selection near mid-viewport: index 20 with height 8 gives 20 - 4
                    // + 1 = 17 as the top offset, clamped to 0..Items.Count.
                    index = Math.Min(listBox.Items.Count, Math.Max(0, (int)(listBox.SelectedIndex - height/2 + 1)));
                } else if(listBox.SelectedIndex < viewer.VerticalOffset) {
                    // A selection above the visible range becomes the top row; index 3 with offset
                    // 5 scrolls to 3.
                    index = listBox.SelectedIndex;
                } else if(listBox.SelectedIndex >= viewer.VerticalOffset + viewer.ViewportHeight) {
                    // A selection below the range becomes the bottom row: index 15, offset 5 and
                    // viewport 8 give 15 >= 13, so the offset becomes 15 - 8 + 1 = 8 and rows 8 to
                    // 15 show. A selection already in view leaves index null and nothing scrolls.
                    index = Math.Min(listBox.Items.Count, Math.Max(0, (int)(listBox.SelectedIndex - viewer.ViewportHeight + 1)));
                }

                if(index.HasValue)
                    viewer.ScrollToVerticalOffset(index.Value);
                return;
            }
            // Fallback when the template has no scroll viewer under that name.
            listBox.ScrollIntoView(listBox.SelectedItem);
        }

        ScrollViewer GetScrollViewer() {
            return Template.FindName("PART_IRListBoxScrollViewer", this) as ScrollViewer;
        }
        /// <summary>
        /// Climbs parents until one is a UIElement of the given type, returning null at the top. A
        /// Run is not a Visual, so its logical Parent is used instead of
        /// VisualTreeHelper.GetParent.
        /// </summary>
        static UIElement FindElement(DependencyObject element, Type type) {
            DependencyObject parent = null;
            if(element is System.Windows.Documents.Run)
                parent = ((System.Windows.Documents.Run)element).Parent;
            else
                parent = System.Windows.Media.VisualTreeHelper.GetParent(element);
            if(parent == null)
                return null;
            UIElement parentElement = parent as UIElement;
            if(parentElement != null && type.IsAssignableFrom(parent.GetType()))
                return parentElement;
            return FindElement(parent, type);
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            UserSelectionInvoked = false;
            base.OnMouseLeave(e);
        }
        protected override void OnMouseUp(MouseButtonEventArgs e) {
            UserSelectionInvoked = false;
            base.OnMouseUp(e);
        }


        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            // Runs before the base class selects the clicked item, so the flag is already set when
            // OnSelectionChanged fires; clicking an already selected item leaves it as it was.
            IRListBoxItem listBoxItem = FindElement(Mouse.DirectlyOver as DependencyObject, typeof(IRListBoxItem)) as IRListBoxItem;
            if(listBoxItem != null && !listBoxItem.IsSelected)
                UserSelectionInvoked = true;
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Scrolls three lines per wheel event whatever the size of Delta, with zero counted as
        /// upward, and marks the event handled.
        /// </summary>
        public void PreprocessMouseWheel(MouseWheelEventArgs e) {
            ScrollViewer scrollViewer = GetScrollViewer();
            if(scrollViewer != null && e != null) {
                if(e.Delta < 0) {
                    scrollViewer.LineDown();
                    scrollViewer.LineDown();
                    scrollViewer.LineDown();
                }
                else {
                    scrollViewer.LineUp();
                    scrollViewer.LineUp();
                    scrollViewer.LineUp();
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Re-reads the container for the current selection; the result is null when it has not
        /// been generated.
        /// </summary>
        public void ValidateSelectedItemContainer() {
            SelectedItemContainer = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as IRListBoxItem;
        }
        public void EnsureSelectedItemIsVisible(bool centerItem) {
            if(this.SelectedItem != null){
                ScrollSelectedItemIntoView(centerItem);
            }
        }

        /// <summary>
        /// Returns null at the list's end, when the container does not belong to this list, or when
        /// the neighbour's container is not generated; GetPrevious does the same at the start.
        /// </summary>
        IRListBoxItem GetNext(IRListBoxItem item) {
            int pos = this.ItemContainerGenerator.IndexFromContainer(item);
            if(pos < 0 || pos + 1 >= this.Items.Count)
                return null;
            return this.ItemContainerGenerator.ContainerFromIndex(pos + 1) as IRListBoxItem;
        }
        IRListBoxItem GetPrevious(IRListBoxItem item) {
            int pos = this.ItemContainerGenerator.IndexFromContainer(item);
            if(pos < 0 || pos - 1 < 0)
                return null;
            return this.ItemContainerGenerator.ContainerFromIndex(pos - 1) as IRListBoxItem;
        }
        /// <summary>
        /// Resets the TopIsVisible and BottomIsVisible flags of an item and its neighbours after
        /// its IsContentWrapped changes. An unwrapped item clears both of its flags and hands the
        /// shared edge to wrapped neighbours. A wrapped item shows its bottom when a next item
        /// exists and its top only below an unwrapped neighbour; between two wrapped items, the
        /// upper item's bottom flag is the one set.
        /// </summary>
        internal void ItemIsWrappedChanged(IRListBoxItem item) {
            if(this.Items == null)
                return;
            IRListBoxItem next = GetNext(item);
            IRListBoxItem previous = GetPrevious(item);
            if(!item.IsContentWrapped) {
                item.BottomIsVisible = false;
                item.TopIsVisible = false;
                if(next != null && next.IsContentWrapped)
                    next.TopIsVisible = true;
                if(previous != null && previous.IsContentWrapped)
                    previous.BottomIsVisible = true;
            }
            else {
                item.BottomIsVisible = next != null;
                if(previous != null && !previous.IsContentWrapped)
                    item.TopIsVisible = true;
                else if(previous != null && previous.IsContentWrapped) {
                    item.TopIsVisible = false;
                    previous.BottomIsVisible = true;
                }
                if(next != null && next.IsContentWrapped)
                    next.TopIsVisible = false;
            }
        }
        #endregion
    }
}
