/*
 * Keeps the registry of options page types in two views built together: a list in registration
 * order and a table keyed by each page's full name. Both are created on first use and dropped when
 * the service is finalized. Registration fills them, either creating an entry or binding a real
 * type to a proxy entry. Lookups, listings and the Reload methods read them, and Reload raises an
 * options-changed event only for registered pages. On shutdown the category tree derived from the
 * registered pages is written to storage, and a language-options handler keeps the stored
 * brace-completion setting in line with the editor's own setting.
 */
using DevExpress.CodeRush.Win32;
using System;
using System.Collections;
using EnvDTE;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public sealed partial class OptionsServices : Service {
		/// <summary>
		/// Storage page name and the section and key under which the derived category list is
		/// saved.
		/// </summary>
		const string STR_OptionsServices = "Options Services";
		const string STR_Registered = "Registered";
		const string STR_Categories = "Categories";

		string _InstallPath = string.Empty;
		string _SettingsPath = string.Empty;
		/// <summary>
		/// Holds the same entries as _PagesByName in registration order; the two must only be
		/// filled together, through AddOptionsPageType.
		/// </summary>
		ArrayList _PagesByIndex;
		Hashtable _PagesByName;
		/// <summary>
		/// Set and cleared only by the integrated options dialog registration methods;
		/// DialogHasFocus reads it.
		/// </summary>
		IIntegratedOptionsDialog _OptionsDialog;
		internal OptionsServices() { }
		#region Core routines
		protected internal override void InitializeService(InitializeCause cause) {
			// Must be paired with the unsubscription in FinalizeService so the event source does
			// not keep calling a finalized service.
			EventNexus.LanguageOptionsChanged += CodeRushOnLanguageOptionsChanged;
		}
		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.LanguageOptionsChanged -= CodeRushOnLanguageOptionsChanged;
			// The save has to run before the collections are nulled: CreateRegisteredCategoryList
			// reads PagesByIndex, and once it is null the lazy getter would hand back a new empty
			// list, so an empty category list would be saved.
			SaveRegisteredCategoryList();
			_PagesByIndex = null;
			_PagesByName = null;
		}
		/// <summary>
		/// Only languages whose name starts with "CSharp" or "Basic" are handled. If the stored
		/// disable flag is set and the editor's brace completion is on for that language, the flag
		/// is cleared and its page reloaded. For example, "CSharp" with brace completion on and the
		/// flag true ends with the flag false and one options-changed event.
		/// </summary>
		void CodeRushOnLanguageOptionsChanged(LanguageOptionsChangedEventArgs ea) {
			string language = ea.Language;

			if (!(language.StartsWith("CSharp") || language.StartsWith("Basic")))
				return;

			if (!CodeRush.Options.GetDisableVSAutoBraceCompletion())
				return;

			if (!CodeRush.VSSettings.TextEditor[language].BraceCompletion)
				return;

			CodeRush.Options.SetDisableVSAutoBraceCompletion(false);

			// Raises the event only if a page with this full name is registered; otherwise nothing
			// happens.
			CodeRush.Options.Reload(@"Editor\Auto Complete\Parens & Brackets");
		}
		protected internal override string Name { get { return "Options"; } }
		#endregion
		#region Private Routines
		/// <summary>
		/// Recreated empty on the first access after FinalizeService has nulled the field.
		/// </summary>
		private ArrayList PagesByIndex {
			get {
				if (_PagesByIndex == null)
					_PagesByIndex = new ArrayList();
				return _PagesByIndex;
			}
		}
		private Hashtable PagesByName {
			get {
				if (_PagesByName == null)
					_PagesByName = DictionaryFactory.CreateAdaptiveHash();
				return _PagesByName;
			}
		}
		void AddOptionsPageType(OptionsPageType pageType) {
			if (pageType == null)
				throw new ArgumentNullException("pageType");
			// The name-keyed add runs first, so if it throws, the list is left unchanged and the
			// two views stay in step.
			PagesByName.Add(pageType.FullName, pageType);
			PagesByIndex.Add(pageType);
		}
		bool ContainsPage(string fullName) {
			if (fullName == null) {
				throw new ArgumentNullException("fullName");
			}
			return PagesByName.ContainsKey(fullName);
		}
		bool ContainsPage(OptionsPageType pageType) {
			if (pageType == null) {
				throw new ArgumentNullException("pageType");
			}
			return ContainsPage(pageType.FullName);
		}
		bool ContainsPage(Type type) {
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			// Wraps the type so its full name is derived the same way as at registration.
			return ContainsPage(new OptionsPageType(type));
		}
		#endregion
		/// <summary>
		/// Adds every ancestor path of each page's category, skipping null or empty ones.
		/// Categories "Editor\Auto Complete" and "Editor\Braces" give "Editor", "Editor\Auto
		/// Complete" and "Editor\Braces", each once, then sorted.
		/// </summary>
		private string[] CreateRegisteredCategoryList() {
			ArrayList categories = new ArrayList();
			for (int i = 0; i < PagesByIndex.Count; i++) {
				OptionsPageType page = (OptionsPageType)PagesByIndex[i];
				string category = page.Category;
				if (category == null)
					continue;
				if (category.Length == 0)
					continue;
				string[] names = category.Split('\\');
				category = names[0];
				if (!categories.Contains(category))
					categories.Add(category);
				for (int j = 1; j < names.Length; j++) {
					category = category + @"\" + names[j];
					if (!categories.Contains(category))
						categories.Add(category);
				}
			}

			var result = new string[categories.Count];
			categories.CopyTo(result);
			Array.Sort(result);

			return result;
		}
		/// <summary>
		/// Returns the stored list sorted, or an empty array when nothing has been stored.
		/// </summary>
		private string[] LoadRegisteredCategoryList() {
			using (DecoupledStorage storage = GetStorage(STR_OptionsServices)) {
				string[] result = storage.ReadStrings(STR_Registered, STR_Categories);
				if (result != null) {
					Array.Sort(result);
					return result;
				}
			}
			return new string[0];
		}

		void SaveRegisteredCategoryList() {
			using (DecoupledStorage storage = GetStorage(STR_OptionsServices)) {
				storage.WriteStrings(STR_Registered, STR_Categories, CreateRegisteredCategoryList());
			}
		}
		#region Public Methods
		public void Reload(string fullName) {
			if (!ContainsPage(fullName))
				return;
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(new OptionsPageCollection(new OptionsPageType[] { this[fullName] })));
		}
		/// <summary>
		/// Names that are not registered are dropped. If none match, the event is still raised,
		/// with an empty collection.
		/// </summary>
		public void Reload(string[] fullNames) {
			if (fullNames == null)
				throw new ArgumentNullException("fullNames");
			ArrayList names = new ArrayList();
			for (int i = 0; i < fullNames.Length; i++) {
				if (ContainsPage(fullNames[i])) {
					names.Add(fullNames[i]);
				}
			}
			OptionsPageType[] types = new OptionsPageType[names.Count];
			for (int i = 0; i < names.Count; i++) {
				// Cannot throw here, because every name was checked against the table above.
				types[i] = this[(string)names[i]];
			}
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(new OptionsPageCollection(types)));
		}
		/// <summary>
		/// The event carries a new OptionsPageType built from the type, not the instance held in
		/// the registry.
		/// </summary>
		public void Reload(Type type) {
			OptionsPageType page = new OptionsPageType(type);
			if (!ContainsPage(page))
				return;
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(new OptionsPageCollection(new OptionsPageType[] { page })));
		}
		/// <summary>
		/// A null element reaches ContainsPage(Type), which throws ArgumentNullException.
		/// </summary>
		public void Reload(Type[] types) {
			if (types == null)
				throw new ArgumentNullException("types");
			ArrayList pages = new ArrayList();
			for (int i = 0; i < types.Length; i++) {
				if (ContainsPage(types[i])) {
					pages.Add(new OptionsPageType(types[i]));
				}
			}
			OptionsPageType[] result = new OptionsPageType[pages.Count];
			pages.CopyTo(result);
			
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(new OptionsPageCollection(result)));
		}
		public void ReloadAll() {
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(new OptionsPageCollection(null, true)));
		}
		/// <summary>
		/// Each call returns a new storage object; the calls in this class wrap it in using so it
		/// is disposed.
		/// </summary>
		public DecoupledStorage GetStorage(string fullName) {
			return new DecoupledStorage(fullName);
		}
		public DecoupledStorage GetStorage(string category, string pageName) {
			return new DecoupledStorage(category, pageName);
		}
		public DecoupledStorage GetStorage(OptionsPage page) {
			return new DecoupledStorage(page);
		}
		public DecoupledStorage GetStorage(Type page) {
			return new DecoupledStorage(page);
		}
		public string GetStorageFile(Type page) {
			// The storage is created only to read its FileExtension; the result is the page's full
			// name followed by that extension.
			DecoupledStorage storage = new DecoupledStorage("Page");
			return GetFullName(page) + storage.FileExtension;
		}
		public string GetStorageFile(OptionsPage page) {
			return GetStorageFile(page.GetType());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Register(Type pageType) {
			// Check to see if this page type was already loaded by some product declaring dependencies
			OptionsPageType type = (OptionsPageType)PagesByName[GetFullName(pageType)];
			// There are three outcomes. An unknown name is added and passed to the loader engine.
			// A proxy entry gets the real type bound in place, keeping the existing entry and
			// skipping the loader. Anything else only logs a warning.
			if (type == null) {
				OptionsPageType page = new OptionsPageType(pageType);
				AddOptionsPageType(page);
				CodeRush.LoaderEngine.RegisterOptionsPage(page);
				return;
			}
			if (type.IsProxy()) {
				type.SetRealType(pageType);
				return;
			}
			Log.SendWarning("OptionsPage \"{0}\" already registered.", GetFullName(pageType));
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Register(string category, string pageName, UserLevel level, bool supportsQuickSettings) {
			// Unlike Register(Type), a new entry here is not passed to the loader engine, and an
			// existing entry, even a proxy, only produces a warning.
			OptionsPageType pageType = new OptionsPageType(category, pageName, level, supportsQuickSettings);
			OptionsPageType type = (OptionsPageType)PagesByName[pageType.FullName];
			if (type == null) {
				AddOptionsPageType(pageType);
				return;
			}
			Log.SendWarning("OptionsPage \"{0}\" already registered.", pageType.FullName);
		}
		public bool IsRegistered(Type pageType) {
			return ContainsPage(new OptionsPageType(pageType));
		}
		public bool IsRegistered(string fullName) {
			return ContainsPage(fullName);
		}
		public string[] GetRegisteredCategories() {
			return CreateRegisteredCategoryList();
		}
		/// <summary>
		/// These helpers build a temporary OptionsPageType, so they work for page types that were
		/// never registered.
		/// </summary>
		public string GetPageName(Type pageType) {
			return new OptionsPageType(pageType).PageName;
		}
		public string GetCategory(Type pageType) {
			return new OptionsPageType(pageType).Category;
		}
		public OptionsPage GetPage(Type pageType) {
			return new OptionsPageType(pageType).CreateInstance();
		}
		public OptionsPage GetPage(string fullName) {
			// An unregistered name throws ArgumentException through the string indexer, whereas
			// GetPage(Type) creates an instance without checking registration.
			return this[fullName].CreateInstance();
		}
		public UserLevel GetLevel(Type page) {
			return new OptionsPageType(page).Level;
		}
		public string GetFullName(Type pageType) {
			return new OptionsPageType(pageType).FullName;
		}
		public string GetFullName(OptionsPage page) {
			if (page == null) {
				throw new ArgumentNullException("page");
			}
			return GetFullName(page.GetType());
		}
		public string[] CollectFullNames() {
			OptionsPageType[] types = new OptionsPageType[PagesByIndex.Count];
			PagesByIndex.CopyTo(types);
			string[] fullNames = new string[types.Length];
			for (int i = 0; i < types.Length; i++) {
				fullNames[i] = types[i].FullName;
			}
			return fullNames;
		}
		public string[] CollectFullNames(UserLevel level) {
			OptionsPageType[] types = new OptionsPageType[PagesByIndex.Count];
			PagesByIndex.CopyTo(types);
			ArrayList pages = new ArrayList();
			for (int i = 0; i < types.Length; i++) {
				// Keeps pages whose level is at or below the requested one, in registration order.
				if (types[i].Level <= level)
					pages.Add(types[i].FullName);
			}
			string[] result = new string[pages.Count];
			pages.CopyTo(result);
			return result;
		}
		public void Show() {
			CodeRush.Command.Execute("Options");
		}
		public void Show(Type pageType) {
			this.Show(new OptionsPageType(pageType).FullName);
		}
		public void Show(string fullName) {
			// A null or empty name is logged and ignored rather than thrown.
			if (CodeRush.StrUtil.IsNullOrEmpty(fullName)) {
				Log.SendErrorWithStackTrace("Cannot show options page because 'fullName' is null or empty.");
				return;
			}
			CodeRush.Command.Execute("Options", fullName);
		}
		public void Show(string category, string pageName) {
			if (CodeRush.StrUtil.IsNullOrEmpty(pageName)) {
				Log.SendErrorWithStackTrace("Cannot show options page because 'pageName' is null or empty.");
				return;
			}
			string fullName;
			// An empty category yields the bare page name; ("Editor", "Braces") yields
			// "Editor\Braces".
			if (CodeRush.StrUtil.IsNullOrEmpty(category)) {
				fullName = pageName;
			}
			else {
				fullName = category + @"\" + pageName;
			}
			this.Show(fullName);
		}
		#endregion
		#region Page Registering
		public int PageCount { get { return PagesByIndex.Count; } }
		public OptionsPageType this[int index] { get { return (OptionsPageType)PagesByIndex[index]; } }

		public OptionsPageType this[string fullName] {
			get {
				// A null name throws ArgumentNullException from ContainsPage, and an unknown name
				// throws ArgumentException here.
				if (!ContainsPage(fullName)) {
					throw new ArgumentException(string.Format(
					"There is no options page registered with the name, \"{0}\"", fullName), "fullName");
				}
				return (OptionsPageType)PagesByName[fullName];
			}
		}

		/// <summary>
		/// The category and page name are joined as a page's FullName, so "Editor" and "Braces"
		/// give "Editor\Braces".
		/// </summary>
		public OptionsPageType this[string category, string pageName] {
			get {
				// Unlike Show(category, pageName), the separator is always inserted, so an empty
				// category gives "\" followed by the page name.
				return this[category + @"\" + pageName];
			}
		}
		#endregion
		#region Options Dialog
		public bool DialogHasFocus {
			get {
				Form dlg = _OptionsDialog as Form;
				HWND hWnd = NativeMethods.GetForegroundWindow();
				// True only when a dialog is registered, is a Form, and its handle is the current
				// foreground window.
				return dlg != null ? dlg.Handle == hWnd : false;
			}
		}
		#endregion
		#region Obsolete (unsupported)
		#region Planned Obsolescence or Protected Access
		/// <summary>
		/// [Obsolete in favor of CodeRush.Options.Paths.OverridePath.]
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CodeRush.Options.Paths.OverridePath.")]
		public void SetSettingsPath(string newSettingsPath) {
			// Guarantees a trailing separator, so "C:\Settings" becomes "C:\Settings\" and an
			// already-terminated path is kept as is.
			if (!newSettingsPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				newSettingsPath += System.IO.Path.DirectorySeparatorChar;
			_SettingsPath = newSettingsPath;
		}
		/// <summary>
		/// [Obsolete in favor of CodeRush.Options.Paths.InstallPath]
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CodeRush.Options.Paths.InstallPath")]
		public string InstallPath { get { return Paths.InstallPath; } }
		/// <summary>
		/// [Obsolete in favor of CodeRush.Options.Paths.SettingsInstallPath]
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CodeRush.Options.Paths.SettingsInstallPath")]
		public string SettingsPath { get { return Paths.SettingsInstallPath; } }
		/// <summary>
		/// [Obsolete in favor of CodeRush.Options.Paths.RegistryRoot]
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CodeRush.Options.Paths.RegistryRoot")]
		public string CodeRushRegistryPath { get { return Paths.RegistryRoot; } }
		#endregion
		#region Registering with the local registry (Integrated Options Dialog)
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterIntegratedOptionsDialog(IIntegratedOptionsDialog dialog) {
			// A null dialog is ignored, so this method cannot clear the field;
			// UnRegisterIntegratedOptionsDialog does that.
			if (dialog == null)
				return;
			_OptionsDialog = dialog;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UnRegisterIntegratedOptionsDialog() {
			_OptionsDialog = null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IIntegratedOptionsDialog IntegratedOptionsDialog { get { return _OptionsDialog; } }
		#endregion
		#endregion
		#region Paths
		public ZenmeRixPaths Paths { get { return ZenmeRixPaths.GetInstance(); } }
		/// <summary>
		/// Reads the registry root from the application object as a DTE automation object.
		/// </summary>
		public string VisualStudioRegistryPath { get { return ((EnvDTE._DTE)CodeRush.ApplicationObject).RegistryRoot; } }
		#endregion

		#region IntegradOptionsDialog
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetDisableVSAutoBraceCompletion() {
			// Read from the "VS Settings" page under "Editor\Auto Complete", section "Settings",
			// and false when no value is stored.
			bool result = false;

			using (DecoupledStorage storage = GetStorage(@"Editor\Auto Complete", "VS Settings"))
				result = storage.ReadBoolean("Settings", "DisableVSAutoBraceCompletion", false);

			return result;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDisableVSAutoBraceCompletion(bool value) {
			using (DecoupledStorage storage = GetStorage(@"Editor\Auto Complete", "VS Settings"))
				storage.WriteBoolean("Settings", "DisableVSAutoBraceCompletion", value);
		}
		#endregion
	}
	/// <summary>
	/// Holds a provider's name, the text shown for it, and a changeable enabled flag. ToString
	/// returns the display text for list controls, while sorting goes by provider name.
	/// </summary>
	public class ProvidersListItem : IComparable {
		private string _DisplayName;
		private string _ProviderName;
		private bool _Enabled;

		public ProvidersListItem(string providerName, string displayName, bool enabled) {
			_ProviderName = providerName;
			_DisplayName = displayName;
			_Enabled = enabled;
		}
		public override string ToString() {
			return _DisplayName;
		}
		public string DisplayName { get { return _DisplayName; } }
		public string ProviderName { get { return _ProviderName; } }
		public bool Enabled {
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		#region IComparable Members
		/// <summary>
		/// Any object that is not a ProvidersListItem, null included, compares as equal (0).
		/// Otherwise the provider names are compared with string.Compare, which places a null name
		/// first.
		/// </summary>
		public int CompareTo(object obj) {
			ProvidersListItem other = obj as ProvidersListItem;
			if (other == null)
				return 0;

			return string.Compare(this.ProviderName, other.ProviderName);
		}
		#endregion
	}
}
