/*
 * Draws a highlight adornment over a single-line comment's text, leaving out the comment-begin
 * token. CreateBinding runs first. When the caret is outside the comment, it extracts the text
 * after the token and its range, stores the text in _CommentName, and binds to that range.
 * NewAdornment then passes the stored text, the comment and the options to
 * CommentHighlighterAdornment. No binding is produced while the caret is in the comment, or when
 * the text or range is empty.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace CR_CommentHighlighter
{
	class DocAdornment : TextDocumentAdornment
	{
        private Comment _Comment;
        Options _Options;
        TextView _View;
        private string _CommentName;

        /// <summary>
        /// The adornment spans the whole comment, from its start line and offset to its end line
        /// and offset; CreateBinding later narrows the binding to the text range.
        /// </summary>
        public DocAdornment(Comment comment, Options options)
            : base("CommentHighlighter", 
                new DocPoint(comment.StartLine, 0f, comment.StartOffset, 0f),
                new DocPoint(comment.EndLine, 0f, comment.EndOffset, 0f))
        {
            _Options = options;
            _Comment = comment;
        }

        private bool CommentBlockContainsPoint(Comment comment, SourcePoint point)
        {
            return CommentBlockContainsPoint(comment, point.Line, point.Offset);
        }

        private bool CommentBlockContainsPoint(Comment comment, int line, int offset)
        {
            if (comment == null)
                return false;
            // Besides the comment's own containment test, any point on the start line to the right
            // of the start offset counts as inside, whatever Contains reports.
            return comment.Contains(line, offset) || comment.StartLine == line && comment.StartOffset < offset;
        }

        private void GetFirstAndLastConnectedComments(Comment comment, out Comment firstNew, out Comment lastNew)
        {
            comment.GetFirstAndLastConnectedComments(out firstNew, out lastNew);
        }

        /// <summary>
        /// Gives the single-line comment token of the comment's language, or an empty string when
        /// no LanguageExtension is found.
        /// </summary>
        private string GetSingleCommentBegin(Comment comment)
        {
            if (comment == null)
                return string.Empty;
            string languageId = CodeRush.Language.GetLanguageID(comment);
            var languageExtension = CodeRush.Language.GetLanguageExtension(languageId) as LanguageExtension;
            if (languageExtension != null)
                return languageExtension.SingleLineCommentBegin;
            return string.Empty;
        }

        private string GetCommentText(Comment comment, out SourceRange range)
        {
            range = SourceRange.Empty;
            if (comment == null)
                return string.Empty;
            range = comment.Range;
            if (comment.Document == null)
                return _CommentName;

            int line = comment.StartLine;
            string lineText = comment.Document.GetText(line);
            if (string.IsNullOrEmpty(lineText))
                return _CommentName;
            string beginning = GetSingleCommentBegin(comment);
            // Offsets are compared one-based. For "    // note" with "//", IndexOf gives 4 and the
            // shifted value 5 must equal StartOffset; otherwise the token is not where the comment
            // starts and the stored name is returned.
            int beginningPointerPos = lineText.IndexOf(beginning);
            // shift it
            beginningPointerPos++;
            if (beginningPointerPos != comment.StartOffset)
                return _CommentName;
            // begin length
            int l = beginning.Length;
            // Strips everything up to and including the token: for the example, Remove(0, 5 - 1 +
            // 2) leaves " note".
            lineText = lineText.Remove(0, beginningPointerPos - 1 + l);
            // The range starts at the token and ends at 5 + 5 + 2 = 12, covering the token plus
            // the remaining text.
            range = new SourceRange(line, beginningPointerPos, line, beginningPointerPos + lineText.Length + l);

            return lineText;
        }

        protected override TextViewAdornment NewAdornment(string feature, DevExpress.ZenmeRix.Adornments.IElementFrame binding)
		{
            return new CommentHighlighterAdornment(feature, binding, _Comment, _Options, _CommentName);
		}

        protected override DevExpress.ZenmeRix.Adornments.IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            _View = view;
            // The caret is inside the comment, so no binding is produced for it.
            if (CommentBlockContainsPoint(_Comment, CodeRush.Caret.SourcePoint))
                return null;

            SourceRange commentRange;
            // This must run before NewAdornment, which reads _CommentName.
            _CommentName = GetCommentText(_Comment, out commentRange);
            if (string.IsNullOrEmpty(_CommentName) || commentRange.IsEmpty)
                return null;

            return CodeRush.Adornments.BindingManager.CreateRangeBinding(_View, commentRange);
        }
	}
}
