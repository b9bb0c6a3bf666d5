/*
 * Describes a text change after it was applied to a buffer: its kind, the range removed, the range
 * the new text now occupies, and the inserted text. The internal constructor keeps creation inside
 * this assembly. ToString builds a log line from the file name and the fields that matter for the
 * change kind.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;
    using System.IO;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    public class TextBufferChangedEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_InsertionRange;
        private SourceRange m_DeletionRange;
        private String m_NewText;

        internal TextBufferChangedEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, SourceRange insertionRange, String newText)
            : base(textBuffer)
        {
            m_TextChangeType = textChangeType;
            m_InsertionRange = insertionRange;
            m_DeletionRange = deletionRange;
            // Unlike the changing and cancelled variants, newText is kept exactly as passed, with
            // no replacement of null by an empty string.
            m_NewText = newText;
        }

        #region Overrides

        public override String ToString()
        {
            // Deletion reports only the deletion range, and insertion reports the new text with
            // its insertion range. Replacement reports the deletion range, then the new text and
            // its insertion range.
            switch (m_TextChangeType)
            {
                case TextChangeType.Deletion:
                    return String.Format("{0} - Text deleted: Deletion range={1}", Path.GetFileName(TextBuffer.FullName), m_DeletionRange);
                case TextChangeType.Insertion:
                    return String.Format("{0} - Text inserted: New text='{1}' ({2})", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText), m_InsertionRange);
                case TextChangeType.Replacement:
                    return String.Format("{0} - Text replaced: Deletion range={1}, New text='{2}' ({3})", Path.GetFileName(TextBuffer.FullName), m_DeletionRange, PrettyPrintText(m_NewText), m_InsertionRange);
                default:
                    return String.Format("{0} - No text change", Path.GetFileName(TextBuffer.FullName));
            }
        }

        #endregion // Overrides

        public TextChangeType TextChangeType
        {
            get { return m_TextChangeType; }
        }

        public SourceRange InsertionRange
        {
            get { return m_InsertionRange; }
        }

        public SourceRange DeletionRange
        {
            get { return m_DeletionRange; }
        }

        public String NewText
        {
            get { return m_NewText; }
        }
    }
}
