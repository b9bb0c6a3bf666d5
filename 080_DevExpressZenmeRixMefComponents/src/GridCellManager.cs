/*
 * Keeps a WPF Grid as a single line of cells, with one child per row or per column. Adding appends
 * a row or column definition and puts the element at the new last index, in cell 0 of the other
 * axis. Removing deletes the definition at the element's own index and moves every child with a
 * higher index down by one, so the indexes stay contiguous. All layout lives in the grid, so
 * separate managers over one grid see the same state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Orientation = System.Windows.Controls.Orientation;

namespace DevExpress.ZenmeRix.MefComponents {
    public class GridCellManager {
        Grid _Grid;
        public GridCellManager(Grid grid) {
            if (grid == null)
                throw new ArgumentNullException("grid");
            _Grid = grid;
        }
        /// <summary>
        /// With two rows already present, a third is added and the element goes to row 2, column 0.
        /// </summary>
        private void AddGridRow(Grid grid, FrameworkElement childVisual) {
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetColumn(childVisual, 0);
            Grid.SetRow(childVisual, grid.RowDefinitions.Count - 1);
        }
        private void AddGridColumn(Grid grid, FrameworkElement childVisual) {
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetRow(childVisual, 0);
            Grid.SetColumn(childVisual, grid.ColumnDefinitions.Count - 1);
        }
        /// <summary>
        /// The index is read from the element's own attached Row value, so this works only for an
        /// element that AddRow placed.
        /// </summary>
        private void RemoveGridRow(Grid grid, FrameworkElement childVisual) {
            int rowIndex = Grid.GetRow(childVisual);
            grid.RowDefinitions.RemoveAt(rowIndex);
            UpdateRowIndexOnRemove(grid, rowIndex);
        }
        private void RemoveGridColumn(Grid grid, FrameworkElement childVisual) {
            int columnIndex = Grid.GetColumn(childVisual);
            grid.ColumnDefinitions.RemoveAt(columnIndex);
            UpdateColumnIndexOnRemove(grid, columnIndex);
        }
        /// <summary>
        /// With children in rows 0, 1 and 2, removing row 1 leaves two definitions, and the child
        /// in row 2 moves to row 1.
        /// </summary>
        private void UpdateRowIndexOnRemove(Grid grid, int removeIndex) {
            UpdateIndexOnRemove(grid, removeIndex,
                element => Grid.GetRow(element),
                (element, index) => {
                    Grid.SetRow(element, index);
                });
        }
        private void UpdateColumnIndexOnRemove(Grid grid, int removeIndex) {
            UpdateIndexOnRemove(grid, removeIndex,
                element => Grid.GetColumn(element),
                (element, index) => {
                    Grid.SetColumn(element, index);
                });
        }
        private delegate int GetIndexHandler(UIElement element);
        private delegate void SetIndexHandler(UIElement element, int index);
        /// <summary>
        /// The element being removed keeps its index, because its index equals removeIndex and so
        /// does not count as higher. A grid with no children returns at once.
        /// </summary>
        private void UpdateIndexOnRemove(Grid grid, int removeIndex, GetIndexHandler getIndex, SetIndexHandler setIndex) {
            UIElementCollection children = grid.Children;
            if (children == null || children.Count == 0)
                return;
            List<UIElement> needUpdatePositionElements = new List<UIElement>();
            foreach (UIElement element in children) {
                if (getIndex(element) > removeIndex)
                    needUpdatePositionElements.Add(element);
            }
            foreach (UIElement element in needUpdatePositionElements) {
                setIndex(element, getIndex(element) - 1);
            }
        }
        /// <summary>
        /// A null element is ignored. Otherwise the row is added and the element placed before it
        /// joins the grid's children.
        /// </summary>
        public void AddRow(FrameworkElement element) {
            if (element == null)
                return;
            Grid grid = Grid;
            AddGridRow(grid, element);
            grid.Children.Add(element);
        }
        /// <summary>
        /// The definition is removed and the other children re-indexed before the element leaves
        /// Children.
        /// </summary>
        public void RemoveRow(FrameworkElement element) {
            if (element == null)
                return;
            Grid grid = Grid;
            RemoveGridRow(grid, element);
            grid.Children.Remove(element);
        }
        public void AddColumn(FrameworkElement element) {
            if (element == null)
                return;
            Grid grid = Grid;
            AddGridColumn(grid, element);
            grid.Children.Add(element);
        }
        public void RemoveColumn(FrameworkElement element) {
            if (element == null)
                return;
            Grid grid = Grid;
            RemoveGridColumn(grid, element);
            grid.Children.Remove(element);
        }
        /// <summary>
        /// Horizontal stacks elements as rows one below another, and any other orientation stacks
        /// them as columns side by side.
        /// </summary>
        public void AddElement(FrameworkElement element, Orientation orientation) {
            if (orientation == Orientation.Horizontal) {
                AddRow(element);
                return;
            }
            AddColumn(element);
        }
        public void RemoveElement(FrameworkElement element, Orientation orientation) {
            if (orientation == Orientation.Horizontal) {
                RemoveRow(element);
                return;
            }
            RemoveColumn(element);
        }
        public Grid Grid {
            get { return _Grid; }
        }
    }
}
