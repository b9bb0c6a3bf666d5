/*
 * Tracks a span of text in a SmartTextBuffer as two integer indexes with an inclusive end. The
 * span is turned back into a SourceRange only when Range is read after the indexes have changed.
 * Offset shifts both ends by a length, and Text reads and writes the span through the buffer.
 * OffsetStartPos and OffsetEndPos are per-end flags that start out true; this class only stores
 * them.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace DevExpress.CodeRush.Core
{
    public class TextReference
    {
        SmartTextBuffer _Buffer;
        SourceRange _CachedRange;
        int _StartPos;
        int _EndPos;
        bool _NeedToCachRange;
        bool _OffsetStartPos;
        bool _OffsetEndPos;
        public TextReference(SmartTextBuffer buffer, SourceRange range)
        {
            _Buffer = buffer;
            _StartPos = -1;
            _EndPos = -1;
            _OffsetStartPos = true;
            _OffsetEndPos = true;
            SetIndexes(range);
            // The given range is cached as is, so Range returns it unchanged until the indexes
            // move, even where SetIndexes clamped EndPos.
            _CachedRange = range;
            _NeedToCachRange = false;
        }
        protected void SetIndexes(SourceRange range)
        {
            // An empty range leaves the indexes as they were, which is -1 when called from the
            // constructor or CopyProperties.
            if (range == SourceRange.Empty)
                return;
            _StartPos = Buffer.ToIndex(range.Start);
            // The end is stored inclusive because the range end lies just past the last character.
            // Example: start and end mapping to 10 and 15 give StartPos 10, EndPos 14, Length 5. A
            // range whose ends map to the same index would give EndPos below StartPos, so it is
            // clamped and Length becomes 1.
            _EndPos = Buffer.ToIndex(range.End) - 1;
            if (_EndPos < _StartPos)
                _EndPos  = _StartPos;
            _NeedToCachRange = true;
        }
        /// <summary>
        /// Rebuilds the range from the buffer only when a change has marked the cache stale.
        /// </summary>
        protected void CachRangeIfNeeded(int start, int end)
        {
            if (_NeedToCachRange == false)
                return;
            _CachedRange = Buffer.ToSourceRange(start, end);
            _NeedToCachRange = false;
        }
        /// <summary>
        /// Shifts both ends by the same signed amount. Example: StartPos 10 and EndPos 14 with
        /// length 3 become 13 and 17, and Length stays 5.
        /// </summary>
        public void Offset(int length)
        {
            _StartPos += length;
            _EndPos += length;
            _NeedToCachRange = true;
        }
        public virtual TextReference Clone()
        {
            return new TextReference(_Buffer, Range);
        }
        /// <summary>
        /// Takes the other reference's buffer and derives the indexes from its range through that
        /// buffer. If that range is empty, both indexes stay -1. The offset flags are not copied.
        /// </summary>
        public virtual void CopyProperties(TextReference reference)
        {
            _Buffer = reference.Buffer;
            _StartPos = -1;
            _EndPos = -1;
            SetIndexes(reference.Range);
        }
        public SmartTextBuffer Buffer
        {
            get { return _Buffer; }
            set
            {
                if (_Buffer == value)
                    return;
                _Buffer = value;
            }
        }
        public string Text 
        {
            get
            {
                // A negative index means no span was set, so an empty string is returned without
                // asking the buffer.
                if (StartPos < 0 || EndPos < 0 || Buffer == null)
                    return "";
                return Buffer.GetText(this);
            }
            set
            {
                if (Buffer == null)
                    return;
                Buffer.SetText(this, value);
            }
        }
        public bool IsEmpty
        {
            get { return Text == null || Text.Length == 0; }
        }
        public SourceRange Range
        {
            get
            {
                CachRangeIfNeeded(StartPos, EndPos);
                return _CachedRange;
            }
            set
            {
                // An empty value leaves the indexes untouched but still marks the cached range
                // stale.
                SetIndexes(value);
                _NeedToCachRange = true;
            }
        }
        public int StartPos
        {
            get { return _StartPos; }
            set 
            {
                if (_StartPos == value)
                    return;
                _StartPos = value;
                _NeedToCachRange = true;
            }
        }
        public int EndPos
        {
            get { return _EndPos; }
            set 
            {
                if (_EndPos == value)
                    return;
                _EndPos = value;
                // Only EndPos is clamped to StartPos here; the StartPos setter has no matching
                // check.
                if (_EndPos < _StartPos)
                    _EndPos = _StartPos;
                _NeedToCachRange = true;
            }
        }
        public bool OffsetStartPos
        {
            get { return _OffsetStartPos; }
            set { _OffsetStartPos = value; }
        }
        public bool OffsetEndPos
        {
            get { return _OffsetEndPos; }
            set { _OffsetEndPos = value; }
        }
        public int Length
        {
            // Inclusive count: StartPos 4 and EndPos 4 give 1.
            get { return EndPos - StartPos + 1; }
        }
    }
}
