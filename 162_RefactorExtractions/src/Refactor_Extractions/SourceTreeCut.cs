using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Extractions
{
    /// <summary>
    /// Encapsulates a cut from the <see cref="DevExpress.CodeRush.StructuralParser.SourceTree"/>
    /// </summary>
    public struct SourceTreeCut
    {
        /// <summary>
        /// Initializes the cut with the specified values.
        /// </summary>
        public SourceTreeCut(LanguageElement target, string targetCode, SourceRange selectionRange, string selectionCode)
        {
            Target = target;
            TargetCode = targetCode;
            SelectionRange = selectionRange;
            SelectionCode = selectionCode;
        }

        /// <summary>
        /// Holds the code of the element where the cut will be pasted later.
        /// </summary>
        public readonly string TargetCode;

        /// <summary>
        /// Returns the range of the selection rather than the target.
        /// After performing a cut, it will have the same effect as a deleting the selection (but without leaving any extra whitespace).
        /// </summary>
        public readonly SourceRange SelectionRange;

        /// <summary>
        /// Holds the code of the selection.
        /// </summary>
        public readonly string SelectionCode;

        /// <summary>
        /// Returns the element where the cut will be pasted later (containing the cursor position).
        /// </summary>
        public readonly LanguageElement Target;
    }
}
