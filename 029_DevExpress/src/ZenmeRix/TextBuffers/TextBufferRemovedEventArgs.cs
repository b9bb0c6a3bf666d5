namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;

    public class TextBufferRemovedEventArgs : TextBufferEventArgs
    {
        internal TextBufferRemovedEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
        {
        }

        #region Overrides

        public override String ToString()
        {
            return String.Format("ITextBuffer removed: '{0}'", TextBuffer.FullName);
        }

        #endregion // Overrides
    }
}
