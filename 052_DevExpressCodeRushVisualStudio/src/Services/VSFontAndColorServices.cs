/*
 * Exposes the editor's font and colour settings from the Visual Studio classification and editor
 * format maps. Start, ordered at 801 among startables, takes the "text" classification format map,
 * caches its default typeface and size, and subscribes to its mapping changes. The change handler
 * refreshes that cache and raises EditorFontChanged, and Stop unsubscribes. Brush properties and
 * text run lookups are not cached; they query the format map services on every access.
 */
using DevExpress.CodeAnalysis;
using Microsoft.VisualStudio.Text.Classification;
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(IFontAndColorServices))]
    [Export(typeof(IFontsAndColors))]
    [Export(typeof(IStartable))]
    class VSFontAndColorServices : IFontAndColorServices, IFontsAndColors, IStartable {
        [Import]
        public IEditorFormatMapService EditorFormatMapService { get; set; }

        [Import]
        public IClassificationFormatMapService ClassificationFormatMapService { get; set; }

        [Import(typeof(IClassificationTypeRegistryService))]
        public IClassificationTypeRegistryService ClassificationTypeRegistryService { get; set; }

        IClassificationFormatMap textClassificationFormatMap;
        Typeface editorFont;
        double? editorFontSize;

        public event EventHandler EditorFontChanged;

        public Typeface EditorFont => editorFont;
        /// <summary>
        /// Until Start has read the text map, or when that map was null, the family falls back to
        /// "Consolas" and the size to 10.
        /// </summary>
        public string EditorFontFamily => editorFont?.FontFamily.Source ?? "Consolas";
        public double EditorFontSize => editorFontSize ?? 10;
        /// <summary>
        /// Each brush property reads the "text" editor format map afresh, and the as cast yields
        /// null when the stored entry is not a SolidColorBrush. The selection brushes come from the
        /// background and foreground entries of CurrentLineActiveFormat.
        /// </summary>
        public SolidColorBrush EditorBackgroundBrush => EditorFormatMapService.GetEditorFormatMap("text").GetProperties("TextView Background")[Microsoft.VisualStudio.Text.Classification.EditorFormatDefinition.BackgroundBrushId] as SolidColorBrush;
        public SolidColorBrush EditorSelectionBackgroundBrush => EditorFormatMapService.GetEditorFormatMap("text").GetProperties("CurrentLineActiveFormat")[Microsoft.VisualStudio.Text.Classification.EditorFormatDefinition.BackgroundBrushId] as SolidColorBrush;

        public SolidColorBrush EditorSelectionBorderBrush => EditorFormatMapService.GetEditorFormatMap("text").GetProperties("CurrentLineActiveFormat")[Microsoft.VisualStudio.Text.Classification.EditorFormatDefinition.ForegroundBrushId] as SolidColorBrush;

        public IClassificationFormatMap GetClassificationFormatMap(string category) {
            if (ClassificationFormatMapService == null)
                return null;

            return ClassificationFormatMapService.GetClassificationFormatMap(category);
        }

        /// <summary>
        /// Resolves the classification name through the type registry and asks the map for that
        /// type's text properties. Returns null if the registry or map is missing, the name is
        /// empty, or the registry knows no such classification type.
        /// </summary>
        public TextRunProperties GetTextRunProperties(IClassificationFormatMap map, string classificationType) {
            var typeRegistry = ClassificationTypeRegistryService;
            if (typeRegistry == null || map == null || string.IsNullOrEmpty(classificationType))
                return null;
            var classType = typeRegistry.GetClassificationType(classificationType);
            if (classType == null)
                return null;
            return map.GetTextProperties(classType);
        }

        public TextRunProperties GetTextRunProperties(string category, string classificationType) {
            var map = GetClassificationFormatMap(category);
            return GetTextRunProperties(map, classificationType);
        }

        #region IStartable
        int IStartable.Order => 801;
        public void Start() {
            textClassificationFormatMap = ClassificationFormatMapService.GetClassificationFormatMap("text");
            if (textClassificationFormatMap != null) {
                textClassificationFormatMap.ClassificationFormatMappingChanged += TextEditorFormatMap_ClassificationFormatMappingChanged;
                editorFont = textClassificationFormatMap.DefaultTextProperties.Typeface;
                editorFontSize = textClassificationFormatMap.DefaultTextProperties.FontRenderingEmSize;
            }
        }

        public void Stop() {
            if (textClassificationFormatMap != null) {
                textClassificationFormatMap.ClassificationFormatMappingChanged -= TextEditorFormatMap_ClassificationFormatMappingChanged;
            }
        }
        #endregion

        private void TextEditorFormatMap_ClassificationFormatMappingChanged(object sender, EventArgs e) {
            try {
                var typeface = textClassificationFormatMap.DefaultTextProperties.Typeface;
                var fontSize = textClassificationFormatMap.DefaultTextProperties.FontRenderingEmSize;

                // Only the family name and em size are compared, so a change that keeps both, such
                // as a new weight of the same family, raises no event. For example, with Consolas
                // 10 cached and the map now at Consolas 12, the cache becomes 12 and
                // EditorFontChanged fires with the incoming event args.
                if (EditorFontFamily == typeface.FontFamily.Source && EditorFontSize == fontSize)
                    return;

                editorFont = typeface;
                editorFontSize = fontSize;
                EditorFontChanged?.Invoke(this, e);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
        }
    }
}
