using System.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	/// <summary>
	/// The brushes and weight one syntax category is painted with, taken from its font and colour
	/// setting. With mono-coloured background painting every category is painted on the editor's
	/// default background; otherwise a category with a background colour of its own (one that
	/// differs from the default) paints it behind its text.
	/// </summary>
	public class TextPalette {
		static CodeBrush _DefaultBackBrush;
		readonly CodeBrush _TextBrush;
		readonly CodeBrush _BackBrush;
		readonly bool _IsBold;
		readonly bool _UsesBackgroundColor;

		public TextPalette(IFontAndColorSetting setting)
			: this(setting, false) {
		}
		public TextPalette(IFontAndColorSetting setting, bool useMonoColoredBackgroundPainting) {
			Color foreground = setting == null ? Color.Empty : setting.ForegroundColor;
			Color background = setting == null ? Color.Empty : setting.BackgroundColor;
			if (foreground.IsEmpty)
				foreground = SyntaxPainterFontAndColorProvider.PlainText.ForegroundColor;
			_IsBold = setting != null && setting.IsBold;
			_TextBrush = new CodeBrush(foreground);
			_UsesBackgroundColor = !useMonoColoredBackgroundPainting && !background.IsEmpty && background.ToArgb() != DefaultBackBrush.Color.ToArgb();
			_BackBrush = _UsesBackgroundColor ? new CodeBrush(background) : DefaultBackBrush;
		}

		/// <summary>Drops the shared default background brush; the next use reads the editor's background again.</summary>
		public static void InvalidateSharedBrushes() {
			if (_DefaultBackBrush != null)
				_DefaultBackBrush.Dispose();
			_DefaultBackBrush = null;
		}

		static Color DefaultBackgroundColor {
			get {
				if (CodeRush.Initialized && CodeRush.VSSettings != null)
					return CodeRush.VSSettings.BackgroundColor;
				return SyntaxPainterFontAndColorProvider.PlainText.BackgroundColor;
			}
		}

		/// <summary>The editor's background, shared by every palette.</summary>
		public static CodeBrush DefaultBackBrush {
			get {
				if (_DefaultBackBrush == null)
					_DefaultBackBrush = new CodeBrush(DefaultBackgroundColor);
				return _DefaultBackBrush;
			}
		}
		public CodeBrush TextBrush { get { return _TextBrush; } }
		public CodeBrush BackBrush { get { return _BackBrush; } }
		public bool IsBold { get { return _IsBold; } }
		/// <summary>Whether the category has a background colour of its own that is painted behind its text.</summary>
		public bool UsesBackgroundColor { get { return _UsesBackgroundColor; } }
	}
}
