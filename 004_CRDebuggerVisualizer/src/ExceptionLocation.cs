/*
 * Describes the location of a catch clause's exception value and keeps three ranges. The first is
 * the exception variable's name and the second its whole declaration. The third is a safe range
 * from the catch keyword to the end of the declaration, or to the end of the keyword when there is
 * no variable. Range and PreferredRange fall back to the safe range when the variable's ranges are
 * empty. The three ranges are bound to and released from the code together with the base location.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    internal class ExceptionLocation : LanguageElementLocation, IExpressionValueLocation
    {
        #region Fields

        private SourceRange _NameRange;
        private SourceRange _Range;
        private SourceRange _SafeRange;

        #endregion Fields

        #region Construction

        public ExceptionLocation(Catch catchElement, BaseVariable exceptionVariable)
            : base(catchElement)
        {
            if (exceptionVariable == null)
            {
                _NameRange = _Range = SourceRange.Empty;
            }
            else
            {
                _NameRange = exceptionVariable.NameRange;
                _Range = exceptionVariable.Range;
            }

            // delta is the width of the block start when it sits on the line right after the catch
            // keyword, and zero otherwise. The safe range starts from the keyword's start point
            // moved by that delta.
            SourceRange catchWordRange = CodeRush.Source.GetStartWordRange(catchElement);
            SourceRange blockStart = catchElement.BlockStart;
            int delta = (blockStart.Start.Line == catchWordRange.Start.Line + 1 ? blockStart.End.Offset - blockStart.Start.Offset : 0);
            SourcePoint safeRangeStart = catchWordRange.Start.OffsetPoint(0, delta);
            SourcePoint safeRangeEnd = (_Range.IsEmpty ? catchWordRange.End : _Range.End);
            _SafeRange = new SourceRange(safeRangeStart, safeRangeEnd);
        }

        #endregion Constructor

        #region Properties

        public SourceRange NameRange
        {
            get { return new SourceRange(_NameRange); }
        }

        public override SourceRange Range
        {
            get
            {
                if (!_Range.IsEmpty)
                    return new SourceRange(_Range);

                return new SourceRange(_SafeRange);
            }
        }

        public SourceRange PreferredRange
        {
            get
            {
                if (!_NameRange.IsEmpty)
                    return new SourceRange(_NameRange);

                return new SourceRange(_SafeRange);
            }
        }

        public SourceRange SafeRange
        {
            get { return new SourceRange(_SafeRange); }
        }

        /// <summary>
        /// Returns the same range as NameRange.
        /// </summary>
        public SourceRange VariableDeclarationRange
        {
            get { return new SourceRange(_NameRange); }
        }

        #endregion Properties

        #region Methods

        public override void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            base.BindToCode(editPointFactory);
            _NameRange.BindToCode(editPointFactory);
            _Range.BindToCode(editPointFactory);
            _SafeRange.BindToCode(editPointFactory);
        }

        /// <summary>
        /// Releases the ranges in the reverse order of BindToCode, before the base location.
        /// </summary>
        public override void UnbindFromCode()
        {
            _NameRange.RemoveAllBindings();
            _Range.RemoveAllBindings();
            _SafeRange.RemoveAllBindings();
            base.UnbindFromCode();
        }

        #endregion Methods
    }
}
