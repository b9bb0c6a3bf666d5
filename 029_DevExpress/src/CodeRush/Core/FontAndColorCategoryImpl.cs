/*
 * Keeps one Visual Studio font-and-color category and its colorable items, filled either live from
 * the IDE's font-and-color services or from a cached copy in CodeRush's decoupled options storage.
 * Live loading asks the category's defaults provider for the item list, then reads the font and,
 * on a full Load, each item's colors from an opened IVsFontAndColorStorage, which is always closed
 * in a finally block. Items are kept twice, in ItemsByIndex in provider order and in ItemsByName
 * for lookup, and both collections are rebuilt or cleared together. Name lookups fall back from
 * the cache to an on-demand query of the IDE and finally to built-in defaults, and the font
 * properties reload themselves when the category has been marked invalid.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SLE = global::Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using SI=Microsoft.VisualStudio.Shell.Interop;
using HResult = DevExpress.ZenmeRix.Win32.HResult;

namespace DevExpress.CodeRush.Core {
	// Excellent reference of what's needed to provide a color:
	// http://www.microsoft.com/mspress/books/chaps/5560/c17846583.aspx
	// (See "Programming Custom Colors")

	/// <summary>
	/// Provides access to the colors and fonts configured by the user.
	/// </summary>
	public class FontAndColorCategoryImpl : FontAndColorCategory {
		/// <summary>
		/// Keys for the decoupled options storage; every category-level value goes under the Root
		/// section, and each item's name is kept there under a key of the form "Setting N".
		/// </summary>
		private const string STR_Root         = "Root";
		private const string STR_ItemsCount   = "Count";
		private const string STR_LocalName    = "LocalName";
		private const string STR_FontName     = "FontName";
		private const string STR_FontSize     = "FontSize";
		private const string STR_FontCharSet  = "FontCharSet";
		private const string STR_BaseCategoryID = "BaseCategoryID";
		/// <summary>
		/// The font fields are set by the IDE load or by LoadFromStorage, and the public font
		/// properties return them only after ReloadDataIfNeeded.
		/// </summary>
		string _FontName;
		int _FontSize;
		CharSet _FontCharSet;
		/// <summary>
		/// The first registered item named PlainText or Text; IsBold on other items delegates to it
		/// when their font style comes from plain text.
		/// </summary>
		FontAndColorSetting _PlainTextSetting;
		/// <summary>
		/// The options category and page that locate the decoupled storage; if either is null or
		/// empty, nothing is read from or written to storage.
		/// </summary>
		string _Category;
		string _PageName;
		Guid _BaseCategoryID = Guid.Empty;
		/// <summary>
		/// Gives the font name and char set usable values before any load; the other constructor
		/// leaves them at their defaults until a load runs.
		/// </summary>
		internal FontAndColorCategoryImpl() {
			_FontName = string.Empty;
			_FontCharSet = CharSet.Default;
		}
		internal FontAndColorCategoryImpl(string name, Guid id, Guid serviceID, int priority)
			: base(name, id, serviceID, priority) {
		}
		/// <summary>
		/// LocalName is reset first, so if the defaults provider or its category object can't be
		/// obtained, the category is left with no local name.
		/// </summary>
		private void LoadData(SI.IVsFontAndColorStorage storage, bool createItems) {
			LocalName = null;
			SI.IVsFontAndColorDefaultsProvider defaultsProvider = VisualStudioServices.Query<SI.IVsFontAndColorDefaultsProvider>(ServiceID);
			if (defaultsProvider == null)
				return;
			Guid itemID = ID;
			object obj;
			int hr = defaultsProvider.GetObject(ref itemID, out obj);
			if (HResult.Failed(hr))
				return;
			LoadDataFromFontAndColorDefaults(storage, obj as SI.IVsFontAndColorDefaults, createItems);
		}
		/// <summary>
		/// These attributes let the catch of AccessViolationException below actually receive
		/// corrupted-state exceptions raised inside the COM calls.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		[System.Security.SecurityCritical]
		private void LoadDataFromFontAndColorDefaults(SI.IVsFontAndColorStorage storage, SI.IVsFontAndColorDefaults defaults, bool createItems) {
			if (defaults == null) {
				return;
			}

			string localName;
			int hr = defaults.GetCategoryName(out localName);
			if (HResult.Failed(hr))
				return;
			LocalName = localName;

			// A failure here stops loading before the font and items are read, leaving the
			// previous font values in place.
			hr = defaults.GetBaseCategory(out _BaseCategoryID);
			if (HResult.Failed(hr))
				return;

			// The interop methods fill caller-supplied one-element arrays, so index 0 holds the
			// result.
			SI.LOGFONTW[] font = new SI.LOGFONTW[1];
			SI.FontInfo[] fontInfo = new SI.FontInfo[1];
			hr = storage.GetFont(font, fontInfo);
			// Unlike the other failures this one throws; LoadDataFromVS catches and logs it, while
			// Load lets it propagate after closing the storage.
			if (HResult.Failed(hr))
				DevExpress.CodeRush.Win32.HRESULT.ThrowOnError(hr);

			_FontName = fontInfo[0].bstrFaceName;
			_FontSize = fontInfo[0].wPointSize;
			_FontCharSet = (CharSet)fontInfo[0].iCharSet;

			// When createItems is false only the category name, base ID and font are refreshed,
			// and the existing item collections are kept.
			if (createItems) {
				int count;
				try {
					// Get the number of settings in the g/Category
					hr = defaults.GetItemCount(out count);
					if (HResult.Failed(hr)) {
						Log.SendErrorWithStackTrace("IVsFontAndColorDefaults.GetItemCount() failed with a bad HRESULT: 0x{0:x8}", hr);
						return;
					}
				}
				catch (AccessViolationException ex) {
					Log.SendException("Exception raised while calling IVsFontAndColorDefaults.GetItemsCount().", ex);
					return;
				}
				catch (Exception ex) {
					Log.SendException("Exception raised while calling IVsFontAndColorDefaults.GetItemsCount().", ex);
					return;
				}
				// Both collections are replaced, so any items loaded before are dropped.
				ItemsByIndex = new List<FontAndColorSetting>(count);
				ItemsByName = new Dictionary<string, FontAndColorSetting>(count);
				// Loop through the g/Category's settings
				for (int i = 0; i < count; i++) {
					SI.AllColorableItemInfo[] info = new SI.AllColorableItemInfo[1];
					hr = defaults.GetItem(i, info);
					if (HResult.Failed(hr))
						continue;
					string name = info[0].bstrName;
					// When the provider reports a name more than once, only the first is kept, so
					// the index list and the dictionary hold the same items.
					if (ItemsByName.ContainsKey(name))
						continue;
					FontAndColorSetting setting = new FontAndColorSetting(this, info[0]);
					RegisterSettingByName(setting);
					ItemsByIndex.Add(setting);
				}
			}
		}
		/// <summary>
		/// Dictionary.Add throws on a duplicate name, so every caller checks ContainsKey before
		/// calling this.
		/// </summary>
		private FontAndColorSetting RegisterSettingByName(FontAndColorSetting setting) {
			// Track the PlainText setting
			if (_PlainTextSetting == null && (setting.Name == STR_PlainText || setting.Name == STR_Text))
				_PlainTextSetting = setting;
			// Store it by name
			ItemsByName.Add(setting.Name, setting);
			return setting;
		}
		/// <summary>
		/// Errors are logged instead of thrown, so a failed load leaves whatever state was reached
		/// and callers like Count then see null or partial collections.
		/// </summary>
		private void LoadDataFromVS(bool createItems) {
			SI.IVsFontAndColorStorage storage = CodeRush.VSSettings.OpenStorage(ID);
			if (storage == null) {
				Log.SendError("Could not load font-and-color setting '{0}'", Name);
				return;
			}
			try {
				LoadData(storage, createItems);
			}
			catch (Exception ex) {
				Log.SendException(ex);
				Log.SendError(string.Format("LoadDataFromVS failure. Category: {0}.", Name));
			}
			finally {
				// The storage opened from CodeRush.VSSettings must be closed on every path,
				// including the exception path.
				CodeRush.VSSettings.CloseStorage();
			}
		}
		/// <summary>
		/// Writes only the category-level font values; this overload opens and disposes the storage
		/// itself.
		/// </summary>
		private void StoreFontToStorage() {
			DecoupledStorage storage = GetDecoupledStorage();
			if (storage == null)
				return;
			using (storage) {
				StoreFontToStorage(storage);
			}
		}
		private void StoreFontToStorage(DecoupledStorage storage) {
			if (storage == null)
				return;
			storage.WriteString(STR_Root, STR_LocalName, LocalName);
			storage.WriteString(STR_Root, STR_FontName, FontName);
			storage.WriteInt32(STR_Root, STR_FontSize, FontSize);
			storage.WriteEnum(STR_Root, STR_FontCharSet, FontCharSet);
			storage.WriteString(STR_Root, STR_BaseCategoryID, BaseCategoryID.ToString());
		}
		/// <summary>
		/// The page name gets the trimmed IDE version appended, so each IDE version keeps its own
		/// cached copy.
		/// </summary>
		private DecoupledStorage GetDecoupledStorage() {
			if (string.IsNullOrEmpty(_Category) || string.IsNullOrEmpty(_PageName))
				return null;
			string pageName = string.Format("{0}{1}", _PageName, GetVSVersion());
			DecoupledStorage result = CodeRush.Options.GetStorage(_Category, pageName);
			result.SuppressErrorDialog = true;
			return result;
		}
		/// <summary>
		/// A single trailing zero is removed, for example "12.0" becomes "12." and "9.10" becomes
		/// "9.1".
		/// </summary>
		private string GetVSVersion() {
			string result = CodeRush.ApplicationObject.Version;
			if (result.Length > 0) {
				if (result[result.Length - 1] == '0') {
					result = result.Remove(result.Length - 1, 1);
				}
			}
			return result;
		}
		/// <summary>
		/// Reloads only the font and category data, not the items, then marks the category valid
		/// and writes the new font values back to the cached copy.
		/// </summary>
		private void ReloadDataIfNeeded() {
			if (!Invalid)
				return;
			LoadDataFromVS(false);
			Validate();
			StoreFontToStorage();
		}
		#region Protected methods
		/// <summary>
		/// If neither the cache nor the IDE knows the name, a built-in default setting is returned
		/// instead of null.
		/// </summary>
		protected override FontAndColorSetting GetItemByName(string name) {
			FontAndColorSetting result = GetItemByNameInternal(name);
			if (result != null)
				return result;
			// last ditch - pull from our defaults
			return DefaultFontAndColorSettings.ByName(name);
		}
		/// <summary>
		/// An empty or missing index list is treated as not loaded, so the first index access
		/// triggers a full load with items.
		/// </summary>
		protected override FontAndColorSetting GetItemByIndex(int index) {
			if (ItemsByIndex == null || ItemsByIndex.Count == 0)
				// Settings not yet loaded
				LoadDataFromVS(true);
			return base.GetItemByIndex(index);
		}
		#endregion
		#region Internal methods
		internal override FontAndColorSetting PlainTextSetting { get { return _PlainTextSetting; } }
		/// <summary>
		/// Lookup order is empty name to defaults, PlainText shortcut, cached dictionary, then a
		/// live query that adds the result to the dictionary.
		/// </summary>
		internal FontAndColorSetting GetItemByNameInternal(string name) {
			if (String.IsNullOrEmpty(name))
				return DefaultFontAndColorSettings.ByName(name); // Return proposed empty setting.
			if (name == STR_PlainText && PlainTextSetting != null)
				return PlainTextSetting;
			FontAndColorSetting FontAndColorSetting;
			// Lookup by name if we know what we're looking for
			if (ItemsByName != null && ItemsByName.TryGetValue(name, out FontAndColorSetting))
				return FontAndColorSetting;
			// Maybe we don't know it... yet
			return DemandFromVSByName(name);
		}
		internal override void Invalidate() {
			Invalidate(true);
		}
		/// <summary>
		/// With clear true both collections are dropped and rebuilt on next access; otherwise
		/// loaded items are only marked invalid, so each one refreshes its own colors lazily.
		/// </summary>
		internal void Invalidate(bool clear) {
			_PlainTextSetting = null;
			// This clears both Items and ItemsByName
			if (clear) {
				ItemsByIndex = null;
				ItemsByName = null;
			}
			// If we are to reload added by-index options reload already existing ones
			// else simply clear by-name collection
			else if (ItemsByIndex != null && ItemsByIndex.Count > 0) {
				foreach (FontAndColorSetting FontAndColorSetting in ItemsByIndex)
					FontAndColorSetting.Invalidate();
			}
			else if (ItemsByName != null)
				ItemsByName.Clear();
			base.Invalidate();
		}
		/// <summary>
		/// The same open storage serves the item list and then each item's colors, and Validate
		/// runs only after the storage is closed.
		/// </summary>
		internal override void Load() {
			SI.IVsFontAndColorStorage storage = CodeRush.VSSettings.OpenStorage(ID);
			if (storage == null) {
				Log.SendError("Could not load font-and-color category '{0}'", Name);
				return;
			}

			try {
				LoadData(storage, true);
				if (ItemsByIndex != null) {
					foreach (FontAndColorSetting setting in ItemsByIndex) {
						setting.Load(storage);
					}
				}
			}
			finally {
				CodeRush.VSSettings.CloseStorage();
			}
			Validate();
		}
		/// <summary>
		/// Creates a single setting on demand and registers it unless its name is already present;
		/// the new setting is returned either way.
		/// </summary>
		private FontAndColorSetting DemandFromVSByName(string name) {
			SI.IVsFontAndColorStorage storage = CodeRush.VSSettings.OpenStorage(ID);
			if (storage == null) {
				Log.SendError("Could not load font-and-color category '{0}'", Name);
				return null;
			}

			try {
				FontAndColorSetting setting = FontAndColorSetting.Create(this, name, storage);
				if (setting == null)
					return null;
				if (ItemsByName == null)
					ItemsByName = new Dictionary<string, FontAndColorSetting>();
				if (!ItemsByName.ContainsKey(setting.Name))
					RegisterSettingByName(setting);
				return setting;
			}
			finally {
				CodeRush.VSSettings.CloseStorage();
			}
		}
		#endregion
		#region Internal methods
		/// <summary>
		/// Only settings present in ItemsByIndex are saved, under the key for their position, so
		/// the written index matches what LoadFromStorage reads back.
		/// </summary>
		internal void Store(FontAndColorSetting setting) {
			if (ItemsByIndex == null)
				return;
			DecoupledStorage storage = GetDecoupledStorage();
			if (storage == null)
				return;
			using (storage) {
				int index = ItemsByIndex.IndexOf((FontAndColorSetting)setting);
				if (index < 0 || index >= ItemsByIndex.Count)
					return;
				storage.WriteString(STR_Root, string.Format("Setting {0}", index), setting.Name);
				setting.StoreTo(storage);
			}
		}
		/// <summary>
		/// Must be called before any storage read or write, since GetDecoupledStorage returns null
		/// until both values are set.
		/// </summary>
		internal void SetStorageName(string category, string pageName) {
			_Category = category;
			_PageName = pageName;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Gets the name of the font for this category.
		/// </summary>
		/// <value>The name of the font for this category.</value>
		public override string FontName {
			get {
				ReloadDataIfNeeded();
				return _FontName;
			}
		}
		/// <summary>
		/// Gets the size of the font for this category.
		/// </summary>
		/// <value>The size of the font for this category.</value>
		public override int FontSize {
			get {
				ReloadDataIfNeeded();
				return _FontSize;
			}
		}
		/// <summary>
		/// Gets the char set of the font for this category.
		/// </summary>
		/// <value>The char set of the font for this category.</value>
		public override CharSet FontCharSet {
			get {
				ReloadDataIfNeeded();
				return _FontCharSet;
			}
		}
		/// <summary>
		/// Gets the count of font and color settings for this category.
		/// </summary>
		/// <value>The count of font and color settings for this category.</value>
		public override int Count {
			get {
				// Reading Count can trigger a full load from the IDE; if that load fails and
				// leaves the list null, the count is 0.
				if (ItemsByIndex == null || ItemsByIndex.Count == 0)
					// Settings not yet loaded
					LoadDataFromVS(true);
				if (ItemsByIndex == null)
					return 0;
				return ItemsByIndex.Count;
			}
		}
		/// <summary>
		/// Returns false, before Validate runs, when the count is not positive, the font name or
		/// base ID is empty, or any item name is empty, in which case the caller is expected to
		/// load from the IDE instead.
		/// </summary>
		public bool LoadFromStorage() {
			DecoupledStorage storage = GetDecoupledStorage();
			if (storage == null)
				return false;
			using (storage) {
				int count = storage.ReadInt32(STR_Root, STR_ItemsCount, 0);
				if (count <= 0)
					return false;
				LocalName = storage.ReadString(STR_Root, STR_LocalName, "");
				_FontName = storage.ReadString(STR_Root, STR_FontName, "");
				if (string.IsNullOrEmpty(_FontName))
					return false;
				_FontSize = storage.ReadInt32(STR_Root, STR_FontSize, 10);
				_FontCharSet = storage.ReadEnum<CharSet>(STR_Root, STR_FontCharSet, CharSet.Default);
				string strID = storage.ReadString(STR_Root, STR_BaseCategoryID, "");
				if (string.IsNullOrEmpty(strID))
					return false;
				// The Guid constructor throws FormatException when the stored text is not a valid
				// GUID.
				_BaseCategoryID = new Guid(strID);
				ItemsByIndex = new List<FontAndColorSetting>();
				ItemsByName = new Dictionary<string, FontAndColorSetting>();
				for (int i = 0; i < count; i++) {
					string name = storage.ReadString(STR_Root, string.Format("Setting {0}", i), "");
					if (string.IsNullOrEmpty(name))
						return false;
					FontAndColorSetting setting = new FontAndColorSetting(this, name, storage);
					if (ItemsByName.ContainsKey(name))
						continue;
					ItemsByIndex.Add(setting);
					RegisterSettingByName(setting);
				}
			}
			Validate();
			return true;
		}
		/// <summary>
		/// Unless dontRefresh is set, each item is refreshed from the IDE first, and reading Count
		/// may itself load the items.
		/// </summary>
		public void StoreToStorage(bool dontRefresh) {
			if (!dontRefresh) {
				// Retrieve the default Font And Color settings for the VS category
				for (int i = 0; i < Count; i++)
					ItemsByIndex[i].RefreshDataIfNeeded();
			}
			DecoupledStorage storage = GetDecoupledStorage();
			if (storage == null)
				return;
			using (storage) {
				// The storage is cleared first so no entries from an earlier, larger item list are
				// left behind; the layout written matches what LoadFromStorage reads.
				storage.ClearAll();
				storage.WriteInt32(STR_Root, STR_ItemsCount, Count);
				StoreFontToStorage(storage);
				for (int i = 0; i < Count; i++) {
					storage.WriteString(STR_Root, string.Format("Setting {0}", i), ItemsByIndex[i].Name);
					ItemsByIndex[i].StoreTo(storage);
				}
			}
		}
		#endregion
	}
}
