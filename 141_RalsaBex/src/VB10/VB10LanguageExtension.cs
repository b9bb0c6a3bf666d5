using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Common;
using EnvDTE;

namespace RalsaBex.VB10
{
    /// <summary>
    /// Visual Basic language support using the 2010 parser and tokens while keeping the 2008-era
    /// code generator.
    /// </summary>
    public class VB10LanguageExtension : RalsaBex.VB90.VB90LanguageExtension
    {
        protected override ParserBase CreateParser()
        {
            // The version stored by the base class is not used here; this parser is always the
            // 2010 one.
            return new DevExpress.CodeRush.StructuralParser.VB.VB10Parser();
        }
        public override DevExpress.CodeRush.StructuralParser.CodeGen GetCodeGenerator()
        {
            return new DevExpress.CodeRush.StructuralParser.VB.VB90CodeGen();
        }
		
		/// <summary>
		/// Returns a string identifying the category for the specified token.
		/// Use this to override a token's default category (right-click token to view).
		/// Expected input: the token the category is required for.
		/// Expected output: a string from the list of valid categories, or null if default
		/// behavior is required.
		/// </summary>
        public override string GetTokenCategory(Token token)
        {
            return VBTokensHelper.GetTokenCategory(token, ParserVersion.VisualStudio2010);
        }

        public override LanguageTokensBase Tokens
        {
            get { return VB10Tokens.Instance; }
        }
        
        /// <summary>
        /// Tells callers that arrays in this language version should be populated with their
        /// initial values.
        /// </summary>
        public override bool NeedPopulateArrayWithInitialValues()
        {
            return true;
        }
    }
}
