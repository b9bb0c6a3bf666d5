using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.SmartTag.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
    /// <summary>
    /// The menu's text and brushes when the editor hands none (the designer; a menu made outside an editor): the
    /// system's message font in the window text colour, the selection in the highlight colour.
    /// </summary>
    public class DefaultPresenterPropertiesProvider : IPresenterPropertiesProvider {
        public DefaultPresenterPropertiesProvider() {
            TextRunProperties = new DefaultTextRunProperties();
            Brushes = new PresenterBrushes { SelectedItemBackgroundBrush = SystemColors.HighlightBrush };
        }
        public TextRunProperties TextRunProperties { get; }
        public PresenterBrushes Brushes { get; }

        class DefaultTextRunProperties : TextRunProperties {
            readonly Typeface typeface = new Typeface(SystemFonts.MessageFontFamily, SystemFonts.MessageFontStyle, SystemFonts.MessageFontWeight, FontStretches.Normal);
            public override Typeface Typeface => typeface;
            public override double FontRenderingEmSize => SystemFonts.MessageFontSize;
            public override double FontHintingEmSize => SystemFonts.MessageFontSize;
            public override TextDecorationCollection TextDecorations => null;
            public override Brush ForegroundBrush => SystemColors.WindowTextBrush;
            public override Brush BackgroundBrush => null;
            public override CultureInfo CultureInfo => CultureInfo.CurrentUICulture;
            public override TextEffectCollection TextEffects => null;
        }
    }
}
