using System.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// The syntax colours used before the host is initialized (or outside it): the editor's
	/// default light scheme, black text on a white background with each category in its usual
	/// colour. The background of every category is the plain text background, so only the text
	/// colour tells categories apart.
	/// </summary>
	internal static class DefaultSyntaxFontAndColorSetting {
		/// <summary>A fixed font and colour setting.</summary>
		class Setting : IFontAndColorSetting {
			readonly Color _ForegroundColor;
			readonly Color _BackgroundColor;
			readonly bool _IsBold;
			public Setting(Color foregroundColor, Color backgroundColor, bool isBold) {
				_ForegroundColor = foregroundColor;
				_BackgroundColor = backgroundColor;
				_IsBold = isBold;
			}
			public Color ForegroundColor { get { return _ForegroundColor; } }
			public Color BackgroundColor { get { return _BackgroundColor; } }
			public bool IsBold { get { return _IsBold; } }
		}

		static readonly Color Background = Color.White;
		static readonly Color UserTypeColor = Color.FromArgb(0x2B, 0x91, 0xAF);
		static readonly Color StringColor = Color.FromArgb(0xA3, 0x15, 0x15);

		static IFontAndColorSetting Text(Color foreground) {
			return new Setting(foreground, Background, false);
		}

		public static readonly IFontAndColorSetting Keyword = Text(Color.Blue);
		public static readonly IFontAndColorSetting Identifier = Text(Color.Black);
		public static readonly IFontAndColorSetting PlainText = Text(Color.Black);
		public static readonly IFontAndColorSetting PreprocessorKeyword = Text(Color.Blue);
		public static readonly IFontAndColorSetting Operator = Text(Color.Black);
		public static readonly IFontAndColorSetting String = Text(StringColor);
		public static readonly IFontAndColorSetting Number = Text(Color.Black);
		public static readonly IFontAndColorSetting Comment = Text(Color.Green);
		public static readonly IFontAndColorSetting XMLDocComment = Text(Color.Green);
		public static readonly IFontAndColorSetting XMLTag = Text(Color.Gray);
		public static readonly IFontAndColorSetting HTMLElementName = Text(Color.Maroon);
		public static readonly IFontAndColorSetting HTMLTagDelimiter = Text(Color.Blue);
		public static readonly IFontAndColorSetting HTMLAttributeName = Text(Color.Red);
		public static readonly IFontAndColorSetting HTMLAttributeValue = Text(Color.Blue);
		public static readonly IFontAndColorSetting HTMLString = Text(Color.Blue);
		public static readonly IFontAndColorSetting HTMLComment = Text(Color.Green);
		public static readonly IFontAndColorSetting HTMLServerSideScript = new Setting(Color.Black, Color.Yellow, false);
		public static readonly IFontAndColorSetting HTMLOperator = Text(Color.Blue);
		public static readonly IFontAndColorSetting HTMLEntity = Text(Color.Red);
		public static readonly IFontAndColorSetting UserTypes = Text(UserTypeColor);
		public static readonly IFontAndColorSetting UserTypesDelegates = Text(UserTypeColor);
		public static readonly IFontAndColorSetting UserTypesInterfaces = Text(UserTypeColor);
		public static readonly IFontAndColorSetting UserTypesEnums = Text(UserTypeColor);
		public static readonly IFontAndColorSetting UserTypesValueTypes = Text(UserTypeColor);
		public static readonly IFontAndColorSetting CSSSelector = Text(Color.Maroon);
		public static readonly IFontAndColorSetting CSSPropertyName = Text(Color.Red);
		public static readonly IFontAndColorSetting CSSPropertyValue = Text(Color.Blue);
		public static readonly IFontAndColorSetting CSSStringValue = Text(Color.Blue);
		public static readonly IFontAndColorSetting CSSComment = Text(Color.Green);
		public static readonly IFontAndColorSetting CSSKeyword = Text(Color.Blue);
	}
}
