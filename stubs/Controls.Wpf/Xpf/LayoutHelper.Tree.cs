// Stand-in for the control suite's layout helper (DevExpress.Xpf.Core.Native.LayoutHelper): the root of an element's tree,
// and a descendant that a test picks.
using System;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core.Native {
    public static partial class LayoutHelper {
        // The topmost ancestor of the element (through the visual tree, else the logical one); the element when it has none.
        public static DependencyObject GetRoot(DependencyObject element) {
            DependencyObject root = element;
            for(DependencyObject parent = element == null ? null : GetParent(element); parent != null; parent = GetParent(parent))
                root = parent;
            return root;
        }

        // The first descendant of the element, in the visual tree, breadth first, that the predicate accepts; null when none.
        public static FrameworkElement FindChild(DependencyObject parent, Func<FrameworkElement, bool> predicate) {
            if(parent == null || predicate == null)
                return null;
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(parent);
            while(queue.Count > 0) {
                DependencyObject current = queue.Dequeue();
                int count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for(int i = 0; i < count; i++) {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if(child is FrameworkElement element && predicate(element))
                        return element;
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
