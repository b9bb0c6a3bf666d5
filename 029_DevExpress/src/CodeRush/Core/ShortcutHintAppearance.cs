/*
 * Shortcut-hint colors: UpdateColors reads twenty-one named colors from the owner's Hinting group
 * into nullable fields, then pushes the resolved colors into CodeRush.Hints.Settings. Each public
 * color property resolves through SelectColor, preferring the stored setting while painting
 * options are on and otherwise taking the matching entry from LightColorSet or DarkColorSet by
 * theme. The painting option, color group and theme state all come from the owner, so this object
 * keeps nothing of its own beyond the cached colors.
 */
using DevExpress.CodeRush.Common;

using System.Drawing;

namespace DevExpress.CodeRush.Core
{
	public class ShortcutHintAppearance : HintAppearanceBase
	{
		/// <summary>
		/// Names looked up in the Hinting color group by SetColor; each pairs with the field and
		/// property of the same stem, and the string must match the name stored in the group for
		/// the lookup to find it.
		/// </summary>
		public const string STR_TitleBackgroundColor = "Shortcut hint.Title Background";
		public const string STR_LegendBackgroundColor = "Shortcut hint.Legend Background";
		public const string STR_DataBackgroundColor = "Shortcut hint.Data Background";

		public const string STR_TitleColor = "Shortcut hint.Title";
		public const string STR_KeyTextColor = "Shortcut hint.Key Text";
		public const string STR_LegendTextColor = "Shortcut hint.Legend Text";
		public const string STR_BehaviorTextColor = "Shortcut hint.Behavior Text";

		public const string STR_HorizontalLineColor = "Shortcut hint.Horizontal Line";
		public const string STR_VerticalLineColor = "Shortcut hint.Vertical Line";

		/// <summary>
		/// Finer edge and shading colors for keys, legend, title and form outline, looked up the
		/// same way.
		/// </summary>
		public const string STR_KeyVerticalHighlightColor = "Shortcut hint.Key Vertical Highlight";
		public const string STR_KeyVerticalShadowColor = "Shortcut hint.Key Vertical Shadow";
		public const string STR_BehaviorVerticalHighlightColor = "Shortcut hint.Behavior Vertical Highlight";
		public const string STR_LegendHorizontalHighlightColor = "Shortcut hint.Legend Horizontal Highlight";
		public const string STR_LegendHorizontalShadowColor = "Shortcut hint.Legend Horizontal Shadow";
		public const string STR_TitleOutlineColor = "Shortcut hint.Title Outline";
		public const string STR_TitleHighlightColor = "Shortcut hint.Title Highlight";
		public const string STR_TitleDiagonalHighlightColor = "Shortcut hint.Title Diagonal Highlight";
		public const string STR_FormOutlineColor = "Shortcut hint.Form Outline";
		public const string STR_FormTopLineColor = "Shortcut hint.Form Top Line";
		public const string STR_FormInsideLowerRightShadowColor = "Shortcut hint.Form Inside Lower Right Shadow";
		public const string STR_GroupSeparatorColor = "Shortcut hint.Group Separator";

		/// <summary>
		/// Source of the painting option, color group and theme; HintAppearance passes itself in
		/// its Shortcut getter.
		/// </summary>
		private HintAppearanceBase _Owner;

		/// <summary>
		/// Plain holder of one full set of fallback colors, one field per setting name above.
		/// </summary>
		public class ColorSet
		{
			public Color TitleBackgroundColor;
			public Color LegendBackgroundColor;
			public Color DataBackgroundColor;
			public Color TitleColor;
			public Color KeyTextColor;
			public Color LegendTextColor;
			public Color BehaviorTextColor;
			public Color HorizontalLineColor;
			public Color VerticalLineColor;
			public Color KeyVerticalHighlightColor;
			public Color KeyVerticalShadowColor;
			public Color BehaviorVerticalHighlightColor;
			public Color LegendHorizontalHighlightColor;
			public Color LegendHorizontalShadowColor;
			public Color TitleOutlineColor;
			public Color TitleHighlightColor;
			public Color TitleDiagonalHighlightColor;
			public Color FormOutlineColor;
			public Color FormTopLineColor;
			public Color FormInsideLowerRightShadowColor;
			public Color GroupSeparatorColor;
		}
		private static ColorSet _LightColorSet;
		/// <summary>
		/// Created on first access and cached in a static field, so every instance shares one
		/// object; since its fields are public, changing them changes the fallback for all.
		/// </summary>
		public static ColorSet LightColorSet
		{
			get
			{
				if(_LightColorSet == null)
					_LightColorSet = new ColorSet
					{
						TitleBackgroundColor = Color.FromArgb(233, 235, 243),
						LegendBackgroundColor = Color.FromArgb(172, 181, 212),
						DataBackgroundColor = Color.FromArgb(251, 252, 255),
						TitleColor = Color.FromArgb(50, 67, 132),
						KeyTextColor = Color.FromArgb(63, 82, 143),
						LegendTextColor = Color.White,
						BehaviorTextColor = Color.FromArgb(42, 66, 146),
						HorizontalLineColor = Color.FromArgb(213, 219, 229),
						VerticalLineColor = Color.FromArgb(187, 194, 221),
						KeyVerticalHighlightColor = Color.FromArgb(194, 201, 224),
						KeyVerticalShadowColor = Color.FromArgb(169, 176, 203),
						BehaviorVerticalHighlightColor = Color.FromArgb(208, 214, 234),
						LegendHorizontalHighlightColor = Color.FromArgb(179, 188, 217),
						LegendHorizontalShadowColor = Color.FromArgb(162, 170, 198),
						TitleOutlineColor = Color.FromArgb(177, 190, 209),
						TitleHighlightColor = Color.FromArgb(241, 241, 242),
						TitleDiagonalHighlightColor = Color.FromArgb(214, 220, 226),
						FormOutlineColor = Color.FromArgb(131, 155, 191),
						FormTopLineColor = Color.FromArgb(157, 168, 205),
						FormInsideLowerRightShadowColor = Color.FromArgb(225, 231, 247),
						GroupSeparatorColor = Color.FromArgb(181, 189, 217),
					};
				return _LightColorSet;
			}
		}

