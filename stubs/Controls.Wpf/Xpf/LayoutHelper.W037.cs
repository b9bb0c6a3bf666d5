// Stand-in for the control suite's layout helper (DevExpress.Xpf.Core.Native.LayoutHelper): the root of an element's tree.
using System.Windows;

namespace DevExpress.Xpf.Core.Native {
    public static partial class LayoutHelper {
        // The topmost ancestor of the element (through the visual tree, else the logical one); the element when it has none.
        public static DependencyObject GetRoot(DependencyObject element) {
            DependencyObject root = element;
            for(DependencyObject parent = element == null ? null : GetParent(element); parent != null; parent = GetParent(parent))
                root = parent;
            return root;
        }
    }
}
