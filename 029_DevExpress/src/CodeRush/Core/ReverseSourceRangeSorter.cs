namespace DevExpress.CodeRush.Core {
    using DevExpress.CodeRush.StructuralParser;

    /// <summary>
    /// Orders source ranges from the end of the document to its start (by top, then bottom), so
    /// that edits made in that order leave the ranges still waiting valid.
    /// </summary>
    public partial class ReverseSourceRangeSorter : System.Collections.IComparer {
        public int Compare(object x, object y) {
            SourceRange range1 = (SourceRange)x;
            SourceRange range2 = (SourceRange)y;
            if (range1.Top > range2.Top)
                return -1;
            if (range1.Top < range2.Top)
                return 1;
            if (range1.Bottom > range2.Bottom)
                return -1;
            if (range1.Bottom < range2.Bottom)
                return 1;
            return 0;
        }
    }
}
