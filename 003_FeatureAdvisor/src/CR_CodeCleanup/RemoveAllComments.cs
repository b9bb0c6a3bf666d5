/*
 * Strips comments from the source tree. When Execute reaches the source file element, every
 * comment in the file is detached from its target code element and from its parent, and the file's
 * comment list is emptied. For every visited element, comment tokens are also removed from both
 * its Tokens and its NewTokens. Supports accepts any non-null element, so each element of the
 * postorder walk goes through this cleaning.
 */
using System.Collections.Generic;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveAllComments : CodeCleanupRuleBase
    {
        /// <summary>
        /// Each comment is unlinked three ways: taken out of its target's Comments list, removed
        /// from its parent node, and left with null parent and target references. The collection
        /// itself is cleared only after the loop, so the count read beforehand stays valid
        /// throughout.
        /// </summary>
        void RemoveAllCommentsFromSourceFile(StructuralParser.SourceFile file)
        {
            StructuralParser.CommentCollection allComments = file.AllComments;
            int count = allComments.Count;
            for (int i = 0; i < count; i++)
            {
                StructuralParser.Comment comment = allComments[i];
                StructuralParser.CodeElement codeElement = comment.TargetNode as StructuralParser.CodeElement;
                if (codeElement != null)
                    codeElement.Comments.Remove(comment);
                comment.RemoveFromParent();
                comment.SetParent(null);
                comment.SetTarget(null);
            }
            allComments.Clear();
        }

        #region Overrides
        /// <summary>
        /// Postorder cleans an element's children before the element itself.
        /// </summary>
        public override StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get { return StructuralParser.SourceTreeEnumerationMode.Postorder; }
        }

        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            if (element.ElementType == StructuralParser.LanguageElementType.SourceFile)
            {
                StructuralParser.SourceFile file = element as StructuralParser.SourceFile;
                if (file != null)
                    RemoveAllCommentsFromSourceFile(file);
            }

            // Comments stand both in the formatting the element keeps and among the tokens its last code generation wrote, so both
            // lists are cleaned.
            StructuralParser.LanguageElementTokens elementTokens = element.Tokens;
            if (elementTokens != null)
                elementTokens.RemoveAll(typeof (StructuralParser.Comment));

            StructuralParser.CodeStyle.Formatting.CodeGenTokens tokensList = element.NewTokens;
            if (tokensList != null)
                tokensList.RemoveAll(t => t.Element is StructuralParser.Comment);
            return element;
        }

        public override bool Supports(StructuralParser.LanguageElement element)
        {
            return element != null;
        }

        public override string Name
        {
            get { return "Remove all comments, excluding XML comments"; }
        }

        /// <summary>
        /// Returns the base value unchanged.
        /// </summary>
        public override DevExpress.CodeRush.StructuralParser.ParserLanguageID SupportedLanguage
        {
            get
            {
                return base.SupportedLanguage;
            }
        }
        #endregion
    }
}
