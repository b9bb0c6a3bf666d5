/*
 * Per-element behavior contract stating whether the element may be dragged, checked per operation
 * type, and whether it may be selected.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface ILayoutElementBehavior {
		bool AllowDragging { get; }
		bool CanDrag(OperationType operation);
		bool CanSelect();
	}
}
