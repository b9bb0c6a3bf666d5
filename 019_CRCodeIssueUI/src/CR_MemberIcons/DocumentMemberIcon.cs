using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_MemberIcons
{
    /// <summary>
    /// The document tile of one member icon: in each view it puts a MemberIconVisual one icon wide just left of
    /// the member's start (before its attributes on that line), where the member's indentation leaves room.
    /// Its object is the member's MemberIconRect; its tiles report mouse presses to the plug-in.
    /// </summary>
    class DocumentMemberIcon : TextDocumentTile
    {
        public DocumentMemberIcon(DocPoint point, CoreEventHub master)
            : base(point, master)
        {
        }

        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            TileElementFrame frame = new TileElementFrame(view, new SourceRange(start.ToSourcePoint()));
            frame.XOffset -= MemberIconsPlugIn.INT_ImageTextBorder + MemberIconsPlugIn.INT_ImageWidth;
            frame.TileWidth = MemberIconsPlugIn.INT_ImageWidth;
            frame.TileHeight = MemberIconsPlugIn.INT_ImageWidth;
            return frame;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new MemberIconVisual(binding);
        }
    }
}
