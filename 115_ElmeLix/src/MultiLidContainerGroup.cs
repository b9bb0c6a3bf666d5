/*
 * Collects containers in the order added and exposes them as a typed array. Close hands off to the
 * engine's CloseMultiLidContainerGroup and does nothing when the group was built without an
 * engine.
 */
using DevExpress.CodeRush.Core;
using System.Collections;

namespace ElmeLix {
	public class MultiLidContainerGroup : IMultiLidContainerGroup {
		MultiDocumentLidEnginePlugIn _Engine;
		ArrayList _Containers;

		public MultiLidContainerGroup(MultiDocumentLidEnginePlugIn engine) {
			_Engine = engine;
			_Containers = new ArrayList();
		}
		public void Add(IMultiDocumentLinkedIdentifierContainter container) {
			_Containers.Add(container);
		}
		public void Close() {
			if (_Engine == null)
				return;
			_Engine.CloseMultiLidContainerGroup();
		}
		/// <summary>
		/// Builds a new array on each read, so changing it leaves the group's own list unchanged.
		/// </summary>
		public IMultiDocumentLinkedIdentifierContainter[] Containers {
			get { 
				return (IMultiDocumentLinkedIdentifierContainter[]) (_Containers.ToArray(typeof(IMultiDocumentLinkedIdentifierContainter)));
			}
		}
	}
}
