/*
 * Makes JavaScript a language that the CodeRush host can work with, by configuring a
 * LanguageExtension component and answering the events it raises. The constructor runs
 * InitializeComponent, which sets the language's traits (case sensitive, .js files, // comments, ;
 * terminator) and subscribes the handlers below. Most handlers forward to one shared
 * JavaScriptLanguageExtension instance, created on first use through the LanguageExtension
 * property. Keyword, number, token and token-category queries go to the static
 * JavaScriptTokensHelper instead. Results go back to the host through ref parameters, filled-in
 * argument objects or return values.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser.JavaScript;

namespace DX_JavaScriptLanguage
{
    public class JavaScriptPlugin : StandardPlugIn
    {
        /// <summary>
        /// Holds the language settings and raises the events handled below; it is created with the
        /// components container passed to its constructor.
        /// </summary>
        private LanguageExtension leJavaScript;
        private IContainer components;
        /// <summary>
        /// Backing field for LanguageExtension; it stays null until the first handler asks for the
        /// instance.
        /// </summary>
        private JavaScriptLanguageExtension _LanguageExtension;

        public JavaScriptPlugin()
        {
            // The settings and event subscriptions exist only after this runs, so it has to come
            // first.
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region DevExpress Generated Code
        /// <summary>
        /// The BeginInit and EndInit calls of ISupportInitialize bracket the whole batch, so the
        /// component and the plugin finish initializing only after every property and handler is in
        /// place.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.leJavaScript = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.leJavaScript)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.leJavaScript.BaseInstanceKeyword = null;
            this.leJavaScript.CheckBaseMemberVirtualModifier = true;
            this.leJavaScript.ClassInstanceKeyword = null;
            this.leJavaScript.DeclaresTypeBeforeName = true;
            this.leJavaScript.Description = "";
            this.leJavaScript.DotNetLanguageType = DevExpress.CodeRush.StructuralParser.DotNetLanguageType.JavaScript;
            this.leJavaScript.ExtensionName = "JavaScript Language Extension";
            this.leJavaScript.HasSerialMembersOrder = false;
            this.leJavaScript.IsCaseSensitive = true;
            this.leJavaScript.LanguageID = "JavaScript";
            this.leJavaScript.LineContinuationCharacter = null;
            this.leJavaScript.MemberAccessOperator = ".";
            this.leJavaScript.PointerAccessOperator = ".";
            this.leJavaScript.RegionKeywords.End = "";
            this.leJavaScript.RegionKeywords.Start = "";
            this.leJavaScript.Register = true;
            this.leJavaScript.SingleLineCommentBegin = "//";
            this.leJavaScript.StatementTerminator = ";";
            this.leJavaScript.SupportedFileExtensions = ".js";
            this.leJavaScript.SupportsCLRSettings = false;
            this.leJavaScript.SupportsConstantDeclarations = false;
            this.leJavaScript.SupportsDecoupledForeachDeclaration = false;
            this.leJavaScript.SupportsFileBuildAction = false;
            this.leJavaScript.SupportsImplicitPointers = false;
            this.leJavaScript.SupportsIncrementalParsing = true;
            this.leJavaScript.SupportsMacroses = false;
            this.leJavaScript.SupportsMultiLineComments = true;
            this.leJavaScript.SupportsNestedLanguages = false;
            this.leJavaScript.SupportsNestedNamespaceSearch = true;
            this.leJavaScript.SupportsObjectCreationFromMethod = true;
            this.leJavaScript.SupportsOutParameters = false;
            this.leJavaScript.SupportsParenslessCalls = false;
            this.leJavaScript.SupportsPrototypesAndImplementations = false;
            this.leJavaScript.SupportsRootMembers = false;
            this.leJavaScript.SupportsRootNamespace = false;
            this.leJavaScript.SupportsTypes = false;
            this.leJavaScript.SupportsWithStatement = true;
            this.leJavaScript.TypeAccessOperator = ".";
            this.leJavaScript.VariableModifier = "";
            this.leJavaScript.XMLDocCommentBegin = "///";
            this.leJavaScript.XMLMultilineDocCommentBegin = "/**";
            this.leJavaScript.XMLMultilineDocCommentEnd = "*/";
            this.leJavaScript.GetLanguageElementCollapsibleRange += new DevExpress.CodeRush.Core.GetLanguageElementCollapsibleRangeEventHandler(this.leJavaScript_GetLanguageElementCollapsibleRange);
            this.leJavaScript.GetVariableRemoveRanges += new DevExpress.CodeRush.Core.GetVariableRemoveRangesEventHandler(this.leJavaScript_GetVariableRemoveRanges);
            this.leJavaScript.GetCaretLocation += new DevExpress.CodeRush.Core.GetCaretLocationEventHandler(this.leJavaScript_GetCaretLocation);
            this.leJavaScript.CheckNumber += new DevExpress.CodeRush.Core.CheckNumberEventHandler(this.leJavaScript_CheckNumber);
            this.leJavaScript.GetLanguageElementCodeGenerator += new DevExpress.CodeRush.Core.GetLanguageElementCodeGeneratorEventHandler(this.leJavaScript_GetLanguageElementCodeGenerator);
            this.leJavaScript.GetContinueStatement += new DevExpress.CodeRush.Core.GetContinueStatementEventHandler(this.leJavaScript_GetContinueStatement);
            this.leJavaScript.GetExpressionCodeGenerator += new DevExpress.CodeRush.Core.GetExpressionCodeGeneratorEventHandler(this.leJavaScript_GetExpressionCodeGenerator);
            this.leJavaScript.GetIdentifierFromKeyword += new DevExpress.CodeRush.Core.GetIdentifierFromKeywordEventHandler(this.leJavaScript_GetIdentifierFromKeyword);
            this.leJavaScript.GetBlockNecessityInformation += new DevExpress.CodeRush.Core.GetBlockNecessityInformationEventHandler(this.leJavaScript_GetBlockNecessityInformation);
            this.leJavaScript.CheckKeyword += new DevExpress.CodeRush.Core.CheckKeywordEventHandler(this.leJavaScript_CheckKeyword);
            this.leJavaScript.GetTokenCategory += new DevExpress.CodeRush.Core.GetTokenCategoryEventHandler(this.leJavaScript_GetTokenCategory);
            this.leJavaScript.GetXmlCodeGenerator += new DevExpress.CodeRush.Core.GetXmlCodeGeneratorEventHandler(this.leJavaScript_GetXmlCodeGenerator);
            this.leJavaScript.GetEscapedString += new DevExpress.CodeRush.Core.EscapedStringEventHandler(this.leJavaScript_GetEscapedString);
            this.leJavaScript.GetParser += new DevExpress.CodeRush.Core.GetParserEventHandler(this.languageExtension_GetParser);
            this.leJavaScript.GetCodeBlockStart += new DevExpress.CodeRush.Core.GetCodeBlockStartEventHandler(this.leJavaScript_GetCodeBlockStart);
            this.leJavaScript.GetCodeGenerator += new DevExpress.CodeRush.Core.GetCodeGeneratorEventHandler(this.languageExtension_GetCodeGenerator);
            this.leJavaScript.GetLanguageElementIsCollapsible += new DevExpress.CodeRush.Core.GetLanguageElementIsCollapsibleEventHandler(this.leJavaScript_GetLanguageElementIsCollapsible);
            this.leJavaScript.GetTokens += new DevExpress.CodeRush.Core.GetTokensEventHandler(this.leJavaScript_GetTokens);
            this.leJavaScript.ProvideLinkClient += new DevExpress.CodeRush.Core.ProvideLinkClientEventHandler(this.leJavaScript_ProvideLinkClient);
            this.leJavaScript.ProvideTypeLinkClient += new DevExpress.CodeRush.Core.ProvideTypeLinkClientEventHandler(this.leJavaScript_ProvideTypeLinkClient);
            this.leJavaScript.GetNullCheckExpression += new DevExpress.CodeRush.Core.GetNullCheckExpressionHandler(this.leJavaScript_GetNullCheckExpression);
            this.leJavaScript.GetElementBuilder += new DevExpress.CodeRush.Core.GetElementBuilderEventHandler(this.leJavaScript_GetElementBuilder);
            this.leJavaScript.GetVisibility += new DevExpress.CodeRush.Core.GetVisibilityEventHandler(this.leJavaScript_GetVisibility);
            this.leJavaScript.GetNullReferenceExpression += new DevExpress.CodeRush.Core.GetNullReferenceExpressionEventHandler(this.leJavaScript_GetNullReferenceExpression);
            ((System.ComponentModel.ISupportInitialize)(this.leJavaScript)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        /// <summary>
        /// The host passes a parser slot by ref, and the handler fills it from the shared extension
        /// instance.
        /// </summary>
        private void languageExtension_GetParser(ref ParserBase parser)
        {
            parser = LanguageExtension.GetParser();
        }
        private void languageExtension_GetCodeGenerator(ref CodeGen generator)
        {
            generator = LanguageExtension.GetCodeGenerator();
        }
        private void leJavaScript_GetElementBuilder(ref ElementBuilder builder)
        {
            builder = LanguageExtension.GetElementBuilder();
        }
        private void leJavaScript_GetExpressionCodeGenerator(ref ExpressionCodeGenBase generator)
        {
            generator = LanguageExtension.GetExpressionCodeGen();
        }
        private void leJavaScript_GetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator)
        {
            generator = LanguageExtension.GetLanguageElementCodeGenerator(element);
        }
        /// <summary>
        /// Both ref values pass straight through, so the extension sets the visibility keyword and
        /// whether JavaScript supports that visibility at all.
        /// </summary>
        private void leJavaScript_GetVisibility(MemberVisibility visibility, ref string name, ref bool supported)
        {
            LanguageExtension.GetVisibility(visibility, ref name, ref supported);
        }
        private string leJavaScript_GetContinueStatement()
        {
            return LanguageExtension.GetContinueStatement();
        }
        private void leJavaScript_CheckExtensionMethod(IMethodElement method, ref bool isExtension)
        {
            isExtension = LanguageExtension.IsExtensionMethod(method);
        }
        /// <summary>
        /// Keyword and number checks use the static token helper and never touch the shared
        /// extension instance.
        /// </summary>
        private void leJavaScript_CheckKeyword(string keyword, ref bool result)
        {
            result = JavaScriptTokensHelper.IsKeyword(keyword);
        }
        private void leJavaScript_CheckNumber(string number, ref bool result)
        {
            result = JavaScriptTokensHelper.IsNumber(number);
        }
        /// <summary>
        /// Nothing is returned here; the extension writes its findings into ea.
        /// </summary>
        private void leJavaScript_GetBlockNecessityInformation(LanguageElement statement, BlockInformationArgs ea)
        {
            LanguageExtension.CheckBlockNecessity(statement, ea);
        }
        private CaretLocation leJavaScript_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
        {
            return LanguageExtension.GetCaretLocation(leftText, rightText, activeElement);
        }
        private void leJavaScript_GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
        {
            start = LanguageExtension.GetCodeBlockStart(element);
        }
        /// <summary>
        /// The isVerbatim flag is passed through unchanged, so the extension decides how verbatim
        /// text is escaped.
        /// </summary>
        private void leJavaScript_GetEscapedString(string value, bool isVerbatim, ref string escapedValue)
        {
            escapedValue = LanguageExtension.GetEscapedString(value, isVerbatim);
        }
        private void leJavaScript_GetIdentifierFromKeyword(ref string keyword)
        {
            keyword = LanguageExtension.GetIdentifierFromKeyword(keyword);
        }
        private SourceRange leJavaScript_GetLanguageElementCollapsibleRange(LanguageElement element)
        {
            return LanguageExtension.GetCollapsibleRange(element);
        }
        private bool leJavaScript_GetLanguageElementIsCollapsible(LanguageElement element)
        {
            return LanguageExtension.IsCollapsible(element);
        }
        private void leJavaScript_GetNullReferenceExpression(ref Expression expr)
        {
            expr = LanguageExtension.GetNullReferenceExpression();
        }
        private string leJavaScript_GetTokenCategory(Token token)
        {
            return JavaScriptTokensHelper.GetTokenCategory(token);
        }
        private TokenCollection leJavaScript_GetTokens(string text)
        {
            return JavaScriptTokensHelper.GetTokens(text);
        }
        /// <summary>
        /// The caller's ranges list is filled in place rather than returned.
        /// </summary>
        private void leJavaScript_GetVariableRemoveRanges(Variable variable, System.Collections.ArrayList ranges)
        {
            LanguageExtension.GetVariableRemoveRanges(variable, ranges);
        }
        private ITypeLinkClient leJavaScript_ProvideTypeLinkClient()
        {
            return LanguageExtension.GetTypeLinkClient();
        }
        private ILinkClient leJavaScript_ProvideLinkClient()
        {
            return LanguageExtension.GetLinkClient();
        }
        private void leJavaScript_GetXmlCodeGenerator(ref XmlCodeGenBase generator)
        {
            generator = LanguageExtension.GetXmlCodeGen();
        }
        /// <summary>
        /// Lazy creation: the first handler call builds the instance, and every later call reuses
        /// it, so state kept inside the extension is shared by all handlers.
        /// </summary>
        public JavaScriptLanguageExtension LanguageExtension
        {
            get
            {
                if (_LanguageExtension == null)
                    _LanguageExtension = new JavaScriptLanguageExtension();
                return _LanguageExtension;
            }
        }
        private Expression leJavaScript_GetNullCheckExpression(string valueName)
        {
            return null;
        }

    }
}
