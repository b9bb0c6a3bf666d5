namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;

    /// <summary>
    /// Raised after the IDE gave a buffer's document a new name; the buffer already has it.
    /// </summary>
    public class TextBufferRenamedEventArgs : TextBufferEventArgs
    {
        private string m_OldName;
        private string m_NewName;

        internal TextBufferRenamedEventArgs(ITextBuffer textBuffer, string oldName, string newName)
            : base(textBuffer)
        {
            m_OldName = oldName;
            m_NewName = newName;
        }

        public string OldName
        {
            get { return m_OldName; }
        }

        public string NewName
        {
            get { return m_NewName; }
        }

        #region Overrides

        public override String ToString()
        {
            return String.Format("ITextBuffer renamed: '{0}' to '{1}'", m_OldName, m_NewName);
        }

        #endregion // Overrides
    }
}
