/*
 * A WPF element that holds drawing visuals and exposes them to layout and rendering through its
 * visual-children overrides.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.MefComponents {
	public class DrawingVisualHost : FrameworkElement {
		VisualCollection _Children;
		public DrawingVisualHost() {
			// Passing this element as the parent makes the collection attach each added visual as
			// a child of this element.
			_Children = new VisualCollection(this);
		}
		protected override Visual GetVisualChild(int index) {
			if (index < 0 || index >= _Children.Count) {
				throw new ArgumentOutOfRangeException();
			}
			return _Children[index];
		}
		protected override int VisualChildrenCount { get { return _Children.Count; } }
		public void Add(DrawingVisual visual) {
			if (visual == null) {
				throw new ArgumentNullException("visual");
			}
			_Children.Add(visual);
		}
		public void Remove(DrawingVisual visual) {
			if (visual == null) {
				throw new ArgumentNullException("visual");
			}
			_Children.Remove(visual);
		}
	}
}
