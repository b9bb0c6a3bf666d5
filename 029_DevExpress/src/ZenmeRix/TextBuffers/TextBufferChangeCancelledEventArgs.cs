/*
 * Carries the details of a text change that was cancelled: the kind of change, the range that
 * would have been deleted, and the old and new text. The data is set once in the constructor and
 * read through getters. ToString turns it into a one-line log message that names only the file,
 * not its full path.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;
    using System.IO;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    public class TextBufferChangeCancelledEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_DeletionRange;
        private String m_OldText;
        private String m_NewText;

        public TextBufferChangeCancelledEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, String oldText, String newText)
            : base(textBuffer)
        {
            m_TextChangeType = textChangeType;
            m_DeletionRange = deletionRange;
            m_OldText = oldText;
            // Null old or new text is stored as an empty string, so the getters and
            // PrettyPrintText are never handed null.
            if (m_OldText == null)
                m_OldText = String.Empty;
            m_NewText = newText;
            if (m_NewText == null)
                m_NewText = String.Empty;
        }

        #region Overrides

        public override String ToString()
        {
            // The change kind decides which fields go into the message: deletion shows the old
            // text and its range, insertion only the new text, and replacement both. Any other
            // value falls through to the no-change text.
            switch (m_TextChangeType)
            {
                case TextChangeType.Deletion:
                    return String.Format("{0} - Text delete cancelled: Text='{1}' ({2})", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange);
                case TextChangeType.Insertion:
                    return String.Format("{0} - Text insert cancelled: Text='{1}'", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText));
                case TextChangeType.Replacement:
                    return String.Format("{0} - Text replace cancelled: Old text='{1}' ({2}), New text='{3}'", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange, PrettyPrintText(m_NewText));
                default:
                    return String.Format("{0} - No text change", Path.GetFileName(TextBuffer.FullName));
            }
        }

        #endregion // Overrides

        public TextChangeType TextChangeType
        {
            get { return m_TextChangeType; }
        }

        public SourceRange DeletionRange
        {
            get { return m_DeletionRange; }
        }

        public String OldText
        {
            get { return m_OldText; }
        }

        public String NewText
        {
            get { return m_NewText; }
        }
    }
}
