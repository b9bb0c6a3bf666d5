/*
 * Abstract base for the text buffer event data: it holds the buffer, rejects null, and gives
 * subclasses a text formatter.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;
    using System.Text;

    public abstract class TextBufferEventArgs : EventArgs
    {
        private ITextBuffer m_TextBuffer;

        internal TextBufferEventArgs(ITextBuffer textBuffer)
        {
            if (textBuffer == null)
                throw new System.ArgumentNullException("textBuffer");
            m_TextBuffer = textBuffer;
        }

        /// <summary>
        /// Makes whitespace visible in log messages: CR, LF and tab become backslash escapes and
        /// spaces become a middle dot, so "a b\r\n" prints as a·b\r\n.
        /// </summary>
        protected String PrettyPrintText(String text)
        {
            StringBuilder sb = new StringBuilder(text);
            sb.Replace("\r", @"\r");
            sb.Replace("\n", @"\n");
            sb.Replace("\t", @"\t");
            sb.Replace(" ", "·");
            return sb.ToString();
        }

        public ITextBuffer TextBuffer
        {
            get { return m_TextBuffer; }
        }
    }
}
