/*
 * Connects HTML documents to the structural parser framework by overriding LanguageParserBase.
 * Parsing, project loading, tokenizing, token categories and code generation are handed to
 * HtmlParser, HtmlProjectLoader, HtmlTokensHelper and HtmlXmlCodeGen. Every type-, keyword- and
 * member-related override returns an empty string, false or null, or does nothing, so type and
 * interface features yield no result for this language.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.CodeRush.StructuralParser.Xml;

namespace BradaLor
{
    public class HtmlLanguageExtension : LanguageParserBase
    {
        /// <summary>
        /// The name lookups here return an empty string, not null, while the expression, builder
        /// and token members further down return null, so callers meet both kinds of empty result.
        /// </summary>
        public override string GetSimpleTypeName(string fullName)
        {
            return string.Empty;
        }

        public override string GetFullTypeName(string simpleName)
        {
            return string.Empty;
        }

        public override bool CheckKeyword(string keyword)
        {
            return false;
        }

        public override bool CheckNumber(string number)
        {
            return false;
        }

        public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
        {
        }

        public override string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor)
        {
            return string.Empty;
        }

        public override TypeReferenceExpression GetObjectTypeReferenceExpression()
        {
            return null;
        }

        public override bool IsStandardType(string typeName)
        {
            return false;
        }

        public override string GetContinueStatement()
        {
            return string.Empty;
        }

        public override bool IsProjectSupported(EnvDTE.Project project)
        {
            return false;
        }

        public override ElementBuilder GetElementBuilder()
        {
            return null;
        }

        public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
        {
        }

        public override Expression GetNullReferenceExpression()
        {
            return null;
        }

        protected override Expression GetQualifiedElementReferernce(string qualifier, string reference)
        {
            return null;
        }

        public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
        {
            return null;
        }

        public override string MemberAccessOperator
        {
            get { return null; }
        }

        public override LanguageTokensBase Tokens
        {
            get { return null; }
        }

        /// <summary>
        /// Each call builds a new HtmlParser with its default constructor; XmlLanguageExtension
        /// overrides this to pass true instead.
        /// </summary>
        protected override ParserBase CreateParser()
        {
            return new HtmlParser();
        }

        public override ProjectLoaderBase CreateProjectLoader()
        {
            return new HtmlProjectLoader();
        }

        /// <summary>
        /// Tokenizing uses HtmlTokensHelper's default language kind; the XML subclass passes
        /// LanguageKind.XML to the same helper.
        /// </summary>
        public override TokenCollection GetTokenCollection(string text)
        {
            return HtmlTokensHelper.GetTokens(text);
        }

        public override CodeGen GetCodeGenerator()
        {
            return new HtmlXmlCodeGen();
        }

        public override string GetTokenCategory(Token token)
        {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
    }
}
