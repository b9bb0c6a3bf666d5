/*
 * Font and color contract that combines two base interfaces with the editor format and
 * classification services. It adds lookups from a category to a format map, then from a map and a
 * type name to text run properties.
 */
using Microsoft.VisualStudio.Text.Classification;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.VisualStudio.Services {
    public interface IVSFontAndColorServices : Wpf.IFontAndColorServices, IFontsAndColors {
        IEditorFormatMapService EditorFormatMapService { get; }
        IClassificationFormatMapService ClassificationFormatMapService { get; }
        IClassificationTypeRegistryService ClassificationTypeRegistryService { get; }
        IClassificationFormatMap GetClassificationFormatMap(string category);
        TextRunProperties GetTextRunProperties(IClassificationFormatMap map, string classificationType);
    }
}
