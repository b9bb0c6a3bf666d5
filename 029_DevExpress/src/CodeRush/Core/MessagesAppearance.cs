/*
 * Message-hint colors: UpdateColors reads six named colors from the owner's Hinting group into
 * nullable fields, and each public color property picks that field or a light or dark default. The
 * painting option, color group and theme all come from the owner; without an owner there is no
 * group, options read as off and the light defaults are used.
 */
using DevExpress.CodeRush.Common;

using System.Drawing;

namespace DevExpress.CodeRush.Core
{
	public class MessagesAppearance : HintAppearanceBase
	{
		public const string STR_Background = "Messages.Background";
		public const string STR_Foreground = "Messages.Foreground";
		public const string STR_Border = "Messages.Border";
		public const string STR_TitleText = "Messages.Title";
		public const string STR_Link = "Messages.Link";
		public const string STR_Description = "Messages.Description";

		private HintAppearanceBase _Owner;

		public class ColorSet
		{
			public Color Background, Foreground, Border, TitleText, Link, Description;
		}
		/// <summary>
		/// Built lazily on first access and shared by all instances; SystemColors.Info and
		/// ButtonShadow are read at that moment and kept.
		/// </summary>
		private static ColorSet _LightColorSet;
		public static ColorSet LightColorSet
		{
			get
			{
				if(_LightColorSet == null)
					_LightColorSet = new ColorSet
					{
						Background = SystemColors.Info,
						Foreground = Color.Black,
						Border = SystemColors.ButtonShadow,
						TitleText = Color.FromArgb(204, 153, 51),
						Link = Color.FromArgb(128, 128, 255),
						Description = Color.FromArgb(64, 64, 64)
					};
				return _LightColorSet;
			}
		}

		private static ColorSet _DarkColorSet;
		public static ColorSet DarkColorSet
		{
			get
			{
				if(_DarkColorSet == null)
					_DarkColorSet = new ColorSet
					{
						Background = Color.FromArgb(16, 16, 0),
						Foreground = Color.White,
						Border = Color.FromArgb(51, 51, 51),
						TitleText = Color.FromArgb(204, 153, 51),
						Link = Color.FromArgb(153, 153, 255),
						Description = Color.DarkGray,
					};
				return _DarkColorSet;
			}
		}

		/// <summary>
		/// HintAppearance passes itself here; a null owner leaves options off.
		/// </summary>
		public MessagesAppearance(HintAppearanceBase owner)
		{
			this._Owner = owner;
		}

		private Color? _Background, _Foreground, _Border, _TitleText, _Link, _Description;

		/// <summary>
		/// Example: with options on and a Messages.Background setting stored, that color is
		/// returned; otherwise a dark theme gives DarkColorSet.Background and a light one
		/// LightColorSet.Background.
		/// </summary>
		public Color Background { get { return SelectColor(_Background, LightColorSet.Background, DarkColorSet.Background); } }
		public Color Foreground { get { return SelectColor(_Foreground, LightColorSet.Foreground, DarkColorSet.Foreground); } }
		public Color Border { get { return SelectColor(_Border, LightColorSet.Border, DarkColorSet.Border); } }
		public Color TitleText { get { return SelectColor(_TitleText, LightColorSet.TitleText, DarkColorSet.TitleText); } }
		public Color Link { get { return SelectColor(_Link, LightColorSet.Link, DarkColorSet.Link); } }
		public Color Description { get { return SelectColor(_Description, LightColorSet.Description, DarkColorSet.Description); } }

		public override void UpdateColors()
		{
			// While options are off the fields keep their old values, but SelectColor ignores them
			// anyway.
			if(!UsePaintingOptions)
				return;
			SetColor(STR_Background, ref _Background);
			SetColor(STR_Foreground, ref _Foreground);
			SetColor(STR_Border, ref _Border);
			SetColor(STR_TitleText, ref _TitleText);
			SetColor(STR_Link, ref _Link);
			SetColor(STR_Description, ref _Description);
		}

		public override ColorSettingGroup HintingColors
		{
			get
			{
				if(_Owner == null)
					return null;
				return _Owner.HintingColors;
			}
		}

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
				// The setter forwards to the owner, whose setter re-reads colors for all
				// sub-appearances.
				if(_Owner != null)
					_Owner.UsePaintingOptions = value;
			}
		}

		public override bool IsDarkThemeEnabled()
		{
			if(_Owner == null)
				return false;
			return _Owner.IsDarkThemeEnabled();
		}

	}
}
