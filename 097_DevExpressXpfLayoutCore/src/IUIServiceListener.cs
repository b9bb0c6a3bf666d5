/*
 * Listener contract that carries a settable service provider and a key object.
 */
namespace DevExpress.Xpf.Layout.Core {
	public interface IUIServiceListener {
		IUIServiceProvider ServiceProvider { get; set; }
		object Key { get; }
	}
}
