/*
 * Finds plug-in assemblies in several folder groups, keeps them in separate collections, and
 * decides when each one loads: at start-up, on idle, on demand, or after postponed restrictions
 * are lifted. The constructor reads registry and stored options, scans folders, loads product
 * modules at once and restores saved profiles. StartUpLoader later loads the remaining
 * collections, optionally after a background pre-load pass. Profiles are XML files, one per
 * collection: they are read at start, re-read when a system event signals a settings change, and
 * written back by UnloadAll before the collections are cleared. A static, reference-counted
 * storage object is held open around each load, store and reload pass.
 */
namespace DevExpress.ZenmeRix.Loader {
	using System;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Xml;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security.Permissions;
	using System.Threading;
	using Extensibility;
	using Microsoft.Win32;
	using DevExpress.ZenmeRix.Threading;
	using DevExpress.ZenmeRix.Collections;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.Diagnostics;
	using DevExpress.CodeRush.Diagnostics.Loader;
	using DevExpress.ZenmeRix.IO;
	using DevExpress.ZenmeRix.Win32;
	using DevExpress.CodeRush.VSCore;
	using Action = System.Action;

	/// <summary>
	/// Implements both loader interfaces. One instance owns every collection and the registration
	/// state, and its Register methods attach items to whichever assembly is being profiled at the
	/// time.
	/// </summary>
	public class LoaderEngine : ILoaderEngine, ILoaderService {
		// constants
		private const string
			STR_LoadingProductModulePlugIns = "Loading product module plug-ins",
			STR_LoadingSystemPlugIns = "Loading system plug-ins",
			STR_LoadingPlugIns = "Loading plugins",
			STR_LoadingCommunityPlugIns = "Loading community plugins",
			STR_LoadingCommunitySystemPlugIns = "Loading community system plugins",
			STR_AssemblyPattern = "*.dll",
			REG_LoadDXPlugInsOnly = "LoadDXPlugInsOnly",
			CATEGORY_Loader = "Loader",
			CATEGORY_Diagnostics = "Diagnostics",
			PAGENAME_Options = "Options",
			PAGENAME_Loader = "Loader",
			STR_SysEventName = "CodeRushSettingsLoaderChangedEvent",
			STR_PlugInUserData = "PlugIn User Data";
		private const uint
			UINT_TimeOutInterval = 500; // <- .5 second, very small interval.
		// fields
		private bool
			_SolutionParsed;
		/// <summary>
		/// Maps an event name to an ArrayList of plug-in assemblies waiting for that event.
		/// AddEventListener fills it, and DemandEvent empties it one name at a time.
		/// </summary>
		private Hashtable
			_EventListeners = DictionaryFactory.CreateAdaptiveHash();
		private IFeedback
			_Feedback;
		/// <summary>
		/// One collection per source folder group. The first five are filled from disk. The last
		/// three are created with an empty source path and are only exposed through properties
		/// here.
		/// </summary>
		private PlugInAssemblyCollection
			_ProductModuleAssemblies,
			_SystemAssemblies,
			_PlugInAssemblies,
			_CommunityAssemblies,
			_CommunitySystemAssemblies,
			_EvaluationAssemblies,
			_ExpiredAssemblies,
			_FutureAssemblies;
		/// <summary>
		/// Both are set from outside through SetProfilingAssembly and SetLoadedAssembly, and
		/// together they decide Profiling.
		/// </summary>
		private PlugInAssembly
			_ProfilingAssembly,
			_LoadedAssembly;
		private bool
			_LoadDXPlugInsOnly;
		/// <summary>
		/// True only while LoadCollection(collection) runs. It is reset in a finally block, so a
		/// load that throws still leaves it false.
		/// </summary>
		internal bool
			_LoadingCollection;
		/// <summary>
		/// Extra paths read from stored options. After the options are read, the two community
		/// arrays also receive paths from the extension service.
		/// </summary>
		private string[]
			_UserProductModulesPaths,
			_UserSystemPlugInPaths,
			_UserPlugInPaths,
			_CommunityPlugInPaths,
			_CommunitySystemPlugInsPath;
		private SystemEventThread
			_SystemEventThread;
		/// <summary>
		/// File name, without folder or extension, that scanning skips. SetPreDefines sets it
		/// before any folder is scanned.
		/// </summary>
		internal string
			_DisabledAssembly;
		private bool
		    _IsZenmeRixVersionNew;
		private bool _UseRawAssemblyLoad;
		/// <summary>
		/// Shared by every instance and reference-counted through the static Get/Release pair
		/// below.
		/// </summary>
		private static DecoupledStorage
			_PlugInUserDataStorage;
		private static int
			_PlugInUserDataStorageCount;
		// pseudo private fields (can be accessed directly, but better to use accessor)
		private SystemEventThread SystemEventThread {
			get {
				// Created lazily on first access, with events marshalled through the host
				// synchronization object and the thread started at once. The constructor's
				// subscription to Event is the first access.
				if (_SystemEventThread == null) {
					_SystemEventThread = new SystemEventThread(STR_SysEventName, UINT_TimeOutInterval);
					_SystemEventThread.SynchronizingObject = CodeRush.Synchronization;
					_SystemEventThread.EnableRaisingEvents = true;
					_SystemEventThread.Start();
				}
				return _SystemEventThread;
			}
		}
		// constructor
		public LoaderEngine(IFeedback feedback) {
			LogBase<Log>.Send("Initializing loader engine...");
			_Feedback = feedback;
			// SetPreDefines must run before any scan because scanning consults IsDisabledAssembly.
			// Options must be read before the extension-service paths: ReadUserOverrides assigns
			// the community path arrays and GetVsixPluginPaths appends to them, so swapping the
			// two would drop the extension paths.
			SetPreDefines();
			GetLoadOptions();
			GetVsixPluginPaths();
			// These three collections have no source path, so nothing in this class scans them.
			_EvaluationAssemblies = new PlugInAssemblyCollection(this, string.Empty);
			_ExpiredAssemblies = new PlugInAssemblyCollection(this, string.Empty);
			_FutureAssemblies = new PlugInAssemblyCollection(this, string.Empty);
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			// This constructor will set the source directory
			_ProductModuleAssemblies = new PlugInAssemblyCollection(this, paths.GetPath("ZenmeRix", PathType.WindowsAppDataLocalPreferred));
			_SystemAssemblies = new PlugInAssemblyCollection(this, paths.SystemPlugInsPath);
			_PlugInAssemblies = new PlugInAssemblyCollection(this, paths.PlugInsPath);
			_CommunityAssemblies = new PlugInAssemblyCollection(this, paths.SeanceCommunityPlugInsPath);
			_CommunitySystemAssemblies = new PlugInAssemblyCollection(this, paths.SeanceCommunitySystemPath);
			// Get plugins
			GetProductModules();
			// Product modules are the only collection loaded inside the constructor. The other
			// collections are only populated here and are loaded later by StartUpLoader.
			LoadCollection(STR_LoadingProductModulePlugIns, _ProductModuleAssemblies);
			ProductManager.Initialize();
			// Profiles are read before the folder scans below, so entries restored from XML are
			// already present and the scans add only files the collection does not yet hold. When
			// the stored version differs, no profiles are read and every plug-in is discovered
			// from disk.
			if (!_IsZenmeRixVersionNew)
				LoadProfiles();
			else
				LogBase<Log>.SendMsg("ZenmeRix version number has changed -- discarding old plug-in profiles");
			SystemEventThread.Event += OnFileChanged;
			CodeRush.Menus.InitializeToolBars();
			// Each call fills its own collection. The two community scans are skipped when their
			// folder is the same as another collection's.
			GetSystemPlugIns();
			GetPlugIns();
			GetCommunitySystemPlugins();
			GetCommunityPlugins();
		}
		/// <summary>
		/// Picks the single assembly name to skip, using the alternative name when the host version
		/// is at least the VS2013 enum value.
		/// </summary>
		private void SetPreDefines() {
			_DisabledAssembly = "ElmeLix";
			if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2013))
				_DisabledAssembly = "ElmeLix08";
		}
		internal bool IsDisabledAssembly(string fileName) {
			// Matching uses the file name without folder or extension and ignores case, so
			// "C:\x\ElmeLix.DLL" matches.
			string name = Path.GetFileNameWithoutExtension(fileName);
			return name.Equals(_DisabledAssembly, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// Later sources override earlier ones: first the local-machine registry value, then the
		/// current-user value, then the stored Overrides value, which takes the registry result as
		/// its default.
		/// </summary>
		private void GetLoadOptions() {
			_LoadDXPlugInsOnly = false;
			string registryRoot = ZenmeRixPaths.GetInstance().RegistryRoot;
			ReadLocalMachineValues(registryRoot);
			ReadCurrentUserValues(registryRoot);
			ReadUserOverrides();
		}
		private void GetVsixPluginPaths() {
			// Any failure from the extension service is logged and leaves the paths as they were
			// read from options. Combine returns an empty array when either side is null, so a
			// null stored list ends up as an empty array rather than the extension paths.
			try {
				IVsixPluginExtensionService service = Manager.VsixPluginExtensionService;
				if (service == null)
					return;
				IEnumerable<string> vsixPluginPaths = service.GetVsixPluginPaths();
				if (vsixPluginPaths != null) {
					List<string> tmp = new List<string>(vsixPluginPaths);
					_CommunityPlugInPaths = Combine(_CommunityPlugInPaths, tmp.ToArray());
				}
				IEnumerable<string> vsixSystemPluginPaths = service.GetVsixSystemPluginPaths();
				if (vsixSystemPluginPaths != null) {
					List<string> tmp = new List<string>(vsixSystemPluginPaths);
					_CommunitySystemPlugInsPath = Combine(_CommunitySystemPlugInsPath, tmp.ToArray());
				}
			}
			catch (Exception ex) {
				LogBase<Log>.SendException(ex);
			}
		}
		private void ReadCurrentUserValues(string registryRoot) {
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot))
				ReadRegistryValues(key);
		}
		private void ReadLocalMachineValues(string registryRoot) {
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryRoot))
				ReadRegistryValues(key);
		}
		/// <summary>
		/// Only a value stored as a 32-bit integer counts. 1 sets the flag and any other integer
		/// clears it. A missing value, a value of another type, or a null key (absent subkey)
		/// leaves the earlier setting unchanged.
		/// </summary>
		private void ReadRegistryValues(RegistryKey key) {
			if (key == null)
				return;
			object dwordObject = key.GetValue(REG_LoadDXPlugInsOnly);
			if (dwordObject != null && dwordObject.GetType() == typeof(System.Int32)) {
				if ((int)dwordObject == 1) {
					_LoadDXPlugInsOnly = true;
					return;
				}
				_LoadDXPlugInsOnly = false;
			}
		}
		private void ReadUserOverrides() {
			// One storage object serves every read and is disposed at the end of the block.
			using (DecoupledStorage storage = GetLoaderOptionsStorage()) {
				_LoadDXPlugInsOnly = storage.ReadBoolean("Overrides", REG_LoadDXPlugInsOnly, _LoadDXPlugInsOnly);
				_UserProductModulesPaths = storage.ReadStrings("Paths", "ProductModule", true);
				_UserSystemPlugInPaths = storage.ReadStrings("Paths", "System", true);
				_UserPlugInPaths = storage.ReadStrings("Paths", "PlugIns", true);
				_CommunityPlugInPaths = storage.ReadStrings("Paths", "CommunityPlugIns", true);
				_CommunitySystemPlugInsPath = storage.ReadStrings("Paths", "CommunitySystem", true);
				// Compared with the stored version here. The new version is written only at
				// shutdown, by SaveZenmeRixVersion.
				_IsZenmeRixVersionNew = IsZenmeRixVersionNew(storage);
				_UseRawAssemblyLoad = storage.ReadBoolean("Loader", "UseRawAssemblyLoad", false);
			}
		}
		private DecoupledStorage GetLoaderOptionsStorage() {
			return new DecoupledStorage(CATEGORY_Loader, PAGENAME_Options);
		}
		private DecoupledStorage GetDiagnosticsOptionsStorage() {
			return new DecoupledStorage(CATEGORY_Diagnostics, PAGENAME_Loader);
		}
		private string GetZenmeRixVersion() {
			string ZenmeRixVersion = AssemblyInfo.Version;
			return ZenmeRixVersion.Substring(0, ZenmeRixVersion.LastIndexOf("."));
		}
		private bool IsZenmeRixVersionNew(DecoupledStorage storage) {
			string ZenmeRixVersionKit = storage.ReadString("General", "LastZenmeRixVersion");
			string ZenmeRixVersion = GetZenmeRixVersion();
			return ZenmeRixVersionKit != ZenmeRixVersion;
		}
		/// <summary>
		/// Writes only when the stored value differs. UnloadAll calls it after profiles are stored,
		/// so the next start sees a matching version and loads those profiles.
		/// </summary>
		private void SaveZenmeRixVersion() {
			using (DecoupledStorage storage = GetLoaderOptionsStorage()) {
				if (!IsZenmeRixVersionNew(storage)) return;
				string Kit = GetZenmeRixVersion();
				storage.WriteString("General", "LastZenmeRixVersion", Kit);
			}
		}
		/// <summary>
		/// Returns array1 followed by array2, so {a,b} and {c} give {a,b,c}. If either argument is
		/// null the result is an empty array, and the other side is dropped as well.
		/// </summary>
		private string[] Combine(string[] array1, string[] array2) {
			if (array1 == null || array2 == null) {
				return new string[0];
			}
			string[] array = new string[array1.Length + array2.Length];
			Array.Copy(array1, array, array1.Length);
			Array.Copy(array2, 0, array, array1.Length, array2.Length);
			return array;
		}
		/// <summary>
		/// Creates a PlugInAssembly for each file that is not already in the collection (matched by
		/// ContainsFileName) and is not the disabled name. The fresh flag is only ever set to true
		/// here; it marks entries added after start-up so that CanLoadOnIdle skips them.
		/// </summary>
		private void GetPlugInAssemblies(string[] fileNames, PlugInAssemblyCollection collection, bool freshInCollection) {
			if (fileNames.Length == 0)
				return;
			LogBase<Log>.Send("GetPlugInAssemblies");
			for (int i = 0; i < fileNames.Length; i++) {
				if (!collection.ContainsFileName(fileNames[i]) &&
					!IsDisabledAssembly(fileNames[i])) {
					LogBase<Log>.SendMsg("Adding plugin assembly for {0}", fileNames[i]);
					PlugInAssembly plugInAssembly = new PlugInAssembly(this, fileNames[i]);
					if (freshInCollection)
						plugInAssembly.FreshInCollection = freshInCollection;
					collection.Add(plugInAssembly);
				}
			}
		}
		private void GetProductModules() {
			// Product modules use the local-preferred path type, while GetPlugIns uses the
			// roaming-preferred one.
			string[] zenmeRixPlugIns = GetPlugInsPaths(_UserProductModulesPaths, PathType.WindowsAppDataLocalPreferred);
			GetPlugInAssemblies(zenmeRixPlugIns, _ProductModuleAssemblies, false);
		}
		private string[] GetPlugInsPaths(string[] userPaths, PathType pathType) {
			// We need to make sure we don't load the same plugin from two different locations
			Dictionary<string, string> plugIns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			// Files are keyed by short name, ignoring case, and the first one added wins. The base
			// folder therefore beats installed products, which beat user paths: Foo.dll found in
			// both the base folder and a user path keeps the base-folder copy.
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			// Get ZenmeRix plugins
			AddPlugInFiles(plugIns, paths.GetPath("ZenmeRix", pathType));
			// Get installed product plugins
			string[] installedProducts = paths.GetInstalledProducts();
			foreach (string installedProductKit in installedProducts) {
				string path = paths.GetPath(installedProductKit, pathType);
				AddPlugInFiles(plugIns, path);
			}
			// Get User plugins
			AddPlugInFiles(plugIns, userPaths);
			// Convert Dictionary to array
			int count = plugIns.Values.Count;
			string[] results = new string[count];
			plugIns.Values.CopyTo(results, 0);
			return results;
		}
		/// <summary>
		/// Returns without scanning when either argument is null or the collection's source folder
		/// is missing or empty. Otherwise the folder's *.dll files are joined with the configured
		/// extra paths and added.
		/// </summary>
		private void GetPlugInCollection(string[] pluginPaths, PlugInAssemblyCollection assemblyCollection) {
			if (pluginPaths == null || assemblyCollection == null)
				return;
			string paths = assemblyCollection.SourcePath;
			if (string.IsNullOrEmpty(paths) || !Directory.Exists(paths)) {
				LogBase<Log>.SendMsg(string.Format("Directory: {0} doesn't exist.", paths));
				return;
			}
			string[] plugins = Combine(Directory.GetFiles(paths, STR_AssemblyPattern), pluginPaths);
			GetPlugInAssemblies(plugins, assemblyCollection, false);
		}
		private void GetSystemPlugIns() {
			GetPlugInCollection(_UserSystemPlugInPaths, _SystemAssemblies);
		}
		private void GetPlugIns() {
			string[] plugins = GetPlugInsPaths(_UserPlugInPaths, PathType.WindowsAppDataRoamingPreferred);
			GetPlugInAssemblies(plugins, _PlugInAssemblies, false);
		}
		private void GetCommunityPlugins() {
			if (!CanLoadCommunityPlugIns())
				return;
			GetPlugInCollection(_CommunityPlugInPaths, _CommunityAssemblies);
		}
		private void GetCommunitySystemPlugins() {
			if (!CanLoadCommunitySystemPlugIns())
				return;
			GetPlugInCollection(_CommunitySystemPlugInsPath, _CommunitySystemAssemblies);
		}
		/// <summary>
		/// Refuses when the community folder equals, ignoring case, the plug-in, system or
		/// community-system folder, so one folder is never scanned into two collections.
		/// </summary>
		private bool CanLoadCommunityPlugIns() {
			string communityDirectroryPath = _CommunityAssemblies.SourcePath;
			if (communityDirectroryPath.Equals(_PlugInAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
				return false;
			if (communityDirectroryPath.Equals(_SystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
				return false;
			if (communityDirectroryPath.Equals(_CommunitySystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		/// <summary>
		/// Refuses when the community-system folder equals, ignoring case, the plug-in or system
		/// folder.
		/// </summary>
		private bool CanLoadCommunitySystemPlugIns() {
			string directroryPath = _CommunitySystemAssemblies.SourcePath;
			if (directroryPath.Equals(_PlugInAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
				return false;
			if (directroryPath.Equals(_SystemAssemblies.SourcePath, StringComparison.OrdinalIgnoreCase))
				return false;
			return true;
		}
		/// <summary>
		/// Community profiles are stored and reloaded only when the source path equals the
		/// CommunityPlugInsPath value, which is a different property from the one the collection
		/// was built with.
		/// </summary>
		private bool CanUnLoadCommunityPlugIns() {
			string communityDirectroryPath = _CommunityAssemblies.SourcePath;
			return communityDirectroryPath.Equals(ZenmeRixPaths.GetInstance().CommunityPlugInsPath, StringComparison.OrdinalIgnoreCase);
		}
		private bool CanUnLoadCommunitySystemPlugIns() {
			string directroryPath = _CommunitySystemAssemblies.SourcePath;
			return directroryPath.Equals(ZenmeRixPaths.GetInstance().CommunitySystemPath, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// The first file with a given short name wins; later files with the same name, ignoring
		/// case, are dropped.
		/// </summary>
		private static void AddPlugInFiles(Dictionary<string, string> plugIns, string[] files) {
			foreach (string fullPath in files) {
				string shortName = Path.GetFileName(fullPath);
				if (!plugIns.ContainsKey(shortName))
					plugIns.Add(shortName, fullPath);
			}
		}
		/// <summary>
		/// A missing folder is logged and adds nothing.
		/// </summary>
		private static void AddPlugInFiles(Dictionary<string, string> plugIns, string path) {
			if (!Directory.Exists(path)) {
				LogBase<Log>.SendMsg(string.Format("Directory: {0} doesn't exist.", path));
				return;
			}
			string[] files = Directory.GetFiles(path, STR_AssemblyPattern);
			AddPlugInFiles(plugIns, files);
		}
		// methods (private & internal)
		private bool CanLoadOnIdle(PlugInAssembly plugIn) {
			// Active means that unprofiled and changed assemblies are treated as active
			return !plugIn.Loaded && plugIn.ActiveLoadType == PlugInLoadType.OnIdle && !plugIn.FreshInCollection && plugIn.ExistOnStartUp && plugIn.ExistsOnDisk;
		}
		/// <summary>
		/// Loads at most one plug-in: the first that passes CanLoadOnIdle. That requires it to be
		/// unloaded, marked OnIdle, present at start-up and on disk, and not added after start-up.
		/// Returns null when none qualifies or the collection reports no unloaded plug-ins.
		/// </summary>
		private PlugInAssembly IdleLoadPlugIn(PlugInAssemblyCollection collection) {
			if (!collection.HasUnloadedPlugIns)
				return null;
			int i = 0;
			// The index advances only if slot i still holds the same plug-in. If the collection
			// changed, the same slot is checked again, and a collection that shrank below i ends
			// the loop.
			while (i < collection.Count) {
				PlugInAssembly plugIn = collection[i];
				if (CanLoadOnIdle(plugIn)) {
					LogBase<Log>.SendMsg(ImageTypeClass.Violet, "Loading {0} on idle.", Path.GetFileNameWithoutExtension(plugIn.FileName));
					plugIn.Load();
					return plugIn;
				}
				else if (i < collection.Count && plugIn == collection[i])
					i++;
			}
			return null;
		}
		private string GetStorageWritePath(string fileName) {
			return ZenmeRixPaths.GetInstance().GetSettingsWritePath(Path.Combine(CATEGORY_Loader, fileName));
		}
		/// <summary>
		/// Demands read/write permission on the folder before creating it, so a denied permission
		/// throws before anything is created. StoreProfiles catches that exception.
		/// </summary>
		private void CreateDirectoryIfNeeded(string fileName) {
			string paths = Path.GetDirectoryName(fileName);
			FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Read | FileIOPermissionAccess.Write, paths);
			permission.Demand();
			if (!Directory.Exists(paths))
				Directory.CreateDirectory(paths);
		}
		/// <summary>
		/// Both outputs start empty and stay empty after any read error, which is logged. Callers
		/// then reject the file, because an empty version never equals the version string they
		/// require.
		/// </summary>
		private void ReadVersionAndSourcePath(string fileName, out string version, out string sourcePath) {
			version = string.Empty;
			sourcePath = string.Empty;
			try {
				using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
					XmlTextReader reader = new XmlTextReader(stream);
					try {
						// With no resolver set, the reader does not resolve external references in
						// the file.
						reader.XmlResolver = null;
						reader.WhitespaceHandling = WhitespaceHandling.None;
						reader.MoveToContent();
					    PlugInAssemblyCollection.ReadVersionAndSourcePath(reader, out version, out sourcePath);
					}
					finally {
						reader.Close();
					}
				}
			}
			catch (Exception exception) {
				LogBase<Log>.SendException(string.Format("Error reading from: {0}", fileName), exception);
			}
		}
		/// <summary>
		/// Returns true only after the profile XML has been applied to the collection. It returns
		/// false, so the caller can try the next location, when the file is missing, has a
		/// different version string, or names a source path that differs from the collection's or
		/// no longer exists. An exception clears the collection so that every plug-in is profiled
		/// again.
		/// </summary>
		private bool LoadProfilesFromFile(string fileName, PlugInAssemblyCollection collection, PlugInAssemblyCollection.NeedLoad needLoadCallback) {
			try {
				new FileIOPermission(FileIOPermissionAccess.Read, fileName).Demand();
				if (!File.Exists(fileName))
					return false;
				// Copy to a temporary file because the profile file is open and we can't open it again
				string tempFileName = Path.GetTempFileName();
				// The temporary copy is deleted in the finally block on every exit, including the
				// early false return.
				try {
					new FileIOPermission(FileIOPermissionAccess.Write, tempFileName).Demand();
					File.Copy(fileName, tempFileName, true);
					string version, sourcePath;
					ReadVersionAndSourcePath(tempFileName, out version, out sourcePath);
					// The version must equal this exact string; any other value, including an
					// empty one, rejects the file.
					if (version != "1.82" || !sourcePath.Equals(collection.SourcePath, StringComparison.OrdinalIgnoreCase) || !Directory.Exists(sourcePath))
						return false;
					// The copy is read fully into memory before parsing starts.
					MemoryStream stream = new MemoryStream(FileUtilities.ReadFile(tempFileName));
					XmlTextReader reader = new XmlTextReader(stream);
					try {
						reader.XmlResolver = null;
						reader.WhitespaceHandling = WhitespaceHandling.None;
						reader.MoveToContent();
						collection.LoadFromXml(reader, needLoadCallback);
					}
					finally {
						reader.Close();
					}
					return true;
				}
				finally {
					File.Delete(tempFileName);
				}
			}
			catch (Exception exception) {
				LogBase<Log>.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. Plug-ins will be re-profiled...", fileName), exception);
				collection.Clear();
				return false;
			}
		}
		/// <summary>
		/// Tries the preferred settings folder first and the install folder second, and uses the
		/// first file that validates. If neither validates, a warning is logged and the collection
		/// keeps whatever it already held.
		/// </summary>
		private void LoadProfiles(string fileName, PlugInAssemblyCollection collection, PlugInAssemblyCollection.NeedLoad needLoadCallback) {
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			string fileNameWithExtension = Path.Combine(CATEGORY_Loader, fileName);
			string path = Path.Combine(paths.SettingsPreferredPath, fileNameWithExtension);
			if (LoadProfilesFromFile(path, collection, needLoadCallback))
				return;
			path = Path.Combine(paths.SettingsInstallPath, fileNameWithExtension);
			if (LoadProfilesFromFile(path, collection, needLoadCallback))
				return;
			LogBase<Log>.SendWarning("Could not find valid version of {0}. Creating new file...", fileName);
		}
		/// <summary>
		/// Accepts the assembly if its folder equals, ignoring case, any supported path. A
		/// supported path that names an existing file is reduced to its folder, so "C:\p\X.dll"
		/// becomes "C:\p" and matches an assembly at "C:\p\Y.dll". Null input, an empty file name
		/// or no path list returns false.
		/// </summary>
		private bool NeedLoadAssembly(PlugInAssembly assembly, IEnumerable<string> supportedPaths) {
			if (assembly == null ||
				string.IsNullOrEmpty(assembly.FileName) ||
				supportedPaths == null)
				return false;
			string actualDirectory = new FileInfo(assembly.FileName).DirectoryName;
			foreach (string path in supportedPaths) {
				string spath = path;
				if (File.Exists(path))
					spath = Path.GetDirectoryName(path);
				if (string.Compare(spath, actualDirectory, true) == 0) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Reads profiles in the same order the collections are loaded later. Only the community
		/// collection gets a NeedLoadAssembly callback, built from the configured community paths
		/// plus its own source folder; the other collections pass null.
		/// </summary>
		private void LoadProfiles() {
			HighResolutionTimer timer = new HighResolutionTimer(true);
			// Keeps the shared storage open for the whole pass; the finally block releases it.
			GetPlugInUserDataStorage();
			try {
				LoadProfiles("system-plugin-profiles.xml", _SystemAssemblies, null);
				if (CanLoadCommunitySystemPlugIns())
					LoadProfiles("community-system-profiles.xml", _CommunitySystemAssemblies, null);
				LoadProfiles("plugin-profiles.xml", _PlugInAssemblies, null);
				if (CanLoadCommunityPlugIns()) {
					List<string> supportedPaths = new List<string>();
					if (_CommunityPlugInPaths != null &&
						_CommunityPlugInPaths.Length > 0) {
						supportedPaths.AddRange(_CommunityPlugInPaths);
					}
					supportedPaths.Add(_CommunityAssemblies.SourcePath);
					LoadProfiles("community-plugin-profiles.xml", _CommunityAssemblies,
						assembly => NeedLoadAssembly(assembly, supportedPaths));
				}
			}
			finally {
				ReleasePlugInUserDataStorage();
				timer.Stop();
				LogBase<Log>.SendMsg(ImageTypeClass.Clock, "Profiles loaded: {0} seconds.", timer.Duration.ToString("0.######"));
			}
		}
		/// <summary>
		/// The XML is built in a memory stream and handed to FileUtilities.WriteFile only once the
		/// document is complete. Errors, including a denied permission, are logged and not
		/// rethrown, so one failed file does not stop the others.
		/// </summary>
		private void StoreProfiles(string fileName, PlugInAssemblyCollection collection) {
			try {
				string fullPath = GetStorageWritePath(fileName);
				CreateDirectoryIfNeeded(fullPath);
				new FileIOPermission(FileIOPermissionAccess.Write, fullPath).Demand();
				XmlTextWriter writer = new XmlTextWriter(new MemoryStream(), System.Text.Encoding.Unicode);
				try {
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					collection.StoreToXml(writer);
					writer.WriteEndDocument();
					writer.Flush();
					FileUtilities.WriteFile(fullPath, writer.BaseStream);
				}
				finally {
					writer.Close();
				}
			}
			catch (Exception exception) {
				LogBase<Log>.SendException(string.Format("An exception occurred while storing plug-in profiles to {0}.", fileName), exception);
			}
		}
		/// <summary>
		/// Community collections are written only when the CanUnLoad checks pass; these compare
		/// against different path properties than the CanLoad checks used when reading.
		/// </summary>
		private void StoreProfiles() {
			HighResolutionTimer timer = new HighResolutionTimer(true);
			GetPlugInUserDataStorage();
			try {
				StoreProfiles("system-plugin-profiles.xml", _SystemAssemblies);
				StoreProfiles("plugin-profiles.xml", _PlugInAssemblies);
				if (CanUnLoadCommunityPlugIns())
					StoreProfiles("community-plugin-profiles.xml", _CommunityAssemblies);
				if (CanUnLoadCommunitySystemPlugIns())
					StoreProfiles("community-system-profiles.xml", _CommunitySystemAssemblies);
			}
			finally {
				ReleasePlugInUserDataStorage();
				timer.Stop();
				LogBase<Log>.SendMsg(ImageTypeClass.Clock, "Profiles stored: {0}", timer.Duration);
			}
		}
		/// <summary>
		/// Load returns flags. When the RestrictedPlugIn bit is set, the plug-in is kept in
		/// restrictedPlugIns so LoadRestrictedPlugIns can retry it after the other collections.
		/// </summary>
		private void LoadPlugInAssembly(ArrayList restrictedPlugIns, PlugInAssembly plugInAssembly, string fileName, ImageTypeClass imageType, string msg) {
			LogBase<Log>.SendMsg(imageType, msg, fileName);
			if ((plugInAssembly.Load() & PlugInLoadResult.RestrictedPlugIn) == PlugInLoadResult.RestrictedPlugIn) {
				restrictedPlugIns.Add(plugInAssembly);
				LogBase<Log>.SendMsg(ImageTypeClass.Lime, "{0} has restrictions. Postponing load...", fileName);
			}
		}
		/// <summary>
		/// Adds one collection's restricted plug-ins to a list shared across collections. A null
		/// collector discards them.
		/// </summary>
		private void LoadCollection(ArrayList collector, string message, PlugInAssemblyCollection collection) {
			var loaded = LoadCollection(message, collection);
			if (collector != null && loaded != null) collector.AddRange(loaded);
		}
		/// <summary>
		/// Wraps one collection pass with progress feedback, timing and a hold on the shared
		/// storage. The subtitle is cleared and the storage released even when a load throws.
		/// </summary>
		private PlugInAssembly[] LoadCollection(string message, PlugInAssemblyCollection collection) {
			HighResolutionTimer timer = new HighResolutionTimer(true);
			_Feedback.SubTitle = message;
			LogBase<Log>.Send(message);
			try {
				GetPlugInUserDataStorage();
				return LoadCollection(collection);
			}
			finally {
				timer.Stop();
				LogBase<Log>.SendMsg("{0} - {1}", message, timer);
				ReleasePlugInUserDataStorage();
				_Feedback.ClearSubTitle();
			}
		}
		/// <summary>
		/// Decides for each plug-in in turn. An already loaded plug-in is skipped, one that needs
		/// profiling or changed on disk is loaded now, and a restricted one is postponed. Otherwise
		/// async mode loads it now whatever its load type. Sync mode loads only Always plug-ins,
		/// leaving OnIdle ones for TriggerIdle and OnDemand ones for Demand. Returns the postponed
		/// plug-ins.
		/// </summary>
		private PlugInAssembly[] LoadCollection(PlugInAssemblyCollection collection) {
			_LoadingCollection = true;
			try {
				ArrayList restrictedPlugIns = new ArrayList();
				// i advances only when slot i still holds the plug-in just handled. With [A,B,C],
				// if handling A removes it, B moves into slot 0 and is processed next instead of
				// being skipped.
				for (int i = 0; i < collection.Count; ) {
					// Progress shows a one-based position against the current count, which is read
					// again on each pass.
					_Feedback.UpdateProgress((i + 1), collection.Count);
					PlugInAssembly plugIn = collection[i];
					string fileName = Path.GetFileNameWithoutExtension(plugIn.FileName);
					_Feedback.Message = fileName + "...";
					if (plugIn.Loaded) {
						LogBase<Log>.SendMsg(ImageTypeClass.Cyan, "{0} is already loaded.", fileName);
						if (i < collection.Count && plugIn == collection[i])
							i++;
					}
					else if (plugIn.NeedsProfiling || plugIn.AssemblyChanged) {
						string msg = "{0} has changed on disk. Loading and profiling...";
						LoadPlugInAssembly(restrictedPlugIns, plugIn, fileName, ImageTypeClass.Blue, msg);
						if (i < collection.Count && plugIn == collection[i])
							i++;
					}
					else if (plugIn.HasRestrictions) {
						LogBase<Log>.SendMsg(ImageTypeClass.Lime, "{0} has restrictions. Postponing load...", fileName);
						restrictedPlugIns.Add(plugIn);
						if (i < collection.Count && plugIn == collection[i])
							i++;
					}
					else {
						ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
						if (paths.UseAsyncLoading) {
							string msg = "Async loading {0} ...";
							LoadPlugInAssembly(restrictedPlugIns, plugIn, fileName, ImageTypeClass.Green, msg);
						}
						else {
							switch (plugIn.ActiveLoadType) {
							case PlugInLoadType.Always: {
									string msg = "{0} loads at start up. Loading...";
									LoadPlugInAssembly(restrictedPlugIns, plugIn, fileName, ImageTypeClass.Green, msg);
									break;
								}
							case PlugInLoadType.OnIdle:
								LogBase<Log>.SendMsg(ImageTypeClass.Yellow, "{0} loads on idle. Waiting for idle...", fileName);
								break;
							case PlugInLoadType.OnDemand:
								LogBase<Log>.SendMsg(ImageTypeClass.Red, "{0} loads on demand. Waiting for demand...", fileName);
								break;
							}
						}
						if (i < collection.Count && plugIn == collection[i])
							i++;
					}
				}
				_Feedback.ClearMessage();
				_Feedback.ClearProgress();
				return (PlugInAssembly[])restrictedPlugIns.ToArray(typeof(PlugInAssembly));
			}
			finally {
				_LoadingCollection = false;
			}
		}
		/// <summary>
		/// Unloads each entry using the count taken before the loop, then clears the collection.
		/// </summary>
		public void UnloadCollection(PlugInAssemblyCollection collection) {
			HighResolutionTimer timer = new HighResolutionTimer(true);
			try {
				for (int i = collection.Count, index = 0; index < i; index++) {
					PlugInAssembly plugIn = collection[index];
					plugIn.Unload();
				}
				collection.Clear();
			}
			finally {
				timer.Stop();
			}
		}
		/// <summary>
		/// ForceAssemblyLoad runs first to lift restrictions. Plug-ins still restricted afterwards
		/// are logged and skipped; the rest are loaded.
		/// </summary>
		private void LoadRestrictedPlugIns(ArrayList restrictedPlugIns) {
			foreach (PlugInAssembly plugIn in restrictedPlugIns) {
				string fileName = Path.GetFileNameWithoutExtension(plugIn.FileName);
				// Remove restrictions
				plugIn.ForceAssemblyLoad();
				// Re-check restrictions
				if (plugIn.IsRestricted) {
					LogBase<Log>.SendMsg(ImageTypeClass.Failure, "{0} is restricted and cannot be registered.", fileName);
					continue;
				}
				LogBase<Log>.SendMsg(ImageTypeClass.Green, "Loading {0}...", fileName);
				plugIn.Load();
			}
		}
		/// <summary>
		/// Raised by the system event thread. Re-reads profile options from the preferred settings
		/// folder without the ReloadNeeded gate, and reloads every option only if some collection
		/// reports a change. Holds the shared storage while it runs.
		/// </summary>
		private void OnFileChanged(object Sender, EventArgs arg) {
			GetPlugInUserDataStorage();
			try {
				if (ReLoadOptions(false))
					CodeRush.Options.ReloadAll();
			}
			finally {
				ReleasePlugInUserDataStorage();
			}
		}
		/// <summary>
		/// With addAssemblyToCollection true, a collection that does not report ReloadNeeded is
		/// left untouched. Only the preferred settings folder is read, never the install folder.
		/// Validation and error handling match LoadProfilesFromFile, including clearing the
		/// collection on an exception. The result is whatever ReLoadSomeOptionsFromXml reports.
		/// </summary>
		private bool ReLoadSomeOptionsFromProfiles(string lFileName, PlugInAssemblyCollection collection, bool addAssemblyToCollection) {
			bool change = false;
			if (addAssemblyToCollection && !collection.ReloadNeeded)
				return change;
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			string fileName = Path.Combine(CATEGORY_Loader, lFileName);
			string path = Path.Combine(paths.SettingsPreferredPath, fileName);
			try {
				new FileIOPermission(FileIOPermissionAccess.Read, path).Demand();
				if (!File.Exists(path))
					return change;
				// Copy to a temporary file because the profile file is open and we can't open it again
				string tempFileName = Path.GetTempFileName();
				try {
					new FileIOPermission(FileIOPermissionAccess.Write, tempFileName).Demand();
					File.Copy(path, tempFileName, true);
					string version, sourcePath;
					ReadVersionAndSourcePath(tempFileName, out version, out sourcePath);
					if (version != "1.82" || !sourcePath.Equals(collection.SourcePath, StringComparison.OrdinalIgnoreCase) || !Directory.Exists(sourcePath))
						return change;

					MemoryStream stream = new MemoryStream(FileUtilities.ReadFile(tempFileName));
					XmlTextReader reader = new XmlTextReader(stream);
					try {
						reader.XmlResolver = null;
						reader.WhitespaceHandling = WhitespaceHandling.None;
						reader.MoveToContent();
						change = collection.ReLoadSomeOptionsFromXml(reader, addAssemblyToCollection);
					}
					finally {
						reader.Close();
					}
					return change;
				}
				finally {
					File.Delete(tempFileName);
				}
			}
			catch (Exception exception) {
				LogBase<Log>.SendException(string.Format("An exception occurred while loading plug-in profiles from {0}. Plug-ins will be re-profiled...", lFileName), exception);
				collection.Clear();
				return false;
			}
		}
		/// <summary>
		/// Lists the source folder's *.dll files plus the configured paths that the collection does
		/// not yet hold. A missing or empty source path gives an empty array.
		/// </summary>
		private string[] GetNewAssemblies(PlugInAssemblyCollection assemblyCollection, string[] plugInPaths) {
			ArrayList newAssemblies = new ArrayList();
			string paths = assemblyCollection.SourcePath;
			if (string.IsNullOrEmpty(paths) || !Directory.Exists(paths))
				return new string[0];
			string[] plugins = Combine(Directory.GetFiles(paths, STR_AssemblyPattern), plugInPaths);
			foreach (string plugin in plugins) {
				if (!assemblyCollection.ContainsFileName(plugin))
					newAssemblies.Add(plugin);
			}
			return newAssemblies.ToArray(typeof(string)) as string[];
		}
		/// <summary>
		/// Resolves through the assembly's Location, so it finds only assemblies held in the four
		/// collections that FindPlugInAssembly searches.
		/// </summary>
		private DemandableItem GetDemandableItem(Assembly assembly, string name, DemandType demandType) {
			if (assembly == null || string.IsNullOrEmpty(name))
				return null;
			return GetDemandableItem(assembly.Location, name, demandType);
		}
		private DemandableItem GetDemandableItem(string assemblyFileName, string name, DemandType demandType) {
			if (string.IsNullOrEmpty(assemblyFileName) || string.IsNullOrEmpty(name))
				return null;
			PlugInAssembly assembly = FindPlugInAssembly(assemblyFileName);
			if (assembly == null)
				return null;
			return assembly.DemandableItems[demandType, name];
		}
		/// <summary>
		/// Reference-counted: the first Get creates the storage, and each Release lowers the count
		/// and disposes the storage when it reaches zero, so every Get needs one matching Release.
		/// For example, LoadAllPlugins raises the count to 1, each LoadCollection takes it to 2 and
		/// back to 1, and LoadAllPlugins' final Release disposes the storage.
		/// </summary>
		internal static DecoupledStorage GetPlugInUserDataStorage() {
			_PlugInUserDataStorageCount++;
			if (_PlugInUserDataStorageCount == 1)
				_PlugInUserDataStorage = new DecoupledStorage(CATEGORY_Loader, STR_PlugInUserData);
			return _PlugInUserDataStorage;
		}
		/// <summary>
		/// The count is clamped at zero whenever it drops to zero or below.
		/// </summary>
		internal static void ReleasePlugInUserDataStorage() {
			_PlugInUserDataStorageCount--;
			if (_PlugInUserDataStorageCount <= 0) {
				_PlugInUserDataStorageCount = 0;
				_PlugInUserDataStorage.Dispose();
				_PlugInUserDataStorage = null;
			}
		}
		internal void SetProfilingAssembly(PlugInAssembly assembly) {
			_ProfilingAssembly = assembly;
		}
		internal void SetLoadedAssembly(PlugInAssembly assembly) {
			_LoadedAssembly = assembly;
		}
		/// <summary>
		/// Groups assemblies by event name. Only the first registration for a name creates the list
		/// and, when the item's exact type is DemandableEvent (not a subclass), ensures its event
		/// group. The same assembly can be appended more than once.
		/// </summary>
		internal void AddEventListener(DemandableItem demandableItem, PlugInAssembly assembly) {
			string eventName = demandableItem.Name;
			ArrayList list = _EventListeners[eventName] as ArrayList;
			if (list == null) {
				list = new ArrayList();
				_EventListeners.Add(eventName, list);
				if (demandableItem.GetType() == typeof(DemandableEvent))
					EventNexus.EnsureVSEventGroup(((DemandableEvent)demandableItem).EventGroup);
			}
			list.Add(assembly);
		}
		internal PlugInAssemblyCollection EvaluationAssemblies {
			get { return _EvaluationAssemblies; }
		}
		internal PlugInAssemblyCollection ExpiredAssemblies {
			get { return _ExpiredAssemblies; }
		}
		internal PlugInAssemblyCollection FutureAssemblies {
			get { return _FutureAssemblies; }
		}
		public bool LoadDXPlugInsOnly {
			get { return _LoadDXPlugInsOnly; }
		}
		public void LoadCore() {
			ZenmeRixLoader.Load();
		}
		public void UnloadCore() {
			ZenmeRixLoader.Unload();
		}
		public void UnloadCore(ext_DisconnectMode disconnectedMode) {
			ZenmeRixLoader.Unload(disconnectedMode);
		}
		private void CollectPlugInAssemblies(List<PlugInAssembly> list, PlugInAssemblyCollection collection) {
			foreach (PlugInAssembly plugIn in collection) {
				list.Add(plugIn);
			}
		}
		/// <summary>
		/// Uses the same four collections, order and folder checks as LoadAllPlugins, so the
		/// pre-load pass covers exactly what will be loaded. Product modules are left out because
		/// the constructor has already loaded them.
		/// </summary>
		private IEnumerable<PlugInAssembly> CollectAllPlugInAssembliesToPreload() {
			bool loadCommunitySystem = CanLoadCommunitySystemPlugIns();
			bool loadCommunity = CanLoadCommunityPlugIns();
			List<PlugInAssembly> plugIns = new List<PlugInAssembly>();
			CollectPlugInAssemblies(plugIns, _SystemAssemblies);
			if (loadCommunitySystem)
				CollectPlugInAssemblies(plugIns, _CommunitySystemAssemblies);
			CollectPlugInAssemblies(plugIns, _PlugInAssemblies);
			if (loadCommunity)
				CollectPlugInAssemblies(plugIns, _CommunityAssemblies);
			return plugIns;
		}
		/// <summary>
		/// Subscribes to solution events so that TriggerIdle waits for a parsed solution.
		/// Restricted plug-ins from all four collections go into one list, which is loaded only
		/// after every collection has been processed and ProductManager.Initialize has run again.
		/// </summary>
		private void LoadAllPlugins() {
			// The folder checks are evaluated once up front and reused for every step of the pass.
			bool loadCommunitySystem = CanLoadCommunitySystemPlugIns();
			bool loadCommunity = CanLoadCommunityPlugIns();

			EventNexus.SolutionParsed += EventNexus_SolutionParsed;
			EventNexus.SolutionOpened += EventNexus_SolutionOpened;
			HighResolutionTimer timer = new HighResolutionTimer(true);
			GetPlugInUserDataStorage();
			try {
				ArrayList restrictedPlugIns = new ArrayList();
				LoadCollection(restrictedPlugIns, STR_LoadingSystemPlugIns, _SystemAssemblies);
				if (loadCommunitySystem)
					LoadCollection(restrictedPlugIns, STR_LoadingCommunitySystemPlugIns, _CommunitySystemAssemblies);
				LoadCollection(restrictedPlugIns, STR_LoadingPlugIns, _PlugInAssemblies);
				if (loadCommunity)
					LoadCollection(restrictedPlugIns, STR_LoadingCommunityPlugIns, _CommunityAssemblies);
				ProductManager.Initialize();
				LoadRestrictedPlugIns(restrictedPlugIns);
			}
			finally {
				ReleasePlugInUserDataStorage();
				timer.Stop();
				LogBase<Log>.SendMsg(ImageTypeClass.Clock, "Total plug-in load time: {0}", timer.Duration);
			}
		}
		/// <summary>
		/// Makes the UI-thread context current for the duration of the action and restores the
		/// previous one in finally, even if the action throws. Code inside that reads
		/// SynchronizationContext.Current sees the UI context.
		/// </summary>
		private void WrapInUIThreadSynchronizationContext(Action action) {
			SynchronizationContext currentContext = SynchronizationContext.Current;
			try {
				SynchronizationContext.SetSynchronizationContext(SynchronizationManager.UIThreadContext);
				action?.Invoke();
			}
			finally {
				SynchronizationContext.SetSynchronizationContext(currentContext);
			}
		}
	    public void StartUp() {
			// no use asinchronous loading
			StartUpLoader(null, false);
		}
		/// <summary>
		/// Lets the path settings choose between the background pre-load route and the synchronous
		/// one.
		/// </summary>
		public void StartUpLoader(Action completedAction) {
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			StartUpLoader(completedAction, paths.UseAsyncLoading);
		}
		/// <summary>
		/// Async mode queues one pre-load task per assembly, then a task that runs LoadAllPlugins
		/// under the UI context, then a completion task that stops the pre-loader and calls
		/// completedAction; this method returns before loading is done. Sync mode runs
		/// LoadAllPlugins on the calling thread and then calls completedAction.
		/// </summary>
		public void StartUpLoader(Action completedAction, bool useAsyncLoading) {
			if (useAsyncLoading) {
				IEnumerable<PlugInAssembly> assemblies = CollectAllPlugInAssembliesToPreload();
				AsyncAssemblyFilePreLoader preLoader = new AsyncAssemblyFilePreLoader();
				preLoader.Start();
				preLoader.EnqueueLoadAsync(assemblies);
				preLoader.EnqueueTask(
					() => {
						WrapInUIThreadSynchronizationContext(() => {
							LoadAllPlugins();
						});
					});
				// EnqueueCompleted captures the caller's SynchronizationContext at this point. The
				// completion then runs through that context's Post, or directly on the worker when
				// there is no context.
				preLoader.EnqueueCompleted(
					() => {
						preLoader.Stop();
						if (completedAction != null)
							completedAction();
					});
			}
			else {
				WrapInUIThreadSynchronizationContext(() => {
					LoadAllPlugins();
				});
				if (completedAction != null)
					completedAction();
			}
		}
		/// <summary>
		/// Cleared when a solution opens and set once it is parsed; TriggerIdle loads nothing in
		/// between.
		/// </summary>
		private void EventNexus_SolutionOpened() {
			_SolutionParsed = false;
		}
		private void EventNexus_SolutionParsed(object sender, EventArgs e) {
			_SolutionParsed = true;
		}
		/// <summary>
		/// Order matters here. Profiles are reloaded and stored before UnloadCollections, because
		/// UnloadCollection clears each collection and storing afterwards would write empty
		/// profiles. The version is saved last so the next start loads these profiles. The event
		/// thread is stopped in finally even if storing fails.
		/// </summary>
		public void UnloadAll() {
			EventNexus.SolutionParsed -= EventNexus_SolutionParsed;
			EventNexus.SolutionOpened -= EventNexus_SolutionOpened;
			HighResolutionTimer timer = new HighResolutionTimer(true);
			GetPlugInUserDataStorage();
			// Passing true means only collections reporting ReloadNeeded are re-read before being
			// stored.
			ReLoadOptions(true);
			try {
				try {
					StoreProfiles();
					UnloadCollections();
				}
				finally {
					ReleasePlugInUserDataStorage();
				}
				DemandableItemTable.GlobalItems.Clear();
				SaveZenmeRixVersion();
				ProductManager.ClearStaticCollections();
			}
			finally {
				timer.Stop();
				SystemEventThread.Stop();
				SystemEventThread.PulseEvent();
			}
		}
		/// <summary>
		/// Each profile file has its own if, so every collection is re-read even after an earlier
		/// one reported a change. The result is true if any of them did.
		/// </summary>
		private bool ReLoadOptions(bool addAssemblyToCollection) {
			bool change = false;
			if (ReLoadSomeOptionsFromProfiles("system-plugin-profiles.xml", _SystemAssemblies, addAssemblyToCollection)) {
				change = true;
			}
			if (ReLoadSomeOptionsFromProfiles("plugin-profiles.xml", _PlugInAssemblies, addAssemblyToCollection)) {
				change = true;
			}
			if (CanUnLoadCommunityPlugIns() && ReLoadSomeOptionsFromProfiles("community-plugin-profiles.xml", _CommunityAssemblies, addAssemblyToCollection)) {
				change = true;
			}
			if (CanUnLoadCommunitySystemPlugIns() && ReLoadSomeOptionsFromProfiles("community-system-profiles.xml", _CommunitySystemAssemblies, addAssemblyToCollection)) {
				change = true;
			}
			return change;
		}
		/// <summary>
		/// Unloads all five disk collections, product modules and community ones included, without
		/// the folder checks used when loading.
		/// </summary>
		private void UnloadCollections() {
			UnloadCollection(_ProductModuleAssemblies);
			UnloadCollection(_SystemAssemblies);
			UnloadCollection(_PlugInAssemblies);
			UnloadCollection(_CommunityAssemblies);
			UnloadCollection(_CommunitySystemAssemblies);
		}
		/// <summary>
		/// Each Register method does nothing unless Profiling is true; otherwise it adds the item
		/// to the assembly being profiled.
		/// </summary>
		public void RegisterDemandableItem(DemandType type, string name) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(type, name);
			LogBase<Log>.SendMsg("{0} registered: {1}", type, name);
		}
		public void RegisterAction(DevExpress.CodeRush.Core.Action action) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableAction(_ProfilingAssembly, action));
			LogBase<Log>.SendMsg("Action registered: {0}", action.ActionName);
		}
		public void RegisterEvent(string name) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, DemandType.Event, name));
			LogBase<Log>.SendMsg("Event registered: {0}", name);
		}
		public void RegisterEvent(string eventName, string eventGroup) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableEvent(_ProfilingAssembly, DemandType.Event, eventName, eventGroup));
			LogBase<Log>.SendMsg("Event registered: {0}, Event Group is: {1}", eventName, eventGroup);
		}
		public void RegisterOptionsPage(OptionsPageType pageType) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableOptionsPage(_ProfilingAssembly, pageType));
			LogBase<Log>.SendMsg("OptionsPage registered: {0}", pageType.FullName);
		}
		public void RegisterViewPane(ViewPaneType paneType) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableViewPane(_ProfilingAssembly, paneType));
			LogBase<Log>.SendMsg("ViewPane registered: {0}", paneType.PaneID);
		}
		public void RegisterPlugInExtension(PlugInExtension extension) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandablePlugInExtension(_ProfilingAssembly, extension));
			LogBase<Log>.SendMsg("PlugInExtension registered: {0}", extension.FullName);
		}
		public void RegisterTextCommand(TextCommand textCommand) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableTextCommand(_ProfilingAssembly, textCommand));
			LogBase<Log>.SendMsg("TextCommand registered: {0}", textCommand.CommandName);
		}
		public void RegisterToolWindow(ToolWindow window) {
			if (!Profiling)
				return;
			_ProfilingAssembly.DemandableItems.Add(new DemandableToolWindow(_ProfilingAssembly, window));
			LogBase<Log>.SendMsg("ToolWindow registered: {0}", window.Guid.ToString("B"));
		}
		/// <summary>
		/// Runs under a lock on this instance and checks in order. An unknown item gives Missing, a
		/// restricted owner gives Restricted, an owner already loaded gives NotLoaded, and an item
		/// that does not trigger loading gives NoDemandObjects. Otherwise the owner is loaded, and
		/// the result is TargetFrameworkMismatch when the Loaded flag came back and the assembly
		/// reports a mismatch, else NotLoaded.
		/// </summary>
		public DemandResult Demand(DemandType type, string name) {
			lock (this) {
				if (!DemandableItemTable.GlobalItems.Contains(type, name))
					return DemandResult.Missing;
				DemandableItem item = DemandableItemTable.GlobalItems[type, name];
				PlugInAssembly assembly = item.Assembly;
				if (assembly.State == PlugInState.Restricted)
					return DemandResult.Restricted;
				if (assembly.Loaded)
					return DemandResult.NotLoaded;
				if (!item.TriggersLoad)
					return DemandResult.NoDemandObjects;
				LogBase<Log>.SendMsg(ImageTypeClass.Magenta, "Demand loading {0}...", Path.GetFileNameWithoutExtension(assembly.FileName));
				LogBase<Log>.SendStackTrace("Stack trace that led to load");
				PlugInLoadResult loadResult = assembly.Load();
				if ((loadResult & PlugInLoadResult.Loaded) == PlugInLoadResult.Loaded && assembly.TargetFramworkMismatch)
					return DemandResult.TargetFrameworkMismatch;
				return DemandResult.NotLoaded;
			}
		}
		/// <summary>
		/// Marks the assembly Loadable for the length of the Load call, then restores its previous
		/// LoadAbility. An assembly that is already loaded is left alone.
		/// </summary>
		public void ForcedAssemblyLoad(IPlugInAssembly lPlugInAssembly) {
			if (lPlugInAssembly == null)
				return;
			if (!lPlugInAssembly.Loaded) {
				LogBase<Log>.SendMsg(ImageTypeClass.Magenta, "forced assembly loading {0}...", Path.GetFileNameWithoutExtension(lPlugInAssembly.FileName));
				LogBase<Log>.SendStackTrace("Stack trace that led to load");
				LoadAbilityType loadAbility = lPlugInAssembly.LoadAbility;
				lPlugInAssembly.LoadAbility = LoadAbilityType.Loadable;
				lPlugInAssembly.Load();
				lPlugInAssembly.LoadAbility = loadAbility;
			}
		}
		/// <summary>
		/// Loads every unloaded, loadable listener of the event, then removes the name, so a second
		/// demand for the same event loads nothing and returns NotLoaded. An empty listener table
		/// returns NoDemandObjects before any lookup.
		/// </summary>
		public DemandResult DemandEvent(string name) {
			if (_EventListeners.Count == 0)
				return DemandResult.NoDemandObjects;
			ArrayList listeners = _EventListeners[name] as ArrayList;
			if (listeners != null) {
				foreach (PlugInAssembly assembly in listeners) {
					if (!assembly.Loaded && assembly.LoadAbility == LoadAbilityType.Loadable) {
						LogBase<Log>.SendMsg(ImageTypeClass.Magenta, "Demand loading {0} due \"{1}\" event...", Path.GetFileNameWithoutExtension(assembly.FileName), name);
						assembly.Load();
					}
				}
			}
			_EventListeners.Remove(name);
			return DemandResult.NotLoaded;
		}
		public DemandResult DemandService(string name) {
			return Demand(DemandType.Service, name);
		}
		public DemandResult DemandTextCommand(string name) {
			return Demand(DemandType.TextCommand, name);
		}
		/// <summary>
		/// Loads at most one plug-in per call, taking the first candidate from the system,
		/// community-system, plug-in and community collections in that order. Nothing happens until
		/// a solution has been parsed.
		/// </summary>
		public void TriggerIdle() {
			if (!_SolutionParsed)
				return;
			PlugInAssembly plugIn = IdleLoadPlugIn(_SystemAssemblies);
			if (plugIn == null)
				plugIn = IdleLoadPlugIn(_CommunitySystemAssemblies);
			if (plugIn == null)
				plugIn = IdleLoadPlugIn(_PlugInAssemblies);
			if (plugIn == null)
				plugIn = IdleLoadPlugIn(_CommunityAssemblies);
		}
		/// <summary>
		/// Searches the system, plug-in, community-system and community collections in that order
		/// and returns the first match. Product modules are not searched.
		/// </summary>
		public PlugInAssembly FindPlugInAssembly(string fileName) {
			if (string.IsNullOrEmpty(fileName))
				return null;
			PlugInAssembly assembly = _SystemAssemblies[fileName];
			if (assembly != null)
				return assembly;
			assembly = _PlugInAssemblies[fileName];
			if (assembly != null)
				return assembly;
			assembly = _CommunitySystemAssemblies[fileName];
			if (assembly != null)
				return assembly;
			assembly = _CommunityAssemblies[fileName];
			return assembly;
		}
		/// <summary>
		/// Checks the system, plug-in, community and community-system folders in that order.
		/// fullPath holds the first path that exists, or null when none does.
		/// </summary>
		public static bool FindPlugIn(string fileName, out string fullPath) {
			ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
			fullPath = Path.Combine(paths.SystemPlugInsPath, fileName);
			if (File.Exists(fullPath))
				return true;
			fullPath = Path.Combine(paths.PlugInsPath, fileName);
			if (File.Exists(fullPath))
				return true;
			fullPath = Path.Combine(paths.SeanceCommunityPlugInsPath, fileName);
			if (File.Exists(fullPath))
				return true;
			fullPath = Path.Combine(paths.SeanceCommunitySystemPath, fileName);
			if (File.Exists(fullPath))
				return true;
			fullPath = null;
			return false;
		}
		public bool Profiling {
			// True when a profiling assembly is set and either no loaded assembly is recorded or
			// the recorded one is that same assembly. A different loaded assembly suspends
			// registration.
			get { return _ProfilingAssembly != null && (_LoadedAssembly == _ProfilingAssembly || _LoadedAssembly == null); }
		}
		#region ILoaderEngine implementation
		IPlugInAssemblyCollection ILoaderEngine.EvaluationAssemblies {
			get { return this.EvaluationAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.ExpiredAssemblies {
			get { return this.ExpiredAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.FutureAssemblies {
			get { return this.FutureAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.ProductModuleAssemblies {
			get { return this._ProductModuleAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.SystemPlugIns {
			get { return this._SystemAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.PlugIns {
			get { return this._PlugInAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.CommunityPlugIns {
			get { return this._CommunityAssemblies; }
		}
		IPlugInAssemblyCollection ILoaderEngine.CommunitySystemAssemblies {
			get { return this._CommunitySystemAssemblies; }
		}
		/// <summary>
		/// Adds files that appeared since start-up with the fresh flag set, which keeps
		/// CanLoadOnIdle from idle-loading them. The community collections are refreshed only when
		/// their folder checks allow it.
		/// </summary>
		void ILoaderEngine.RefreshPluginAssemblyCollections() {
			string[] newSystemPluginFiles = GetNewAssemblies(_SystemAssemblies, _UserSystemPlugInPaths);
			GetPlugInAssemblies(newSystemPluginFiles, _SystemAssemblies, true);
			string[] newPluginFiles = GetNewAssemblies(_PlugInAssemblies, _UserPlugInPaths);
			GetPlugInAssemblies(newPluginFiles, _PlugInAssemblies, true);
			if (CanLoadCommunitySystemPlugIns()) {
				string[] newCommunitySystemPluginFiles = GetNewAssemblies(_CommunitySystemAssemblies, _CommunitySystemPlugInsPath);
				GetPlugInAssemblies(newCommunitySystemPluginFiles, _CommunitySystemAssemblies, true);
			}
			if (CanLoadCommunityPlugIns()) {
				string[] newCommunityPluginFiles = GetNewAssemblies(_CommunityAssemblies, _CommunityPlugInPaths);
				GetPlugInAssemblies(newCommunityPluginFiles, _CommunityAssemblies, true);
			}
		}
		/// <summary>
		/// Leaves out product modules, and includes the community collections even when their
		/// folder checks would skip them.
		/// </summary>
		IPlugInAssemblyCollection[] ILoaderEngine.GetPlugInsCollections() {
			return new IPlugInAssemblyCollection[] { _SystemAssemblies, _CommunitySystemAssemblies, _PlugInAssemblies, _CommunityAssemblies };
		}
		#endregion
		/// <summary>
		/// Read once from stored options during construction; defaults to false.
		/// </summary>
		public bool UseRawAssemblyLoad { get { return _UseRawAssemblyLoad; } }
	    /// <summary>
	    /// Queues pre-load work on the background service it inherits from BackgroundTaskService.
	    /// When queued tasks run is up to that service.
	    /// </summary>
	    private class AsyncAssemblyFilePreLoader : BackgroundTaskService {
			/// <summary>
			/// With no captured context, the action runs on the calling worker thread. Otherwise it
			/// is posted to the context and runs there asynchronously.
			/// </summary>
			private void CallCompletedAction(SynchronizationContext context, Action completedAction) {
				if (context == null) {
					if (completedAction != null)
						completedAction();
				}
				else {
					context.Post(state => {
						if (completedAction != null)
							completedAction();
					}, null);
				}
			}
			private void EnqueueLoadTasks(IEnumerable<PlugInAssembly> assemblies) {
				foreach (PlugInAssembly assembly in assemblies) {
					// Each lambda captures its own local copy of the loop item. A null entry is
					// skipped when its task runs.
					PlugInAssembly plugInAssembly = assembly;
					EnqueueTask(() => {
						if (plugInAssembly != null)
							plugInAssembly.PreLoadPlugInAssembly();
					});
				}
			}
			private void EnqueueCompletedTask(Action completedAction) {
				// Captured at enqueue time on the thread calling EnqueueCompleted, not when the
				// task runs.
				SynchronizationContext callContext = SynchronizationContext.Current;
				EnqueueTask(() => {
					CallCompletedAction(callContext, completedAction);
				});
			}
			public void EnqueueLoadAsync(IEnumerable<PlugInAssembly> assemblies) {
				EnqueueLoadTasks(assemblies);
			}
			public void EnqueueCompleted(Action completedAction) {
				EnqueueCompletedTask(completedAction);
			}
		}
	}
}
