using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_Regions
{
    public abstract class RegionDocAdornment : TextDocumentTile
    {
        #region Fields
        SourceRange _PaintRange;
        RegionDirective _Region;
        RegionOptions _Options;
        TextView _View;
        #endregion

        #region constructor
        public RegionDocAdornment(RegionDirective region, SourceRange paintRange, RegionOptions options, CoreEventHub master) : base(DocPoint.From(paintRange.Start), DocPoint.From(paintRange.End), master, region)
        {
            _Region = region;
            _Options = options;
            _PaintRange = paintRange;
        }

        /// <summary>
        /// Looks up linked identifiers on the region's start line and checks only the first one.
        /// Its result counts as a link if it is not a DisposableObject, or if it is neither
        /// disposed nor disposing.
        /// </summary>
        private bool ContainsLink()
        {
            if (View == null || View.TextDocument == null)
                return false;
            TextDocument document = View.TextDocument;
            var line = Region.Range.Start.Line;
            var lineRange = document.GetLineRange(line);
            ILinkedIdentifier[] linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(document, lineRange, LinkedIdentifierFindOptions.None);
            if (linkedIdentifiers == null || linkedIdentifiers.Length == 0)
                return false;
            DisposableObject linkedObject = linkedIdentifiers[0] as DisposableObject;
            return linkedObject == null || (!linkedObject.IsDisposed && !linkedObject.IsDisposing);
        }

        /// <summary>
        /// Keeps the view the binding is made for, because the Can-draw checks and ContainsLink
        /// read it.
        /// </summary>
        protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
        {
            _View = view;
            return base.CreateBinding(view, start, end);
        }
        #endregion

        #region Utils
        protected bool CanDrawAtRegionStart()
        {
            int regionStartLine = _Region.StartLine;
            int regionOffset = _Region.StartOffset;
            SourcePoint caretPosition = CodeRush.Caret.SourcePoint;

            if (caretPosition.IsEmpty)
                return false;

            if (regionStartLine == caretPosition.Line && regionStartLine == 1)
                return false;

            if (regionStartLine == caretPosition.Line && regionOffset < caretPosition.Offset)
                return false;

            if (View == null)
                return false;

            TextViewSelection selection = View.Selection;

            if (selection != null && selection.Exists && selection.AnchorLine == regionStartLine && regionOffset < selection.AnchorOffset)
                return false;

            // The link lookup runs last, after the cheaper caret and selection tests.
            if (ContainsLink())
                return false;

            return true;
        }

        /// <summary>
        /// Compares against the start of the end token, EndOffset minus EndTokenLength. Unlike the
        /// start check, it skips the line-1 and link tests.
        /// </summary>
        protected bool CanDrawAtRegionEnd()
        {
            int regionEndLine = _Region.EndLine;
            int regionEndOffset = _Region.EndOffset - _Region.EndTokenLength;
            SourcePoint caretPosition = CodeRush.Caret.SourcePoint;

            if (caretPosition.IsEmpty)
                return false;

            if (regionEndLine == caretPosition.Line && regionEndOffset < caretPosition.Offset)
                return false;

            if (View == null)
                return false;

            TextViewSelection selection = View.Selection;

            if (selection != null && selection.Exists && selection.AnchorLine == regionEndLine && selection.AnchorOffset > regionEndOffset)
                return false;

            return true;
        } 
        #endregion

        #region Properties

        protected TextView View
        {
            get { return _View; }
            set { _View = value; }
        }
        protected RegionDirective Region
        {
            get { return _Region; }
        }

        protected RegionOptions Options
        {
            get { return _Options; }
        }

        protected SourceRange PaintRange
        {
            get { return _PaintRange; }
        }
        #endregion
    }
}
