using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_CommentPainter
{
    /// <summary>
    /// The comment painter's adornment of one single-line comment in the document, from the
    /// comment's start to its end; in each view it shows as a CommentPainterAdornment.
    /// </summary>
    internal class CommentPainterDocAdornment : TextDocumentAdornment
    {
        const string STR_Feature = "CommentPainter";
        readonly Comment _Comment;

        public CommentPainterDocAdornment(Comment comment)
            : base(STR_Feature,
                new DocPoint(comment.StartLine, 0f, comment.StartOffset, 0f),
                new DocPoint(comment.EndLine, 0f, comment.EndOffset, 0f))
        {
            _Comment = comment;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new CommentPainterAdornment(feature, binding, _Comment);
        }
    }
}