		private static ColorSet _DarkColorSet;
		/// <summary>
		/// Fallback used when the owner reports a dark theme; built lazily and shared like
		/// LightColorSet.
		/// </summary>
		public static ColorSet DarkColorSet
		{
			get
			{
				if(_DarkColorSet == null)
					_DarkColorSet = new ColorSet
					{
						TitleBackgroundColor = Color.FromArgb(233, 235, 243),
						LegendBackgroundColor = Color.FromArgb(172, 181, 212),
						DataBackgroundColor = Color.FromArgb(251, 252, 255),
						TitleColor = Color.FromArgb(50, 67, 132),
						KeyTextColor = Color.FromArgb(63, 82, 143),
						LegendTextColor = Color.White,
						BehaviorTextColor = Color.FromArgb(42, 66, 146),
						HorizontalLineColor = Color.FromArgb(213, 219, 229),
						VerticalLineColor = Color.FromArgb(187, 194, 221),
						KeyVerticalHighlightColor = Color.FromArgb(194, 201, 224),
						KeyVerticalShadowColor = Color.FromArgb(169, 176, 203),
						BehaviorVerticalHighlightColor = Color.FromArgb(208, 214, 234),
						LegendHorizontalHighlightColor = Color.FromArgb(179, 188, 217),
						LegendHorizontalShadowColor = Color.FromArgb(162, 170, 198),
						TitleOutlineColor = Color.FromArgb(177, 190, 209),
						TitleHighlightColor = Color.FromArgb(241, 241, 242),
						TitleDiagonalHighlightColor = Color.FromArgb(214, 220, 226),
						FormOutlineColor = Color.FromArgb(131, 155, 191),
						FormTopLineColor = Color.FromArgb(157, 168, 205),
						FormInsideLowerRightShadowColor = Color.FromArgb(225, 231, 247),
						GroupSeparatorColor = Color.FromArgb(181, 189, 217),
					};
				return _DarkColorSet;
			}
		}

		/// <summary>
		/// A null owner is tolerated: options then read as off, no group is found and the light
		/// defaults apply.
		/// </summary>
		public ShortcutHintAppearance(HintAppearanceBase owner)
		{
			this._Owner = owner;
		}

		/// <summary>
		/// Cached group colors, filled only by UpdateColors; null means no color came back for that
		/// name, so the theme default is used.
		/// </summary>
		private Color? _TitleBackgroundColor, _LegendBackgroundColor, _DataBackgroundColor;
		private Color? _TitleColor, _KeyTextColor, _LegendTextColor, _BehaviorTextColor;
		private Color? _HorizontalLineColor, _VerticalLineColor;
		private Color? _KeyVerticalHighlightColor, _KeyVerticalShadowColor, _BehaviorVerticalHighlightColor, _LegendHorizontalHighlightColor, _LegendHorizontalShadowColor;
		private Color? _TitleOutlineColor, _TitleHighlightColor, _TitleDiagonalHighlightColor;
		private Color? _FormOutlineColor, _FormTopLineColor, _FormInsideLowerRightShadowColor;
		private Color? _GroupSeparatorColor;

