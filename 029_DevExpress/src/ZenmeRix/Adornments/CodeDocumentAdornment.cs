/*
 * Base for adornments anchored to a span of code. The constructors turn a source range or a pair
 * of source points into document points. CreateTextViewAdornment then builds a view-wrapped
 * binding over that span and passes it to NewAdornment, which subclasses such as
 * RangeArrowDocAdornment override to produce the concrete view adornment.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments.Painters;


namespace DevExpress.ZenmeRix.Adornments
{
    public abstract class CodeDocumentAdornment : TextDocumentAdornment
    {
        public CodeDocumentAdornment(SourceRange range) : this(range.Start, range.End) { }
        /// <summary>
        /// The source line becomes the row and the source offset becomes the column, with both
        /// fractional parts set to zero.
        /// </summary>
        public CodeDocumentAdornment(SourcePoint start, SourcePoint end) : this(new DocPoint(start.Line, 0.0f, start.Offset, 0.0f), new DocPoint(end.Line, 0.0f, end.Offset, 0.0f)) { }
        public CodeDocumentAdornment(DocPoint start, DocPoint end) : this(string.Empty, start, end) { }
        public CodeDocumentAdornment(string feature, DocPoint start, DocPoint end) : base(feature, start, end) { }

        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            IElementFrame baseBinding = base.CreateBinding(view, start, end);
            SourceRange range = new SourceRange(start.Row, start.Column, end.Row, end.Column);
            return new ViewElementFrame(view, baseBinding);
        }
        public TextViewAdornment CreateTextViewAdornment(TextView view)
        {
            IElementFrame elementFrame = CreateBinding(view, Start, End);
            return NewAdornment(base.Feature, elementFrame);
        }
    }

}
