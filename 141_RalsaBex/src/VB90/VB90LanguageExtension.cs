using DevExpress.CodeRush.StructuralParser.VB;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;

namespace RalsaBex.VB90
{
	/// <summary>
	/// Visual Basic language support whose parser version can be chosen, defaulting to Visual
	/// Studio 2008.
	/// </summary>
	public class VB90LanguageExtension : VB80LanguageExtension
	{
		private ParserVersion _VsVersion;

		public VB90LanguageExtension()
		{
			_VsVersion = ParserVersion.VisualStudio2008;
		}

		public VB90LanguageExtension(ParserVersion vsVersion)
		{
			_VsVersion = vsVersion;
		}

		/// <summary>
		/// Each call builds a fresh parser carrying the version chosen at construction.
		/// </summary>
		private ParserBase CreateParserCore(ParserVersion vsVersion)
		{
			VB90Parser p = new VB90Parser();
			p.VsVersion = vsVersion;
			return p;
		}

		protected override ParserBase CreateParser()
		{
			return CreateParserCore(_VsVersion);
		}

        public override CodeGen GetCodeGenerator()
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
			// Token categories use the rules of the parser version passed to the constructor.
			return VBTokensHelper.GetTokenCategory(token, _VsVersion);
		}

		/// <summary>
		/// Language-specific Alternate statement to Continue a loop
		/// </summary>
		/// <returns>The alternate continue statement.</returns>
		public override string GetContinueStatement()
		{
			return "Continue";
		}

		public override LanguageTokensBase Tokens
		{
			get { return VB90Tokens.Instance; }
		}
	}
}