		/// <summary>
		/// Example: with options on and _TitleBackgroundColor holding a group color, that color is
		/// returned; with options off it is ignored and IsDarkThemeEnabled picks DarkColorSet or
		/// LightColorSet. The value is resolved on every read, so a theme change shows here at
		/// once, but HintSettings only receives new values when UpdateColors runs.
		/// </summary>
		public Color TitleBackgroundColor { get { return SelectColor(_TitleBackgroundColor, LightColorSet.TitleBackgroundColor, DarkColorSet.TitleBackgroundColor); } }
		public Color LegendBackgroundColor { get { return SelectColor(_LegendBackgroundColor, LightColorSet.LegendBackgroundColor, DarkColorSet.LegendBackgroundColor); } }
		public Color DataBackgroundColor { get { return SelectColor(_DataBackgroundColor, LightColorSet.DataBackgroundColor, DarkColorSet.DataBackgroundColor); } }
		public Color TitleColor { get { return SelectColor(_TitleColor, LightColorSet.TitleColor, DarkColorSet.TitleColor); } }
		public Color KeyTextColor { get { return SelectColor(_KeyTextColor, LightColorSet.KeyTextColor, DarkColorSet.KeyTextColor); } }
		public Color LegendTextColor { get { return SelectColor(_LegendTextColor, LightColorSet.LegendTextColor, DarkColorSet.LegendTextColor); } }
		public Color BehaviorTextColor { get { return SelectColor(_BehaviorTextColor, LightColorSet.BehaviorTextColor, DarkColorSet.BehaviorTextColor); } }
		public Color HorizontalLineColor { get { return SelectColor(_HorizontalLineColor, LightColorSet.HorizontalLineColor, DarkColorSet.HorizontalLineColor); } }
		public Color VerticalLineColor { get { return SelectColor(_VerticalLineColor, LightColorSet.VerticalLineColor, DarkColorSet.VerticalLineColor); } }
		public Color KeyVerticalHighlightColor { get { return SelectColor(_KeyVerticalHighlightColor, LightColorSet.KeyVerticalHighlightColor, DarkColorSet.KeyVerticalHighlightColor); } }
		public Color KeyVerticalShadowColor { get { return SelectColor(_KeyVerticalShadowColor, LightColorSet.KeyVerticalShadowColor, DarkColorSet.KeyVerticalShadowColor); } }
		public Color BehaviorVerticalHighlightColor { get { return SelectColor(_BehaviorVerticalHighlightColor, LightColorSet.BehaviorVerticalHighlightColor, DarkColorSet.BehaviorVerticalHighlightColor); } }
		public Color LegendHorizontalHighlightColor { get { return SelectColor(_LegendHorizontalHighlightColor, LightColorSet.LegendHorizontalHighlightColor, DarkColorSet.LegendHorizontalHighlightColor); } }
		public Color LegendHorizontalShadowColor { get { return SelectColor(_LegendHorizontalShadowColor, LightColorSet.LegendHorizontalShadowColor, DarkColorSet.LegendHorizontalShadowColor); } }
		public Color TitleOutlineColor { get { return SelectColor(_TitleOutlineColor, LightColorSet.TitleOutlineColor, DarkColorSet.TitleOutlineColor); } }
		public Color TitleHighlightColor { get { return SelectColor(_TitleHighlightColor, LightColorSet.TitleHighlightColor, DarkColorSet.TitleHighlightColor); } }
		public Color TitleDiagonalHighlightColor { get { return SelectColor(_TitleDiagonalHighlightColor, LightColorSet.TitleDiagonalHighlightColor, DarkColorSet.TitleDiagonalHighlightColor); } }
		public Color FormOutlineColor { get { return SelectColor(_FormOutlineColor, LightColorSet.FormOutlineColor, DarkColorSet.FormOutlineColor); } }
		public Color FormTopLineColor { get { return SelectColor(_FormTopLineColor, LightColorSet.FormTopLineColor, DarkColorSet.FormTopLineColor); } }
		public Color FormInsideLowerRightShadowColor { get { return SelectColor(_FormInsideLowerRightShadowColor, LightColorSet.FormInsideLowerRightShadowColor, DarkColorSet.FormInsideLowerRightShadowColor); } }
		public Color GroupSeparatorColor { get { return SelectColor(_GroupSeparatorColor, LightColorSet.GroupSeparatorColor, DarkColorSet.GroupSeparatorColor); } }

