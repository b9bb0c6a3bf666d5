/*
 * Paints a marker for a comment in the active text view. Render delegates to PaintComment, which
 * returns early if the comment start is not visible or has no device point. Otherwise it covers
 * the comment-begin token with the editor background colour. It then draws one of two things: a
 * thin vertical line when the comment continues a single-line comment starting on the line above,
 * or the comment's image placed beside the token by DrawCommentIco. Token widths are computed as
 * SpaceWidth times the token's character count.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using System;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;

namespace CR_CommentPainter
{
    internal class CommentPainterAdornment : VisualObjectAdornment
    {
        private Comment _Comment;

        public CommentPainterAdornment(string feature, IElementFrame binding, Comment comment)
            : base(feature, binding)
        {
            _Comment = comment;
        }

        public override void Render(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context)
        {
            // With no active view, nothing is drawn.
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;

            PaintComment(context, view, _Comment);
        }

        private void PaintComment(DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context, TextView activeView, Comment comment)
        {
            System.Drawing.Point deviceLocation;
            SourcePoint commentStartPoint = comment.Range.Start;
            int commentStartLine = commentStartPoint.Line;
            int commentStartOffset = commentStartPoint.Offset;
            if (!activeView.LineOffsetIsVisible(commentStartPoint))
                return;
            if (!activeView.GetPoint(commentStartPoint, out deviceLocation))
                return;
            ElementFrameGeometry geometry = CalculateGeometry().ToLocation();

            double lineHeight = activeView.TextLineHeight;

            LanguageElement previousSibling = comment.PreviousSibling;
            string languageId = CodeRush.Language.GetLanguageID(comment);
            var languageExtension = CodeRush.Language.GetLanguageExtension(languageId) as LanguageExtension;
            int spaceWidth = activeView.SpaceWidth;

            // filling comment begin backgound
            int singleLineCommentBeginLength = 1;
            var singleLineCommentBeginSize = DevExpress.ZenmeRix.Platform.Drawing.Size.Zero;
            if (languageExtension != null)
            {
                string singleCommentBegin = languageExtension.SingleLineCommentBegin;
                if (!string.IsNullOrEmpty(singleCommentBegin))
                {
                    singleLineCommentBeginLength = singleCommentBegin.Length;
                    singleLineCommentBeginSize = new DevExpress.ZenmeRix.Platform.Drawing.Size(spaceWidth * singleLineCommentBeginLength, lineHeight);

                    Rect backgroundRect = new Rect(geometry.StartPoint, new DevExpress.ZenmeRix.Platform.Drawing.Size(singleLineCommentBeginSize.Width, singleLineCommentBeginSize.Height)); ;
                    Color backgroundColor = Color.ConvertFrom(CodeRush.VSSettings.BackgroundColor);
                    context.DrawRectangle(backgroundColor, backgroundColor, backgroundRect);
                }
            }

            // A comment counts as a continuation only when its previous sibling is a single-line
            // comment whose range starts exactly one line above.
            if (previousSibling != null && previousSibling.ElementType == LanguageElementType.Comment)
            {
                Comment previousComment = previousSibling as Comment;

                if (previousComment.CommentType == CommentType.SingleLine)
                {
                    SourceRange range = previousComment.Range;
                    if (range.Start.Line == (commentStartLine - 1))
                    {
                        // The line is drawn one space width right of the start, and the early
                        // return skips the icon, so a run of line comments gets the image only on
                        // its first line.
                        context.DrawLine(Color.FromArgb(180, 211, 239), new Point(geometry.StartPoint.X + spaceWidth, geometry.StartRect.Top), new Point(geometry.StartPoint.X + spaceWidth, geometry.StartRect.Height));
                        return;
                    }
                }
            }

            DrawCommentIco(context, activeView, comment, commentStartPoint, geometry, spaceWidth, singleLineCommentBeginLength, singleLineCommentBeginSize);
        }

        private bool IsWhiteSpace(string text)
        {
            return !IsNotWhiteSpace(text);
        }

        /// <summary>
        /// Only null, empty or a single space count as whitespace; any other character, including a
        /// tab, counts as not whitespace.
        /// </summary>
        private bool IsNotWhiteSpace(string text)
        {
            return !string.IsNullOrEmpty(text) && text != " ";
        }

        private void DrawCommentIco(
            DevExpress.ZenmeRix.Platform.Drawing.IDrawingSurface context,
            TextView activeView,
            Comment comment,
            SourcePoint commentStartPoint,
            ElementFrameGeometry geometry,
            int spaceWidth,
            int singleLineCommentBeginLength,
            DevExpress.ZenmeRix.Platform.Drawing.Size singleLineCommentBeginSize
            )
        {
            int imageType = comment.GetImageIndex();
            Image image = CodeRush.Resources.GetSourceModelHighlightImage(imageType);
            double x = spaceWidth;
            // Image sizes are padded by one pixel.
            double imageWidth = image.Width + 1;
            double imageHeight = image.Height + 1;
            string commentStartPointLine = activeView.TextDocument.GetText(commentStartPoint.Line);
            if (!string.IsNullOrEmpty(commentStartPointLine))
            {
                // With a one-based Offset, index Offset - 2 is the character before the comment
                // start and Offset + length - 1 is the one right after the token; out-of-range
                // indices give null, which counts as whitespace. For "x //a" at offset 3, the
                // character before is " " (index 1) and the one after is "a" (index 4).
                int beginCharPointer = commentStartPoint.Offset - 2;
                string beginChar = beginCharPointer >= 0 && beginCharPointer < commentStartPointLine.Length ? commentStartPointLine.Substring(beginCharPointer, 1) : null;
                int endCharPointer = commentStartPoint.Offset + singleLineCommentBeginLength - 1;
                string endChar = endCharPointer >= 0 && endCharPointer < commentStartPointLine.Length ? commentStartPointLine.Substring(endCharPointer, 1) : null;
                if (IsWhiteSpace(beginChar) && IsWhiteSpace(endChar))
                {
                    // Spaces on both sides shift the image left by one space width, the same as
                    // when the line text is empty.
                    x = spaceWidth;
                }
                else if (IsNotWhiteSpace(beginChar) && IsNotWhiteSpace(endChar))
                {
                    // With text on both sides, the image is clipped to the token width plus one
                    // and drawn at the token start; without a token size, it is shifted by half a
                    // space using integer division, so 7 gives 3.
                    if (!singleLineCommentBeginSize.IsZero)
                    {
                        imageWidth = imageWidth > singleLineCommentBeginSize.Width + 1 ? singleLineCommentBeginSize.Width + 1 : imageWidth;
                        x = 0;
                    }
                    else
                    {
                        x = spaceWidth / 2;
                    }
                }
                else if (IsNotWhiteSpace(beginChar))
                {
                    // Text before the comment only: no shift.
                    x = 0;
                }
                else
                {
                    // Space before and text after: shift by the amount the image exceeds the token
                    // width, e.g. 17 - 7 * 2 = 3, clamped so it is never negative.
                    x = imageWidth - spaceWidth * singleLineCommentBeginLength;
                    if (x < 0)
                        x = 0;
                }
            }
            // x is subtracted from the start X, so positive values move the image left.
            context.DrawImage(image, new Rect(geometry.StartPoint.X - x, geometry.StartPoint.Y, imageWidth, imageHeight));
        }
    }
}
