/*
 * Keeps a process-wide registry of opened metadata scopes keyed by lowercased file path, and is
 * the entry point for opening scopes from a file, a full or partial assembly name, or raw bytes.
 * Opening by name resolves a path through the shared resolver and then goes through the file path,
 * so cached scopes are reused unless OpenLocal is requested. Scope lifecycle notifications and
 * per-row load notifications are raised as static events with a null sender. The static
 * constructor records the runtime's framework version once. CloseAll and ClearAll tear the
 * registry down, with ClearAll also emptying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Diagnostics.MetaData;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.AssemblyResolver;
using System.Reflection.Emit;
using System.Security.Policy;
using System.Security;
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData {
	#region ScopeManager
	public sealed class ScopeManager {
		/// <summary>
		/// Keys are file paths lowercased by AddScope, RemoveScope and GetScope, so lookups ignore
		/// path case; the dictionary itself doubles as the lock object for every access.
		/// </summary>
		static Dictionary<string, IMetaDataScope> g_AllScopes = new Dictionary<string, IMetaDataScope>();
		static Version g_Version;
		static ScopeClosedEventHandler g_ScopeClosed;
		static ScopeOpenedEventHandler g_ScopeOpened;
		static ScopeLoadedEventHandler g_ScopeLoaded;
		static ScopeUnloadedEventHandler g_ScopeUnloaded;
		static TypeDefRowLoadedEventHandler g_TypeDefRowLoaded;
		static MethodDefRowLoadedEventHandler g_MethodDefRowLoaded;
		static FieldDefRowLoadedEventHandler g_FieldDefRowLoaded;
		static PropertyDefRowLoadedEventHandler g_PropertyDefRowLoaded;
		static EventDefRowLoadedEventHandler g_EventDefRowLoaded;
		/// <summary>
		/// Each lifecycle event has its own lock so that adding or removing a handler on one event
		/// never waits on another.
		/// </summary>
		readonly static object g_ScopeClosedLock = new object();
		readonly static object g_ScopeOpenedLock = new object();
		readonly static object g_ScopeLoadedLock = new object();
		readonly static object g_ScopeUnloadedLock = new object();
		/// <summary>
		/// Shared string storage for all scopes; CloseAll clears it before closing any scope.
		/// </summary>
		internal readonly static StringStorage Strings = new StringStorage();
		
		static ScopeManager() {
			InitFrameworkVersion();
		}
		private ScopeManager() {
		}
		/// <summary>
		/// Registers a scope under its lowercased path; a second registration for the same path is
		/// silently ignored, so the first scope stays cached.
		/// </summary>
		static void AddScope(string fileName, IMetaDataScope scope) {
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			if(scope == null)
				throw new ArgumentNullException("scope");
			string fileNameLower = fileName.ToLower();
			lock(g_AllScopes) {
				if(g_AllScopes.ContainsKey(fileNameLower))
					return;
				g_AllScopes.Add(fileNameLower, scope);
			}
		}
		/// <summary>
		/// Closes the cached scope for the path and drops it from the registry, both under the
		/// registry lock; an unknown or null path does nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RemoveScope(string fileName) {
			if(fileName == null)
				return;
			string fileNameLower = fileName.ToLower();
			lock(g_AllScopes) {
				if(!g_AllScopes.ContainsKey(fileNameLower))
					return;
				IMetaDataScope scope = g_AllScopes[fileNameLower];
				scope.Close();
				g_AllScopes.Remove(fileNameLower);
			}
		}
		/// <summary>
		/// Returns the cached scope for a path regardless of case, or null when none is registered.
		/// </summary>
		static IMetaDataScope GetScope(string fileName) {
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			string fileNameLower = fileName.ToLower();
			lock(g_AllScopes) {
				IMetaDataScope scope;
				if(!g_AllScopes.TryGetValue(fileNameLower, out scope))
					return null;
				return scope;
			}
		}
		/// <summary>
		/// Linear search matching the exact assembly full name; scopes without an assembly are
		/// skipped, and the first match in dictionary order wins.
		/// </summary>
		static IMetaDataScope FindScope(string assemblyName) {
			if(assemblyName == null)
				throw new ArgumentNullException("assemblyName");
			lock(g_AllScopes) {
				foreach(IMetaDataScope scope in g_AllScopes.Values) {
					if(scope.Assembly != null)
						if(scope.Assembly.FullName == assemblyName)
							return scope;
				}
			}
			return null;
		}
		/// <summary>
		/// Strips a leading "v" before parsing, so a system version of "v4.0.30319" becomes Version
		/// 4.0.30319.
		/// </summary>
		static void InitFrameworkVersion() {
			string version = RuntimeEnvironment.GetSystemVersion();
			if(version.StartsWith("v"))
				version = version.Substring(1);
			g_Version = new Version(version);
		}
		/// <summary>
		/// Copying the delegate to a local first means a handler removed concurrently cannot leave
		/// a null delegate between the check and the call.
		/// </summary>
		static void OnScopeClosed(ScopeClosedEventArgs e) {
			ScopeClosedEventHandler handler = g_ScopeClosed;
			if(handler != null) {
				handler(null, e);
			}
		}
		static void OnScopeOpened(ScopeOpenedEventArgs e) {
			ScopeOpenedEventHandler handler = g_ScopeOpened;
			if(handler != null) {
				handler(null, e);
			}
		}
		static void OnScopeLoaded(ScopeLoadedEventArgs e) {
			ScopeLoadedEventHandler handler = g_ScopeLoaded;
			if(handler != null) {
				handler(null, e);
			}
		}
		static void OnScopeUnloaded(ScopeUnloadedEventArgs e) {
			ScopeUnloadedEventHandler handler = g_ScopeUnloaded;
			if(handler != null) {
				handler(null, e);
			}
		}
		/// <summary>
		/// The lifecycle events use explicit accessors that lock around the combine and remove.
		/// </summary>
		public static event ScopeClosedEventHandler ScopeClosed {
			add {
				lock(g_ScopeClosedLock) {
					g_ScopeClosed += value;
				}
			}
			remove {
				lock(g_ScopeClosedLock) {
					g_ScopeClosed -= value;
				}
			}
		}
		public static event ScopeOpenedEventHandler ScopeOpened {
			add {
				lock(g_ScopeOpenedLock) {
					g_ScopeOpened += value;
				}
			}
			remove {
				lock(g_ScopeOpenedLock) {
					g_ScopeOpened -= value;
				}
			}
		}
		public static event ScopeLoadedEventHandler ScopeLoaded {
			add {
				lock(g_ScopeLoadedLock) {
					g_ScopeLoaded += value;
				}
			}
			remove {
				lock(g_ScopeLoadedLock) {
					g_ScopeLoaded -= value;
				}
			}
		}
		public static event ScopeUnloadedEventHandler ScopeUnloaded {
			add {
				lock(g_ScopeUnloadedLock) {
					g_ScopeUnloaded += value;
				}
			}
			remove {
				lock(g_ScopeUnloadedLock) {
					g_ScopeUnloaded -= value;
				}
			}
		}
		/// <summary>
		/// The row-loaded events have plain accessors with no locking, unlike the lifecycle events
		/// above.
		/// </summary>
		public static event TypeDefRowLoadedEventHandler TypeDefRowLoaded {
			add { g_TypeDefRowLoaded += value; }
			remove { g_TypeDefRowLoaded -= value; }
		}
		public static event MethodDefRowLoadedEventHandler MethodDefRowLoaded {
			add { g_MethodDefRowLoaded += value; }
			remove { g_MethodDefRowLoaded -= value; }
		}
		public static event FieldDefRowLoadedEventHandler FieldDefRowLoaded {
			add { g_FieldDefRowLoaded += value; }
			remove { g_FieldDefRowLoaded -= value; }
		}
		public static event PropertyDefRowLoadedEventHandler PropertyDefRowLoaded {
			add { g_PropertyDefRowLoaded += value; }
			remove { g_PropertyDefRowLoaded -= value; }
		}
		public static event EventDefRowLoadedEventHandler EventDefRowLoaded {
			add { g_EventDefRowLoaded += value; }
			remove { g_EventDefRowLoaded -= value; }
		}
		/// <summary>
		/// The closed event is raised before the log message, whereas the opened, loaded and
		/// unloaded notifications log first and raise afterwards.
		/// </summary>
		internal static void OnScopeClosed(IMetaDataScope scope) {
			if(scope == null)
				throw new ArgumentNullException("scope");
			OnScopeClosed(new ScopeClosedEventArgs(scope));
			if(!string.IsNullOrEmpty(scope.Location))
				Log.SendMsg("Scope closed: '{0}'", scope.Location);
		}
		internal static void OnScopeOpened(IMetaDataScope scope) {
			if(scope == null)
				throw new ArgumentNullException("scope");
			if(!string.IsNullOrEmpty(scope.Location))
				Log.SendMsg("Scope opened: '{0}'", scope.Location);
			OnScopeOpened(new ScopeOpenedEventArgs(scope));
		}
		internal static void OnScopeLoaded(IMetaDataScope scope) {
			if(scope == null)
				throw new ArgumentNullException("scope");
			if(!string.IsNullOrEmpty(scope.Location))
				Log.SendMsg("Scope loaded: '{0}'", scope.Location);
			OnScopeLoaded(new ScopeLoadedEventArgs(scope));
		}
		internal static void OnScopeUnloaded(IMetaDataScope scope) {
			if(scope == null)
				throw new ArgumentNullException("scope");
			if(!string.IsNullOrEmpty(scope.Location))
				Log.SendMsg("Scope unloaded: '{0}'", scope.Location);
			OnScopeUnloaded(new ScopeUnloadedEventArgs(scope));
		}
		/// <summary>
		/// Event arguments are built only when someone is subscribed; the row's token and
		/// enclosing-class token are cast from unsigned to int, and its event and property tokens
		/// are converted through ConvertTokens.
		/// </summary>
		internal static void OnTypeDefRowLoaded(MetaDataTypeDefRow typeRow, string name, string ns, string parentTypeName, uint visibility) {
			TypeDefRowLoadedEventHandler handler = g_TypeDefRowLoaded;
			if(handler == null)
				return;
			TypeDefRowLoadedEventArgs e = new TypeDefRowLoadedEventArgs(name, ns, parentTypeName, visibility);
			e.Token = (int)typeRow.Token;
			e.ParentToken = (int)typeRow.EnclosingClass;
			e.Events = TypeDefRowLoadedEventArgs.ConvertTokens(typeRow.Events);
			e.Properties = TypeDefRowLoadedEventArgs.ConvertTokens(typeRow.Properties);
			handler(null, e);
		}
		internal static void OnMethodDefRowLoaded(MetaDataMemberRow row, string name, uint visibility) {
			MethodDefRowLoadedEventHandler handler = g_MethodDefRowLoaded;
			if(handler == null)
				return;
			MethodDefRowLoadedEventArgs e = new MethodDefRowLoadedEventArgs(row, name, visibility);
			handler(null, e);
		}
		internal static void OnFieldDefRowLoaded(MetaDataMemberRow row, string name, uint visibility) {
			FieldDefRowLoadedEventHandler handler = g_FieldDefRowLoaded;
			if(handler == null)
				return;
			FieldDefRowLoadedEventArgs e = new FieldDefRowLoadedEventArgs(row, name, visibility);
			handler(null, e);
		}
		internal static void OnPropertyDefRowLoaded(MetaDataMemberRow row, string name, uint visibility) {
			PropertyDefRowLoadedEventHandler handler = g_PropertyDefRowLoaded;
			if(handler == null)
				return;
			PropertyDefRowLoadedEventArgs e = new PropertyDefRowLoadedEventArgs(row, name, visibility);
			handler(null, e);
		}
		internal static void OnEventDefRowLoaded(MetaDataMemberRow row, string name, uint visibility) {
			EventDefRowLoadedEventHandler handler = g_EventDefRowLoaded;
			if(handler == null)
				return;
			EventDefRowLoadedEventArgs e = new EventDefRowLoadedEventArgs(row, name, visibility);
			handler(null, e);
		}
		public static void CloseAll() {
			CloseAll(false);
		}
		/// <summary>
		/// The snapshot lets scopes close without holding the registry lock; closed scopes stay
		/// registered here, and only ClearAll removes them.
		/// </summary>
		public static void CloseAll(bool release) {
			Strings.ClearStrings();
			// This loop iterates a snapshot of the cache taken under its lock, and it casts every
			// value to MetaDataScope.
			IMetaDataScope[] scopes;
			lock(g_AllScopes) {
				scopes = new IMetaDataScope[g_AllScopes.Count];
				g_AllScopes.Values.CopyTo(scopes, 0);
			}
			foreach(MetaDataScope scope in scopes)
				scope.Close(release);
		}
		/// <summary>
		/// Closes every scope with release set and then empties the registry, all under the
		/// registry lock; CloseAll re-entering that lock on the same thread is allowed by Monitor.
		/// </summary>
		public static void ClearAll() {
			lock(g_AllScopes) {
				CloseAll(true);
				g_AllScopes.Clear();
			}
		}
		public static IMetaDataScope FromFile(string fileName) {
			return FromFile(fileName, ScopeOptions.None);
		}
		public static IMetaDataScope FromFile(string fileName, ScopeOptions options) {
			return FromFile(fileName, options, null);
		}
		/// <summary>
		/// Validates the path exists, then reuses the cached scope for that path or creates one;
		/// the resolver and options only take effect when a new scope is created.
		/// </summary>
		public static IMetaDataScope FromFile(string fileName, ScopeOptions options, IAssemblyResolver assemblyResolver) {
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			if(fileName.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "fileName");
			if(!File.Exists(fileName))
				throw new FileNotFoundException("File does not exist", fileName);
			// OpenLocal bypasses the cache in both directions: no lookup and no registration, so
			// every such call yields a fresh, unshared scope.
			bool local = (options & ScopeOptions.OpenLocal) == ScopeOptions.OpenLocal;
			MetaDataScope scope = local ? null : GetScope(fileName) as MetaDataScope;
			if(scope == null) {
				scope = new MetaDataScope(fileName, assemblyResolver, options);
				if(!local)
					AddScope(fileName, scope);
			}
			// ForceLoad runs on every call, including when a cached scope is returned.
			scope.ForceLoad();
			return scope;
		}
		/// <summary>
		/// Looks up an already open scope by full assembly name first; otherwise resolves a file
		/// path, logging and throwing MetaDataException when resolution yields null.
		/// </summary>
		public static IMetaDataScope FromName(string assemblyName, IResolvingContext context, ScopeOptions options) {
			if(assemblyName == null)
				throw new ArgumentNullException("assemblyName");
			if(assemblyName.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "assemblyName");
			bool local = (options & ScopeOptions.OpenLocal) == ScopeOptions.OpenLocal;
			IMetaDataScope scope = local ? null : FindScope(assemblyName);
			if(scope == null) {
				string fileName = GetAssemblyPath(assemblyName, context);
				if(fileName == null) {
					string message = string.Format("Assembly could not be resolved: '{0}'", assemblyName);
					Log.SendError(message);
					throw new MetaDataException(message);
				}
				// Opens through FromFile without an assembly resolver, so the path cache may still
				// return an existing scope for that file.
				scope = FromFile(fileName, options);
			}
			return scope;
		}
		public static IMetaDataScope FromName(string assemblyName, IResolvingContext context) {
			return FromName(assemblyName, context, ScopeOptions.None);
		}

		public static string GetAssemblyPath(string assemblyName, IResolvingContext context) {
			return Resolver.Instance.GetAssemblyPath(assemblyName, context);
		}
		/// <summary>
		/// Unlike FromName, no name lookup in the registry is attempted; the resolver is asked for
		/// a path directly, and FromFile can still return a cached scope for that path.
		/// </summary>
		public static IMetaDataScope FromPartialName(string assemblyName, IResolvingContext context, ScopeOptions options) {
			if(assemblyName == null)
				throw new ArgumentNullException("assemblyName");
			if(assemblyName.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "assemblyName");
			string fileName = Resolver.Instance.GetAssemblyPath(assemblyName, context, true);
			if(fileName == null) {
				string message = string.Format("Assembly could not be resolved from partial name: '{0}'", assemblyName);
				Log.SendErrorWithStackTrace(message);
				throw new MetaDataException(message);
			}
			return FromFile(fileName, options);
		}
		/// <summary>
		/// Scopes built from bytes are never registered, so each call yields a new scope that the
		/// caller is responsible for.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IMetaDataScope FromBytes(IList<byte> bytes, ScopeOptions options, IAssemblyResolver assemblyResolver, bool hasInternalVisibleAttr) {
			if(bytes == null)
				throw new ArgumentNullException("bytes");
			if(bytes.Count == 0)
				throw new ArgumentException("Argument cannot be an empty byte array.", "bytes");
			MetaDataScope scope = new MetaDataScope(bytes, assemblyResolver, options, hasInternalVisibleAttr);
			scope.ForceLoad();
			return scope;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IMetaDataScope ForceLoad(IMetaDataScope scope) {
			if(scope == null)
				return null;
			scope.ForceLoad();
			return scope;
		}
		/// <summary>
		/// Uses a temporary scope only to read its scheme list and closes it in finally, even if
		/// reading throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static List<ISchemeList> SchemeFromBytes(byte[] bytes) {
			if(bytes == null)
				throw new ArgumentNullException("bytes");
			if(bytes.Length == 0)
				throw new ArgumentException("Argument cannot be an empty byte array.", "bytes");
			MetaDataScope scope = new MetaDataScope(bytes);
			try {
				return scope.MetaData.AllSchemes;
			}
			finally {
				scope.Close();
			}
		}
		public static System.Collections.Generic.IList<byte> GetAssemblyBytes(string assemblyPath) {
			return MetaDataScope.GetAssemblyBytes(assemblyPath);
		}
		public static Version FrameworkVersion {
			get { return g_Version; }
		}
		/// <summary>
		/// Returns an array copy taken under the lock, so callers can enumerate while other threads
		/// open or remove scopes.
		/// </summary>
		public static IEnumerable<IMetaDataScope> All {
			get {
				lock(g_AllScopes) {
					IMetaDataScope[] scopes = new IMetaDataScope[g_AllScopes.Count];
					g_AllScopes.Values.CopyTo(scopes, 0);
					return scopes;
				}
			}
		}
		#region Core scopes
		static string[] _CoreScopes = { "mscorlib" };
		/// <summary>
		/// Exact, case-sensitive comparison against the core list: "mscorlib" matches, "MSCORLIB"
		/// or "mscorlib.dll" does not.
		/// </summary>
		public static bool IsCoreScope(string name) {
			if(_CoreScopes == null)
				return false;
			int length = _CoreScopes.Length;
			for(int i = 0; i < length; i++) {
				string scope = _CoreScopes[i];
				if(scope == name)
					return true;
			}
			return false;
		}
		#endregion
	}
	#endregion
	#region TypeMatchOptions
	/// <summary>
	/// Filter describing which types to accept by namespace, visibility, modifiers and nesting;
	/// MatchesType applies it to one type at a time.
	/// </summary>
	public class TypeMatchOptions {
		/// <summary>
		/// Defaults accept public types and nested types only; every other visibility is rejected
		/// until its flag is set.
		/// </summary>
		bool m_Public = true;
		bool m_Nested = true;
		/// <summary>
		/// Sorted list of allowed namespaces; null means no namespace filter at all, and the sorted
		/// order is what the binary searches below rely on.
		/// </summary>
		ArrayList m_Namespaces;
		bool m_Assembly;
		bool m_Family;
		bool m_FamilyOrAssembly;
		bool m_FamilyAndAssembly;
		bool m_Private;
		bool m_Sealed;
		bool m_Abstract;
		/// <summary>
		/// A single-entry list is compared ordinally; longer lists are binary searched, which
		/// requires them to stay sorted.
		/// </summary>
		bool ContainsNamespace(string value) {
			if(m_Namespaces == null)
				return false;
			if(m_Namespaces.Count == 1)
				return string.CompareOrdinal((string)m_Namespaces[0], value) == 0;
			return m_Namespaces.BinarySearch(value) >= 0;
		}
		/// <summary>
		/// A type is rejected when the flag for its visibility is off.
		/// </summary>
		bool MatchesVisibility(ITypeInfo type) {
			if(!m_Public && type.Visibility == Visibility.Public)
				return false;
			if(!m_Assembly && type.Visibility == Visibility.Assembly)
				return false;
			if(!m_Family && type.Visibility == Visibility.Family)
				return false;
			if(!m_FamilyOrAssembly && type.Visibility == Visibility.FamilyOrAssembly)
				return false;
			if(!m_FamilyAndAssembly && type.Visibility == Visibility.FamilyAndAssembly)
				return false;
			if(!m_Private && type.Visibility == Visibility.Private)
				return false;
			// Nested types are checked recursively against every enclosing type, so a public type
			// nested in a private one fails unless Private is enabled.
			if(type.IsNested && !this.MatchesVisibility(type.ParentType))
				return false;
			return true;
		}
		internal bool MatchesType(ITypeInfo type) {
			if(type == null)
				throw new ArgumentNullException("type");
			// MatchesType checks namespace, visibility, the sealed and abstract modifiers, and
			// nesting.
			if(m_Namespaces != null && !this.ContainsNamespace(type.Namespace))
				return false;
			if(!this.MatchesVisibility(type))
				return false;
			// Sealed and Abstract act as requirements when true, keeping only sealed or abstract
			// types; when false they impose nothing.
			if(m_Sealed && !type.IsSealed)
				return false;
			if(m_Abstract && !type.IsAbstract)
				return false;
			if(!m_Nested && type.IsNested)
				return false;
			return true;
		}
		/// <summary>
		/// Null or empty values throw and duplicates are ignored; the list is created lazily and
		/// each value is inserted at its sorted position.
		/// </summary>
		public void AddNamespace(string value) {
			if(value == null)
				throw new ArgumentNullException("value");
			if(value.Length == 0)
				throw new ArgumentException("Argument cannot be an empty string.", "value");
			if(this.ContainsNamespace(value))
				return;
			if(m_Namespaces == null)
				m_Namespaces = new ArrayList();
			if(m_Namespaces.Count == 0) {
				m_Namespaces.Add(value);
				return;
			}
			// BinarySearch returns the complement of the insertion point for a missing value: in
			// ["A","C"], searching "B" gives ~1, so "B" is inserted at index 1.
			int index = ~m_Namespaces.BinarySearch(value);
			m_Namespaces.Insert(index, value);
		}
		public void ClearNamespaces() {
			if(m_Namespaces == null)
				return;
			m_Namespaces.Clear();
			m_Namespaces = null;
		}
		/// <summary>
		/// Does nothing when the namespace is absent.
		/// </summary>
		public void RemoveNamespace(string value) {
			if(!ContainsNamespace(value))
				return;
			// Removing the last namespace sets the list back to null, which turns the namespace
			// filter off entirely rather than leaving an empty filter that accepts nothing.
			if(m_Namespaces.Count == 1) {
				m_Namespaces.Clear();
				m_Namespaces = null;
				return;
			}
			int index = m_Namespaces.BinarySearch(value);
			m_Namespaces.RemoveAt(index);
		}
		/// <summary>
		/// Returns a new array each time, or the shared empty array when no filter is set, so
		/// callers cannot alter the stored list.
		/// </summary>
		public string[] Namespaces {
			get {
				if(m_Namespaces == null)
					return MemoryHelper.EmptyStringArray;
				return (string[])m_Namespaces.ToArray(typeof(string));
			}
		}
		public bool Public {
			get { return m_Public; }
			set { m_Public = value; }
		}
		public bool Assembly {
			get { return m_Assembly; }
			set { m_Assembly = value; }
		}
		public bool Family {
			get { return m_Family; }
			set { m_Family = value; }
		}
		public bool FamilyOrAssembly {
			get { return m_FamilyOrAssembly; }
			set { m_FamilyOrAssembly = value; }
		}
		public bool FamilyAndAssembly {
			get { return m_FamilyAndAssembly; }
			set { m_FamilyAndAssembly = value; }
		}
		public bool Private {
			get { return m_Private; }
			set { m_Private = value; }
		}
		public bool Nested {
			get { return m_Nested; }
			set { m_Nested = value; }
		}
		public bool Sealed {
			get { return m_Sealed; }
			set { m_Sealed = value; }
		}
		public bool Abstract {
			get { return m_Abstract; }
			set { m_Abstract = value; }
		}
	}
	#endregion
}
