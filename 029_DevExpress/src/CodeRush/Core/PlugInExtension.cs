/*
 * Base component for plug-in extensions that joins the host's extension registry once designer
 * initialization ends. The component model calls BeginInit and EndInit around property assignment.
 * EndInit passes the calling assembly to InstallExtension, which asks ProductManager for
 * permission, registers with CodeRush.PlugInExtensions, reads the persisted Enabled flag when a
 * parent collection exists, and then runs the InitializeExtension hook. Disposing undoes the
 * registration. Proxy subclasses override the RealExtension members so a lightweight placeholder
 * can be registered before the real extension exists.
 */
using System;
using System.IO;
using System.Drawing.Design;
using System.ComponentModel;
using System.Reflection;

using DevExpress.CodeRush.Diagnostics;

using DevExpress.CodeRush.Core.Design;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Directly and indirectly derives the vast majority of all plug-in extension types.
	/// </summary>
	public class PlugInExtension : Component, ISupportInitialize {
		#region ISupportInitialize Members
		void ISupportInitialize.BeginInit() {
			BeginInit();
		}
		void ISupportInitialize.EndInit() {
			// Captured here, in the interface method itself, so the assembly reported is the one
			// that called EndInit rather than this class's own assembly; ProductManager then
			// judges that assembly before anything is registered.
			Assembly callingAssembly = Assembly.GetCallingAssembly();
			EndInit(callingAssembly);
		}
		#endregion

		private PlugInExtensionCollection _ParentCollection;
		private bool _Register = true;
		private string _Description = string.Empty;
		private bool _Enabled;
		private bool _IsRegistered;
		private PropertyStore _Properties;
		protected string _DisplayName = string.Empty;
		protected internal string _Name = string.Empty;

		/// <summary>
		/// Follows the component model's ShouldSerialize pattern: DisplayName is written out only
		/// when it is set and differs from _Name, because the getter falls back to _Name anyway.
		/// </summary>
		private bool ShouldSerializeDisplayName() {
			return _DisplayName != string.Empty && _DisplayName != null && _DisplayName != _Name;            
		}

		protected PlugInExtension(IContainer container)	{
			container.Add(this);
		}
		protected PlugInExtension() {
		}
		protected override void Dispose(bool disposing) {
			// Unregistration happens only on explicit disposal, but the parent link is dropped
			// after base disposal in either case.
			if (disposing)
				UnregisterExtension();
			base.Dispose (disposing);
			_ParentCollection = null;
		}
		private void RegisterExtension() {
			// Nothing is registered in design mode, when Register has been set false, or before
			// the host is initialized.
			if ((DesignMode == false) && _Register && CodeRush.Initialized) {
				try {
					CodeRush.PlugInExtensions.Register(this);
					_IsRegistered = true;
				}
				catch(Exception ex) {
					// A registration failure is logged rather than rethrown and leaves
					// IsRegistered false; the Enabled flag is still read below.
					LogBase<Diagnostics.Core.Log>.SendException(string.Format("An exception occurred while registering plug-in extension, \"{0}\"", _Name), ex);
				}
				if (_ParentCollection != null) {
					using (DecoupledStorage store = _ParentCollection.GetStorage()) {
						// Enabled is persisted per extension under section _Name, key "Enabled",
						// and defaults to true; with no parent collection, _Enabled keeps its
						// field value, which is false unless it was set.
						_Enabled = store.ReadBoolean(_Name, "Enabled", true);
					}
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UnregisterExtension() {
			// Does nothing unless a registration actually happened outside design mode, so a
			// second call or a call on an unregistered extension is harmless.
			if (DesignMode || !CodeRush.Initialized || !IsRegistered)
				return;
			try {
				CodeRush.PlugInExtensions.Unregister(this);
			}
			catch (Exception e) {
				LogBase<Diagnostics.Core.Log>.SendException(e);
			}
			finally {
				// IsRegistered is cleared even if the host's unregister throws.
				_IsRegistered = false;
			}
		}
		protected virtual void InstallExtension(Assembly callingAssembly) {
			// When the product check fails, the extension is neither registered nor initialized.
			if(!ProductManager.CanLoadExtension(callingAssembly, this, _Name))
			{
				LogBase<Diagnostics.Core.Log>.SendError("{0} extension is not allowed to load.", _Name);
				return;
			}
			// Registration comes first so that InitializeExtension runs with IsRegistered and
			// Enabled already settled.
			RegisterExtension();
			InitializeExtension();
		}
		
		protected virtual void InitializeExtension() {
		}
		protected virtual void BeginInit() {
		}
		protected virtual void EndInit() {
			InstallExtension(null);
			}
		protected virtual void EndInit(Assembly callingAssembly) {
			InstallExtension(callingAssembly);
			}
		protected virtual void SetDescription(string value) {
			_Description = value;
		}
		protected virtual void SetDisplayName(string value) {
			_DisplayName = value;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual string ExtensionCategory {
			get { return string.Empty; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		protected internal PlugInExtensionCollection ParentCollection {
			get { return _ParentCollection; }
			set {
				_ParentCollection = value;
				// Forwards only for proxies. The base RealExtension returns this, so
				// RealExtensionValid being false here keeps the setter from calling itself
				// endlessly.
				if (RealExtensionValid) RealExtension.ParentCollection = value;
			}
		}
		protected internal PropertyStore Properties {
			get {
				// Created on first access, whereas GetProperties returns the raw field and can
				// therefore be null until Properties or SetProperties is used.
				if (_Properties == null)
					_Properties = new PropertyStore();
				return _Properties;
			}
		}
		internal bool HasPropertyValue(PropertyValue prop, bool matchPartialValue) {
			// With no store, nothing matches. A missing name reads as an empty string, so an exact
			// match against an empty Value succeeds, and a partial match with an empty Value
			// succeeds for any stored value because IndexOf("") is 0.
			if (_Properties == null) return false;
			if (matchPartialValue)
				return _Properties[prop.Name].IndexOf(prop.Value) >= 0;
			else
				return _Properties[prop.Name] == prop.Value;
		}
		internal void SetProperties(PropertyStore properties) { 
		  _Properties = properties;
		}
		internal virtual bool IsProxy() {
			return false;
		}
		/// <summary>
		/// False for ordinary extensions; proxies return true once their real extension is
		/// attached.
		/// </summary>
		internal virtual bool RealExtensionValid {
			get {
				return false;
			}
		}
		internal virtual PlugInExtension RealExtension {
			get { return this; }
		}
		internal virtual PlugInExtension GetRealExtension(out bool shouldBeRemoved) {
			shouldBeRemoved = false;
			return this;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PropertyStore GetProperties() {
			return _Properties;
		}
		public override string ToString() {
			return _Name;
		}

		#region Properties

		[Description("Text describing the purpose or behavior of this plug-in extension. This text may appear inside the User Guide, configuration UI, or the About box."), Category("ZenmeRix"), Localizable(true)]
		[Editor(typeof(DevExpress.CodeRush.Core.Design.TextEditor), typeof(UITypeEditor))]
		public string Description {
			get {
				return _Description;
			}
			set {
				// Unchanged values skip SetDescription, so overrides see only real changes.
				if (_Description == value) return; 
				SetDescription(value);
			}
		}
		[Description("A text name that identifies this extension. This text may appear inside the User Guide, configuration UI, or the About box."), Category("ZenmeRix"), Localizable(true)]
		public string DisplayName {
			get { 
				// Falls back to _Name and stores it, so after the first read DisplayName equals
				// _Name until changed. ProviderBase.SetProviderName relies on that equality to
				// rename both together.
				if (_DisplayName == null || _DisplayName == string.Empty)
					_DisplayName = _Name;
				return _DisplayName; 
			}
			set { SetDisplayName(value); }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Enabled {
			get { return _Enabled; } 
			set { 
				// The new value is written through to the parent collection's storage immediately,
				// not just kept in memory.
				_Enabled = value;
				if (_ParentCollection != null) {
					using (DecoupledStorage store = _ParentCollection.GetStorage()) {
						store.WriteBoolean(_Name, "Enabled", _Enabled);
					}
				}
			}
		}
		[Category("ZenmeRix"), Description("If true, this extension will be available to the ZenmeRix - otherwise, it'll be hidden.")]
		public bool Register {
			get { return _Register; }
			set { _Register = value; }
		}
		[Browsable(false)]
		public bool IsRegistered {
			get { return _IsRegistered; }
		}
		[Browsable(false)]
		public string Category {
			get { return ExtensionCategory; }
		}
		[Browsable(false)]
		public string FullName {
			get {
				// Without a parent collection this is just the name. Otherwise Path.Combine joins
				// category and name, so "Refactorings" and "Foo" give "Refactorings\Foo" on
				// Windows; the proxy uses this path as its demand key.
				if (_ParentCollection == null)
					return _Name;
				return Path.Combine(_ParentCollection.Category, _Name); 
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public string Name {
			get { return _Name; }
		}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetDisplayName() {
			_DisplayName = _Name;
		}
	}
}
