namespace CR_DebuggerVisualizer
{
    #region Using Directives

    using System.Collections.Generic;
    using DevExpress.CodeRush.StructuralParser;

    #endregion Using Directives

    /// <summary>
    /// Orders nodes by nesting level, then start line, then start offset within the line. Nulls
    /// sort first.
    /// </summary>
    internal class ExpressionTreeNodeComparer : IComparer<ExpressionTreeNode>
    {
        public int Compare(ExpressionTreeNode x, ExpressionTreeNode y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            int result = Comparer<int>.Default.Compare(x.NestingLevel, y.NestingLevel);
            if (result == 0)
                result = Comparer<int>.Default.Compare(x.Range.Start.Line, y.Range.Start.Line);
            if (result == 0)
                result = Comparer<int>.Default.Compare(x.Range.Start.Offset, y.Range.Start.Offset);
            return result;
        }
    }
}
