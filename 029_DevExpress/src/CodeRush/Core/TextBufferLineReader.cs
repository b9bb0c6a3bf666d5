/*
 * Reads lines from an editor text buffer and keeps working after that buffer is disposed. It
 * subscribes to the buffer's Disposing event, drops the reference when it fires, and on the next
 * read looks the buffer up again by its saved full name, opening it if no live buffer is found.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.TextBuffers;

    public class TextBufferLineReader : LineReaderBase
    {
        public TextBufferLineReader(ITextBuffer document)
        {
            SetBuffer(document);
        }

        private void OpenBuffer()
        {
            ITextBuffer buffer = CodeRush.TextBuffers[_BufferName];
            if (buffer == null)
                buffer = CodeRush.TextBuffers.Open(_BufferName);
            SetBuffer(buffer);
        }

        private void SetBuffer(ITextBuffer document)
        {
            // A null buffer is ignored, so a failed reopen leaves the reader disposed and every
            // read returns an empty string.
            if (document == null)
                return;
            _BufferIsDisposed = false;
            _BufferName = document.FullName;
            _Buffer = document;
            document.Disposing += new TextBufferDisposingEventHandler(document_Disposing);
        }

        public override string GetLineText(int line)
        {
            if (_BufferIsDisposed)
                OpenBuffer();

            if (Buffer == null)
                return string.Empty;
            // Columns are one-based, so column 1 through line length + 1 covers the whole line.
            int lineEndOffset = Buffer.GetLineLength(line);
            return Buffer.GetText(line, 1, line, lineEndOffset + 1);
        }

        public override string GetLines(int start, int end)
        {
            if (_BufferIsDisposed)
                OpenBuffer();

            if (Buffer == null)
                return string.Empty;
            // Runs from column 1 of the start line to the end of the end line.
            int lineEndOffset = Buffer.GetLineLength(end);
            return Buffer.GetText(start, 1, end, lineEndOffset + 1);
        }

        private ITextBuffer Buffer
        {
            get { return _Buffer; }
        }

        private void document_Disposing(TextBufferDisposingEventArgs ea)
        {
            // Unsubscribes so the disposed buffer holds no reference back to this reader.
            _Buffer.Disposing -= new TextBufferDisposingEventHandler(document_Disposing);
            _Buffer = null;
            _BufferIsDisposed = true;
        }


        //  Private Variables

        private string _BufferName;
        private ITextBuffer _Buffer;
        private bool _BufferIsDisposed;
    }
}
