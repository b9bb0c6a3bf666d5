using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_DebuggerVisualizer
{
    /// <summary>Creates the cover of the IDE's current-statement highlight over a range of one row.</summary>
    class HideVSYellowBackgroundAdornmentFactory : AdornmentFactory
    {
        readonly SourceRange _Range;
        readonly bool _HideCodeBackground;
        readonly int _WidthOffset;

        public HideVSYellowBackgroundAdornmentFactory(SourceRange range, bool hideCodeBackground, int widthOffset)
        {
            _Range = range;
            _HideCodeBackground = hideCodeBackground;
            _WidthOffset = widthOffset;
        }

        protected override TextDocumentAdornment CreateCore()
        {
            return new HideVSYellowBackgroundAdornment(_Range, _HideCodeBackground, _WidthOffset);
        }
    }
}
