/*
 * Layout element contract for elements that hold a collection of child layout elements.
 */
namespace DevExpress.Xpf.Layout.Core {
    public interface ILayoutContainer : ILayoutElement {
        LayoutElementCollection Items { get; }
    }
}
