/*
 * UI service contract that activates or deactivates a view and sets its active layout element.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface IUIInteractionService : IUIService {
		void Activate(IView view);
		void Deactivate(IView view);
		void SetActiveItem(IView view, ILayoutElement element);
	}
}
