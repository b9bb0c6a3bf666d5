// Stand-in for DevExpress.Xpf.Grid (TreeListControl, TreeListView, nodes, row and cell data, keyboard
// navigation) of the maker's WPF suite (not served by any registry). The tree list is a WPF ListBox
// over its ItemsSource: each item is one root node whose row handle is its index; keyboard
// navigation moves the selection along those rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Utils;

namespace DevExpress.Utils {
    // The three-state flag of the maker's suites (DevExpress.Utils), used here by TreeListNode.
    public enum DefaultBoolean { True, False, Default }
}
namespace DevExpress.Xpf.Grid {
    // A grid control refuses to be measured with an infinite height (it would create every row),
    // unless AllowInfiniteGridSize is set.
    public abstract class DataControlBase : ListBox {
        public static bool AllowInfiniteGridSize { get; set; }
        protected override Size MeasureOverride(Size constraint) {
            if(double.IsInfinity(constraint.Height) && !AllowInfiniteGridSize)
                throw new InvalidOperationException("The grid control cannot be measured with an infinite height.");
            return base.MeasureOverride(constraint);
        }
    }
    public class TreeListControl : DataControlBase {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(TreeListView), typeof(TreeListControl), new PropertyMetadata(null, (d, e) => {
                if(e.OldValue is TreeListView oldView) oldView.DataControl = null;
                if(e.NewValue is TreeListView newView) newView.DataControl = (TreeListControl)d;
            }));
        public TreeListControl() {
            View = new TreeListView();
        }
        public TreeListView View {
            get { return (TreeListView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }
        public void SelectItem(TreeListNode node) {
            SelectedItem = node?.Content;
        }
    }
    public abstract class DataViewBase : DependencyObject {
    }
    public class TreeListView : DataViewBase {
        readonly Dictionary<object, TreeListNode> nodes = new Dictionary<object, TreeListNode>();
        internal TreeListControl DataControl { get; set; }
        // Scrolls the tree list so that the row of the item shows.
        public void ScrollIntoView(object row) {
            DataControl?.ScrollIntoView(row);
        }
        // One node per row, in row order; a node keeps its settings while its item stays in the list.
        public IList<TreeListNode> Nodes {
            get {
                var result = new List<TreeListNode>();
                if(DataControl == null)
                    return result;
                for(int i = 0; i < DataControl.Items.Count; i++) {
                    object item = DataControl.Items[i];
                    if(item == null || !nodes.TryGetValue(item, out TreeListNode node))
                        node = new TreeListNode(item);
                    if(item != null)
                        nodes[item] = node;
                    node.RowHandle = i;
                    result.Add(node);
                }
                return result;
            }
        }
        public TreeListNode GetNodeByRowHandle(int rowHandle) {
            IList<TreeListNode> all = Nodes;
            return rowHandle >= 0 && rowHandle < all.Count ? all[rowHandle] : null;
        }
    }
    public class TreeListNode {
        public TreeListNode(object content) { Content = content; }
        public object Content { get; }
        public int RowHandle { get; internal set; }
        public DefaultBoolean IsExpandButtonVisible { get; set; } = DefaultBoolean.Default;
    }
    public class EditGridCellData {
        public Native.RowData RowData { get; set; }
        public object Value { get; set; }
    }
}
namespace DevExpress.Xpf.Grid.Native {
    public class RowHandle {
        public RowHandle(int value) { Value = value; }
        public int Value { get; }
    }
    public class RowData {
        public object Row { get; set; }
        public DataViewBase View { get; set; }
        public RowHandle RowHandle { get; set; }
    }
    public class TreeListRowData : RowData {
    }
}
namespace DevExpress.Xpf.Grid.TreeList {
    // Moves the selected row of the view's control: one row up or down, a page, or to either end.
    // The rows are flat, so Left and Right have no parent or child row to go to.
    public class TreeListViewCellNavigation {
        readonly TreeListView view;
        public TreeListViewCellNavigation(TreeListView view) { this.view = view; }
        public int PageSize { get; set; } = 10;

        void MoveTo(Func<int, int, int> target) {
            TreeListControl control = view.DataControl;
            int count = control?.Items.Count ?? 0;
            if(count == 0)
                return;
            int index = Math.Max(0, Math.Min(count - 1, target(control.SelectedIndex, count)));
            control.SelectedIndex = index;
            control.ScrollIntoView(control.Items[index]);
        }
        public void OnUp(bool isCtrlPressed) { MoveTo((i, n) => i < 0 ? 0 : i - 1); }
        public void OnDown() { MoveTo((i, n) => i + 1); }
        public void OnPageUp() { MoveTo((i, n) => (i < 0 ? 0 : i) - PageSize); }
        public void OnPageDown() { MoveTo((i, n) => (i < 0 ? 0 : i) + PageSize); }
        public void OnHome(KeyEventArgs e) { MoveTo((i, n) => 0); }
        public void OnEnd(KeyEventArgs e) { MoveTo((i, n) => n - 1); }
        public void OnLeft(bool isCtrlPressed) { }
        public void OnRight(bool isCtrlPressed) { }
    }
}
