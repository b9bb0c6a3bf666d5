/*
 * Holds per-line region state: a set of LineStateFlags and the start and end offsets of a region,
 * where -1 means an offset has not been set. The boolean properties each test a single flag
 * against the stored set.
 */
namespace DevExpress.CodeRush.Core
{
    internal class LineState
    {
        LineStateFlags _States;
        int _RegionStartOffset;
        int _RegionEndOffset;
        public LineState()
        {
            _States = 0;
            _RegionStartOffset = -1;
            _RegionEndOffset = -1;
        }
        /// <summary>
        /// True only when every bit of the given mask is present, so a combined mask needs all of
        /// its flags set.
        /// </summary>
        bool StateIsSet(LineStateFlags state)
        {
            return (_States & state) == state;
        }
        public LineStateFlags States
        {
            get { return _States; }
            set { _States = value; }
        }
        public int RegionStartOffset
        {
            get { return _RegionStartOffset; }
            set { _RegionStartOffset = value; }
        }
        public int RegionEndOffset
        {
            get { return _RegionEndOffset; }
            set { _RegionEndOffset = value; }
        }
        public bool InCollapsedRegion
        {
            get { return StateIsSet(LineStateFlags.InCollapsedRegion); }
        }
        public bool StartsRegion
        {
            get { return StateIsSet(LineStateFlags.StartsRegion); }
        }
        public bool EndsRegion
        {
            get { return StateIsSet(LineStateFlags.EndsRegion); }
        }
    }
}
