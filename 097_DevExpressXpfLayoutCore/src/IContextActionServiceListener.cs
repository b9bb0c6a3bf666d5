/*
 * Listener contract that receives execute and can-execute requests for a context action on an
 * element, returning a bool from each.
 */
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
	public interface IContextActionServiceListener : IUIServiceListener {
		bool OnExecute(ILayoutElement element, ContextAction action);
		bool OnCanExecute(ILayoutElement element, ContextAction action);
	}
}
