/*
 * Factory contract that builds a drag service state for a given drag service and operation type.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface IDragServiceStateFactory {
		IDragServiceState Create(IDragService service, OperationType operationType);
	}
}
