/*
 * UI service contract that checks and runs a context action on one layout element within a view,
 * returning a bool from each call.
 */
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
    public interface IContextActionService : IUIService  {
		bool Execute(IView view, ILayoutElement element, ContextAction action);
		bool CanExecute(IView view, ILayoutElement element, ContextAction action);
	}
}
