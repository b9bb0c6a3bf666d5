/*
 * Event data for a commit of pending text changes in a buffer. It holds the commit flags and the
 * affected source range, both set once by the internal constructor.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;
    using System.IO;
    using DevExpress.CodeRush.StructuralParser;

    public class TextBufferChangesCommittedEventArgs : TextBufferEventArgs
    {
        private ChangeCommitFlags m_Flags;
        private SourceRange m_Range;

        internal TextBufferChangesCommittedEventArgs(ITextBuffer textBuffer, ChangeCommitFlags flags, SourceRange range)
            : base(textBuffer)
        {
            m_Flags = flags;
            m_Range = range;
        }

        #region Overrides

        public override String ToString()
        {
            // Formats as file name, range and flags, with the flags printed through the enum's own
            // ToString.
            return String.Format("{0} - Text changes committed: Range={1}, Flags = {2}", Path.GetFileName(TextBuffer.FullName), m_Range, m_Flags);
        }

        #endregion // Overrides

        public ChangeCommitFlags Flags
        {
            get { return m_Flags; }
        }

        public SourceRange Range
        {
            get { return m_Range; }
        }
    }
}
