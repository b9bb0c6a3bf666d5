using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace ElmeLix
{
    /// <summary>
    /// The preview tile a link may show beside its adornment; a link removes it with its link
    /// adornment (LinkedIdentifier.RemoveLinkAdornment). No kind of tile is created in this version.
    /// </summary>
    public abstract class DocumentLinkPreviewTile : TextDocumentAdornment
    {
        protected DocumentLinkPreviewTile(string feature, SourceRange range)
            : base(feature, range)
        {
        }
    }
}
