/*
 * Event data raised before a text change is applied. It carries the change kind, the range to be
 * deleted, and the old and new text. Cancel is the only member that can change after construction.
 */
using System;

namespace DevExpress.ZenmeRix.TextBuffers
{
    using System.IO;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;

    public class TextBufferChangingEventArgs : TextBufferEventArgs
    {
        private TextChangeType m_TextChangeType;
        private SourceRange m_DeletionRange;
        private String m_OldText;
        private String m_NewText;
        /// <summary>
        /// Stays false until a handler sets it through Cancel.
        /// </summary>
        private Boolean m_Cancel;

        internal TextBufferChangingEventArgs(ITextBuffer textBuffer, TextChangeType textChangeType, SourceRange deletionRange, String oldText, String newText)
            : base(textBuffer)
        {
            m_TextChangeType = textChangeType;
            m_DeletionRange = deletionRange;
            // Null texts become empty strings, so OldText and NewText never return null and
            // PrettyPrintText always gets a string.
            m_OldText = oldText;
            if (m_OldText == null)
                m_OldText = String.Empty;
            m_NewText = newText;
            if (m_NewText == null)
                m_NewText = String.Empty;
        }

        #region Overrides

        public override String ToString()
        {
            // Messages use the words deleting, inserting and replacing. Deletion and replacement
            // include the old text and its range, replacement adds the new text, and insertion
            // shows only the new text.
            switch (m_TextChangeType)
            {
                case TextChangeType.Deletion:
                    return String.Format("{0} - Text deleting: Text='{1}' ({2})", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange);
                case TextChangeType.Insertion:
                    return String.Format("{0} - Text inserting: Text='{1}'", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_NewText));
                case TextChangeType.Replacement:
                    return String.Format("{0} - Text replacing: Old text='{1}' ({2}), New text='{3}'", Path.GetFileName(TextBuffer.FullName), PrettyPrintText(m_OldText), m_DeletionRange, PrettyPrintText(m_NewText));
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

        public Boolean Cancel
        {
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }
    }
}
