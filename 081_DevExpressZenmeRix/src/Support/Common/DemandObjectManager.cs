using System;
using System.Collections;

namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// A light stand-in object whose full object is made only when it is needed. Name is the key
	/// the manager finds the proxy by.
	/// </summary>
	public interface IDemandObjectProxy {
		string Name { get; }
	}

	/// <summary>
	/// Keeps proxies and the full objects made for them. A full object is held until it is
	/// released, then by a weak reference: it is collected once nothing else holds it, and made
	/// again on the next demand. Proxies are found by name without regard to case.
	/// </summary>
	public abstract class DemandObjectManager {
		readonly Hashtable _Proxies = new Hashtable();
		Hashtable _ProxiesHash = new Hashtable(StringComparer.OrdinalIgnoreCase);

		protected abstract object CreateObjectForProxy(IDemandObjectProxy proxy);

		protected void AddProxy(IDemandObjectProxy proxy) {
			if (proxy == null)
				return;
			lock (this) {
				if (!_Proxies.Contains(proxy))
					_Proxies.Add(proxy, null);
				if (proxy.Name != null)
					_ProxiesHash[proxy.Name] = proxy;
			}
		}
		protected void RemoveProxy(IDemandObjectProxy proxy) {
			if (proxy == null)
				return;
			lock (this) {
				_Proxies.Remove(proxy);
				RebuildProxiesHash();
			}
		}
		/// <summary>
		/// Keys the proxies again by their current names, after a proxy was renamed.
		/// </summary>
		protected void RebuildProxiesHash() {
			lock (this) {
				Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
				foreach (IDemandObjectProxy proxy in _Proxies.Keys)
					if (proxy.Name != null)
						hash[proxy.Name] = proxy;
				_ProxiesHash = hash;
			}
		}

		/// <summary>
		/// The full object of the proxy if it was made and is still alive, else null.
		/// </summary>
		public object GetAliveObject(IDemandObjectProxy proxy) {
			if (proxy == null)
				return null;
			lock (this) {
				object held = _Proxies[proxy];
				WeakReference reference = held as WeakReference;
				return reference == null ? held : reference.Target;
			}
		}
		/// <summary>
		/// The full object of the proxy, made by CreateObjectForProxy when none is alive.
		/// </summary>
		public object GetObject(IDemandObjectProxy proxy) {
			if (proxy == null)
				return null;
			object result = GetAliveObject(proxy);
			if (result != null)
				return result;
			result = CreateObjectForProxy(proxy);
			ReplaceObject(proxy, result);
			return result;
		}
		/// <summary>
		/// Sets the full object of a proxy the manager holds; null drops it.
		/// </summary>
		public void ReplaceObject(IDemandObjectProxy proxy, object value) {
			if (proxy == null)
				return;
			lock (this) {
				if (!_Proxies.Contains(proxy))
					return;
				_Proxies[proxy] = value;
			}
		}
		/// <summary>
		/// Lets the full object go: it stays the proxy's while something else holds it.
		/// </summary>
		public void ReleaseObject(IDemandObjectProxy proxy) {
			if (proxy == null)
				return;
			lock (this) {
				object held = _Proxies[proxy];
				if (held != null && !(held is WeakReference))
					_Proxies[proxy] = new WeakReference(held);
			}
		}

		/// <summary>
		/// The proxies, each with its full object, the weak reference to it once released, or null.
		/// </summary>
		protected Hashtable Proxies { get { return _Proxies; } }
		/// <summary>
		/// The proxies by name.
		/// </summary>
		protected Hashtable ProxiesHash { get { return _ProxiesHash; } }
		protected int ProxiesCount { get { return _Proxies.Count; } }
	}
}
