namespace DevExpress.XamlTools.Common.ReaderWmf
{
    /// <summary>
    /// The explicit values may be persisted as settings, so keep them fixed.
    /// </summary>
    public enum GeometryTextExportType
    {
        /// <summary>
        /// Remove text and produce a single geometry for the whole file.
        /// </summary>
        RemoveText = 0,
        /// <summary>
        /// GlyphRun objects are used to represent text elements.
        /// </summary>
        GlyphRun = 1,
        /// <summary>
        /// PathGeometry objects are used to represent text elements.
        /// </summary>
        PathGeometry = 2
    }
}
