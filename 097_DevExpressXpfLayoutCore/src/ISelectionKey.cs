/*
 * Selection key contract that identifies a selected item together with its element key and view
 * key.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface ISelectionKey {
		object Item { get; }
		object ElementKey { get; }
		object ViewKey { get; }
    }
}
