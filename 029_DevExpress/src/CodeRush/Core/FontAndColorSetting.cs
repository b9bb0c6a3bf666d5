/*
 * Represents one colorable item of a font-and-color category and turns its encoded COLORREF values
 * into System.Drawing colors. An item gets its descriptive fields from the IDE's item info, from
 * decoupled storage or from fixed arguments, and its colors and font flags come either from
 * storage or, lazily, from the IDE. The _Invalid flag drives the lazy path: each color or bold
 * getter first refreshes from the IDE when invalid, then asks the owning category to save the
 * refreshed values. An encoded color may be a palette index, a system color, a reference to
 * another item's foreground or background in the same category, or a plain RGB value. LoadFrom and
 * StoreTo read and write the same keys in the item's own storage section.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using SLE = global::Microsoft.VisualStudio.TextManager.Interop;
using SI = Microsoft.VisualStudio.Shell.Interop;
using HResult = DevExpress.ZenmeRix.Win32.HResult;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Represents the color and font for a specific VS category and element type.
	/// </summary>
	public class FontAndColorSetting : IFontAndColorSetting {
		//Note: very similar to FontAndColorDefaults.AllColorableItemInfo2
		private const int INDEXED_COLOR = 0x01000000; // this is an index-marked color
		private const int SYSTEM_COLOR = 0x10000000; // this is a windows COLOR_XXX constant
		private const int TRACKS_FOREGROUND = 0x04000000; // this setting tracks another element's foreground
		private const int TRACKS_BACKGROUND = 0x08000000; // this setting tracks another element's background
		private const int COLOR_MASK = 0x00ffffff; // this unmasks out the type markers
		private const uint FONTFLAG_BOLD = 0x00000001; // the font is bold
		private const uint FONTFLAG_STRIKETHROUGH = 0x00000002; // the font is struck through
		private const uint FONTFLAG_FROM_PLAINTEXT = 0x80000000; // the font style is taken from plain text
		private const string STR_LocalName = "LocalName";
		private const string STR_Description = "Description";
		private const string STR_AutoBackground = "AutoBackground";
		private const string STR_AutoForeground = "AutoForeground";
		private const string STR_MarkerVisualStyle = "MarkerVisualStyle";
		private const string STR_LineStyle = "LineStyle";
		private const string STR_Flags = "Flags";
		private const string STR_Background = "Background";
		private const string STR_Foreground = "Foreground";
		private const string STR_FontFlags = "FontFlags";
		private const string STR_Invalid = "Invalid";
		/// <summary>
		/// When true the colors and font flags are out of date and are reloaded from the IDE on the
		/// next color or bold access.
		/// </summary>
		bool _Invalid;
		FontAndColorCategoryImpl _Category;
		string _Name;
		string _LocalName;
		string _Description;
		uint _AutoBackground;
		uint _AutoForeground;
		SLE.MARKERVISUAL _MarkerVisualStyle;
		SLE.LINESTYLE _LineStyle;
		SI.__FCITEMFLAGS _Flags;
		uint _Background;
		uint _Foreground;
		uint _FontFlags;
		/// <summary>
		/// Copies only the descriptive fields from the provider's item info; colors are not read
		/// here, so the item starts invalid and loads them on first use.
		/// </summary>
		internal FontAndColorSetting(FontAndColorCategoryImpl category, SI.AllColorableItemInfo info)
			: this(category) {
			_Name = info.bstrName;
			_LocalName = info.bstrLocalizedName;
			_Description = info.bstrDescription;
			_AutoBackground = info.crAutoBackground;
			_AutoForeground = info.crAutoForeground;
			_MarkerVisualStyle = (SLE.MARKERVISUAL)info.dwMarkerVisualStyle;
			_LineStyle = info.eLineStyle;
			_Flags = (SI.__FCITEMFLAGS)info.fFlags;
			_Invalid = true;
		}
		/// <summary>
		/// Shared by the item-info constructor so every item built from IDE data has an owning
		/// category.
		/// </summary>
		private FontAndColorSetting(FontAndColorCategoryImpl category) {
			if (category == null)
				throw new ArgumentNullException("category");
			_Category = category;
		}
		internal FontAndColorSetting(string name, Color foreground, Color background)
			: this(name, foreground, background, false) {
		}
		/// <summary>
		/// These items have no category and start valid, so their getters never query the IDE; the
		/// colors are kept in Win32 COLORREF form, like the values read from the IDE.
		/// </summary>
		internal FontAndColorSetting(string name, Color foreground, Color background, bool bold) {
			_Category = null;
			_Name = name;
			_LocalName = string.Empty;
			_Description = string.Empty;
			_AutoBackground = 0;
			_AutoForeground = 0;
			_MarkerVisualStyle = 0;
			_LineStyle = 0;
			_Flags = 0;
			_Foreground = (uint)(ColorTranslator.ToWin32(foreground));
			_Background = (uint)(ColorTranslator.ToWin32(background));
			_FontFlags = bold ? FONTFLAG_BOLD : 0;
			_Invalid = false;
		}
		/// <summary>
		/// Every field, including the invalid flag, comes from the item's section of the decoupled
		/// storage.
		/// </summary>
		internal FontAndColorSetting(FontAndColorCategoryImpl category, string name, DecoupledStorage storage) {
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name is null or empty.", "name");
			if(storage == null)
				throw new ArgumentNullException("storage", "storage is null.");
			if(category == null)
				throw new ArgumentException("category", "category is null.");
			_Category = category;
			_Name = name;
			LoadFrom(storage);
		}
		/// <summary>
		/// Maps a text-editor palette index to a fixed color, a current system color or the
		/// plain-text colors from CodeRush.VSSettings; any index not listed gives Color.Empty.
		/// </summary>
		private Color GetIndexedColor(SLE.COLORINDEX index) {
			switch (index) {
				case SLE.COLORINDEX.CI_USERTEXT_FG: // plain text fg
					return CodeRush.VSSettings.PlainText.ForegroundColor;
				case SLE.COLORINDEX.CI_USERTEXT_BK: // plain text bk
					return CodeRush.VSSettings.PlainText.BackgroundColor;
				case SLE.COLORINDEX.CI_BLACK:
					return System.Drawing.Color.Black;
				case SLE.COLORINDEX.CI_WHITE:
					return System.Drawing.Color.White;
				case SLE.COLORINDEX.CI_MAROON:
					return System.Drawing.Color.Maroon;
				case SLE.COLORINDEX.CI_DARKGREEN:
					return System.Drawing.Color.Green;
				case SLE.COLORINDEX.CI_BROWN:
					return System.Drawing.Color.Olive;
				case SLE.COLORINDEX.CI_DARKBLUE:
					return System.Drawing.Color.Navy;
				case SLE.COLORINDEX.CI_PURPLE:
					return System.Drawing.Color.Purple;
				case SLE.COLORINDEX.CI_AQUAMARINE:
					return System.Drawing.Color.DarkCyan; //Note: Editor uses a 16-bit definition, so I chose the closest to 16-bit as the VS 8-bit
				case SLE.COLORINDEX.CI_LIGHTGRAY:
					return System.Drawing.Color.Silver;
				case SLE.COLORINDEX.CI_DARKGRAY:
					return System.Drawing.Color.Gray;
				case SLE.COLORINDEX.CI_RED:
					return System.Drawing.Color.Red;
				case SLE.COLORINDEX.CI_GREEN:
					return System.Drawing.Color.Lime;
				case SLE.COLORINDEX.CI_YELLOW:
					return System.Drawing.Color.Yellow;
				case SLE.COLORINDEX.CI_BLUE:
					return System.Drawing.Color.Blue;
				case SLE.COLORINDEX.CI_MAGENTA:
					return System.Drawing.Color.Magenta;
				case SLE.COLORINDEX.CI_CYAN:
					return System.Drawing.Color.Cyan;
				case SLE.COLORINDEX.CI_SYSSEL_FG:         // selected text
					return SystemColors.HighlightText;
				case SLE.COLORINDEX.CI_SYSSEL_BK:         // selected text background
					return SystemColors.Highlight;
				case SLE.COLORINDEX.CI_SYSINACTSEL_FG:     // inactive selection fg
					return SystemColors.InactiveCaptionText;
				case SLE.COLORINDEX.CI_SYSINACTSEL_BK:     // inactive selection bk
					return SystemColors.InactiveCaption;
				case SLE.COLORINDEX.CI_SYSWIDGETMGN_BK: // widget margin background
					return SystemColors.Control;
				case SLE.COLORINDEX.CI_SYSPLAINTEXT_FG: // foreground for system text window
					return SystemColors.WindowText;
				case SLE.COLORINDEX.CI_SYSPLAINTEXT_BK: // background for system text window
					return SystemColors.Window;
				default:
					return Color.Empty;
			}
		}
		/// <summary>
		/// The marker bits are tested in a fixed order, so a value with several markers set is
		/// treated by the first match, and the low 24 bits are the payload in every case.
		/// </summary>
		private Color InterpretColor(uint value) {
			if ((value & INDEXED_COLOR) == INDEXED_COLOR)
				return GetIndexedColor((SLE.COLORINDEX)((int)value & COLOR_MASK));
			if ((value & SYSTEM_COLOR) == SYSTEM_COLOR)
				return ColorTranslator.FromWin32((int)DevExpress.CodeRush.Win32.NativeMethods.GetSysColor((int)value & COLOR_MASK));
			if ((value & TRACKS_FOREGROUND) == TRACKS_FOREGROUND) {
				// For tracking values the payload is an item index in the owning category, and
				// that item's own color is resolved, which may in turn refresh it.
				FontAndColorSetting setting = _Category[(int)value & COLOR_MASK];
				if (setting == null)
					return Color.Empty;
				return setting.ForegroundColor;
			}
			if ((value & TRACKS_BACKGROUND) == TRACKS_BACKGROUND) {
				FontAndColorSetting setting2 = _Category[(int)value & COLOR_MASK];
				if (setting2 == null)
					return Color.Empty;
				return setting2.BackgroundColor;
			}
			// With no marker set the value is a COLORREF laid out as 0x00BBGGRR, so 0x00FF0000
			// gives blue.
			return ColorTranslator.FromWin32((int)value & COLOR_MASK);
		}

		/// <summary>
		/// On failure the error is logged and _Invalid is left unchanged, so the next access tries
		/// again.
		/// </summary>
		private bool LoadData(SI.IVsFontAndColorStorage storage) {
			SI.ColorableItemInfo[] info = new SI.ColorableItemInfo[1];
			int hr = storage.GetItem(_Name, info);
			if (!HRESULT.Succeeded(hr)) {
				LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendError("IVsFontAndColorStorage.GetItem returned an error for '{0}': 0x{1}", Name, hr.ToString("x8"));
				return false;
			}
			_Background = info[0].crBackground;
			_Foreground = info[0].crForeground;
			_FontFlags = (uint)info[0].dwFontFlags;
			_Invalid = false;
			return true;
		}
		/// <summary>
		/// Returns null instead of throwing for every failure, including exceptions, which are
		/// logged.
		/// </summary>
		internal static FontAndColorSetting Create(FontAndColorCategoryImpl category, string name, SI.IVsFontAndColorStorage storage) {
			SI.IVsFontAndColorDefaultsProvider defaultsProvider = VisualStudioServices.Query<SI.IVsFontAndColorDefaultsProvider>(category.ServiceID);
			if(defaultsProvider == null)
				return null;
			try {
				Guid itemID = category.ID;
				object obj;
				int hr = defaultsProvider.GetObject(ref itemID, out obj);
				if(HResult.Failed(hr))
					return null;
				SI.IVsFontAndColorDefaults defaults = obj as SI.IVsFontAndColorDefaults;
				if(defaults == null)
					return null;
				SI.AllColorableItemInfo[] itemInfo = new SI.AllColorableItemInfo[1];
				hr = defaults.GetItemByName(name, itemInfo);
				// When the provider gives this particular code for the name lookup, the item is
				// found by scanning all items instead.
				if(hr == unchecked((int)0x80004001)) {
					if(!FindItemByName(name, defaults, itemInfo))
						return null;
				}
				else if(HResult.Failed(hr))
					return null;
				// The descriptive fields come from the provider, and the colors are loaded right
				// away from the category's open storage; if that load fails the new item is
				// discarded.
				FontAndColorSetting result = new FontAndColorSetting(category, itemInfo[0]);
				return result.LoadData(storage) ? result : null;
			}
			catch(Exception ex) {
				Log.SendException(ex);
				return null;
			}
		}
		/// <summary>
		/// The caller's buffer is reused for each item, so on success itemInfo[0] holds the match;
		/// the scan stops at the first failing GetItem.
		/// </summary>
		static private bool FindItemByName(string name, SI.IVsFontAndColorDefaults defaults, SI.AllColorableItemInfo[] itemInfo) {
			int count = 0;
			int hr = defaults.GetItemCount(out count);
			if(HResult.Failed(hr))
				return false;
			for(int i = 0; i < count; i++) {
				hr = defaults.GetItem(i, itemInfo);
				if(HResult.Failed(hr))
					return false;
				if(name == itemInfo[0].bstrName)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Requires a non-null _Category, since the IDE storage is opened by the category's ID.
		/// </summary>
		private void RefreshData() {
			SI.IVsFontAndColorStorage storage = CodeRush.VSSettings.OpenStorage(_Category.ID);
			if (storage == null) {
				LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendError("Could not load font-and-color setting '{0}'", _Name);
				return;
			}
			try {
				LoadData(storage);
			}
			finally {
				CodeRush.VSSettings.CloseStorage();
			}
		}
		/// <summary>
		/// Returns true whenever a refresh was attempted, even if the IDE read failed.
		/// </summary>
		internal bool RefreshDataIfNeeded() {
			if (!_Invalid)
				return false;
			RefreshData();
			return true;
		}
		/// <summary>
		/// After a refresh the category writes this item's new values to its decoupled storage,
		/// keeping the cached copy current.
		/// </summary>
		internal void RefreshAndStoreIfNeeded() {
			if (RefreshDataIfNeeded() && _Category != null)
				_Category.Store(this);
		}
		/// <summary>
		/// An item whose stored local name is empty is marked valid no matter what the stored flag
		/// says, so it is not refreshed from the IDE.
		/// </summary>
		public void LoadFrom(DecoupledStorage storage) {
			_LocalName = storage.ReadString(_Name, STR_LocalName, "");
			_Description = storage.ReadString(_Name, STR_Description, "");
			_AutoBackground = (uint)storage.ReadInt32(_Name, STR_AutoBackground, 0);
			_AutoForeground = (uint)storage.ReadInt32(_Name, STR_AutoForeground, 0);
			_MarkerVisualStyle = storage.ReadEnum<SLE.MARKERVISUAL>(_Name, STR_MarkerVisualStyle, 0);
			_LineStyle = storage.ReadEnum<SLE.LINESTYLE>(_Name, STR_LineStyle, 0);
			_Flags = storage.ReadEnum<SI.__FCITEMFLAGS>(_Name, STR_Flags, 0);
			_Background = (uint)storage.ReadInt32(_Name, STR_Background, 0);
			_Foreground = (uint)storage.ReadInt32(_Name, STR_Foreground, 0);
			_FontFlags = (uint)storage.ReadInt32(_Name, STR_FontFlags, 0);
			_Invalid = storage.ReadBoolean(_Name, STR_Invalid, true);
			if (string.IsNullOrEmpty(_LocalName))
				_Invalid = false;
		}
		/// <summary>
		/// Writes the same keys LoadFrom reads, under a section named after the item, so the two
		/// must stay in step.
		/// </summary>
		public void StoreTo(DecoupledStorage storage) {
			storage.WriteString(_Name, STR_LocalName, _LocalName);
			storage.WriteString(_Name, STR_Description, _Description);
			storage.WriteInt32(_Name, STR_AutoBackground, (int)_AutoBackground);
			storage.WriteInt32(_Name, STR_AutoForeground, (int)_AutoForeground);
			storage.WriteEnum(_Name, STR_MarkerVisualStyle, _MarkerVisualStyle);
			storage.WriteEnum(_Name, STR_LineStyle, _LineStyle);
			storage.WriteEnum(_Name, STR_Flags, _Flags);
			storage.WriteInt32(_Name, STR_Background, (int)_Background);
			storage.WriteInt32(_Name, STR_Foreground, (int)_Foreground);
			storage.WriteInt32(_Name, STR_FontFlags, (int)_FontFlags);
			storage.WriteBoolean(_Name, STR_Invalid, _Invalid);
		}
		internal void Invalidate() {
			_Invalid = true;
		}
		/// <summary>
		/// Uses storage opened and closed by the caller, as in the category's full Load.
		/// </summary>
		internal void Load(SI.IVsFontAndColorStorage storage) {
			LoadData(storage);
		}
		internal SI.__FCITEMFLAGS Flags { get { return _Flags; } }
		#region Public Properties

		/// <summary>
		/// Gets the category that the font and color item belongs to.
		/// </summary>
		/// <value>Returns the category that the font and color item belongs to.</value>
		public FontAndColorCategory Category { get { return _Category; } }

		/// <summary>
		/// Returns the name of the setting. Typically used to find the font and color setting.
		/// </summary>
		/// <value>Returns the name of the setting.</value>
		public string Name { get { return _Name; } }
		/// <summary>
		/// Returns the name of the setting in the localized form.
		/// </summary>
		/// <value>Returns the name of the setting in the localized form.</value>
		public string LocalName { get { return _LocalName; } }
		/// <summary>
		/// Returns a string describing the setting.
		/// </summary>
		/// <value>Returns a string describing the setting.</value>
		public string Description { get { return _Description; } }
		/// <summary>
		/// Returns the background color for the setting.
		/// </summary>
		/// <value>Returns the background color for the setting.</value>
		public Color BackgroundColor {
			get {
				RefreshAndStoreIfNeeded();
				return InterpretColor(_Background);
			}
		}
		/// <summary>
		/// Returns the foreground color for the setting.
		/// </summary>
		/// <value>Returns the foreground color for the setting.</value>
		public Color ForegroundColor {
			get {
				RefreshAndStoreIfNeeded();
				return InterpretColor(_Foreground);
			}
		}
		/// <summary>
		/// Returns whether or not the setting should appear as a bolded font.
		/// </summary>
		/// <value>
		/// <b>true</b> if bolded; otherwise <b>false</b>.
		/// </value>
		public bool IsBold {
			get {
				RefreshAndStoreIfNeeded();
				// The self check stops the plain-text item from asking itself, and if no
				// plain-text item is known the item's own bold flag is used.
				if ((_FontFlags & FONTFLAG_FROM_PLAINTEXT) == FONTFLAG_FROM_PLAINTEXT) {
					if(Category.PlainTextSetting != null && Category.PlainTextSetting != this){
						return Category.PlainTextSetting.IsBold;
					}
				}
				return ((_FontFlags & FONTFLAG_BOLD) == FONTFLAG_BOLD);
			}
		}
		#endregion

		#region Obsolete code

		[Obsolete("Do not use")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public uint Background { get { RefreshAndStoreIfNeeded(); return _Background; } }
		[Obsolete("Do not use")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public uint Foreground { get { RefreshAndStoreIfNeeded(); return _Foreground; } }
		[Obsolete("Do not use")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public uint FontFlags { get { RefreshAndStoreIfNeeded(); return _FontFlags; } }
		[Obsolete("Do not use")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool IsStrikethrough { get { return ((_FontFlags & FONTFLAG_STRIKETHROUGH) == FONTFLAG_STRIKETHROUGH); } }
		#endregion
	}
}
