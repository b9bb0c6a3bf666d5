/*
 * Event data raised as a text buffer is being disposed; ToString names the buffer by its FullName
 * for log output.
 */
namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;

    public class TextBufferDisposingEventArgs : TextBufferEventArgs
    {
        internal TextBufferDisposingEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
        {
        }

        #region Overrides

        public override String ToString()
        {
            return String.Format("ITextBuffer disposing: '{0}'", TextBuffer.FullName);
        }

        #endregion // Overrides
    }
}
