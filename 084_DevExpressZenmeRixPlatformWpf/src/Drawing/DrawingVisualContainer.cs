/*
 * Hosts DrawingVisual objects on a Canvas by keeping them in its own VisualCollection and
 * reporting that collection through the visual-child overrides, so WPF renders and hit-tests them
 * even though they never enter Canvas.Children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class DrawingVisualContainer : Canvas
    {
        VisualCollection _Children;

        public DrawingVisualContainer()
        {
            _Children = new VisualCollection(this);
        }

        /// <summary>
        /// Indices are checked against the collection that owns the added visuals.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _Children.Count)
                throw new System.ArgumentOutOfRangeException();

            return _Children[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _Children.Count; }
        }

        public void Add(DrawingVisual visual)
        {
            _Children.Add(visual);
        }

        public void Remove(DrawingVisual visual)
        {
            _Children.Remove(visual);
        }
    }

}
