/*
 * Marks one whole source line as an element location whose range runs from column 1 to a few
 * columns past the line's end. The range can be bound to and unbound from the code, and equality
 * and hashing depend only on that range.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    class WholeLineLocation : IElementLocation, IEquatable<WholeLineLocation>
    {
        SourceRange _Range;

        public WholeLineLocation(int line, TextDocument document)
        {
            int columnIndex = document.GetLineLength(line) + 3;

            _Range = new SourceRange(line, 1, line, columnIndex);
        }

        #region IElementLocation Members

        public SourceRange Range
        {
            // Builds a new SourceRange from the stored one on each call rather than handing out
            // the field itself.
            get { return new SourceRange(_Range); }
        }

        public void BindToCode(IDisposableEditPointFactory editPointFactory)
        {
            _Range.BindToCode(editPointFactory);
        }

        public void UnbindFromCode()
        {
            _Range.RemoveAllBindings();
        }

        #endregion

        public override bool Equals(object obj)
        {
            // A null argument or one of another type becomes null here, so the result is false.
            return this.Equals(obj as WholeLineLocation);
        }

        #region IEquatable<WholeLineLocation> Members

        public bool Equals(WholeLineLocation other)
        {
            return (other != null) && other._Range.Equals(this._Range);
        }

        #endregion

        public override int GetHashCode()
        {
            // Hashes the same range that Equals compares, so equal locations get equal hash codes.
            return _Range.GetHashCode();
        }
    }
}
