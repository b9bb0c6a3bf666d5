using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public partial class TextExpansionServices
    {
        /// <summary>
        /// Inserts an expansion whose new lines either align to the insertion column (leadingSpacesPreserved false,
        /// the engine's default) or keep the text's own leading spaces (the AlignNewLines text command turns the
        /// alignment off). With ignoreExpansion, the before-expansion handlers can't cancel the insertion.
        /// </summary>
        public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool leadingSpacesPreserved, bool ignoreExpansion, bool format = false)
        {
            if (leadingSpacesPreserved && !string.IsNullOrEmpty(expansion))
                expansion = CodeRush.TextCommands.Format("AlignNewLines", "false") + expansion;
            return Insert(textDoc, insertionPos, expansion, !ignoreExpansion, format);
        }
    }
}
