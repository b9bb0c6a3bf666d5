/*
 * Holds the region-painting preferences: two booleans persisted through a DecoupledStorage under
 * the "Preferences" section, and six colors resolved from CodeRush color settings.
 * BuildColorSettingGroup registers the six color entries in the "Regions" group with light
 * defaults, and CollectDefaults supplies per-scheme defaults for those same names. The color
 * properties look up their setting on first read and cache it. If the lookup yields null, they
 * return the built-in light color and try the lookup again on the next read. Callers construct or
 * Load an instance, and the booleans reflect stored values only after LoadFrom has run.
 */
namespace CR_Regions {
	using System;
	using DevExpress.CodeRush.Core;
	using System.Drawing;
	using DevExpress.CodeRush.Diagnostics;

	public class RegionOptions
	{
		/// <summary>
		/// Light palette, used as the registered defaults in BuildColorSettingGroup, as fallbacks
		/// when a setting lookup returns null, and when storage holds no color for a key.
		/// </summary>
		static Color CLR_CollapsedLine = Color.FromArgb(227, 228, 253);
		static Color CLR_CollapsedText = Color.FromArgb(79, 72, 200);
		static Color CLR_CollapsedFill = Color.FromArgb(252, 252, 254);

		static Color CLR_ExpandedLine = Color.FromArgb(210, 220, 250);
		static Color CLR_ExpandedText = Color.FromArgb(51, 78, 158);
		static Color CLR_ExpandedArrow = Color.FromArgb(21, 70, 215);

		// Dark colors:
		static Color CLR_CollapsedLineDark = Color.FromArgb(21, 70, 215);
		static Color CLR_CollapsedTextDark = Color.FromArgb(210, 220, 250);
		static Color CLR_CollapsedFillDark = Color.FromArgb(33, 51, 105);
		static Color CLR_ExpandedLineDark = Color.FromArgb(210, 220, 250);
		static Color CLR_ExpandedTextDark = Color.FromArgb(210, 220, 250);
		static Color CLR_ExpandedArrowDark = Color.FromArgb(166, 186, 246);

		/// <summary>
		/// Used both by ResetToDefaults and as the ReadBoolean fallbacks when a key is absent from
		/// storage.
		/// </summary>
		const bool BOOL_EnbaledDefault = true;
		const bool BOOL_ShowNameAtTheEnd = false;

		#region String Constants
		/// <summary>
		/// The color keys double as ColorSetting names, so BuildColorSettingGroup, GetSetting and
		/// CollectDefaults must use identical strings for a color to resolve to the same entry.
		/// </summary>
		const string STR_Preferences = "Preferences";
		const string STR_Colors = "Colors";
		const string STR_Regions = "Regions";
		const string STR_Enabled = "Enabled";
		const string STR_ShowNameAtTheEnd = "ShowNameAtTheEnd";
		const string STR_ExpandedText = "ExpandedText";
		const string STR_ExpandedLine = "ExpandedLine";
		const string STR_ExpandedArrow = "ExpandedArrow";
		const string STR_CollapsedFill = "CollapsedFill";
		const string STR_CollapsedText = "CollapsedText";
		const string STR_CollapsedLine = "CollapsedLine";
		#endregion // String Constants

		bool _Enabled;
		bool _ShowNameAtTheEnd;
		/// <summary>
		/// Cached lookups, null until the matching property is first read; a failed lookup leaves
		/// the field null, so it is retried on the next read.
		/// </summary>
		ColorSetting _CollapsedLineColor;
		ColorSetting _CollapsedTextColor;
		ColorSetting _CollapsedFillColor;
		ColorSetting _ExpandedLineColor;
		ColorSetting _ExpandedTextColor;
		ColorSetting _ExpandedArrowColor;

		/// <summary>
		/// Only the two booleans are initialised here; the colors are resolved later through the
		/// properties.
		/// </summary>
		public RegionOptions() {
			ResetToDefaults();
		}

		/// <summary>
		/// A null storage leaves the constructor defaults in place, because LoadFrom returns early.
		/// </summary>
		public static RegionOptions Load(DecoupledStorage storage) {
			RegionOptions options = new RegionOptions();
			options.LoadFrom(storage);
			return options;
		}

