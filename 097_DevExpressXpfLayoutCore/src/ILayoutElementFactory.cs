/*
 * Factory contract that builds a layout element tree from a root key and looks up single elements
 * by key.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface ILayoutElementFactory {
		ILayoutElement CreateLayoutHierarchy(object rootKey);
		ILayoutElement GetElement(object key);
	}
}
