using System.Drawing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_StructuralHighlighting
{
	/// <summary>
	/// How the lines of one kind of element are painted: whether at all, and its colour, opacity
	/// (the alpha of the line, 0 to 255) and thickness, each its own where it is custom, else the
	/// page's default. ConnectionElementType names the element a line connects to (If to Else),
	/// Unknown for a block's own line.
	/// </summary>
	public class StructuralElementSetting
	{
		public static Color DefaultColor = Color.DarkBlue;
		public static int DefaultOpacity = 75;
		public static int DefaultThickness = 1;

		Color _Color;
		int _Opacity;
		int _Thickness;

		public StructuralElementSetting(string name, LanguageElementType elementType)
			: this(name, elementType, LanguageElementType.Unknown)
		{
		}
		public StructuralElementSetting(string name, LanguageElementType elementType, Color color)
			: this(name, elementType, LanguageElementType.Unknown, color)
		{
		}
		public StructuralElementSetting(string name, LanguageElementType elementType, Color color, int opacity)
			: this(name, elementType, LanguageElementType.Unknown, color, opacity)
		{
		}
		public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType)
		{
			Name = name;
			ElementType = elementType;
			ConnectionElementType = connectionType;
			ShouldPaint = true;
		}
		public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType, Color color)
			: this(name, elementType, connectionType)
		{
			Color = color;
			UseCustomColor = true;
		}
		public StructuralElementSetting(string name, LanguageElementType elementType, LanguageElementType connectionType, Color color, int opacity)
			: this(name, elementType, connectionType, color)
		{
			Opacity = opacity;
			UseCustomOpacity = true;
		}

		public string Name { get; set; }
		public LanguageElementType ElementType { get; set; }
		public LanguageElementType ConnectionElementType { get; set; }
		public bool ShouldPaint { get; set; }
		public bool UseCustomColor { get; set; }
		public bool UseCustomOpacity { get; set; }
		public bool UseCustomThickness { get; set; }

		public Color Color
		{
			get { return UseCustomColor ? _Color : DefaultColor; }
			set { _Color = value; }
		}
		public int Opacity
		{
			get { return UseCustomOpacity ? _Opacity : DefaultOpacity; }
			set { _Opacity = value; }
		}
		public int Thickness
		{
			get { return UseCustomThickness ? _Thickness : DefaultThickness; }
			set { _Thickness = value; }
		}

		/// <summary>The line's colour with its opacity as alpha.</summary>
		public Color GetLineColor()
		{
			return GetLineColor(DefaultColor, DefaultOpacity);
		}
		Color GetLineColor(Color defaultColor, int defaultOpacity)
		{
			Color color = UseCustomColor ? _Color : defaultColor;
			return Color.FromArgb(UseCustomOpacity ? _Opacity : defaultOpacity, color);
		}
		/// <summary>A pen of the line, the given defaults standing where the setting has no custom value (the option page's sample).</summary>
		public Pen CreatePen(Color defaultColor, int defaultOpacity, int defaultThickness)
		{
			return new Pen(GetLineColor(defaultColor, defaultOpacity), UseCustomThickness ? _Thickness : defaultThickness);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
