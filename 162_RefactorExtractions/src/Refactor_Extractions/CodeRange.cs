/*
 * Wraps a span of text in a SmartTextBuffer through a TextReference. Position, line and text
 * queries all read the reference's current Range, and fall back to SourceRange.Empty, an empty
 * string or -1 when no reference exists. The name and qualifier kept alongside the span feed
 * GetLink, whose result ToLink and ToLinkAsQualifier write back over the referenced text. Two
 * IComparer classes order CodeRange objects and bare SourceRange values by their start point for
 * sorting.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using System;

namespace Refactor_Extractions
{
    public class CodeRange
    {
        /// <summary>
        /// Identifier text read by FormatedName and GetLink; both constructors start it as an empty
        /// string.
        /// </summary>
        protected string _Name;
        protected string _QualifierName;
        /// <summary>
        /// Null after the parameterless constructor, in which case the Text getter returns an empty
        /// string.
        /// </summary>
        protected SmartTextBuffer _Buffer;
        protected TextReference _Reference;
        /// <summary>
        /// Only stored and returned here; neither constructor sets it, so it keeps its default
        /// until assigned.
        /// </summary>
        protected SourceRange _OriginalRange;

        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value)
                    return;
                _Name = value;
            }
        }

        private char[] CHR_TrimName = new char[] { '_', '@' };

        public string FormatedName
        {
            get
            {
                if (String.IsNullOrEmpty(_Name))
                    return string.Empty;
                // Trimming runs first, then FormatParamName, then MakeUniqueName, so the
                // uniqueness step sees the already formatted name.
                return ExtractMethodRefactoring.MakeUniqueName(ExtractMethodRefactoring.FormatParamName(_Name.Trim(CHR_TrimName)));
            }
        }

        public string QualifierName
        {
            get { return _QualifierName; }
            set
            {
                if (_QualifierName == value)
                    return;
                _QualifierName = value;
            }
        }


        public SmartTextBuffer Buffer => _Buffer;

        public TextReference Reference
        {
            get { return _Reference; }
            set { _Reference = value; }
        }

        /// <summary>
        /// Every position property below derives from this, so without a reference they all report
        /// the points of SourceRange.Empty.
        /// </summary>
        public SourceRange Range => (Reference != null) ? Reference.Range : SourceRange.Empty;

        public SourceRange OriginalRange
        {
            get { return _OriginalRange; }
            set { _OriginalRange = value; }
        }

        public string Text
        {
            get
            {
                if (Buffer != null)
                    return Buffer.GetText(Range);

                return string.Empty;
            }
            set { Buffer.SetText(Reference, value); }
        }

        /// <summary>
        /// Raw start position from the reference, or -1 when there is none; the setter does nothing
        /// in that case, and EndTextPos behaves the same way.
        /// </summary>
        public int StartTextPos
        {
            get
            {
                if (_Reference != null)
                    return _Reference.StartPos;
                return -1;
            }
            set
            {
                if (_Reference != null)
                    _Reference.StartPos = value;
            }
        }


        public int EndTextPos
        {
            get
            {
                if (_Reference != null)
                    return _Reference.EndPos;
                return -1;
            }
            set
            {
                if (_Reference != null)
                    _Reference.EndPos = value;
            }
        }


        public SourcePoint Start => Range.Start;

        public SourcePoint End => Range.End;

        public int StartLine => Range.Start.Line;

        public int EndLine => Range.End.Line;

        public int StartOffset => Range.Start.Offset;

        public int EndOffset => Range.End.Offset;

        public CodeRange()
        {
            _Buffer = null;
            _Reference = null;
            _Name = string.Empty;
            _QualifierName = string.Empty;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the name fields start empty, then asks the
        /// buffer for a reference covering range.
        /// </summary>
        public CodeRange(SmartTextBuffer buffer, SourceRange range)
            : this()
        {
            _Buffer = buffer;
            _Reference = buffer.CreateReference(range);
            _QualifierName = string.Empty;
        }

        public bool Contains(SourceRange r)
        {
            return this.Range.Contains(r);
        }

        public virtual string GetLink()
        {
            if (string.IsNullOrEmpty(_QualifierName))
                return TextCommands.MultiLink(this.Name);

            // Check the start of the QualifierName for a literal (most probably a "this" but could be another literal)
            int i = 0;
            while (i < _QualifierName.Length && Char.IsLetter(_QualifierName[i]) == false)
            {
                ++i;
            }

            while (i < _QualifierName.Length && Char.IsLetter(_QualifierName[i]))
            {
                ++i;
            }

            string strLiteral = _QualifierName.Substring(0, i);
            string strQualifierName = _QualifierName.Replace(strLiteral, TextCommands.MultiLink(strLiteral));

            return strQualifierName + this.Name;
        }

        public bool IsBefore(CodeRange r)
        {
            return this.IsBefore(r.Range);
        }

        /// <summary>
        /// Touching ranges count: if this range ends exactly where r starts, the result is true.
        /// IsAfter uses the mirrored test Start &gt;= r.End.
        /// </summary>
        public bool IsBefore(SourceRange r)
        {
            return this.End <= r.Start;
        }

        public bool IsAfter(CodeRange r)
        {
            return this.IsAfter(r.Range);
        }

        public bool IsAfter(SourceRange r)
        {
            return this.Start >= r.End;
        }

        public virtual void ToLink()
        {
            // Overwrites the referenced source text with the link text, so a non-null Reference is
            // required.
            this.Reference.Text = GetLink();
        }

        /// <summary>
        /// The link is wrapped as an element reference and combined with the reference string into
        /// a qualified reference. The active CodeRush language generates that as text, which
        /// replaces the referenced span.
        /// </summary>
        public virtual void ToLinkAsQualifier(string reference)
        {
            string link = GetLink();
            ElementReferenceExpression eRef = new ElementReferenceExpression(link);
            QualifiedElementReference expression = new QualifiedElementReference(eRef, reference, SourceRange.Empty);
            Reference.Text = CodeRush.Language.GenerateElement(expression);
        }
    }

    /// <summary>
    /// Orders CodeRange objects by Range.Start. Two nulls, a null paired with a range, and equal
    /// starts all compare as 0.
    /// </summary>
    public class CodeRangeComparer : System.Collections.IComparer
    {
        #region IComparer Members
        public int Compare(Object x, Object y)
        {
            CodeRange rangeX = x as CodeRange;
            CodeRange rangeY = y as CodeRange;
            if (rangeX == null && rangeY == null)
                return 0;

            if (rangeX != null && rangeY != null)
            {
                if (rangeX.Range.Start < rangeY.Range.Start)
                    return -1;
                else if (rangeX.Range.Start == rangeY.Range.Start)
                    return 0;
                else if (rangeX.Range.Start > rangeY.Range.Start)
                    return 1;
            }

            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Uses the same start-point ordering for SourceRange values; when either value equals
    /// SourceRange.Empty, the pair compares as 0.
    /// </summary>
    public class SourceRangeComparer : System.Collections.IComparer
    {
        #region IComparer Members
        public int Compare(Object x, Object y)
        {
            if (x == null && y == null)
                return 0;

            SourceRange rangeX = (SourceRange)x;
            SourceRange rangeY = (SourceRange)y;

            if (rangeX != SourceRange.Empty && rangeY != SourceRange.Empty)
            {
                if (rangeX.Start < rangeY.Start)
                    return -1;
                else if (rangeX.Start == rangeY.Start)
                    return 0;
                else if (rangeX.Start > rangeY.Start)
                    return 1;
            }

            return 0;
        }
        #endregion
    }

}
