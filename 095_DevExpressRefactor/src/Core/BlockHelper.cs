using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
    /// <summary>Ranges of the bodies of block statements.</summary>
    public static class BlockHelper {
        /// <summary>
        /// The range of the code in the statement's body: from its first node to the end of its
        /// last one, without the delimiters and the space around; the body between the
        /// delimiters when it holds no node.
        /// </summary>
        public static SourceRange GetCodeBlockRange(ParentingStatement statement) {
            if (statement == null)
                return SourceRange.Empty;
            if (statement.NodeCount == 0)
                return statement.BlockCodeRange;
            LanguageElement first = statement.Nodes[0] as LanguageElement;
            LanguageElement last = statement.Nodes[statement.NodeCount - 1] as LanguageElement;
            if (first == null || last == null)
                return statement.BlockCodeRange;
            return new SourceRange(first.Range.Start, last.Range.End);
        }
    }
}
