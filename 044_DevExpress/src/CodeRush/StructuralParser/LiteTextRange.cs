/*
 * Stores text ranges compactly in one of two fixed-layout structs. LiteTextRangeFactory.Create
 * picks the 5-byte short form when the range sits on one line and spans at most 255 characters,
 * and the 12-byte full form otherwise. Each form rebuilds a TextRange through its Range property.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.StructuralParser
{
    /// <summary>
    /// Keeps both lines as ints and both offsets as shorts, packed into 12 bytes by explicit field
    /// offsets.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    struct LiteFullTextRange
    {
        [FieldOffset(0)]
        private int _StartLine;
        [FieldOffset(4)]
        private int _EndLine;
        [FieldOffset(8)]
        private short _StartOffset;
        [FieldOffset(10)]
        private short _EndOffset;
        private LiteFullTextRange(LiteFullTextRange range)
        {
            _StartLine = range._StartLine;
            _EndLine = range._EndLine;
            _StartOffset = range._StartOffset;
            _EndOffset = range._EndOffset;
        }
        public LiteFullTextRange(TextRange range)
        {
            _StartLine = range.Start.Line;
            _EndLine = range.End.Line;
            _StartOffset = (short)range.Start.Offset;
            _EndOffset = (short)range.End.Offset;
        }
        public LiteFullTextRange Clone()
        {
            return new LiteFullTextRange(this);
        }
        public TextRange Range
        {
            get
            {
                return new TextRange(_StartLine, _StartOffset, _EndLine, _EndOffset);
            }
        }
    }
    /// <summary>
    /// Holds a single line, a start offset and a byte length, so it can describe only a range on
    /// one line; the end line is not stored.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 5)]
    struct LiteShortTextRange
    {
        [FieldOffset(0)]
        private short _Line;
        [FieldOffset(2)]
        private short _StartOffset;
        [FieldOffset(4)]
        private byte _Length;
        /// <summary>
        /// Empty stores line -1 and start offset -1, and its length works out to 0 because the end
        /// and start offsets cancel.
        /// </summary>
        public static readonly LiteShortTextRange Empty = new LiteShortTextRange(-1, -1, -1, -1);
        private LiteShortTextRange(LiteShortTextRange range)
        {
            _Line = range._Line;
            _StartOffset = range._StartOffset;
            _Length = range._Length;
        }
        public LiteShortTextRange(TextRange range)
            : this(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset) { }
        public LiteShortTextRange(int startLine, int startOffset, int endLine, int endOffset)
        {
            _Line = (short)startLine;
            _StartOffset = (short)startOffset;
            // For example, offsets 10 to 40 give a length of 30.
            _Length = (byte)(endOffset - startOffset);
        }
        public LiteShortTextRange Clone()
        {
            return new LiteShortTextRange(this);
        }
        public bool IsEmpty
        {
            get { return _Line == Empty._Line && _StartOffset == Empty._StartOffset && _Length == Empty._Length; }
        }
        public TextRange Range
        {
            get
            {
                // The end offset is rebuilt as start plus length on the same line, so a start of
                // 10 and a length of 30 give back an end of 40.
                return new TextRange(_Line, _StartOffset, _Line, _StartOffset + _Length);
            }
        }
    }
    class LiteTextRangeFactory
    {
        private LiteTextRangeFactory() { }
        #region Private Members
        private static bool IsShortTextRange(TextRange range)
        {
            // A range from offset 0 to 255 on one line is short; a range from 0 to 256, or any
            // range crossing lines, is full.
            return (range.Start.Line == range.End.Line) && !(range.End.Offset - range.Start.Offset > Byte.MaxValue);
        }
        #endregion
        /// <summary>
        /// Builds a short range where the span fits one, else a full range.
        /// </summary>
        public static object Create(TextRange range)
        {
            if (IsShortTextRange(range))
                return new LiteShortTextRange(range);
            return new LiteFullTextRange(range);
        }
    }
}
