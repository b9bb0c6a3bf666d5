/*
 * Holds the host's EnvDTE application object and lazily builds version-specific service objects
 * for menus, projects, the solution, text views, the debugger, the build engine and several
 * optional features. Initialize stores the DTE, eagerly creates the solution manager and moves the
 * state to Initialized. Most getters then check that state and create their object under a lock of
 * its own. Creation picks an assembly and type name from the DTE's Version string, then loads and
 * instantiates the type by reflection, showing a warning dialog and yielding null on failure.
 * ShutDown releases several cached managers and clears the DTE, after which version checks and
 * ApplicationObject throw.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.SmartTags;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Menus;
using DevExpress.ZenmeRix.Projects;
using EnvDTE;
using DevExpress.ZenmeRix.Solution;
using DevExpress.ZenmeRix.VCProjectInfo;
using DevExpress.ZenmeRix.TextViews;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Debugger;
using DevExpress.ZenmeRix.WebProjectInfo;
using DevExpress.CodeRush.QuickLaunch;
using DevExpress.ZenmeRix.CPSProjectInfo;
using DevExpress.CodeRush.VSCore.VsThemes;

namespace DevExpress.CodeRush.VSCore {
	public sealed partial class Manager {
		/// <summary>
		/// Initialize moves Uninitialized to Initializing, then to Initialized, or back to
		/// Uninitialized if creation fails. ShutDown moves any state to ShuttingDown, then to
		/// Uninitialized, or back to Initialized if a disposal step throws.
		/// </summary>
		private enum ManagerState { Uninitialized, Initializing, Initialized, ShuttingDown }
		/// <summary>
		/// Read and written only under g_StateLocker, through Initialize, ShutDown, VerifyState and
		/// Initialized.
		/// </summary>
		private static ManagerState g_State = ManagerState.Uninitialized;
		private static object g_StateLocker = new object();
		/// <summary>
		/// Set only by Initialize and cleared by DisposeApplicationObject. Reads through
		/// ApplicationObject throw when it is null, but several methods below pass the raw field
		/// straight to Initialize calls.
		/// </summary>
		private static DTE g_ApplicationObject;
		private static object g_ApplicationObjectLocker = new object();
		/// <summary>
		/// Each lazily created manager has its own lock object, so building one manager never
		/// blocks access to another. Getters create and store inside that lock; a null creation
		/// result is stored as null, so the next access tries again.
		/// </summary>
		private static volatile MenuManager g_MenuManager;
		private static object g_MenuManagerLocker = new object();
		private static volatile ProjectManager g_ProjectManager;
		private static object g_ProjectManagerLocker = new object();
		private static volatile SolutionManager g_SolutionManager;
		private static object g_SolutionManagerLocker = new object();
		private static volatile VCProjectManager g_VCProjectManager;
		private static object g_VCProjectManagerLocker = new object();
		private static volatile WebProjectManager g_WebProjectManager;
		private static object g_WebProjectManagerLocker = new object();
		private static volatile CPSProjectManager g_CPSProjectManager;
		private static object g_CPSProjectManagerLocker = new object();
		private static volatile TextViewManager g_TextViewManager;
		private static object g_TextViewManagerLocker = new object();
		private static VSExtensionsManager g_VSExtensionsManager = null;
		private static object g_VSExtensionsManagerLocker = new object();
		private static volatile IBuildEngine g_BuildEngine = null;
		private static object g_BuildEngineLocker = new object();
		private static volatile InternalDebuggerManager g_DebuggerManager;
		private static object g_DebuggerManagerLocker = new object();

		/// <summary>
		/// BeginShutDown only sets this flag; ShutDown does not clear it.
		/// </summary>
		private static bool _HostShutingDown;
		/// <summary>
		/// Cached without a lock or state check once a non-null instance exists; a failed load
		/// leaves it null, so the next access retries.
		/// </summary>
		private static IVsQuickLaunchManager _QuickLaunchManager = null;
		/// <summary>
		/// Cached the same way as the quick-launch manager, but for unsupported versions it holds a
		/// plain base-class instance rather than staying null.
		/// </summary>
		private static VSImageThemingBase vsImageTheming = null;

		/// <summary>
		/// Private constructor: every member is static, so the class is never instantiated from
		/// outside.
		/// </summary>
		Manager() { }

		/// <summary>
		/// Used by the lazy getters so that they fail with an InvalidOperationException before
		/// Initialize has finished, while ShutDown runs, and after it completes. The message names
		/// both the expected and the actual state.
		/// </summary>
		static void VerifyState(ManagerState state) {
			lock (g_StateLocker) {
				if (g_State != state) throw new InvalidOperationException(String.Format("The VSCore manager is in an invalid state. Expected '{0}' but it was '{1}'.", state, g_State));
			}
		}

		/// <summary>
		/// Copies the executing assembly's name, version, culture and public key, then appends the
		/// same suffix to both the assembly name and the type name. For example, on "11.0" the base
		/// type "...Menus.MenuManager" becomes "...Menus.MenuManager10", loaded from this
		/// assembly's name plus "10".
		/// </summary>
		static void GetVersionedAssemblyAndTypeNames(string typeBaseName, out AssemblyName assemblyName, out string typeName) {
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			assemblyName = new AssemblyName();
			assemblyName.Name = currentAssemblyName.Name;
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			// ApplicationObject throws ObjectDisposedException when no DTE is stored, so every
			// caller needs a prior successful Initialize.
			switch (ApplicationObject.Version) {
				case "10.0": {
						assemblyName.Name += "10";
						typeName = typeBaseName + "10";
						break;
					}
				// Under "11.0" only VCProjectInfo types get an "11" build; every other type reuses
				// the "10" build.
				case "11.0": {
						if (typeBaseName.Contains("DevExpress.ZenmeRix.VCProjectInfo")) {
							assemblyName.Name += "11";
							typeName = typeBaseName + "11";
						} else {
							assemblyName.Name += "10";
							typeName = typeBaseName + "10";
						}
						break;
					}
				case "12.0":
				case "14.0": {
						// "12.0" and "14.0" share this case: CPSProjectInfo types map to the "14"
						// build, VCProjectInfo to "12", and everything else to "10". So
						// "DevExpress.ZenmeRix.CPSProjectInfo.CPSProjectManager" becomes
						// "...CPSProjectManager14" on both versions.
						if (typeBaseName.Contains("DevExpress.ZenmeRix.CPSProjectInfo")) {
							assemblyName.Name += "14";
							typeName = typeBaseName + "14";
						} else if (typeBaseName.Contains("DevExpress.ZenmeRix.VCProjectInfo")) {
							assemblyName.Name += "12";
							typeName = typeBaseName + "12";
						} else {
							assemblyName.Name += "10";
							typeName = typeBaseName + "10";
						}
						break;
					}
				// Any version string not listed, older or newer, falls back to the "10" suffix.
				default:
					{
						assemblyName.Name += "10";
						typeName = typeBaseName + "10";
						break;
					}
			}
		}

		/// <summary>
		/// Runs three stages, load, find and instantiate, each in its own try block. A failure in
		/// any stage logs the error, shows a modal warning parented to the host's main window and
		/// returns null, so every caller must cope with null. Null arguments are only logged and
		/// return null without a dialog. Activator.CreateInstance needs the type to have a public
		/// parameterless constructor.
		/// </summary>
		static object LoadAndCreateObject(AssemblyName assemblyName, string typeName) {
			if (assemblyName == null) {
				Log.SendErrorWithStackTrace("LoadAndCreateObject() called with null \"assemblyName\"");
				return null;
			}
			if (typeName == null) {
				Log.SendErrorWithStackTrace("LoadAndCreateObject() called with null \"typeName\"");
				return null;
			}
			Assembly assembly;
			try {
				// Assembly.Load resolves the full name, so the target assembly must carry the same
				// version and public key as the executing one.
				assembly = Assembly.Load(assemblyName);
				Log.SendMsg(ImageTypeClass.Success, "Loaded '{0}'", assemblyName);
			} catch (Exception ex) {
				Log.SendMsg(ImageTypeClass.Failure, "Failed to load '{0}", assemblyName);
				WarningDialog.ShowDialog(new HWND(ApplicationObject.MainWindow.HWnd),
					"Could Not Load Assembly",
					string.Format("Could not load {0}. Please ensure that the ZenmeRix is installed correctly for this version of Visual Studio.\r\n\r\n{1}: {2}",
						assemblyName,
						ex.GetType().Name,
						ex.Message));
				return null;
			}
			Type type;
			try {
				// Assembly.GetType returns null instead of throwing for an unknown name, so null
				// is turned into an exception here to reach the same log-and-dialog path.
				type = assembly.GetType(typeName);
				if (type == null)
					throw new InvalidOperationException(string.Format("Could not find the necessary type, \"{0}\".", typeName));
				Log.SendMsg(ImageTypeClass.Success, "Found '{0}'", typeName);
			} catch (Exception ex) {
				Log.SendMsg(ImageTypeClass.Failure, "Could not locate '{0}'", typeName);
				WarningDialog.ShowDialog(new HWND(ApplicationObject.MainWindow.HWnd), "Could Not Find Type",
					string.Format("Could not find {0}. Please ensure that the ZenmeRix is installed correctly for this version of Visual Studio.\r\n\r\n{1}: {2}", typeName, ex.GetType().Name, ex.Message));
				return null;
			}
			object result;
			try {
				result = Activator.CreateInstance(type);
				// A null instance is logged as a failure but returned without a dialog.
				if (result != null)
					Log.SendMsg(ImageTypeClass.Success, "Created '{0}'", typeName);
				else
					Log.SendMsg(ImageTypeClass.Failure, "Could not create '{0}'", typeName);
			} catch (Exception ex) {
				Log.SendMsg(ImageTypeClass.Failure, "Could not create '{0}'", typeName);
				WarningDialog.ShowDialog(new HWND(ApplicationObject.MainWindow.HWnd), "Could Not Create Type",
					string.Format("Could not create {0}. Please ensure that the ZenmeRix is installed correctly for this version of Visual Studio.\r\n\r\n{1}: {2}", typeName, ex.GetType().Name, ex.Message));
				return null;
			}
			return result;
		}

		/// <summary>
		/// Not version-specific: constructed directly, with no reflection.
		/// </summary>
		static VSExtensionsManager CreateVSExtensionsManager() {
			return new VSExtensionsManager();
		}

		static IBuildEngine CreateBuildEngine() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.CodeRush.VSCore.MsBuildEngine", out assemblyName, out typeName);
			// The as-cast yields null both when loading fails and when the loaded type does not
			// implement IBuildEngine. Either way the local MsBuildEngine is used, so this method
			// never returns null, though a warning dialog may already have appeared.
			IBuildEngine result = LoadAndCreateObject(assemblyName, typeName) as IBuildEngine;
			if (result == null)
				result = new MsBuildEngine();
			return result;
		}

		static MenuManager CreateMenuManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.CodeRush.Menus.MenuManager", out assemblyName, out typeName);
			// The direct cast throws InvalidCastException if the loaded object is not a
			// MenuManager. The DefaultMenuManager fallback is returned without an Initialize call,
			// while a loaded manager is initialized with the DTE.
			MenuManager manager = (MenuManager)LoadAndCreateObject(assemblyName, typeName);
			if (manager == null) {
				return new DefaultMenuManager();
			} else {
				manager.Initialize(ApplicationObject);
				return manager;
			}
		}

		static TextViewManager CreateTextViewManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.TextViews.TextViewManager", out assemblyName, out typeName);
			// Returns null when loading fails; the TextViewManager getter does not keep that null,
			// so each later access retries and can show the dialog again.
			return LoadAndCreateObject(assemblyName, typeName) as TextViewManager;
		}

		/// <summary>
		/// Unsupported versions get null before any loading starts. Each supported version maps to
		/// its own assembly and type suffix: for example "12.0" gives the VSCore12 assembly and
		/// type "...InternalDebuggerManager12".
		/// </summary>
		static InternalDebuggerManager CreateInternalDebuggerManager() {
			if (!IsVs10OrVs11OrVs12OrVs14())
				return null;
			string typeName = "DevExpress.ZenmeRix.Debugger.InternalDebuggerManager";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			if (IsVs10()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore10";
				typeName += "10";
			} else if (IsVs11()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore11";
				typeName += "11";
			} else if (IsVs12()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore12";
				typeName += "12";
			} else if (IsVs14()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore14";
				typeName += "14";
			}
			// Unlike GetVersionedAssemblyAndTypeNames, the assembly name here is a fixed literal;
			// only the version, culture and public key are copied from the executing assembly.
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			return LoadAndCreateObject(assemblyName, typeName) as InternalDebuggerManager;
		}

		static ProjectManager CreateProjectManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.Projects.ProjectManager", out assemblyName, out typeName);
			// The project, solution and VC project managers are each initialized with the stored
			// DTE right after creation, before their getter caches them.
			var result = (ProjectManager)LoadAndCreateObject(assemblyName, typeName);
			result.Initialize(g_ApplicationObject);
			return result;
		}

		static SolutionManager CreateSolutionManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.Solution.SolutionManager", out assemblyName, out typeName);
			var result = (SolutionManager)LoadAndCreateObject(assemblyName, typeName);
			// Also called from Initialize, where any exception raised here is caught and resets
			// the state to Uninitialized.
			result.Initialize(g_ApplicationObject);
			return result;
		}

		static VCProjectManager CreateVCProjectManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.VCProjectInfo.VCProjectManager", out assemblyName, out typeName);
			// On "11.0" this resolves to the "11" build, on "12.0" and "14.0" to the "12" build.
			var result = (VCProjectManager)LoadAndCreateObject(assemblyName, typeName);
			result.Initialize(g_ApplicationObject);
			return result;
		}

		static WebProjectManager CreateWebProjectManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.WebProjectInfo.WebProjectManager", out assemblyName, out typeName);
			// The web and CPS project managers are returned without an Initialize call.
			return (WebProjectManager)LoadAndCreateObject(assemblyName, typeName);
		}

		static CPSProjectManager CreateCPSProjectManager() {
			AssemblyName assemblyName;
			string typeName;
			GetVersionedAssemblyAndTypeNames("DevExpress.ZenmeRix.CPSProjectInfo.CPSProjectManager", out assemblyName, out typeName);
			return (CPSProjectManager)LoadAndCreateObject(assemblyName, typeName);
		}

		/// <summary>
		/// Each disposal helper calls ShutDown on the cached manager and clears the field under the
		/// same lock the getter uses, so a later access builds a fresh instance.
		/// </summary>
		static void DiposeMenuManager() {
			lock (g_MenuManagerLocker) {
				if (g_MenuManager != null) {
					g_MenuManager.ShutDown();
					g_MenuManager = null;
				}
			}
		}

		static void DisposeProjectManager() {
			lock (g_ProjectManagerLocker) {
				if (g_ProjectManager != null) {
					g_ProjectManager.ShutDown();
					g_ProjectManager = null;
				}
			}
		}

		static void DisposeSolutionManager() {
			lock (g_SolutionManagerLocker) {
				if (g_SolutionManager != null) {
					g_SolutionManager.ShutDown();
					g_SolutionManager = null;
				}
			}
		}

		static void DisposeVCProjectManager() {
			lock (g_VCProjectManagerLocker) {
				if (g_VCProjectManager != null) {
					g_VCProjectManager.ShutDown();
					g_VCProjectManager = null;
				}
			}
		}

		/// <summary>
		/// After this, ApplicationObject and every IsVs check throw ObjectDisposedException.
		/// </summary>
		static void DisposeApplicationObject() {
			lock (g_ApplicationObjectLocker) {
				g_ApplicationObject = null;
			}
		}

		/// <summary>
		/// The debugger manager is released through Dispose rather than ShutDown.
		/// </summary>
		static void DiposeInternalDebuggerManager() {
			lock (g_DebuggerManagerLocker) {
				if (g_DebuggerManager != null) {
					g_DebuggerManager.Dispose();
					g_DebuggerManager = null;
				}
			}
		}

		/// <summary>
		/// Throws rather than returning null, both before Initialize and after ShutDown.
		/// </summary>
		internal static DTE ApplicationObject {
			get {
				lock (g_ApplicationObjectLocker) {
					if (g_ApplicationObject == null)
						throw new ObjectDisposedException("ApplicationObject");
					return g_ApplicationObject;
				}
			}
		}

		/// <summary>
		/// False during both the Initializing and ShuttingDown states, not only when uninitialized.
		/// </summary>
		internal static bool Initialized {
			get {
				lock (g_StateLocker) {
					return g_State == ManagerState.Initialized;
				}
			}
		}
		/// <summary>
		/// The version checks are exact string comparisons against DTE.Version, read anew on each
		/// call. A version such as "15.0" matches none of them, so IsVs10OrVs11OrVs12OrVs14 is
		/// false and the optional factories below return null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs10() {
			return ApplicationObject.Version == "10.0";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs11() {
			return ApplicationObject.Version == "11.0";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs12() {
			return ApplicationObject.Version == "12.0";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs14() {
			return ApplicationObject.Version == "14.0";
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs10OrVs11() {
			return IsVs10() || IsVs11();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsVs10OrVs11OrVs12OrVs14() {
			return IsVs10() || IsVs11() || IsVs12() || IsVs14();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Initialize(object applicationObject) {
			lock (g_StateLocker) {
				if (g_State != ManagerState.Uninitialized)
					return;

				if (applicationObject == null)
					throw new ArgumentNullException("applicationObject");
				if (!(applicationObject is DTE))
					throw new ArgumentException("applicationObject must implement the EnvDTE.DTE interface.", "applicationObject");
				g_State = ManagerState.Initializing;
				try {
					lock (g_ApplicationObjectLocker) {
						g_ApplicationObject = (DTE)applicationObject;
					};
					// The solution manager is the only one created eagerly. If it throws, the
					// exception is logged and the state returns to Uninitialized so Initialize can
					// be retried, but the DTE assigned just above stays stored.
					lock (g_SolutionManagerLocker) {
						g_SolutionManager = CreateSolutionManager();
					};
				} catch (Exception ex) {
					Log.SendException("Exception raised while initializing the VSCore manager.", ex);
					g_State = ManagerState.Uninitialized;
					return;
				}
				g_State = ManagerState.Initialized;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void BeginShutDown() {
			_HostShutingDown = true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void ShutDown() {
			lock (g_StateLocker) {
				g_State = ManagerState.ShuttingDown;
				try {
					DiposeMenuManager();
					DisposeProjectManager();
					DisposeSolutionManager();
					DisposeVCProjectManager();
					DisposeApplicationObject();
					DiposeInternalDebuggerManager();
				} catch (Exception ex) {
					Log.SendException("Exception raised while shutting down the VSCore manager.", ex);
					g_State = ManagerState.Initialized;
					return;
				}
				g_State = ManagerState.Uninitialized;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void InvalidateMenuManager() {
			lock (g_MenuManagerLocker) {
				g_MenuManager = null;
			}
		}

		/// <summary>
		/// Needs a stored DTE but no particular state. The unqualified DXInfoProvider resolves
		/// against this namespace before the imported ones. It is used only on supported versions
		/// and only when it reports Valid; otherwise the common DXInfoProvider is set.
		/// </summary>
		public static void InitializeZenmeRixPaths() {
			if (IsVs10OrVs11OrVs12OrVs14()) {
				IDXInfoProvider vsDXInfoProvider = new DXInfoProvider();
				if (vsDXInfoProvider.Valid) {
					ZenmeRixPaths.SetDXInfoProvider(vsDXInfoProvider);
					return;
				}
			}
			IDXInfoProvider dxInfoProvider = new DevExpress.CodeRush.Common.DXInfoProvider();
			ZenmeRixPaths.SetDXInfoProvider(dxInfoProvider);
		}

		/// <summary>
		/// CreateMenuManager always returns a non-null manager, loaded or default, so Menus caches
		/// it after the first access.
		/// </summary>
		public static MenuManager Menus {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_MenuManagerLocker) {
					if (g_MenuManager == null) {
						g_MenuManager = CreateMenuManager();
					}
					return g_MenuManager;
				}
			}
		}

		/// <summary>
		/// Like the other checked getters, this needs the Initialized state and creates at most one
		/// instance per successful creation.
		/// </summary>
		public static ProjectManager Projects {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_ProjectManagerLocker) {
					if (g_ProjectManager == null) {
						g_ProjectManager = CreateProjectManager();
					}
					return g_ProjectManager;
				}
			}
		}

		public static SolutionManager Solution {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_SolutionManagerLocker) {
					if (g_SolutionManager == null) {
						g_SolutionManager = CreateSolutionManager();
					}
					return g_SolutionManager;
				}
			}
		}

		public static VCProjectManager VCProject {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_VCProjectManagerLocker) {
					if (g_VCProjectManager == null) {
						g_VCProjectManager = CreateVCProjectManager();
					}
					return g_VCProjectManager;
				}
			}
		}

		public static WebProjectManager WebProject {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_WebProjectManagerLocker) {
					if (g_WebProjectManager == null) {
						g_WebProjectManager = CreateWebProjectManager();
					}
					return g_WebProjectManager;
				}
			}
		}

		public static CPSProjectManager CPSProject {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_CPSProjectManagerLocker) {
					if (g_CPSProjectManager == null) {
						g_CPSProjectManager = CreateCPSProjectManager();
					}
					return g_CPSProjectManager;
				}
			}
		}

		/// <summary>
		/// A failed load is not cached here, so each access repeats the load attempt.
		/// </summary>
		public static TextViewManager TextViewManager {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_TextViewManagerLocker) {
					if (g_TextViewManager == null) {
						g_TextViewManager = CreateTextViewManager();
					}
					return g_TextViewManager;
				}
			}
		}

		/// <summary>
		/// Returns null on unsupported versions and, because null is not cached, re-evaluates the
		/// version on each access.
		/// </summary>
		public static InternalDebuggerManager InternalDebuggerManager {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_DebuggerManagerLocker) {
					if (g_DebuggerManager == null) {
						g_DebuggerManager = CreateInternalDebuggerManager();
					}
					return g_DebuggerManager;
				}
			}
		}

		public static VSExtensionsManager VSExtensionsManager {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_VSExtensionsManagerLocker) {
					if (g_VSExtensionsManager == null) {
						g_VSExtensionsManager = CreateVSExtensionsManager();
					}
					return g_VSExtensionsManager;
				}
			}
		}

		/// <summary>
		/// Unchecked and uncached: every access on a supported version builds a new
		/// ExtensionManager.
		/// </summary>
		public static ExtensionManager ExtensionManager {
			get {
				if (!IsVs10OrVs11OrVs12OrVs14())
					return null;
				return new ExtensionManager();
			}
		}

		/// <summary>
		/// Not cached either, so every access loads and creates a new instance. "11.0", "12.0" and
		/// "14.0" all share the "11" suffix for both the assembly and the type.
		/// </summary>
		public static IVsixPluginExtensionService VsixPluginExtensionService {
			get {
				if (!IsVs10OrVs11OrVs12OrVs14())
					return null;
				string typeNamePattern = string.Empty;
				if (IsVs10())
					typeNamePattern = "10";
				else if (IsVs11() || IsVs12() || IsVs14())
					typeNamePattern = "11";
				string typeName = "DevExpress.CodeRush.VSCore.VsixPluginExtensionService" + typeNamePattern;
				AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
				AssemblyName assemblyName = new AssemblyName();
				assemblyName.Name = "DevExpress.CodeRush.VSCore" + typeNamePattern;
				assemblyName.Version = currentAssemblyName.Version;
				assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
				assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
				return LoadAndCreateObject(assemblyName, typeName) as IVsixPluginExtensionService;
			}
		}

		/// <summary>
		/// Never null after the first access because CreateBuildEngine falls back to MsBuildEngine.
		/// </summary>
		public static IBuildEngine BuildEngine {
			get {
				VerifyState(ManagerState.Initialized);
				lock (g_BuildEngineLocker) {
					if (g_BuildEngine == null) {
						g_BuildEngine = CreateBuildEngine();
					}
					return g_BuildEngine;
				}
			}
		}

		/// <summary>
		/// Reads the flag without a lock; it turns true once BeginShutDown has run.
		/// </summary>
		public static bool IsVSShutingDown {
			get { return _HostShutingDown; }
		}

		/// <summary>
		/// The type name is the same on every version; only the assembly differs, with "12.0" and
		/// "14.0" sharing VSCore12. The direct cast throws if the loaded object does not implement
		/// IVBQuickFixAggregator.
		/// </summary>
		public static IVBQuickFixAggregator CreateVBQuickFixAggregator() {
			if (!IsVs10OrVs11OrVs12OrVs14())
				return null;
			string typeName = "DevExpress.CodeRush.Core.SmartTags.VBQuickFixAggregator";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			if (IsVs10()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore10";
			} else if (IsVs11()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore11";
			} else if (IsVs12() || IsVs14()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore12";
			}
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			return (IVBQuickFixAggregator)LoadAndCreateObject(assemblyName, typeName);
		}

		/// <summary>
		/// Loads from one unversioned assembly; the version check only decides whether to try at
		/// all.
		/// </summary>
		public static object CreateVSFontAndColorSettingsProvider() {
			if (!IsVs10OrVs11OrVs12OrVs14())
				return null;
			string typeName = "DevExpress.ZenmeRix.Wpf.VSFontAndColorSettingsProvider";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			assemblyName.Name = "DevExpress.ZenmeRix.Wpf";
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			return LoadAndCreateObject(assemblyName, typeName);
		}

		/// <summary>
		/// Uses the same assembly mapping as CreateVBQuickFixAggregator and returns a new, uncached
		/// object on each call.
		/// </summary>
		public static object CreateIntellisenseUIContext() {
			if (!IsVs10OrVs11OrVs12OrVs14())
				return null;
			string typeName = "DevExpress.IntelliRush.DefaultIntellisenseUIContext";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			if (IsVs10()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore10";
			} else if (IsVs11()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore11";
			} else if (IsVs12() || IsVs14()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore12";
			}
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			return LoadAndCreateObject(assemblyName, typeName);
		}

		/// <summary>
		/// "10.0", "11.0" and "12.0" all load from VSCore10, and only "14.0" loads from VSCore14.
		/// </summary>
		public static object CreateIntellisenseCompletionManager() {
			if (!IsVs10OrVs11OrVs12OrVs14())
				return null;
			string typeName = "DevExpress.IntelliRush.DefaultIntellisenseCompletionManager";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			if (IsVs10() || IsVs11() || IsVs12()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore10";
			} else if (IsVs14()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore14";
			}
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			return LoadAndCreateObject(assemblyName, typeName);
		}

		/// <summary>
		/// Only "11.0", "12.0" and "14.0" get a manager, and all of them load it from VSCore11. A
		/// loaded manager is initialized with the stored DTE before being returned.
		/// </summary>
		public static IVsQuickLaunchManager QuickLaunchManager {
			get {
				if (_QuickLaunchManager != null)
					return _QuickLaunchManager;
				if (!IsVs11() && !IsVs12() && !IsVs14())
					return null;
				string typeName = "DevExpress.CodeRush.QuickLaunch.QuickLaunchManager";
				AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
				AssemblyName assemblyName = new AssemblyName();
				if (IsVs10()) {
					assemblyName.Name = "DevExpress.CodeRush.VSCore10";
				} else if (IsVs11() || IsVs12() || IsVs14()) {
					assemblyName.Name = "DevExpress.CodeRush.VSCore11";
				}
				assemblyName.Version = currentAssemblyName.Version;
				assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
				assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
				_QuickLaunchManager = (IVsQuickLaunchManager)LoadAndCreateObject(assemblyName, typeName);
				if (_QuickLaunchManager != null)
					_QuickLaunchManager.Initialize(g_ApplicationObject);
				return _QuickLaunchManager;
			}
		}

		/// <summary>
		/// Versions other than "11.0", "12.0" and "14.0" get a plain VSImageThemingBase, which is
		/// cached. "11.0" loads from VSCore11, while "12.0" and "14.0" load from VSCore12. A loaded
		/// instance is initialized with the DTE, and a failed load leaves the cache null so the
		/// next call retries.
		/// </summary>
		public static VSImageThemingBase GetVSImageTheming() {
			if (vsImageTheming != null)
				return vsImageTheming;
			if (!IsVs11() && !IsVs12() && !IsVs14()) {
				vsImageTheming = new VSImageThemingBase();
				return vsImageTheming;
			}
			string typeName = "DevExpress.CodeRush.VSCore.VsThemes.VSImageTheming";
			AssemblyName currentAssemblyName = Assembly.GetExecutingAssembly().GetName();
			AssemblyName assemblyName = new AssemblyName();
			if (IsVs11()) {
				assemblyName.Name = "DevExpress.CodeRush.VSCore11";
			} else {
				assemblyName.Name = "DevExpress.CodeRush.VSCore12";
			}
			assemblyName.Version = currentAssemblyName.Version;
			assemblyName.CultureInfo = currentAssemblyName.CultureInfo;
			assemblyName.SetPublicKey(currentAssemblyName.GetPublicKey());
			vsImageTheming = LoadAndCreateObject(assemblyName, typeName) as VSImageThemingBase;
			if (vsImageTheming != null)
				vsImageTheming.Initialize(g_ApplicationObject);
			return vsImageTheming;
		}
	}
}
