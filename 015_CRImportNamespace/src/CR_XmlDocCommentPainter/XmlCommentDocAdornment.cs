/*
 * Marks a doc comment's text range and creates the XmlCommentAdornment that paints its rows. It
 * passes along widths that CreateBinding measures from the text view and stores in fields.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Platform;
using EnvDTE;

namespace CR_XmlDocCommentPainter
{
    public class XmlCommentDocAdornment : TextDocumentAdornment
    {
        public XmlCommentDocAdornment(string feature, DocPoint start, DocPoint end, DocCommentRowCollection rows)
            : base(feature, start, end)
        {
            _Rows = rows;
        }

        protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
        {
            return new XmlCommentAdornment(feature, binding, Rows, _GutterWidth, _DisplayWidth, _ViewWidth);
        }

        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            // The gutter is the indentation before the start column; for example, column 5 with a
            // space width of 7 gives 28. A negative remaining width falls back to 100, and the
            // fill spans six view widths.
            _GutterWidth = view.SpaceWidth * (start.Column - 1);
            _ViewWidth = view.Width - _GutterWidth;
            if (_ViewWidth < 0)
                _ViewWidth = 100;
            _DisplayWidth = view.Width * 6;
            return base.CreateBinding(view, start, end);
        }

        public DocCommentRowCollection Rows
        {
            get
            {
                return _Rows;
            }
        }
        
        private DocCommentRowCollection _Rows;
        private double _DisplayWidth;
        private double _ViewWidth;
        private double _GutterWidth;
    }
}
