namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.TextBuffers;

    /// <summary>
    /// Picks the line reader for a source file: an open text buffer is read in preference to the
    /// file on disk, so unsaved edits show in previews.
    /// </summary>
    public static class LineReaderFactory
    {
        public static LineReaderBase CreateLineTextHelper(SourceFile file)
        {
            if (file == null)
                return null;
            ITextBuffer textBuffer = file.Document as ITextBuffer;
            if (textBuffer == null && CodeRush.TextBuffers != null)
                textBuffer = CodeRush.TextBuffers[file.Name];
            if (textBuffer != null)
                return new TextBufferLineReader(textBuffer);
            return new FileLineReader(file);
        }
    }
}