		#region Methods
		/// <summary>
		/// Sets Enabled and ShowNameAtTheEnd to their defaults.
		/// </summary>
		public void ResetToDefaults() {
			_Enabled = BOOL_EnbaledDefault;
			_ShowNameAtTheEnd = BOOL_ShowNameAtTheEnd;
		}

		/// <summary>
		/// Enabled goes through its setter, so a changed value is logged with a stack trace, while
		/// ShowNameAtTheEnd is assigned to its field without logging.
		/// </summary>
		public void LoadFrom(DecoupledStorage storage) {
			if (storage == null) return;
			Enabled = storage.ReadBoolean(STR_Preferences, STR_Enabled, BOOL_EnbaledDefault);
			_ShowNameAtTheEnd = storage.ReadBoolean(STR_Preferences, STR_ShowNameAtTheEnd, BOOL_ShowNameAtTheEnd);
		}

		/// <summary>
		/// Writes only the two booleans; the colors are not written here.
		/// </summary>
		public void SaveTo(DecoupledStorage storage) {
			if (storage == null) return;
			storage.WriteBoolean(STR_Preferences, STR_Enabled, _Enabled);
			storage.WriteBoolean(STR_Preferences, STR_ShowNameAtTheEnd, _ShowNameAtTheEnd);
		}

		/// <summary>
		/// A null group or an empty name is skipped, so no unnamed entry can reach the group.
		/// </summary>
		static void AddSetting(ColorSettingGroup group, string name, string displayName, Color defaultColor) {
			if (group == null || string.IsNullOrEmpty(name)) return;
			ColorSetting clrSetting = new ColorSetting();
			clrSetting.Name = name;
			clrSetting.DisplayName = displayName;
			clrSetting.DefaultColor = defaultColor;
			group.Items.Add(clrSetting);
		}

		/// <summary>
		/// The call order below sets the order of items in the returned group.
		/// </summary>
		public static ColorSettingGroup BuildColorSettingGroup() {
			ColorSettingGroup group = new ColorSettingGroup(STR_Regions);
			AddSetting(group, STR_ExpandedText, "Expanded Text Color", CLR_ExpandedText);
			AddSetting(group, STR_ExpandedLine, "Expanded Line Color", CLR_ExpandedLine);
			AddSetting(group, STR_ExpandedArrow, "Arrow Color", CLR_ExpandedArrow);
			AddSetting(group, STR_CollapsedFill, "Collapsed Fill Color", CLR_CollapsedFill);
			AddSetting(group, STR_CollapsedText, "Collapsed Text Color", CLR_CollapsedText);
			AddSetting(group, STR_CollapsedLine, "Collapsed Line Color", CLR_CollapsedLine);
			return group;
		}

		/// <summary>
		/// The properties treat a null result as a missing setting and fall back to the light
		/// constant.
		/// </summary>
		ColorSetting GetSetting(string name) {
			return CodeRush.Color.GetColorSetting(STR_Regions, name);
		}

