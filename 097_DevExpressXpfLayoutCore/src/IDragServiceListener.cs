/*
 * Listener contract for one drag operation type. It is told when dragging enters and leaves, asked
 * whether a point and element allow dragging or dropping, and notified at the initialize, begin,
 * dragging, drop, cancel and complete steps.
 */
using System.Windows;
namespace DevExpress.Xpf.Layout.Core {
	public interface IDragServiceListener : IUIServiceListener {
		OperationType OperationType { get; }
		void OnEnter();
		void OnLeave();
		bool CanDrag(Point point, ILayoutElement element);
		bool CanDrop(Point point, ILayoutElement element);
		void OnInitialize(Point point, ILayoutElement element);
		void OnBegin(Point point, ILayoutElement element);
		void OnDragging(Point point, ILayoutElement element);
		void OnDrop(Point point, ILayoutElement element);
		void OnCancel();
		void OnComplete();
	}
}
