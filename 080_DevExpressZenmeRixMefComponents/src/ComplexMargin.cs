/*
 * Acts as an editor margin that stacks a list of parts inside one WPF container, with each part in
 * its own Grid row or column. The container is built lazily on the first read of VisualElement,
 * which creates a visual for every part already in the list at that part's stored Size. AddPart
 * appends to the list, adds the part's visual to the container if the container exists, and
 * registers the part with CodeRush.Margins for the view's ZenmeRix text view. Dispose unregisters
 * the parts, empties the list and drops the container, and the disposing flag stops VisualElement
 * from rebuilding it afterwards.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Margins;

using Microsoft.VisualStudio.Text.Editor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.MefComponents {
    public class ComplexMargin : IWpfTextViewMargin, IDisposable {
        private string _Name;
        private bool _IsEnabled;
        private bool disposing;
        private IWpfTextViewHost _Host;
        private MarginOrientation _Orientation;
        private FrameworkElement _Visual;
        /// <summary>
        /// The parts are kept in insertion order, and that order gives their cell order when the
        /// container is built all at once.
        /// </summary>
        private List<ComplexMarginPart> _Parts;
        #region .ctor
        public ComplexMargin(IWpfTextViewHost host, string name, MarginOrientation orientation) {
            _Host = host;
            _Name = name;
            _Orientation = orientation;
            _Parts = new List<ComplexMarginPart>();
        }
        #endregion
        private void CalcVisuals() {
            _Visual = CreateVisual(_Parts, _Orientation);
        }
        private double GetMarginSize() {
            return MarginUtils.GetSize(_Visual, _Orientation);
        }
        System.Windows.Controls.Orientation GetWpfOrientation() {
            return MarginUtils.GetWpfOrientation(Orientation);
        }
        /// <summary>
        /// A new manager per call is enough because the row and column layout is held entirely by
        /// the grid itself.
        /// </summary>
        private void AddVisualToGrid(Grid grid, FrameworkElement element) {
            GridCellManager manager = new GridCellManager(grid);
            manager.AddElement(element, GetWpfOrientation());
        }
        private void RemoveVisualFromGrid(Grid grid, FrameworkElement element) {
            GridCellManager manager = new GridCellManager(grid);
            manager.RemoveElement(element, GetWpfOrientation());
        }
        /// <summary>
        /// Before the container is built, _Visual is null and AddMarginPart ignores it; the part
        /// then gets a new visual with the others on the first VisualElement read.
        /// </summary>
        private void AddVisual(ComplexMarginPart part, double size) {
            FrameworkElement visual = CreateVisual(part, Orientation, size);
            if (visual != null)
                AddMarginPart(_Visual, visual);
        }
        /// <summary>
        /// This uses the visual the part kept from its last CreateVisual call, which is the one
        /// placed in the grid.
        /// </summary>
        private void RemoveVisual(ComplexMarginPart part) {
            FrameworkElement visual = part.Visual;
            if (visual != null)
                RemoveMarginPart(_Visual, visual);
        }
        /// <summary>
        /// AddMarginPart and RemoveMarginPart act only on a Grid, so a container of another type
        /// gets no children unless those two methods are overridden as well.
        /// </summary>
        protected virtual FrameworkElement CreateVisualContainer(MarginOrientation orientation) {
            return new Grid() {
                Background = Brushes.Transparent,
                ClipToBounds = true
            };
        }
        /// <summary>
        /// Returns null for a null part list or a null container; parts whose CreateVisual gives
        /// null are left out of the grid.
        /// </summary>
        protected virtual FrameworkElement CreateVisual(IEnumerable<ComplexMarginPart> parts, MarginOrientation orientation) {
            if (parts == null)
                return null;
            FrameworkElement visual = CreateVisualContainer(orientation);
            if (visual == null)
                return null;
            foreach (ComplexMarginPart part in parts) {
                FrameworkElement childVisual = CreateVisual(part, orientation, part.Size);
                if (childVisual != null)
                    AddMarginPart(visual, childVisual);
            }
            return visual;
        }
        protected virtual FrameworkElement CreateVisual(ComplexMarginPart part, MarginOrientation orientation, double size) {
            if (part == null)
                return null;
            return part.CreateVisual(this, orientation, size);
        }
        protected virtual void AddMarginPart(FrameworkElement container, FrameworkElement childVisual) {
            Grid grid = container as Grid;
            if (grid != null)
                AddVisualToGrid(grid, childVisual);
        }
        protected virtual void RemoveMarginPart(FrameworkElement container, FrameworkElement childVisual) {
            Grid grid = container as Grid;
            if (grid != null)
                RemoveVisualFromGrid(grid, childVisual);
        }
        #region IWpfTextViewMargin Members
        /// <summary>
        /// Each part is unregistered before the list is cleared, and clearing _Visual together with
        /// the disposing flag keeps VisualElement returning null from then on.
        /// </summary>
        public void Dispose() {
            disposing = true;
            if (_Parts != null) {
                foreach (ComplexMarginPart part in _Parts)
                    DevExpress.CodeRush.Core.CodeRush.Margins.UnregisterMargin(part);
                _Parts.Clear();
            }
            _Visual = null;
        }
        /// <summary>
        /// The margin answers only for its own name and returns null for any other, including the
        /// names of its parts.
        /// </summary>
        public ITextViewMargin GetTextViewMargin(string marginName) {
            if (marginName == Name)
                return this;
            return null;
        }
        #endregion
        /// <summary>
        /// A null part is ignored. Otherwise the part is listed, its visual is added, and it is
        /// registered with the view's ZenmeRix text view, in that order.
        /// </summary>
        public void AddPart(ComplexMarginPart part, double size) {
            if (part == null)
                return;
            _Parts.Add(part);
            AddVisual(part, size);
            TextView textView = TextViewServices.GetZenmeRixTextView(_Host.TextView);
            DevExpress.CodeRush.Core.CodeRush.Margins.RegisterMargin(textView, part);
        }
        public void RemovePart(ComplexMarginPart part) {
            if (part == null)
                return;
            _Parts.Remove(part);
            RemoveVisual(part);
            DevExpress.CodeRush.Core.CodeRush.Margins.UnregisterMargin(part);
        }
        /// <summary>
        /// The index follows insertion order; an index outside 0 to PartCount - 1 makes the list
        /// indexer throw.
        /// </summary>
        public ComplexMarginPart GetPart(int index) {
            return _Parts[index];
        }
        public string Name {
            get { return _Name; }
        }
        /// <summary>
        /// The container is built on first read, but never after Dispose.
        /// </summary>
        public FrameworkElement VisualElement {
            get {
                if (_Visual == null && !disposing)
                    CalcVisuals();
                return _Visual;
            }
        }
        public IWpfTextViewHost Host {
            get { return _Host; }
        }
        /// <summary>
        /// The size is recomputed from the current container on every read, so it follows parts
        /// added later.
        /// </summary>
        public double MarginSize {
            get { return GetMarginSize(); }
        }
        public bool Enabled {
            get { return _IsEnabled; }
        }
        public MarginOrientation Orientation {
            get { return _Orientation; }
        }
        public int PartCount {
            get { return _Parts.Count; }
        }
    }
}
