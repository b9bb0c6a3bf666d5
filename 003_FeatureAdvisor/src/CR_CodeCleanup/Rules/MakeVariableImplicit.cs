/*
 * Rewrites an explicitly typed initialized variable as an implicitly typed one, but only where the
 * "Make Implicit" content provider reports it is available for that element. Execute builds a new
 * ImplicitVariable with the original name and a copy of the original formatting tokens, and
 * returns it in place of the input. The expression is adjusted for the dropped type when the
 * helper can do so.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Core;

namespace CR_CodeCleanup.Rules
{
    /// <summary>
    /// Makes a variable implicit.
    /// </summary>
    class MakeVariableImplicit : CodeCleanupRuleBase
    {
        #region Private Fields
        private const string STR_ContentProviderName = "Make Implicit";
        #endregion
        public override bool Supports(LanguageElement element)
        {
            if (element.ElementType != LanguageElementType.InitializedVariable)
                return false;
            return CodeRush.Content.IsAvailable(STR_ContentProviderName, element);
        }
        public override LanguageElement Execute(LanguageElement element)
        {
            InitializedVariable initVariable = element as InitializedVariable;
            if (initVariable == null || initVariable.IsRemoved)
                return element;
            // When the helper returns null, a clone of the original expression is used instead, so
            // the new variable always has an initializer.
            Expression newExpression = SourceModelUtils.MakeImplicitGetCorrectExpression(initVariable.Expression, initVariable.MemberTypeReference);
            if (newExpression == null)
                newExpression = initVariable.Expression.Clone() as Expression;
            ImplicitVariable implVar = new ImplicitVariable(initVariable.Name, newExpression);
            implVar.Tokens = initVariable.Tokens.Clone(ElementCloneOptions.Default);
            FormattingElements fmtSpaces = null;
            // Whitespace recorded at the type reference's first identifier is reused at the
            // assignment token; when there is none, a single space is used.
            if (initVariable.MemberTypeReference != null && initVariable.MemberTypeReference.Tokens != null)
                fmtSpaces = initVariable.MemberTypeReference.Tokens.Get(FormattingTokenType.Ident, 0);
            if (fmtSpaces == null || fmtSpaces.Count == 0)
            {
                fmtSpaces = new FormattingElements();
                fmtSpaces.AddWhiteSpace();
            }
            implVar.Tokens.AddElements(FormattingTokenType.Assign, fmtSpaces);
            return implVar;
        }
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.LeavesOnly; }
        }
        public override string Name
        {
            get { return "Make variable Implicit"; }
        }
    }
}
