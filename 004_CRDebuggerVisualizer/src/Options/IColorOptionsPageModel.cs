/*
 * Exposes settings an options page edits: font name, relative size, VS-font flag and images
 * opacity are settable, while Colors and level height are read-only.
 */
namespace CR_DebuggerVisualizer.Options
{
    internal interface IColorOptionsPageModel
    {
        DebugVisualizerColorSettings Colors { get; }
        int LineTransformationLevelHeight { get; }
        bool ExpressionValueValueFontNameUseVSFont { get; set; }
        int ExpressionValueValueFontSizeRelative { get; set; }
        string ExpressionValueValueFontName { get; set; }
        double DebuggerVisualizerImagesOpacity {get;set;}
    }
}
