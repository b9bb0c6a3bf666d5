/*
 * UI element contract that exposes a scope element and a collection of child elements.
 */
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
    public interface IUIElement {
        IUIElement Scope { get; }
        UIChildren Children { get; }
    }
}
