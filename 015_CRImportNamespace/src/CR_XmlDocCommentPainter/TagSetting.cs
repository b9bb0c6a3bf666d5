using System.Drawing;
using DevExpress.CodeRush.Core;

namespace CR_XmlDocCommentPainter
{
	/// <summary>
	/// The font and colour of one kind of text in the painted comment (the names, the other tags' names,
	/// the detail text, the remarks), as the option page lists and edits it (its caption is its ToString).
	/// </summary>
	public class TagSetting
	{
		readonly string _Caption;
		readonly string _Key;
		readonly string _DefaultFontName;
		readonly float _DefaultFontSize;
		readonly FontStyle _DefaultFontStyle;
		readonly Color _DefaultTextColor;
		Font _Font;
		Brush _Brush;
		string _FontName;
		float _FontSize;
		FontStyle _FontStyle;
		Color _TextColor;

		public TagSetting(string caption, string key, string fontName, float fontSize, FontStyle fontStyle, Color textColor)
		{
			_Caption = caption;
			_Key = key;
			_DefaultFontName = fontName;
			_DefaultFontSize = fontSize;
			_DefaultFontStyle = fontStyle;
			_DefaultTextColor = textColor;
			RestoreDefaults();
		}

		void Changed()
		{
			if (_Font != null)
				_Font.Dispose();
			if (_Brush != null)
				_Brush.Dispose();
			_Font = null;
			_Brush = null;
		}

		public void RestoreDefaults()
		{
			_FontName = _DefaultFontName;
			_FontSize = _DefaultFontSize;
			_FontStyle = _DefaultFontStyle;
			_TextColor = _DefaultTextColor;
			Changed();
		}

		public void Load(DecoupledStorage storage)
		{
			_FontName = storage.ReadString(_Key, "FontName", _DefaultFontName);
			_FontSize = storage.ReadSingle(_Key, "FontSize", _DefaultFontSize);
			_FontStyle = (FontStyle)storage.ReadInt32(_Key, "FontStyle", (int)_DefaultFontStyle);
			_TextColor = storage.ReadColor(_Key, "TextColor", _DefaultTextColor);
			Changed();
		}

		public void Save(DecoupledStorage storage)
		{
			storage.WriteString(_Key, "FontName", _FontName);
			storage.WriteSingle(_Key, "FontSize", _FontSize);
			storage.WriteInt32(_Key, "FontStyle", (int)_FontStyle);
			storage.WriteColor(_Key, "TextColor", _TextColor);
		}

		public override string ToString()
		{
			return _Caption;
		}

		public string FontName
		{
			get { return _FontName; }
			set
			{
				if (_FontName == value)
					return;
				_FontName = value;
				Changed();
			}
		}

		public FontStyle FontStyle
		{
			get { return _FontStyle; }
			set
			{
				if (_FontStyle == value)
					return;
				_FontStyle = value;
				Changed();
			}
		}

		public Color TextColor
		{
			get { return _TextColor; }
			set
			{
				if (_TextColor == value)
					return;
				_TextColor = value;
				Changed();
			}
		}

		/// <summary>The font of this kind of text (its family, or the default family where it isn't installed).</summary>
		public Font Font
		{
			get
			{
				if (_Font == null)
					_Font = new Font(string.IsNullOrEmpty(_FontName) ? _DefaultFontName : _FontName, _FontSize, _FontStyle);
				return _Font;
			}
		}

		public Brush Brush
		{
			get
			{
				if (_Brush == null)
					_Brush = new SolidBrush(_TextColor);
				return _Brush;
			}
		}
	}
}
