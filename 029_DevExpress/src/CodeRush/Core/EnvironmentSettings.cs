/*
 * Wraps Visual Studio option pages and font-and-color categories in typed classes. Each VSSettings
 * subclass names one option page through its Category and Page strings, and maps each property to
 * a named value that the base class reads or writes. EnvironmentSettings creates one wrapper per
 * page on first use. FontAndColorCategories reads the category list from the registry once, in its
 * constructor. It builds each category from the per-user cache when it can, and otherwise from the
 * package's defaults provider, then links each group to the plain categories it lists. Groups
 * merge their members' settings lazily, in member priority order, until they are invalidated.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Common;
using System.Collections;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VSLangProj80;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using System.Collections.Generic;
using Microsoft.Win32;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Win32;
using System.IO;

namespace DevExpress.CodeRush.Core
{
	public class EnvironmentGeneralSettings : VSSettings
	{
		internal EnvironmentGeneralSettings() : base()
		{
		}
		/// <summary>
		/// Category and Page together name the option page, here Environment/General, that the base
		/// class reads every property of this class from.
		/// </summary>
		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "General"; } }
		/// <summary>
		/// The getter and setter use the page value named "OnStartup", not "AtStartup".
		/// </summary>
		[Obsolete("Use CodeRush.VSSettings.GetAtStartUpValue() and CodeRush.VSSettings.SetAtStartUpValue(). This property is incompatible with Visual Studio 2005 and higher.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public vsStartUp AtStartup
		{
			get { return (vsStartUp)GetPropertyValue("OnStartup"); }
			set { SetPropertyValue("OnStartup", value); }
		}
		public bool ShowStatusBar
		{
			get { return (bool)GetPropertyValue("ShowStatusBar"); }
			set { SetPropertyValue("ShowStatusBar", value); }
		}
		public bool Animations
		{
			get { return (bool)GetPropertyValue("Animations"); }
			set { SetPropertyValue("Animations", value); }
		}
		public short AnimationSpeed
		{
			// The value is cast to short, so the page must report this setting as that type for
			// the getter to succeed. The same holds for the other short, bool and int casts in
			// these wrappers.
			get { return (short)GetPropertyValue("AnimationSpeed"); }
			set { SetPropertyValue("AnimationSpeed", value); }
		}
		public bool ShowCommandWindowCompletion
		{
			get { return (bool)GetPropertyValue("ShowCommandWindowCompletion"); }
			set { SetPropertyValue("ShowCommandWindowCompletion", value); }
		}
		public short WindowMenuContainsNItems
		{
			get { return (short)GetPropertyValue("WindowMenuContainsNItems"); }
			set { SetPropertyValue("WindowMenuContainsNItems", value); }
		}
		public short MRUListContainsNItems
		{
			get { return (short)GetPropertyValue("MRUListContainsNItems"); }
			set { SetPropertyValue("MRUListContainsNItems", value); }
		}
		public bool CloseButtonActiveTabOnly
		{
			get { return (bool)GetPropertyValue("CloseButtonActiveTabOnly"); }
			set { SetPropertyValue("CloseButtonActiveTabOnly", value); }
		}
		public bool AutohidePinActiveTabOnly
		{
			get { return (bool)GetPropertyValue("AutohidePinActiveTabOnly"); }
			set { SetPropertyValue("AutohidePinActiveTabOnly", value); }
		}
	}
	public class EnvironmentHelpSettings : VSSettings
	{
		internal EnvironmentHelpSettings() : base()
		{
		}
		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "Help"; } }
		public int PreferredLanguage
		{
			// Casts the page's value to int, so the page must report it as an int.
			get { return (int)GetPropertyValue("PreferredLanguage"); }
			set { SetPropertyValue("PreferredLanguage", value); }
		}
		public string PreferredCollection
		{
			get { return (string)GetPropertyValue("PreferredCollection"); }
			set { SetPropertyValue("PreferredCollection", value); }
		}
		public bool External
		{
			get { return (bool)GetPropertyValue("External"); }
			set { SetPropertyValue("External", value); }
		}
	}
	public class EnvironmentKeyboardSettings : VSSettings
	{
		internal EnvironmentKeyboardSettings() : base()
		{
		}
		/// <summary>
		/// Category and Page select the Environment/Keyboard option page for the single Scheme
		/// value below.
		/// </summary>
		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "Keyboard"; } }
		public string Scheme
		{
			get { return (string)GetPropertyValue("Scheme"); }
			set { SetPropertyValue("Scheme", value); }
		}
	}
	public class EnvironmentProjectsAndSolutionSettings : VSSettings
	{
		internal EnvironmentProjectsAndSolutionSettings() : base()
		{
		}
		protected override string Category { get { return "Environment"; } }
		/// <summary>
		/// The page string is "ProjectsAndSolution", with no spaces, and it must match the page
		/// name used for lookup.
		/// </summary>
		protected override string Page { get { return "ProjectsAndSolution"; } }
		public string ProjectsLocation
		{
			get { return (string)GetPropertyValue("ProjectsLocation"); }
			set { SetPropertyValue("ProjectsLocation", value); }
		}
		public bool ShowOutputWindowBeforeBuild
		{
			get { return (bool)GetPropertyValue("ShowOutputWindowBeforeBuild"); }
			set { SetPropertyValue("ShowOutputWindowBeforeBuild", value); }
		}
		public bool ShowTaskListAfterBuild
		{
			get { return (bool)GetPropertyValue("ShowTaskListAfterBuild"); }
			set { SetPropertyValue("ShowTaskListAfterBuild", value); }
		}
		public vsSaveChanges OnRunOrPreview
		{
			// The stored value is cast to the EnvDTE vsSaveChanges enum, which says how changes
			// are saved before a run or preview.
			get { return (vsSaveChanges)GetPropertyValue("OnRunOrPreview"); }
			set { SetPropertyValue("OnRunOrPreview", value); }
		}
	}
	/// <summary>
	/// Holds one wrapper per Environment option page. Each accessor creates its wrapper the first
	/// time it is read and returns that same instance afterwards.
	/// </summary>
	public class EnvironmentSettings
	{
		internal EnvironmentSettings()
		{
		}
		private EnvironmentGeneralSettings _General;
		public EnvironmentGeneralSettings General
		{
			get
			{
				// Lazy creation means that no wrapper is built for a page that is never touched.
				if (_General == null)
					_General = new EnvironmentGeneralSettings();
				return _General;
			}
		}
		private EnvironmentDocumentsSettings _Documents;
		public EnvironmentDocumentsSettings Documents
		{
			get
			{
				if (_Documents == null)
					_Documents = new EnvironmentDocumentsSettings();
				return _Documents;
			}
		}
		private EnvironmentHelpSettings _Help;
		public EnvironmentHelpSettings Help
		{
			get
			{
				if (_Help == null)
					_Help = new EnvironmentHelpSettings();
				return _Help;
			}
		}
		private EnvironmentKeyboardSettings _Keyboard;
		public EnvironmentKeyboardSettings Keyboard
		{
			get
			{
				if (_Keyboard == null)
					_Keyboard = new EnvironmentKeyboardSettings();
				return _Keyboard;
			}
		}
		private EnvironmentProjectsAndSolutionSettings _ProjectsAndSolution;
		public EnvironmentProjectsAndSolutionSettings ProjectsAndSolution
		{
			get
			{
				if (_ProjectsAndSolution == null)
					_ProjectsAndSolution = new EnvironmentProjectsAndSolutionSettings();
				return _ProjectsAndSolution;
			}
		}
		private EnvironmentTaskListSettings _TaskList;
		public EnvironmentTaskListSettings TaskList
		{
			get
			{
				if (_TaskList == null)
					_TaskList = new EnvironmentTaskListSettings();
				return _TaskList;
			}
		}
	}
	public class EnvironmentTaskListSettings : VSSettings
	{
		internal EnvironmentTaskListSettings() : base()
		{
		}
		/// <summary>
		/// Category and Page select the Environment/TaskList option page.
		/// </summary>
		protected override string Category { get { return "Environment"; } }
		protected override string Page { get { return "TaskList"; } }
		public bool ConfirmTaskDeletion
		{
			get { return (bool)GetPropertyValue("ConfirmTaskDeletion"); }
			set { SetPropertyValue("ConfirmTaskDeletion", value); }
		}
		public bool WarnOnAddingHiddenItem
		{
			get { return (bool)GetPropertyValue("WarnOnAddingHiddenItem"); }
			set { SetPropertyValue("WarnOnAddingHiddenItem", value); }
		}
		public object CommentTokens
		{
			// Returns the raw value without a cast, so callers must work out its shape themselves.
			get { return GetPropertyValue("CommentTokens"); }
			set { SetPropertyValue("CommentTokens", value); }
		}
	}
}
namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Catalogues the font-and-color categories found under the Visual Studio registry root. They
	/// can be reached by position, by category GUID or by registry key name.
	/// </summary>
	public class FontAndColorCategories
	{
		internal FontAndColorCategories()
		{
			this._FontCategoriesByIndex = new List<FontAndColorCategory>();
			this._FontCategoriesByID = new Dictionary<Guid, FontAndColorCategory>();
			// The names are the registry's key names, which compare without case (Mono's registry gives them in lower case).
			this._FontCategoriesByName = new Dictionary<string, FontAndColorCategory>(StringComparer.OrdinalIgnoreCase);
			// Groups can only be linked after every category is in the list, so
			// BuildFontCategories must run before BuildFontCategoryGroups.
			this.BuildFontCategories();
			this.BuildFontCategoryGroups();
		}
		#region Static Methods
		/// <summary>
		/// A missing key yields a new, empty FontAndColorCategoryImpl rather than null, so the GUID
		/// and name indexers never return null. Each miss builds a fresh object.
		/// </summary>
		private static FontAndColorCategory GetValue<TKey>(Dictionary<TKey, FontAndColorCategory> dictionary, TKey key)
		{
			FontAndColorCategory result;
			if (dictionary.TryGetValue(key, out result))
				return result;
			return new FontAndColorCategoryImpl();
		}
		#endregion

		/// <summary>
		/// The three collections hold the same category objects. The list keeps registry
		/// enumeration order, and the dictionaries index the same objects by ID and by key name.
		/// </summary>
		private List<FontAndColorCategory> _FontCategoriesByIndex;
		private Dictionary<Guid, FontAndColorCategory> _FontCategoriesByID;
		private Dictionary<string, FontAndColorCategory> _FontCategoriesByName;

		/// <summary>
		/// Every group is offered the whole list, and AddCategories keeps only the plain categories
		/// whose IDs the group lists.
		/// </summary>
		private void BuildFontCategoryGroups()
		{
			foreach (FontAndColorCategory category in _FontCategoriesByIndex)
			{
				FontAndColorCategoryGroup categoryGroup = category as FontAndColorCategoryGroup;
				if (categoryGroup != null)
					categoryGroup.AddCategories(_FontCategoriesByIndex);
			}
		}

		/// <summary>
		/// Walks each subkey of the machine-wide FontAndColors key. A subkey is used only if it has
		/// string values named "Category" and "Package", which are parsed as GUIDs. The per-user
		/// "Cache" key is tried first, and the package's IVsFontAndColorDefaultsProvider service
		/// only when the cache gives nothing.
		/// </summary>
		private void BuildFontCategories()
		{
			string registryRoot = CodeRush.ApplicationObject.RegistryRoot;
			string fontAndColorsPath = Path.Combine(registryRoot, "FontAndColors");
			RegistryKey FontAndColors = Registry.LocalMachine.OpenSubKey(fontAndColorsPath);
			// Without the machine-wide key, the catalogue stays empty; only a warning is logged.
			if (FontAndColors == null)
			{
				Log.SendWarning("Problem building font categories from registry.");
				return;
			}
			string cachePath = Path.Combine(fontAndColorsPath, "Cache");
			// The cache key may be absent, in which case every category comes from the service
			// path.
			RegistryKey fontAndColorsCache = Registry.CurrentUser.OpenSubKey(cachePath);
			try
			{
				string[] subKeys = FontAndColors.GetSubKeyNames();
				for (int i = 0; i < subKeys.Length; ++i)
				{
					string name = subKeys[i];
					// The name dictionary ignores case, so a key name differing only in case from
					// one already loaded is skipped.
					if (_FontCategoriesByName.ContainsKey(name))
						continue;
					if (string.IsNullOrEmpty(name))
						continue;
					RegistryKey category = FontAndColors.OpenSubKey(name);
					if (category == null)
						continue;
					try
					{
						Log.SendMsg("Loading category {0}", name);
						object oCategory = category.GetValue("Category");
						// Both values must be strings; a value of any other registry type makes
						// the category be skipped without an error.
						if (oCategory == null || oCategory.GetType() != typeof(string))
							continue;
						object oPackage = category.GetValue("Package");
						if (oPackage == null || oPackage.GetType() != typeof(string))
							continue;
						string szCategory = (string)oCategory;
						string szPackage = (string)oPackage;
						FontAndColorCategory newCatgeory = null;
						if (fontAndColorsCache != null)
							newCatgeory = GetCategory(fontAndColorsCache, name, szCategory, szPackage);
						if (newCatgeory == null)
						{
							// A malformed GUID string throws FormatException here, which the catch
							// below logs before moving on to the next subkey.
							Guid lCategoryID = new Guid(szCategory);
							Guid lServiceID = new Guid(szPackage);
							newCatgeory = GetCategory(VisualStudioServices.Query<IVsFontAndColorDefaultsProvider>(lServiceID), name, lCategoryID, lServiceID);
						}
						// Neither the cache nor the provider produced a category, so this key
						// contributes nothing.
						if (newCatgeory == null)
							continue;
						// Add throws on a duplicate ID before anything is stored. The catch below
						// logs it and skips that category.
						_FontCategoriesByID.Add(newCatgeory.ID, newCatgeory);
						_FontCategoriesByIndex.Add(newCatgeory);
						_FontCategoriesByName.Add(name, newCatgeory);
					}
					catch (Exception ex)
					{
						Log.SendException("Problem loading category \"" + subKeys[i] + "\"", ex);
					}
					finally
					{
						// The subkey is closed on every path, including the continue statements
						// inside the try.
						category.Close();
					}
				}
			}
			finally
			{
				if (fontAndColorsCache != null)
					fontAndColorsCache.Close();
				FontAndColors.Close();
			}
		}
		/// <summary>
		/// Reads a category from the per-user cache, whose subkeys are named by the category GUID
		/// string. An IsGroup DWORD equal to 1 makes a group, and any other value, or none at all,
		/// makes a plain category. Any exception, such as a bad GUID, is logged and gives null, so
		/// the caller falls back to the provider.
		/// </summary>
		private FontAndColorCategory GetCategory(RegistryKey fontAndColorsCache, string name, string categoryID, string serviceID)
		{
			if (fontAndColorsCache == null || string.IsNullOrEmpty(name))
				return null;
			RegistryKey category = fontAndColorsCache.OpenSubKey(categoryID);
			if (category == null)
				return null;
			FontAndColorCategory result;
			try
			{
				Guid lCategoryID = new Guid(categoryID);
				Guid lServiceID = new Guid(serviceID);
				object oIsGroup = category.GetValue("IsGroup");
				int isGroup = 0;
				// Registry DWORD values come back as int, so a value stored as any other type
				// counts as 0.
				if (oIsGroup != null && oIsGroup.GetType() == typeof(int))
					isGroup = (int)oIsGroup;
				if (isGroup == 1)
				{
					List<Guid> subcategories = new List<Guid>();
					object oSubcategoryCount = category.GetValue("SubcategoryCount");
					int numSubCategories = 0;
					if (oSubcategoryCount != null && oSubcategoryCount.GetType() == typeof(int))
						numSubCategories = (int)oSubcategoryCount;
					// With SubcategoryCount 3, this reads SubcategoryGuid0, SubcategoryGuid1 and
					// SubcategoryGuid2. An absent, non-string or empty value is skipped, and a
					// repeated GUID is kept only once.
					for (int i = 0; i < numSubCategories; ++i)
					{
						string szSubcategoryGuid = string.Format("SubcategoryGuid{0}", i);
						object oSubcategoryGuid = category.GetValue(szSubcategoryGuid);
						if (oSubcategoryGuid == null || oSubcategoryGuid.GetType() != typeof(string))
							continue;
						string szGuid = (string)oSubcategoryGuid;
						if (string.IsNullOrEmpty(szGuid))
							continue;
						Guid lGuid = new Guid(szGuid);
						if (!subcategories.Contains(lGuid))
							subcategories.Add(lGuid);
					}
					result = new FontAndColorCategoryGroup(name, lCategoryID, lServiceID, subcategories);
				}
				else
				{
					// A missing or non-int Priority leaves the plain category at priority 0.
					int priority = 0;
					object oPriority = category.GetValue("Priority");
					if (oPriority != null && oPriority.GetType() == typeof(int))
						priority = (int)oPriority;
					result = new FontAndColorCategoryImpl(name, lCategoryID, lServiceID, priority);
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				result = null;
			}
			finally
			{
				category.Close();
			}
			return result;
		}
		/// <summary>
		/// Asks the defaults provider for the object behind the category GUID, and lets Create
		/// decide from its interface whether that is a plain category or a group. A failed HRESULT
		/// gives null.
		/// </summary>
		private FontAndColorCategory GetCategory(IVsFontAndColorDefaultsProvider defaultsProvider, string name, Guid lCategoryID, Guid lServiceID)
		{
			if (defaultsProvider == null || string.IsNullOrEmpty(name))
				return null;
			object pObj;
			int hResult = defaultsProvider.GetObject(ref lCategoryID, out pObj);
			if (HResult.Failed(hResult))
				return null;
			return FontAndColorCategory.Create(pObj, name, lCategoryID, lServiceID);
		}
		internal bool Contains(string name)
		{
			return _FontCategoriesByName.ContainsKey(name);
		}
		/// <summary>
		/// Invalidation is passed to every category in the list, and groups also pass it on to
		/// their members.
		/// </summary>
		internal void Invalidate()
		{
			foreach (FontAndColorCategory category in _FontCategoriesByIndex)
				category.Invalidate();
		}
		internal void LoadAll()
		{
			foreach (FontAndColorCategory category in _FontCategoriesByIndex)
				category.Load();
		}
		public int Count { get { return _FontCategoriesByIndex.Count; } }
		/// <summary>
		/// Unlike the GUID and name indexers, an out-of-range position throws instead of returning
		/// an empty category.
		/// </summary>
		public FontAndColorCategory this[int index] { get { return _FontCategoriesByIndex[index]; } }
		public FontAndColorCategory this[Guid id] { get { return GetValue(_FontCategoriesByID, id); } }
		public FontAndColorCategory this[string name] { get { return GetValue(_FontCategoriesByName, name); } }
		/// <summary>
		/// Looked up by registry key name, ignoring case, so this returns an empty category when no
		/// "Text Editor" key was loaded.
		/// </summary>
		public FontAndColorCategory TextEditor { get { return this["Text Editor"]; } }
	}

	public abstract class FontAndColorCategory
	{
		/// <summary>
		/// Gives an empty placeholder with no name, GUID or settings. It starts valid, so nothing
		/// is pending to load.
		/// </summary>
		protected FontAndColorCategory()
		{
			_Name = string.Empty;
			_ID = Guid.Empty;
            _BaseCategoryID = Guid.Empty;
            _ServiceID = Guid.Empty;
			_LocalName = string.Empty;
			_Invalid = false;
		}
		/// <summary>
		/// Starts marked invalid, so that a subclass has settings to load before first use.
		/// </summary>
		protected FontAndColorCategory(string name, Guid id, Guid serviceID, int priority)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			_Name = name;
			_ID = id;
			_ServiceID = serviceID;
			_Invalid = true;
			_Priority = priority;
		}

		#region Static Methods
		/// <summary>
		/// Checks the interface on the COM object. IVsFontAndColorDefaults gives a plain category,
		/// and IVsFontAndColorGroup gives a group. Anything else gives null. An object implementing
		/// both interfaces is treated as the plain kind, because that test comes first.
		/// </summary>
		public static FontAndColorCategory Create(object pObj, string name, Guid id, Guid serviceID)
		{
			if (pObj is IVsFontAndColorDefaults)
			{
				IVsFontAndColorDefaults defaults = (IVsFontAndColorDefaults)pObj;
				ushort priority = 0;
				int hResult = defaults == null ? -1 : defaults.GetPriority(out priority);
				// If the priority cannot be read, the category falls back to priority 0.
				if (HResult.Failed(hResult))
					priority = 0;
				return new FontAndColorCategoryImpl(name, id, serviceID, priority);
			}
			if (pObj is IVsFontAndColorGroup)
			{
				IVsFontAndColorGroup group = (IVsFontAndColorGroup)pObj;
				List<Guid> categories = new List<Guid>();
				int count;
				int hResult = group.GetCount(out count);
				// When the count cannot be read, the group is still created, but with no member
				// GUIDs.
				if (!HResult.Failed(hResult))
				{
					for (int i = 0; i < count; ++i)
					{
						Guid category;
						hResult = group.GetCategory(i, out category);
						if (HResult.Failed(hResult))
							continue;
						// Member GUIDs are de-duplicated while their provider order is kept.
						if (categories.Contains(category))
							continue;
						categories.Add(category);
					}
				}
				return new FontAndColorCategoryGroup(name, id, serviceID, categories);
			}
			return null;
		}
		#endregion

		private bool _Invalid;

		#region ID Property
		public Guid BaseCategoryID { get { return _BaseCategoryID; } }
        private Guid _BaseCategoryID = Guid.Empty;
		private Guid _ID;
		public Guid ID { get { return _ID; } }
		#endregion
		#region ServiceID Property
		private Guid _ServiceID;
		internal Guid ServiceID { get { return _ServiceID; } }
		#endregion
		#region Name Property
		private string _Name;
		public string Name { get { return _Name; } }
		#endregion
		#region LocalName Property
		private string _LocalName;
		public virtual string LocalName { get { return _LocalName; } set { _LocalName = value; } }
		#endregion
		#region Priority Property
		private int _Priority = 0;
		public int Priority { get { return _Priority; } internal set { _Priority = value; } }
		#endregion

		#region ItemsByIndex Property
		private List<FontAndColorSetting> _ItemsByIndex;
		protected List<FontAndColorSetting> ItemsByIndex { get { return _ItemsByIndex; } set { _ItemsByIndex = value; } }
		#endregion
		#region ItemsByName Property
		private Dictionary<string, FontAndColorSetting> _ItemsByName;
		protected Dictionary<string, FontAndColorSetting> ItemsByName { get { return _ItemsByName; } set { _ItemsByName = value; } }
		#endregion
		#region Count Property
		/// <summary>
		/// A category whose settings list has not been created reports zero items.
		/// </summary>
		public virtual int Count
		{
			get
			{
				if (_ItemsByIndex == null)
					return 0;
				return _ItemsByIndex.Count;
			}
		}
		#endregion
		#region Indexer Methods
		protected virtual FontAndColorSetting GetItemByIndex(int index)
		{
			if (_ItemsByIndex == null)
				return null;
			// Once the list exists, an out-of-range index throws instead of returning null.
			return _ItemsByIndex[index];
		}
		public FontAndColorSetting this[int index]
		{
			get { return GetItemByIndex(index); }
		}

		protected virtual FontAndColorSetting GetItemByName(string name)
		{
			// A missing name gives null, while a null name makes the dictionary throw
			// ArgumentNullException.
			if (_ItemsByName == null || !_ItemsByName.ContainsKey(name))
				return null;
			return _ItemsByName[name];
		}
		public FontAndColorSetting this[string name]
		{
			get { return GetItemByName(name); }
		}
		#endregion

		/// <summary>
		/// True after Invalidate and before Validate; subclasses use it to decide whether their
		/// settings must be reloaded.
		/// </summary>
		protected bool Invalid { get { return _Invalid; } }
		internal virtual void Invalidate()
		{
			_Invalid = true;
		}
		protected virtual void Validate()
		{
			_Invalid = false;
		}
		/// <summary>
		/// Setting names used for the plain-text lookup that groups answer before their normal
		/// search.
		/// </summary>
		protected const string STR_PlainText = "Plain Text";
		protected const string STR_Text = "Text";

		internal abstract FontAndColorSetting PlainTextSetting { get; }

		public abstract string FontName { get; }
		public abstract int FontSize { get; }
		public abstract CharSet FontCharSet { get; }

		internal virtual void Load() { }
	}
	/// <summary>
	/// A category made by merging the settings of the plain categories whose GUIDs it lists. The
	/// members are ordered by ascending priority, and a setting name found in an earlier member
	/// hides the same name in later ones.
	/// </summary>
	public class FontAndColorCategoryGroup : FontAndColorCategory
	{
		private List<FontAndColorCategoryImpl> _Categories;

		internal FontAndColorCategoryGroup(string name, Guid id, Guid serviceID, IEnumerable<Guid> categories) : base(name, id, serviceID, 0)
		{
			// With null GUIDs, _Guids stays null, so AddCategories does nothing and the group
			// never gets any members.
			if (categories != null)
				_Guids = new List<Guid>(categories);
		}
		private void Sort()
		{
			// Orders members by ascending Priority and treats a null entry as equal. List.Sort is
			// not stable, so members of equal priority may change their relative order.
			Comparison<FontAndColorCategoryImpl> comparison = (x, y) =>
			{
				if (x == null || y == null)
					return 0;
				if (x.Priority > y.Priority)
					return 1;
				if (x.Priority < y.Priority)
					return -1;
				return 0;
			};
			_Categories.Sort(comparison);
		}
		/// <summary>
		/// Fills the merged lists from the members, in sorted order, keeping the first setting seen
		/// for each name. If two members both have "Keyword", only the one from the lower-priority
		/// member is kept. Name comparison here is case-sensitive.
		/// </summary>
		private void BuildInternalCollections()
		{
			if (_Categories == null)
				return;
			ItemsByIndex = new List<FontAndColorSetting>();
			ItemsByName = new Dictionary<string, FontAndColorSetting>();
			foreach (FontAndColorCategoryImpl category in _Categories)
			{
				for (int i = 0; i < category.Count; ++i)
				{
					FontAndColorSetting item = category[i];
					if (ItemsByName.ContainsKey(item.Name))
						continue;
					ItemsByName.Add(item.Name, item);
					if (!ItemsByIndex.Contains(item))
						ItemsByIndex.Add(item);
				}
			}
		}

		protected override FontAndColorSetting GetItemByIndex(int index)
		{
			// The lists are rebuilt whenever they are missing or empty, so a group whose members
			// have no settings rebuilds them on every call.
			if (ItemsByIndex == null || ItemsByIndex.Count == 0)
				BuildInternalCollections();
			return ItemsByIndex[index];
		}
		public override int Count
		{
			get
			{
				if (ItemsByIndex == null || ItemsByIndex.Count == 0)
					BuildInternalCollections();
				// After the rebuild, the base count reads the merged list, or 0 if none was made.
				return base.Count;
			}
		}
		protected override FontAndColorSetting GetItemByName(string name)
		{
			// Plain text is answered from its own cached lookup before the name dictionary is
			// consulted.
			if (name == STR_PlainText)
				return PlainTextSetting;
			FontAndColorSetting result;
			if (ItemsByName != null && ItemsByName.TryGetValue(name, out result))
				return result;
			result = GetSettingFromCategories(name);
			if (result == null)
				return DefaultFontAndColorSettings.ByName(name);
			return result;
		}

		/// <summary>
		/// Returns the first member, in priority order, that has a setting with a non-empty name
		/// for the requested name. It caches that setting under its own name, and any exception is
		/// logged and gives null.
		/// </summary>
		private FontAndColorSetting GetSettingFromCategories(string name)
		{
			try
			{
				if (ItemsByName == null)
					ItemsByName = new Dictionary<string, FontAndColorSetting>();
				if (_Categories == null)
					return null;
				foreach (FontAndColorCategoryImpl category in _Categories)
				{
					if (category == null)
						continue;
					FontAndColorSetting setting = category.GetItemByNameInternal(name);
					if (setting == null || string.IsNullOrEmpty(setting.Name))
						continue;
					if (!ItemsByName.ContainsKey(setting.Name))
						ItemsByName.Add(setting.Name, setting);
					return setting;
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
			return null;
		}

		#region Categories
		private List<Guid> _Guids;
		/// <summary>
		/// Adds, only once each, the plain categories whose IDs appear in _Guids; groups in the
		/// input are skipped. The members are then re-sorted, so repeated calls add to the list
		/// instead of replacing it.
		/// </summary>
		public void AddCategories(IEnumerable<FontAndColorCategory> categories)
		{
			if (categories == null)
				return;
			if (_Guids == null || _Guids.Count == 0)
				return;
			if (_Categories == null)
				_Categories = new List<FontAndColorCategoryImpl>();
			foreach(FontAndColorCategory category in categories)
			{
				FontAndColorCategoryImpl cat = category as FontAndColorCategoryImpl;
				if (cat != null && !_Categories.Contains(cat) && _Guids.Contains(cat.ID))
					_Categories.Add(cat);
			}
			Sort();
		}
		#endregion

		/// <summary>
		/// Drops the merged caches, so that they are rebuilt from the members on the next lookup,
		/// and passes the invalidation on to every member.
		/// </summary>
		internal override void Invalidate()
		{
			base.Invalidate();
			ItemsByIndex = null;
			ItemsByName = null;
			_PlainTextSetting = null;
			if (_Categories == null)
				return;
			foreach (FontAndColorCategoryImpl category in _Categories)
				category.Invalidate();
		}

		private FontAndColorSetting _PlainTextSetting;
		internal override FontAndColorSetting PlainTextSetting
		{
			get
			{
				// Only a setting found in a member is cached; the built-in default is looked up
				// again on each call.
				if (_PlainTextSetting != null)
					return _PlainTextSetting;
				// A group that never received members gives null here, not the built-in default.
				if (_Categories == null)
					return null;
				_PlainTextSetting = GetSettingFromCategories(STR_PlainText);
				if (_PlainTextSetting != null)
					return _PlainTextSetting;
				return DefaultFontAndColorSettings.ByName(STR_PlainText);
			}
		}

		public override string FontName
		{
			get
			{
				// The font comes from the first member after sorting, which is the one with the
				// lowest priority; an empty group gives an empty name.
				if (_Categories == null || _Categories.Count == 0)
					return string.Empty;
				return _Categories[0].FontName;
			}
		}
		public override int FontSize
		{
			get
			{
				if (_Categories == null || _Categories.Count == 0)
					return 0;
				return _Categories[0].FontSize;
			}
		}
		public override CharSet FontCharSet
		{
			get
			{
				if (_Categories == null || _Categories.Count == 0)
					return CharSet.Default;
				return _Categories[0].FontCharSet;
			}
		}
	}
}
