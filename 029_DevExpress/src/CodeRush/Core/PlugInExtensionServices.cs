/*
 * Host service that owns the extension registry and handles registration. Extensions call Register
 * and Unregister from their own lifecycle. Package loading is bracketed by BeginLoad and EndLoad,
 * and unregistrations that arrive during a load are queued until the outermost EndLoad.
 * RegisterProxy lets placeholders claim names ahead of time, and Register later hands the real
 * extension to the matching proxy. Category indexers convert proxies and return only real
 * extensions, while the Find overloads search the raw collections.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public sealed class PlugInExtensionServices : Service {
		PlugInExtensionRegistry _Registry;
		Int32 _LoadCount;
		List<PlugInExtension> _ExtensionsToUnRegister;
		
		internal PlugInExtensionServices() {
			_ExtensionsToUnRegister = new List<PlugInExtension>();
		}
		protected internal override void FinalizeService(FinalizeCause cause) {
			// Clearing the registry first detaches every extension from its collection; the
			// registry and load count then start fresh on next use.
			if (_Registry != null)
				_Registry.Clear();
			_Registry = null;
			_LoadCount = 0;
		}
		protected internal override string Name {
			get { return "PlugInExtensions"; }
		}
		PlugInExtensionRegistry Registry {
			get {
				if (_Registry == null)
					_Registry = new PlugInExtensionRegistry();
				return _Registry;
			}
		}
		internal Boolean IsLoading {
			get { return _LoadCount > 0; }
		}
		void UnregisterExtension(PlugInExtension extension) {
			if (extension == null)
				return;
			// Removes the extension from the collection of its current category, which Registry
			// creates if it is missing.
			Registry[extension.ExtensionCategory].Remove(extension);
		}
		private PlugInExtension[] GetRealExtensions(PlugInExtensionCollection collection) {
			if (collection == null) return new PlugInExtension[]{};
			PlugInExtension[] extensions = collection.ToArray();
			if (extensions == null || extensions.Length == 0) return new PlugInExtension[]{};

			List<PlugInExtension> realExtensions = new List<PlugInExtension>();

			foreach(PlugInExtension extension in extensions)
			{
				// Proxies still present after ConvertProxiesToReferences are logged to the disk
				// log and the error log and left out of the result, so callers receive only loaded
				// extensions.
				if (extension.IsProxy())
				{
					DiskLogManager.SendLine("ExtensionProxy", "Extension is proxy '{0}'", extension.Name);
					DiskLogManager.Flush("ExtensionProxy");
					LogBase<Diagnostics.Core.Log>.SendError("Extension is proxy '{0}'", extension.Name);
				}
				else 
					realExtensions.Add(extension);
			}
			return realExtensions.ToArray();
		}
		#region Unloader API
		internal void BeginLoad() {
			// Nesting counter: each BeginLoad needs one matching EndLoad.
			_LoadCount++;
		}
		internal void EndLoad() {
			_LoadCount--;
			// Only the outermost EndLoad flushes queued unregistrations, and extra calls clamp the
			// counter at zero. For example, Begin, Begin, End leaves 1 with nothing flushed; the
			// next End reaches 0 and flushes.
			if (_LoadCount <= 0) {
				_LoadCount = 0;
				UnregisterExtensions();
			}
		}
		#endregion

		#region Register
		internal void Register(PlugInExtension extension) {
			if (extension == null) throw new ArgumentNullException("extension");
			PlugInExtensionCollection col = Registry[extension.ExtensionCategory];
			PlugInExtension existing = col.FindFirst(extension._Name);
			// Three cases by name within the category. A new name is added and announced to the
			// loader engine. A proxy with that name receives the real extension while the proxy
			// stays in the collection. A real duplicate only produces a warning and is not added.
			if (existing == null) {
				col.Add(extension);
				CodeRush.LoaderEngine.RegisterPlugInExtension(extension);
			}
			else if (existing.IsProxy()) {
				((PlugInExtensionProxy)existing).SetRealExtension(extension);
			}
			else {
				LogBase<Diagnostics.Core.Log>.SendWarning("PlugInExtension \"{0}\" already registered.", extension.FullName);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterProxy(string extensionName, string extensionCategory, string displayName, string description, PropertyStore properties) {
			PlugInExtensionCollection col = Registry[extensionCategory];
			// A name that is already taken is logged with a stack trace, and no proxy is created.
			if (col.Contains(extensionName)) 
				LogBase<Diagnostics.Core.Log>.SendErrorWithStackTrace(
					"PlugInExtensionServices.RegisterProxy(): A plug-in extension is already registered with the name, '{0}'.", extensionName);
			else {
				PlugInExtensionProxy proxy = new PlugInExtensionProxy(extensionName, extensionCategory, displayName, description);
				// The proxy keeps the caller's store instance, which SetRealExtension later passes
				// on to the real extension.
				proxy.SetProperties(properties);
				col.Add(proxy);
			}
		}
		#endregion
		#region Unregister
		internal void Unregister(PlugInExtension extension) {
			if (extension == null)
				throw new ArgumentNullException("extension");
			// While loading, removal is deferred so collections are not changed in the middle of a
			// load.
			if (IsLoading == true) 
				_ExtensionsToUnRegister.Add(extension);
			else
				UnregisterExtension(extension);
		}
		internal void UnregisterExtensions() {
			if (_ExtensionsToUnRegister == null || _ExtensionsToUnRegister.Count == 0) 
				return;
			try {
				foreach (PlugInExtension extension in _ExtensionsToUnRegister) 
					UnregisterExtension(extension);
			}
			finally {
				// The queue is emptied even if one removal throws, which drops the remaining
				// entries.
				_ExtensionsToUnRegister.Clear();
			}
		}
		#endregion Unregister
		public PlugInExtension[] Find(string category, string name, string languageID) {
			PlugInExtensionCollection collection = Registry[category];
			PlugInExtensionCollection found = collection.Find(name);
			found = found.ByLanguage(languageID);
			return found.ToArray();
		}
		public PlugInExtension[] Find(string category, string name) {
			PlugInExtensionCollection collection = Registry[category];
			PlugInExtensionCollection possibleExtensions = collection.Find(name);
			return possibleExtensions.ToArray();
		}
		public PlugInExtension Find(string category, PropertyValue prop) {
			PlugInExtensionCollection collection = Registry[category];
			// Exact value match; the next overload allows substring matching.
			return collection.Find(prop, false);
		}
		public PlugInExtension Find(string category, PropertyValue prop, bool matchPartialValue) {
			PlugInExtensionCollection collection = Registry[category];
			return collection.Find(prop, matchPartialValue);
		}
		public PlugInExtension[] this[string category] {
			get { 
				// Before the host is initialized, every category reads as empty.
				if (!CodeRush.Initialized)
					return new PlugInExtension[]{};

				PlugInExtensionCollection collection = Registry[category];
				// Proxies are converted before filtering so demand-loaded extensions appear in the
				// result.
				collection.ConvertProxiesToReferences();
				return GetRealExtensions(collection);
			}
		}
		public PlugInExtension[] this[string category, string languageID] {
			get { 
				if (!CodeRush.Initialized)
					return new PlugInExtension[]{};

				PlugInExtensionCollection collection = Registry[category];
				collection.ConvertProxiesToReferences();
				// Conversion runs on the whole category before the language filter narrows it.
				collection = collection.ByLanguage(languageID);
				return GetRealExtensions(collection);
			}
		}
	}
}