		/// <summary>
		/// Light schemes are left untouched and keep the registered light defaults. Dark schemes
		/// get the dark palette. Any other scheme gets the colors stored in the option page's
		/// "Colors" section, each falling back to its light constant; for example, with nothing
		/// stored for CollapsedLine the default becomes (227, 228, 253).
		/// </summary>
		public static void CollectDefaults(CollectDefaultColorSettingsEventArgs e) {
			if (e == null || e.IsLightScheme) return;
			if (ColorSchemeNames.IsDarkScheme(e.SchemeName)) {
				e.SetDefaultColor(STR_CollapsedLine, CLR_CollapsedLineDark);
				e.SetDefaultColor(STR_CollapsedText, CLR_CollapsedTextDark);
				e.SetDefaultColor(STR_CollapsedFill, CLR_CollapsedFillDark);
				e.SetDefaultColor(STR_ExpandedLine, CLR_ExpandedLineDark);
				e.SetDefaultColor(STR_ExpandedText, CLR_ExpandedTextDark);
				e.SetDefaultColor(STR_ExpandedArrow, CLR_ExpandedArrowDark);
				return;
			}
			// The using block disposes the storage once all six colors are read.
			using (DecoupledStorage storage = new DecoupledStorage(OptRegionPainting.GetCategory(), OptRegionPainting.GetPageName())) {
				Color color = storage.ReadColor(STR_Colors, STR_CollapsedLine, CLR_CollapsedLine);
				e.SetDefaultColor(STR_CollapsedLine, color);
				color = storage.ReadColor(STR_Colors, STR_CollapsedText, CLR_CollapsedText);
				e.SetDefaultColor(STR_CollapsedText, color);
				color = storage.ReadColor(STR_Colors, STR_CollapsedFill, CLR_CollapsedFill);
				e.SetDefaultColor(STR_CollapsedFill, color);
				color = storage.ReadColor(STR_Colors, STR_ExpandedLine, CLR_ExpandedLine);
				e.SetDefaultColor(STR_ExpandedLine, color);
				color = storage.ReadColor(STR_Colors, STR_ExpandedText, CLR_ExpandedText);
				e.SetDefaultColor(STR_ExpandedText, color);
				color = storage.ReadColor(STR_Colors, STR_ExpandedArrow, CLR_ExpandedArrow);
				e.SetDefaultColor(STR_ExpandedArrow, color);
			}
		}
		#endregion //Methods

		#region Properties
		public bool Enabled {
			get { return _Enabled; }
			set {
				// Assigning the current value returns early, so only real changes are logged.
				if (_Enabled == value) return;
				DiskLogManager.SendLine("RegionOptions", true, "{0} Region painting setting changed to - {1} \r\n {2} \r\n\r\n", DateTime.Now,value, Environment.StackTrace);
				_Enabled = value;
			}
		}
		public bool ShowNameAtTheEnd {
			get { return _ShowNameAtTheEnd; }
			set { _ShowNameAtTheEnd = value; }
		}
		/// <summary>
		/// Each color property follows the same order: fetch and cache the setting if missing,
		/// return its Color when found, otherwise return the light constant without caching it.
		/// </summary>
		public Color CollapsedLineColor {
			get {
				if (_CollapsedLineColor == null)
					_CollapsedLineColor = GetSetting(STR_CollapsedLine);
				if (_CollapsedLineColor != null)
					return _CollapsedLineColor.Color;
				return CLR_CollapsedLine;
			}
		}
		public Color CollapsedTextColor {
			get {
				if (_CollapsedTextColor == null)
					_CollapsedTextColor = GetSetting(STR_CollapsedText);
				if (_CollapsedTextColor != null)
					return _CollapsedTextColor.Color;
				return CLR_CollapsedText;
			}
		}
		public Color CollapsedFillColor {
			get {
				if (_CollapsedFillColor == null)
					_CollapsedFillColor = GetSetting(STR_CollapsedFill);
				if (_CollapsedFillColor != null)
					return _CollapsedFillColor.Color;
				return CLR_CollapsedFill;
			}
		}
		public Color ExpandedLineColor {
			get {
				if (_ExpandedLineColor == null)
					_ExpandedLineColor = GetSetting(STR_ExpandedLine);
				if (_ExpandedLineColor != null)
					return _ExpandedLineColor.Color;
				return CLR_ExpandedLine;
			}
		}
		public Color ExpandedTextColor {
			get {
				if (_ExpandedTextColor == null)
					_ExpandedTextColor = GetSetting(STR_ExpandedText);
				if (_ExpandedTextColor != null)
					return _ExpandedTextColor.Color;
				return CLR_ExpandedText;
			}
		}
		/// <summary>
		/// The arrow has no collapsed counterpart, so it is the only expanded-only color among the
		/// six.
		/// </summary>
		public Color ExpandedArrowColor {
			get {
				if (_ExpandedArrowColor == null)
					_ExpandedArrowColor = GetSetting(STR_ExpandedArrow);
				if (_ExpandedArrowColor != null)
					return _ExpandedArrowColor.Color;
				return CLR_ExpandedArrow;
			}
		}
		#endregion // Properties
	}
}