		/// <summary>
		/// Copies each resolved color into the global hint settings, and returns without change
		/// when the Hints service or its Settings is null. Color is a struct, so the settings get
		/// copies taken now and do not follow later theme or option changes until this runs again.
		/// </summary>
		void UpdateHintSettings()
		{
			HintSettings settings = CodeRush.Hints != null ? CodeRush.Hints.Settings : null;
			if(settings == null)
				return;
			// Each assignment reads a property, which calls SelectColor and so asks the owner for
			// the theme once per color.
			settings.TitleBackgroundColor = TitleBackgroundColor;
			settings.LegendBackgroundColor = LegendBackgroundColor;
			settings.DataBackgroundColor = DataBackgroundColor;
			settings.TitleColor = TitleColor;
			settings.KeyTextColor = KeyTextColor;
			settings.LegendTextColor = LegendTextColor;
			settings.BehaviorTextColor = BehaviorTextColor;
			settings.HorizontalLineColor = HorizontalLineColor;
			settings.VerticalLineColor = VerticalLineColor;
			settings.KeyVerticalHighlightColor = KeyVerticalHighlightColor;
			settings.KeyVerticalShadowColor = KeyVerticalShadowColor;
			settings.BehaviorVerticalHighlightColor = BehaviorVerticalHighlightColor;
			settings.LegendHorizontalHighlightColor = LegendHorizontalHighlightColor;
			settings.LegendHorizontalShadowColor = LegendHorizontalShadowColor;
			settings.TitleOutlineColor = TitleOutlineColor;
			settings.TitleHighlightColor = TitleHighlightColor;
			settings.TitleDiagonalHighlightColor = TitleDiagonalHighlightColor;
			settings.FormOutlineColor = FormOutlineColor;
			settings.FormTopLineColor = FormTopLineColor;
			settings.FormInsideLowerRightShadowColor = FormInsideLowerRightShadowColor;
			settings.GroupSeparatorColor = GroupSeparatorColor;
		}

		/// <summary>
		/// Returns before touching anything while options are off, so neither the cached fields nor
		/// HintSettings are refreshed.
		/// </summary>
		public override void UpdateColors()
		{
			if(!UsePaintingOptions)
				return;
			// Each SetColor call overwrites one field, with null when the group yields no color
			// for that name.
			SetColor(STR_TitleBackgroundColor, ref _TitleBackgroundColor);
			SetColor(STR_LegendBackgroundColor, ref _LegendBackgroundColor);
			SetColor(STR_DataBackgroundColor, ref _DataBackgroundColor);
			SetColor(STR_TitleColor, ref _TitleColor);
			SetColor(STR_KeyTextColor, ref _KeyTextColor);
			SetColor(STR_LegendTextColor, ref _LegendTextColor);
			SetColor(STR_BehaviorTextColor, ref _BehaviorTextColor);
			SetColor(STR_HorizontalLineColor, ref _HorizontalLineColor);
			SetColor(STR_VerticalLineColor, ref _VerticalLineColor);
			SetColor(STR_KeyVerticalHighlightColor, ref _KeyVerticalHighlightColor);
			SetColor(STR_KeyVerticalShadowColor, ref _KeyVerticalShadowColor);
			SetColor(STR_BehaviorVerticalHighlightColor, ref _BehaviorVerticalHighlightColor);
			SetColor(STR_LegendHorizontalHighlightColor, ref _LegendHorizontalHighlightColor);
			SetColor(STR_LegendHorizontalShadowColor, ref _LegendHorizontalShadowColor);
			SetColor(STR_TitleOutlineColor, ref _TitleOutlineColor);
			SetColor(STR_TitleHighlightColor, ref _TitleHighlightColor);
			SetColor(STR_TitleDiagonalHighlightColor, ref _TitleDiagonalHighlightColor);
			SetColor(STR_FormOutlineColor, ref _FormOutlineColor);
			SetColor(STR_FormTopLineColor, ref _FormTopLineColor);
			SetColor(STR_FormInsideLowerRightShadowColor, ref _FormInsideLowerRightShadowColor);
			SetColor(STR_GroupSeparatorColor, ref _GroupSeparatorColor);

			// Must run after every SetColor call so the settings receive the freshly read colors
			// rather than stale ones.
			UpdateHintSettings();
		}

		/// <summary>
		/// Forwarded to the owner so all sub-appearances share its one cached group; null without
		/// an owner.
		/// </summary>
		public override ColorSettingGroup HintingColors
		{
			get
			{
				if(_Owner == null)
					return null;
				return _Owner.HintingColors;
			}
		}

		/// <summary>
		/// Reads and writes go to the owner; when the owner is a HintAppearance, setting this
		/// re-runs its UpdateColors, which updates both sub-appearances and raises the change
		/// event.
		/// </summary>
		public override bool UsePaintingOptions
		{
			get
			{
				if(_Owner == null)
					return false;
				return _Owner.UsePaintingOptions;
			}
			set
			{
				if(_Owner != null)
					_Owner.UsePaintingOptions = value;
			}
		}
		/// <summary>
		/// The theme comes from the owner's cached state; without an owner this is false, which
		/// selects the light defaults.
		/// </summary>
		public override bool IsDarkThemeEnabled()
		{
			if(_Owner == null)
				return false;
			return _Owner.IsDarkThemeEnabled();
		}

	}
}
