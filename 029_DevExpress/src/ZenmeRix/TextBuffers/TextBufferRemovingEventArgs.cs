namespace DevExpress.ZenmeRix.TextBuffers
{
    using System;

    public class TextBufferRemovingEventArgs : TextBufferEventArgs
    {
        internal TextBufferRemovingEventArgs(ITextBuffer textBuffer)
            : base(textBuffer)
        {
        }

        #region Overrides

        public override String ToString()
        {
            return String.Format("ITextBuffer removing: '{0}'", TextBuffer.FullName);
        }

        #endregion // Overrides
    }
}
