/*
 * Registers seven language extensions with the host editor's parsing framework (ASP.NET markup,
 * plain HTML, CSS, XML, XAML, and C# and VB Razor) and answers each extension's callbacks.
 * InitializeComponent creates the extensions, sets their syntax flags and file extensions, and
 * subscribes handlers, many of which are shared between extensions. Through those handlers the
 * host gets parsers, tokenizers, comment delimiters, folding ranges and, for markup that holds
 * code, the language active at the caret. GetLangaugeID finds that language by walking the
 * element's parent chain for scripts, code embeddings, nested markup/code blocks and code-bearing
 * attributes.
 */
namespace BradaLor {
    using System;
    using System.ComponentModel;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.StructuralParser.Xml;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser.Html;
    using static DevExpress.CodeRush.VSCore.Manager;

    /// <summary>
    /// Holds no state beyond the extension fields. All wiring happens in the constructor, and the
    /// lifecycle overrides only defer to the base class.
    /// </summary>
    public class HtmlLanguagePlugin : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// InitializeComponent is the only place the extension fields are created, so every handler
        /// below depends on this call having run.
        /// </summary>
        public HtmlLanguagePlugin() {
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Every extension sets Register to true and exposes a distinct LanguageID: HTML, CSS, XML,
        /// XAML, HTML/XML, CSHTML and VBHTML.
        /// </summary>
        private DevExpress.CodeRush.Extensions.LanguageExtension leAspHtml;
        private DevExpress.CodeRush.Extensions.LanguageExtension leCSS;
        private DevExpress.CodeRush.Extensions.LanguageExtension lngExtPureXml;
        private DevExpress.CodeRush.Extensions.LanguageExtension lngExtXAML;
        private DevExpress.CodeRush.Extensions.LanguageExtension lePureHtml;
        private DevExpress.CodeRush.Extensions.LanguageExtension leCsRazor;
        private DevExpress.CodeRush.Extensions.LanguageExtension leVbRazor;
        /// <summary>
        /// Owns the extensions, because each one is constructed with this container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Each extension and the plug-in itself gets BeginInit before its properties are set and
        /// EndInit afterwards, in the same order, so the settings apply as one batch. Handlers are
        /// shared: XML and XAML use the XAML parser and tokenizer; both Razor extensions reuse the
        /// ASP.NET code generator, element builder, token category, language-change and
        /// active-language handlers; and C# Razor takes the VB Razor comment handler. Only ASP.NET
        /// markup gets the project check, and only ASP.NET markup and VB Razor get the
        /// caret-location handler.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.leAspHtml = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.leCSS = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.lngExtPureXml = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.lngExtXAML = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.lePureHtml = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.leCsRazor = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.leVbRazor = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.leAspHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCSS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtPureXml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXAML)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lePureHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCsRazor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leVbRazor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // leAspHtml
            // 
            this.leAspHtml.BaseInstanceKeyword = null;
            this.leAspHtml.CheckBaseMemberVirtualModifier = true;
            this.leAspHtml.ClassInstanceKeyword = null;
            this.leAspHtml.DeclaresTypeBeforeName = true;
            this.leAspHtml.Description = "Asp.NET Html language plugin";
            this.leAspHtml.DotNetLanguageType = DotNetLanguageType.Html;
            this.leAspHtml.ExtensionName = "HtmlLanguage";
            this.leAspHtml.HasSerialMembersOrder = false;
            this.leAspHtml.IsCaseSensitive = false;
            this.leAspHtml.LanguageID = "HTML";
            this.leAspHtml.LineContinuationCharacter = null;
            this.leAspHtml.MemberAccessOperator = ".";
            this.leAspHtml.PointerAccessOperator = null;
            this.leAspHtml.RegionKeywords.End = "";
            this.leAspHtml.RegionKeywords.Start = "";
            this.leAspHtml.Register = true;
            this.leAspHtml.SingleLineCommentBegin = null;
            this.leAspHtml.StatementTerminator = null;
            this.leAspHtml.SupportedFileExtensions = ".aspx;.ascx;.skin;.master;.asmx;.ashx;.asax;";
            this.leAspHtml.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.leAspHtml.SupportsCLRSettings = false;
            this.leAspHtml.SupportsConstantDeclarations = false;
            this.leAspHtml.SupportsDecoupledForeachDeclaration = false;
            this.leAspHtml.SupportsFileBuildAction = false;
            this.leAspHtml.SupportsImplicitImplementationRename = true;
            this.leAspHtml.SupportsImplicitPointers = false;
            this.leAspHtml.SupportsIncrementalParsing = true;
            this.leAspHtml.SupportsMacroses = false;
            this.leAspHtml.SupportsMultiLineComments = false;
            this.leAspHtml.SupportsNestedLanguages = true;
            this.leAspHtml.SupportsNestedNamespaceSearch = true;
            this.leAspHtml.SupportsObjectCreationFromMethod = false;
            this.leAspHtml.SupportsOutParameters = false;
            this.leAspHtml.SupportsParenslessCalls = false;
            this.leAspHtml.SupportsPrototypesAndImplementations = false;
            this.leAspHtml.SupportsPrototypesAndImplementions = false;
            this.leAspHtml.SupportsRootMembers = false;
            this.leAspHtml.SupportsRootNamespace = false;
            this.leAspHtml.SupportsTypes = false;
            this.leAspHtml.SupportsWithStatement = false;
            this.leAspHtml.TypeAccessOperator = ".";
            this.leAspHtml.VariableModifier = "";
            this.leAspHtml.XMLDocCommentBegin = null;
            this.leAspHtml.XMLMultilineDocCommentBegin = null;
            this.leAspHtml.XMLMultilineDocCommentEnd = null;
            this.leAspHtml.CheckProject += new CheckProjectEventHandler(this.leAspHtml_CheckProject);
            this.leAspHtml.FormatUsingDirective += new FormatUsingDirectiveEventHandler(this.leAspHtml_FormatUsingDirective);
            this.leAspHtml.GetParser += new GetParserEventHandler(this.leHtml_GetParser);
            this.leAspHtml.GetCaretLocation += new GetCaretLocationEventHandler(this.leAspHtml_GetCaretLocation);
            this.leAspHtml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.leAspHtml.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            this.leAspHtml.GetLanguageElementIsCollapsible += new GetLanguageElementIsCollapsibleEventHandler(this.leAspHtml_GetLanguageElementIsCollapsible);
            this.leAspHtml.GetLanguageElementCollapsibleRange += new GetLanguageElementCollapsibleRangeEventHandler(this.leAspHtml_GetLanguageElementCollapsibleRange);
            this.leAspHtml.GetTokens += new GetTokensEventHandler(this.leAspHtml_GetTokens);
            this.leAspHtml.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.leAspHtml.GetProjectLoader += new GetProjectLoaderEventHandler(this.leAspHtml_GetProjectLoader);
            this.leAspHtml.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.leAspHtml.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.leAspHtml.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.leAspHtml_GetMultilineCommentBeginEnd);
            // 
            // leCSS
            // 
            this.leCSS.BaseInstanceKeyword = null;
            this.leCSS.CheckBaseMemberVirtualModifier = true;
            this.leCSS.ClassInstanceKeyword = null;
            this.leCSS.DeclaresTypeBeforeName = true;
            this.leCSS.Description = "CSS language extension";
            this.leCSS.DisplayName = "CSS language";
            this.leCSS.DotNetLanguageType = DotNetLanguageType.Html;
            this.leCSS.ExtensionName = ".css;";
            this.leCSS.HasSerialMembersOrder = false;
            this.leCSS.IsCaseSensitive = false;
            this.leCSS.LanguageID = "CSS";
            this.leCSS.LineContinuationCharacter = null;
            this.leCSS.MemberAccessOperator = null;
            this.leCSS.PointerAccessOperator = null;
            this.leCSS.RegionKeywords.End = "";
            this.leCSS.RegionKeywords.Start = "";
            this.leCSS.Register = true;
            this.leCSS.SingleLineCommentBegin = null;
            this.leCSS.StatementTerminator = null;
            this.leCSS.SupportedFileExtensions = ".css";
            this.leCSS.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.leCSS.SupportsCLRSettings = false;
            this.leCSS.SupportsConstantDeclarations = false;
            this.leCSS.SupportsDecoupledForeachDeclaration = false;
            this.leCSS.SupportsFileBuildAction = false;
            this.leCSS.SupportsImplicitImplementationRename = true;
            this.leCSS.SupportsImplicitPointers = false;
            this.leCSS.SupportsIncrementalParsing = false;
            this.leCSS.SupportsMacroses = false;
            this.leCSS.SupportsMultiLineComments = false;
            this.leCSS.SupportsNestedLanguages = false;
            this.leCSS.SupportsNestedNamespaceSearch = true;
            this.leCSS.SupportsObjectCreationFromMethod = false;
            this.leCSS.SupportsOutParameters = false;
            this.leCSS.SupportsParenslessCalls = false;
            this.leCSS.SupportsPrototypesAndImplementations = false;
            this.leCSS.SupportsPrototypesAndImplementions = false;
            this.leCSS.SupportsRootMembers = false;
            this.leCSS.SupportsRootNamespace = false;
            this.leCSS.SupportsTypes = true;
            this.leCSS.SupportsWithStatement = false;
            this.leCSS.TypeAccessOperator = null;
            this.leCSS.VariableModifier = "";
            this.leCSS.XMLDocCommentBegin = null;
            this.leCSS.XMLMultilineDocCommentBegin = null;
            this.leCSS.XMLMultilineDocCommentEnd = null;
            this.leCSS.GetParser += new GetParserEventHandler(this.leCSS_GetParser);
            this.leCSS.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leCSS_GetCodeGenerator);
            this.leCSS.GetElementBuilder += new GetElementBuilderEventHandler(this.leCSS_GetElementBuilder);
            this.leCSS.GetTokens += new GetTokensEventHandler(this.leCSS_GetTokens);
            this.leCSS.GetTokenCategory += new GetTokenCategoryEventHandler(this.leCSS_GetTokenCategory);
            this.leCSS.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.leCSS_GetMultilineCommentBeginEnd);
            // 
            // lngExtPureXml
            // 
            this.lngExtPureXml.BaseInstanceKeyword = null;
            this.lngExtPureXml.CheckBaseMemberVirtualModifier = true;
            this.lngExtPureXml.ClassInstanceKeyword = null;
            this.lngExtPureXml.DeclaresTypeBeforeName = true;
            this.lngExtPureXml.Description = "";
            this.lngExtPureXml.DisplayName = "XmlExtension";
            this.lngExtPureXml.DotNetLanguageType = DotNetLanguageType.Html;
            this.lngExtPureXml.ExtensionName = "PureXmlExtension";
            this.lngExtPureXml.HasSerialMembersOrder = false;
            this.lngExtPureXml.IsCaseSensitive = true;
            this.lngExtPureXml.LanguageID = "XML";
            this.lngExtPureXml.LineContinuationCharacter = null;
            this.lngExtPureXml.MemberAccessOperator = null;
            this.lngExtPureXml.PointerAccessOperator = null;
            this.lngExtPureXml.RegionKeywords.End = "";
            this.lngExtPureXml.RegionKeywords.Start = "";
            this.lngExtPureXml.Register = true;
            this.lngExtPureXml.SingleLineCommentBegin = null;
            this.lngExtPureXml.StatementTerminator = null;
            this.lngExtPureXml.SupportedFileExtensions = ".xml;.config;.settings";
            this.lngExtPureXml.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.lngExtPureXml.SupportsCLRSettings = false;
            this.lngExtPureXml.SupportsConstantDeclarations = false;
            this.lngExtPureXml.SupportsDecoupledForeachDeclaration = false;
            this.lngExtPureXml.SupportsFileBuildAction = false;
            this.lngExtPureXml.SupportsImplicitImplementationRename = true;
            this.lngExtPureXml.SupportsImplicitPointers = false;
            this.lngExtPureXml.SupportsIncrementalParsing = false;
            this.lngExtPureXml.SupportsMacroses = false;
            this.lngExtPureXml.SupportsMultiLineComments = false;
            this.lngExtPureXml.SupportsNestedLanguages = true;
            this.lngExtPureXml.SupportsNestedNamespaceSearch = true;
            this.lngExtPureXml.SupportsObjectCreationFromMethod = false;
            this.lngExtPureXml.SupportsOutParameters = false;
            this.lngExtPureXml.SupportsParenslessCalls = false;
            this.lngExtPureXml.SupportsPrototypesAndImplementations = false;
            this.lngExtPureXml.SupportsPrototypesAndImplementions = false;
            this.lngExtPureXml.SupportsRootMembers = false;
            this.lngExtPureXml.SupportsRootNamespace = false;
            this.lngExtPureXml.SupportsTypes = false;
            this.lngExtPureXml.SupportsWithStatement = false;
            this.lngExtPureXml.TypeAccessOperator = null;
            this.lngExtPureXml.VariableModifier = "";
            this.lngExtPureXml.XMLDocCommentBegin = null;
            this.lngExtPureXml.XMLMultilineDocCommentBegin = null;
            this.lngExtPureXml.XMLMultilineDocCommentEnd = null;
            this.lngExtPureXml.GetParser += new GetParserEventHandler(this.lngExtXAML_GetParser);
            this.lngExtPureXml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.lngExtPureXml.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            this.lngExtPureXml.GetTokens += new GetTokensEventHandler(this.lngExtXAML_GetTokens);
            this.lngExtPureXml.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.lngExtPureXml.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.lngExtPureXml_GetMultilineCommentBeginEnd);
            // 
            // lngExtXAML
            // 
            this.lngExtXAML.BaseInstanceKeyword = null;
            this.lngExtXAML.CheckBaseMemberVirtualModifier = true;
            this.lngExtXAML.ClassInstanceKeyword = null;
            this.lngExtXAML.DeclaresTypeBeforeName = false;
            this.lngExtXAML.Description = "";
            this.lngExtXAML.DotNetLanguageType = DotNetLanguageType.Html;
            this.lngExtXAML.ExtensionName = "XAMLExtension";
            this.lngExtXAML.HasSerialMembersOrder = false;
            this.lngExtXAML.IsCaseSensitive = true;
            this.lngExtXAML.LanguageID = "XAML";
            this.lngExtXAML.LineContinuationCharacter = null;
            this.lngExtXAML.MemberAccessOperator = ".";
            this.lngExtXAML.PointerAccessOperator = null;
            this.lngExtXAML.RegionKeywords.End = "";
            this.lngExtXAML.RegionKeywords.Start = "";
            this.lngExtXAML.Register = true;
            this.lngExtXAML.SingleLineCommentBegin = null;
            this.lngExtXAML.StatementTerminator = null;
            this.lngExtXAML.SupportedFileExtensions = ".xaml";
            this.lngExtXAML.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.lngExtXAML.SupportsCLRSettings = false;
            this.lngExtXAML.SupportsConstantDeclarations = false;
            this.lngExtXAML.SupportsDecoupledForeachDeclaration = false;
            this.lngExtXAML.SupportsFileBuildAction = false;
            this.lngExtXAML.SupportsImplicitImplementationRename = true;
            this.lngExtXAML.SupportsImplicitPointers = true;
            this.lngExtXAML.SupportsIncrementalParsing = true;
            this.lngExtXAML.SupportsMacroses = false;
            this.lngExtXAML.SupportsMultiLineComments = false;
            this.lngExtXAML.SupportsNestedLanguages = false;
            this.lngExtXAML.SupportsNestedNamespaceSearch = true;
            this.lngExtXAML.SupportsObjectCreationFromMethod = false;
            this.lngExtXAML.SupportsOutParameters = false;
            this.lngExtXAML.SupportsParenslessCalls = false;
            this.lngExtXAML.SupportsPrototypesAndImplementations = false;
            this.lngExtXAML.SupportsPrototypesAndImplementions = false;
            this.lngExtXAML.SupportsRootMembers = false;
            this.lngExtXAML.SupportsRootNamespace = false;
            this.lngExtXAML.SupportsTypes = true;
            this.lngExtXAML.SupportsWithStatement = false;
            this.lngExtXAML.TypeAccessOperator = ".";
            this.lngExtXAML.VariableModifier = "";
            this.lngExtXAML.XMLDocCommentBegin = null;
            this.lngExtXAML.XMLMultilineDocCommentBegin = null;
            this.lngExtXAML.XMLMultilineDocCommentEnd = null;
            this.lngExtXAML.GetParser += new GetParserEventHandler(this.lngExtXAML_GetParser);
            this.lngExtXAML.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.lngExtXAML.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            this.lngExtXAML.GetLanguageElementIsCollapsible += new GetLanguageElementIsCollapsibleEventHandler(this.lngExtXAML_GetLanguageElementIsCollapsible);
            this.lngExtXAML.GetLanguageElementCollapsibleRange += new GetLanguageElementCollapsibleRangeEventHandler(this.lngExtXAML_GetLanguageElementCollapsibleRange);
            this.lngExtXAML.GetTokens += new GetTokensEventHandler(this.lngExtXAML_GetTokens);
            this.lngExtXAML.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.lngExtXAML.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.lngExtPureXml_GetMultilineCommentBeginEnd);
            // 
            // lePureHtml
            // 
            this.lePureHtml.BaseInstanceKeyword = null;
            this.lePureHtml.CheckBaseMemberVirtualModifier = true;
            this.lePureHtml.ClassInstanceKeyword = null;
            this.lePureHtml.DeclaresTypeBeforeName = true;
            this.lePureHtml.Description = "Html language plugin";
            this.lePureHtml.DotNetLanguageType = DotNetLanguageType.Html;
            this.lePureHtml.ExtensionName = ".htm; .html";
            this.lePureHtml.HasSerialMembersOrder = false;
            this.lePureHtml.IsCaseSensitive = false;
            this.lePureHtml.LanguageID = "HTML/XML";
            this.lePureHtml.LineContinuationCharacter = null;
            this.lePureHtml.MemberAccessOperator = null;
            this.lePureHtml.PointerAccessOperator = null;
            this.lePureHtml.RegionKeywords.End = "";
            this.lePureHtml.RegionKeywords.Start = "";
            this.lePureHtml.Register = true;
            this.lePureHtml.SingleLineCommentBegin = null;
            this.lePureHtml.StatementTerminator = null;
            this.lePureHtml.SupportedFileExtensions = ".htm;.html;.config";
            this.lePureHtml.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.lePureHtml.SupportsCLRSettings = false;
            this.lePureHtml.SupportsConstantDeclarations = false;
            this.lePureHtml.SupportsDecoupledForeachDeclaration = false;
            this.lePureHtml.SupportsFileBuildAction = false;
            this.lePureHtml.SupportsImplicitImplementationRename = true;
            this.lePureHtml.SupportsImplicitPointers = false;
            this.lePureHtml.SupportsIncrementalParsing = false;
            this.lePureHtml.SupportsMacroses = false;
            this.lePureHtml.SupportsMultiLineComments = false;
            this.lePureHtml.SupportsNestedLanguages = true;
            this.lePureHtml.SupportsNestedNamespaceSearch = true;
            this.lePureHtml.SupportsObjectCreationFromMethod = false;
            this.lePureHtml.SupportsOutParameters = false;
            this.lePureHtml.SupportsParenslessCalls = false;
            this.lePureHtml.SupportsPrototypesAndImplementations = false;
            this.lePureHtml.SupportsPrototypesAndImplementions = false;
            this.lePureHtml.SupportsRootMembers = false;
            this.lePureHtml.SupportsRootNamespace = false;
            this.lePureHtml.SupportsTypes = false;
            this.lePureHtml.SupportsWithStatement = false;
            this.lePureHtml.TypeAccessOperator = null;
            this.lePureHtml.VariableModifier = "";
            this.lePureHtml.XMLDocCommentBegin = null;
            this.lePureHtml.XMLMultilineDocCommentBegin = null;
            this.lePureHtml.XMLMultilineDocCommentEnd = null;
            this.lePureHtml.FormatUsingDirective += new FormatUsingDirectiveEventHandler(this.lePureHtml_FormatUsingDirective);
            this.lePureHtml.GetParser += new GetParserEventHandler(this.lePureHtml_GetParser);
            this.lePureHtml.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.lePureHtml_GetCodeGenerator);
            this.lePureHtml.GetElementBuilder += new GetElementBuilderEventHandler(this.lePureHtml_GetElementBuilder);
            this.lePureHtml.GetLanguageElementIsCollapsible += new GetLanguageElementIsCollapsibleEventHandler(this.lePureHtml_GetLanguageElementIsCollapsible);
            this.lePureHtml.GetLanguageElementCollapsibleRange += new GetLanguageElementCollapsibleRangeEventHandler(this.lePureHtml_GetLanguageElementCollapsibleRange);
            this.lePureHtml.GetTokens += new GetTokensEventHandler(this.lePureHtml_GetTokens);
            this.lePureHtml.GetTokenCategory += new GetTokenCategoryEventHandler(this.lePureHtml_GetTokenCategory);
            this.lePureHtml.GetProjectLoader += new GetProjectLoaderEventHandler(this.lePureHtml_GetProjectLoader);
            this.lePureHtml.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.lePureHtml.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.lePureHtml.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.lePureHtml_GetMultilineCommentBeginEnd);
            // 
            // leCsRazor
            // 
            this.leCsRazor.BaseInstanceKeyword = null;
            this.leCsRazor.CheckBaseMemberVirtualModifier = true;
            this.leCsRazor.ClassInstanceKeyword = null;
            this.leCsRazor.DeclaresTypeBeforeName = true;
            this.leCsRazor.Description = "Razor for C#";
            this.leCsRazor.DisplayName = "CsHtmlLanguage";
            this.leCsRazor.DotNetLanguageType = DotNetLanguageType.Html;
            this.leCsRazor.ExtensionName = "CsRazor";
            this.leCsRazor.HasSerialMembersOrder = false;
            this.leCsRazor.IsCaseSensitive = false;
            this.leCsRazor.LanguageID = "CSHTML";
            this.leCsRazor.LineContinuationCharacter = null;
            this.leCsRazor.MemberAccessOperator = ".";
            this.leCsRazor.PointerAccessOperator = null;
            this.leCsRazor.RegionKeywords.End = "";
            this.leCsRazor.RegionKeywords.Start = "";
            this.leCsRazor.Register = true;
            this.leCsRazor.SingleLineCommentBegin = null;
            this.leCsRazor.StatementTerminator = null;
            this.leCsRazor.SupportedFileExtensions = ".cshtml;";
            this.leCsRazor.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.leCsRazor.SupportsCLRSettings = false;
            this.leCsRazor.SupportsConstantDeclarations = false;
            this.leCsRazor.SupportsDecoupledForeachDeclaration = false;
            this.leCsRazor.SupportsFileBuildAction = false;
            this.leCsRazor.SupportsImplicitImplementationRename = true;
            this.leCsRazor.SupportsImplicitPointers = false;
            this.leCsRazor.SupportsIncrementalParsing = false;
            this.leCsRazor.SupportsMacroses = false;
            this.leCsRazor.SupportsMultiLineComments = false;
            this.leCsRazor.SupportsNestedLanguages = true;
            this.leCsRazor.SupportsNestedNamespaceSearch = true;
            this.leCsRazor.SupportsObjectCreationFromMethod = false;
            this.leCsRazor.SupportsOutParameters = false;
            this.leCsRazor.SupportsParenslessCalls = false;
            this.leCsRazor.SupportsPrototypesAndImplementations = false;
            this.leCsRazor.SupportsPrototypesAndImplementions = false;
            this.leCsRazor.SupportsRootMembers = false;
            this.leCsRazor.SupportsRootNamespace = false;
            this.leCsRazor.SupportsTypes = false;
            this.leCsRazor.SupportsWithStatement = false;
            this.leCsRazor.TypeAccessOperator = ".";
            this.leCsRazor.VariableModifier = "";
            this.leCsRazor.XMLDocCommentBegin = null;
            this.leCsRazor.XMLMultilineDocCommentBegin = null;
            this.leCsRazor.XMLMultilineDocCommentEnd = null;
            this.leCsRazor.GetParser += new GetParserEventHandler(this.leCsRazor_GetParser);
            this.leCsRazor.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.leCsRazor.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            this.leCsRazor.GetLanguageElementIsCollapsible += new GetLanguageElementIsCollapsibleEventHandler(this.leCsRazor_GetLanguageElementIsCollapsible);
            this.leCsRazor.GetLanguageElementCollapsibleRange += new GetLanguageElementCollapsibleRangeEventHandler(this.leCsRazor_GetLanguageElementCollapsibleRange);
            this.leCsRazor.GetTokens += new GetTokensEventHandler(this.leHtmlCS_GetTokens);
            this.leCsRazor.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.leCsRazor.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.leCsRazor.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.leCsRazor.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.leVbRazor_GetMultilineCommentBeginEnd);
            // 
            // leVbRazor
            // 
            this.leVbRazor.BaseInstanceKeyword = null;
            this.leVbRazor.CheckBaseMemberVirtualModifier = true;
            this.leVbRazor.ClassInstanceKeyword = null;
            this.leVbRazor.DeclaresTypeBeforeName = true;
            this.leVbRazor.Description = "Razor for VB";
            this.leVbRazor.DisplayName = "VBHtmlLanguage";
            this.leVbRazor.DotNetLanguageType = DotNetLanguageType.Html;
            this.leVbRazor.ExtensionName = "VBRazor";
            this.leVbRazor.HasSerialMembersOrder = false;
            this.leVbRazor.IsCaseSensitive = false;
            this.leVbRazor.LanguageID = "VBHTML";
            this.leVbRazor.LineContinuationCharacter = null;
            this.leVbRazor.MemberAccessOperator = ".";
            this.leVbRazor.PointerAccessOperator = null;
            this.leVbRazor.RegionKeywords.End = "";
            this.leVbRazor.RegionKeywords.Start = "";
            this.leVbRazor.Register = true;
            this.leVbRazor.SingleLineCommentBegin = null;
            this.leVbRazor.StatementTerminator = null;
            this.leVbRazor.SupportedFileExtensions = ".vbhtml;";
            this.leVbRazor.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.leVbRazor.SupportsCLRSettings = false;
            this.leVbRazor.SupportsConstantDeclarations = false;
            this.leVbRazor.SupportsDecoupledForeachDeclaration = false;
            this.leVbRazor.SupportsFileBuildAction = false;
            this.leVbRazor.SupportsImplicitImplementationRename = true;
            this.leVbRazor.SupportsImplicitPointers = false;
            this.leVbRazor.SupportsIncrementalParsing = false;
            this.leVbRazor.SupportsMacroses = false;
            this.leVbRazor.SupportsMultiLineComments = false;
            this.leVbRazor.SupportsNestedLanguages = true;
            this.leVbRazor.SupportsNestedNamespaceSearch = true;
            this.leVbRazor.SupportsObjectCreationFromMethod = false;
            this.leVbRazor.SupportsOutParameters = false;
            this.leVbRazor.SupportsParenslessCalls = false;
            this.leVbRazor.SupportsPrototypesAndImplementations = false;
            this.leVbRazor.SupportsPrototypesAndImplementions = false;
            this.leVbRazor.SupportsRootMembers = false;
            this.leVbRazor.SupportsRootNamespace = false;
            this.leVbRazor.SupportsTypes = false;
            this.leVbRazor.SupportsWithStatement = false;
            this.leVbRazor.TypeAccessOperator = ".";
            this.leVbRazor.VariableModifier = "";
            this.leVbRazor.XMLDocCommentBegin = null;
            this.leVbRazor.XMLMultilineDocCommentBegin = null;
            this.leVbRazor.XMLMultilineDocCommentEnd = null;
            this.leVbRazor.FormatUsingDirective += new FormatUsingDirectiveEventHandler(this.leAspHtml_FormatUsingDirective);
            this.leVbRazor.GetParser += new GetParserEventHandler(this.leVbRazor_GetParser);
            this.leVbRazor.GetCaretLocation += new GetCaretLocationEventHandler(this.leAspHtml_GetCaretLocation);
            this.leVbRazor.GetCodeGenerator += new GetCodeGeneratorEventHandler(this.leAspHtml_GetCodeGenerator);
            this.leVbRazor.GetElementBuilder += new GetElementBuilderEventHandler(this.leAspHtml_GetElementBuilder);
            this.leVbRazor.GetLanguageElementIsCollapsible += new GetLanguageElementIsCollapsibleEventHandler(this.leVbRazor_GetLanguageElementIsCollapsible);
            this.leVbRazor.GetLanguageElementCollapsibleRange += new GetLanguageElementCollapsibleRangeEventHandler(this.leVbRazor_GetLanguageElementCollapsibleRange);
            this.leVbRazor.GetTokens += new GetTokensEventHandler(this.leHtmlVB_GetTokens);
            this.leVbRazor.GetTokenCategory += new GetTokenCategoryEventHandler(this.leAspHtml_GetTokenCategory);
            this.leVbRazor.NeedChangeLanguage += new NeedChangeLanguageHandler(this.leAspHtml_NeedChangeLanguage);
            this.leVbRazor.GetActiveLanguageID += new GetActiveLanguageIDHandler(this.leAspHtml_GetActiveLanguageID);
            this.leVbRazor.GetMultilineCommentBeginEnd += new EventHandler<GetMultilineCommentBeginEndEventArgs>(this.leVbRazor_GetMultilineCommentBeginEnd);
            ((System.ComponentModel.ISupportInitialize)(this.leAspHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCSS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtPureXml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXAML)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lePureHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leCsRazor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leVbRazor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Language IDs returned by the active-language queries. An empty string means no embedded
        /// code language was found.
        /// </summary>
        private const string STR_Basic = "Basic";
		private const string STR_CSharp = "CSharp";
		private const string STR_Html = "HTML";
		private const string STR_JavaScript = "JavaScript";

        /// <summary>
        /// Builds an ASP.NET import directive. For example, "System.Text" gives &lt;%@ Import
        /// Namespace="System.Text" %&gt;. The name is inserted as given, without escaping.
        /// </summary>
        private string FormatUsingDirective(string name) {
            return string.Format("<%@ Import Namespace=\"{0}\" %>", name);
        }

        /// <summary>
        /// Returns a new generator on every call. All the code-generator handlers below go through
        /// here.
        /// </summary>
        private CodeGen GetCodeGenerator() {
            return new HtmlXmlCodeGen();
        }

        /// <summary>
        /// True when some ancestor is an HTML script definition. A null element counts as outside.
        /// </summary>
        private bool ElementIsInsideScript(IElement element) {
            if(element == null)
                return false;
            return (element.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition) != null;
        }

        /// <summary>
        /// Only C#, Basic and JavaScript map to an ID. Any other type, Html included, yields an
        /// empty string, which callers treat as "fall back to the file's language".
        /// </summary>
        private string GetLanguageID(DotNetLanguageType languageType) {
            switch(languageType) {
                case DotNetLanguageType.CSharp:
                    return STR_CSharp;
                case DotNetLanguageType.Basic:
                    return STR_Basic;
                case DotNetLanguageType.JavaScript:
                    return STR_JavaScript;
            }
            return string.Empty;
        }

        /// <summary>
        /// Starts at the parent, so the element's own kind is ignored. The walk stops before the
        /// SourceFile node, so the file root never counts as markup.
        /// </summary>
        private bool HasMarkupParents(IElement element) {
            if(element == null || element.Parent == null)
                return false;
            for(var scan = element.Parent; scan != null && !(scan is SourceFile); scan = scan.Parent) {
                if(scan is IMarkupElement)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of HasMarkupParents: succeeds on the first ancestor below the file that is not
        /// markup.
        /// </summary>
        private bool HasCodeParents(IElement element) {
            if(element == null || element.Parent == null)
                return false;
            for(var scan = element.Parent; scan != null && !(scan is SourceFile); scan = scan.Parent) {
                if(!(scan is IMarkupElement))
                    return true;
            }
            return false;
        }
         
        /// <summary>
        /// An element counts as embedded when some ancestor is of the opposite kind. Code under any
        /// markup ancestor qualifies, and so does markup under any code ancestor.
        /// </summary>
        private bool InsideRazorEmbedding(IElement element) {
            if(element == null)
                return false;
            if(!(element is IMarkupElement))
                return this.HasMarkupParents(element);
            return this.HasCodeParents(element);
        }

        /// <summary>
        /// Requires an ASP code embedding around the element, then asks for the code element active
        /// at the caret. When nothing is active and the element is itself the embedding, the caret
        /// is on the embedding, not in its code. Any other mismatch, including null with a
        /// non-embedding element, counts as inside.
        /// </summary>
        private bool InsideCodeNugget(IElement element, SourcePoint caret) {
            if(!SourceModelUtils.IsInsideAspCodeEmbedding(element))
                return false;
            var active = CodeRush.Source.GetCodeActive(element as LanguageElement, caret);
            if(active == null && element is IAspCodeEmbedding)
                return false;
            return active != element;
        }

        /// <summary>
        /// Decides which language ID applies at the caret inside a markup file. The checks run in
        /// this order: script opening range, embedded-code tests, file language fallback.
        /// </summary>
        private string GetLangaugeID(IElement element, SourcePoint caret) {
            if(element == null)
                return string.Empty;

            // Only the nearest XML node (the element itself or an ancestor) is examined. If it is
            // a script definition and its FirstRange holds the caret, the script's language wins.
            // Otherwise the loop ends without looking at outer scripts.
            if(!caret.IsEmpty) {
                var current = element;
                IHtmlScriptDefinition script = null;
                while(current != null) {
                    if(current is IXmlNode) {
                        script = current as IHtmlScriptDefinition;
                        break;
                    }
                    current = current.Parent;
                }
                if(script != null) {
                    if(script.FirstRange.ToSourceRange().Contains(caret)) {
                        return GetLanguageID(script.Language);
                    }
                }
            }
            // Plain markup returns an empty string, so the host keeps the file's own language when
            // none of the embedded-code tests hold.
            if(!(element is IAspCodeEmbedding) && !InsideRazorEmbedding(element) && !InsideCodeNugget(element, caret) && !ElementIsInsideScript(element) && !ElementIsInsideWebEventHandler(element) && !ElementIsInsideAttributeWithCodeEmbedding(element))
                return string.Empty;
            string result = string.Empty;
            // The file-level language is computed once and serves as the fallback in every branch
            // below.
            var aspLangid = GetFileLanguageID(element.FirstFile as SourceFile);
            // Embedded-code branch: code embeddings, attributes with inline expressions, code
            // nuggets and nested markup/code blocks.
            if(element is AspCodeEmbedding || ElementIsInsideAttributeWithCodeEmbedding(element) || InsideCodeNugget(element, caret) || InsideRazorEmbedding(element)) {
                var aspEmbedding = element as AspCodeEmbedding;
                // A caret exactly at the start of a Razor embedding is treated as still being in
                // HTML.
                if(aspEmbedding != null && aspEmbedding.IsRazorEmbedding && aspEmbedding.Range.Start == caret)
                    return STR_Html;
                // An enclosing script's known language takes priority over the file language.
                var info = element.GetParent(LanguageElementType.HtmlScriptDefinition) as IHtmlScriptDefinition;
                if(info != null) {
                    result = GetLanguageID(info.Language);
                    if(!string.IsNullOrEmpty(result))
                        return result;
                }
                // Inside nested markup/code, markup elements report HTML and code reports the
                // file's language.
                if(InsideRazorEmbedding(element)) {
                    if(element is IMarkupElement)
                        return STR_Html;
                    else {
                        return aspLangid;
                    }
                }
                if(element.FirstFile == null)
                    return string.Empty;
                // Because && binds tighter than ||, this reads as "the element is HTML, or it is
                // text whose parent is HTML".
                if(IsHtmlElement(element) || element is HtmlText && IsHtmlElement(element.Parent))
					return STR_Html;
                return aspLangid;
            }
            else if(ElementIsInsideWebEventHandler(element)) {
                // Reached only when ElementIsInsideWebEventHandler found an attribute whose script
                // language is not Html. The attribute's language is mapped here and may still come
                // back empty.
                var webHandler = element.GetParent(LanguageElementType.HtmlAttribute) as IHtmlAttribute;
                return GetLanguageID(webHandler.ScriptLanguage);
            }
            else {
                // Remaining cases, such as elements inside a script block, use the enclosing
                // script's language.
                DevExpress.CodeRush.StructuralParser.IHtmlScriptDefinition language = element.GetParent(LanguageElementType.HtmlScriptDefinition) as DevExpress.CodeRush.StructuralParser.IHtmlScriptDefinition;
                if(language == null)
                    return string.Empty;
                result = GetLanguageID(language.Language);
                // A script with an unmapped language falls back to the file language.
                if(result == null || result.Length == 0)
                    return aspLangid;
                return result;
            }
        }

        /// <summary>
        /// The embedding test runs first, so an embedding that also implements an HTML interface is
        /// still treated as code.
        /// </summary>
        private bool IsHtmlElement(IElement element) {
            if(element is IAspCodeEmbedding)
                return false;
            if(element is IHtmlElement)
                return true;
            if(element is IHtmlAttribute)
                return true;
            return false;
        }

        /// <summary>
        /// Used for web-handler files and ignores the caret: directives and anything under an HTML
        /// element are HTML, and everything else takes the file's language.
        /// </summary>
        private string GetLanguageIDInWebHandler(IElement element) {
            if(element == null)
                return string.Empty;
            if((element is IAspDirective) || element.GetParent(LanguageElementType.HtmlElement) != null)
                return STR_Html;
            return GetFileLanguageID(element.FirstFile as SourceFile);
        }

        /// <summary>
        /// Razor files report their Razor language; other files map their page language through
        /// GetLanguageID. A null file gives an empty string.
        /// </summary>
        private string GetFileLanguageID(SourceFile fileNode) {
            if(fileNode == null)
                return string.Empty;
            if(SourceModelUtils.IsRazorFile(fileNode))
                return SourceModelUtils.GetRazorLanguage(fileNode);
            return GetLanguageID(fileNode.AspPageLanguage);
        }

    #region leHtml
        /// <summary>
        /// Parser for the ASP.NET markup extension; a new instance is created per request.
        /// </summary>
        private void leHtml_GetParser(ref ParserBase parser) {
            parser = new HtmlParser();
        }

        /// <summary>
        /// Plain HTML uses the same parser type as ASP.NET markup.
        /// </summary>
        private void lePureHtml_GetParser(ref ParserBase parser) {
            parser = new HtmlParser();
        }

        /// <summary>
        /// Shared by the ASP.NET, XML, XAML and both Razor extensions.
        /// </summary>
        private void leAspHtml_GetCodeGenerator(ref CodeGen generator) {
            generator = this.GetCodeGenerator();
        }

        /// <summary>
        /// Shared by the same five extensions as the code generator handler.
        /// </summary>
        private void leAspHtml_GetElementBuilder(ref ElementBuilder builder) {
            builder = ElementBuilderFactory.CreateElementBuilder();
        }
        #endregion

        #region leCSS
        /// <summary>
        /// A new CSS parser is created per request.
        /// </summary>
        private void leCSS_GetParser(ref ParserBase parser) {
            parser = new DevExpress.CodeRush.StructuralParser.Css.CssParser();
        }
        #endregion

        #region lePureHtml
        /// <summary>
        /// Plain HTML and CSS also use the shared HTML/XML generator.
        /// </summary>
        private void lePureHtml_GetCodeGenerator(ref CodeGen generator) {
            generator = this.GetCodeGenerator();
        }
        #endregion

        #region leCSS
        private void leCSS_GetCodeGenerator(ref CodeGen generator) {
            generator = this.GetCodeGenerator();
        }
        #endregion

        #region lePureHtml
        /// <summary>
        /// Builders come from the same factory as for the other extensions.
        /// </summary>
        private void lePureHtml_GetElementBuilder(ref ElementBuilder builder) {
            builder = ElementBuilderFactory.CreateElementBuilder();
        }
        #endregion

        #region leCSS
        private void leCSS_GetElementBuilder(ref ElementBuilder builder) {
            builder = ElementBuilderFactory.CreateElementBuilder();
        }
        #endregion
        #region lePureHtml
        /// <summary>
        /// Plain HTML formats namespace imports as ASP.NET directives too.
        /// </summary>
        private void lePureHtml_FormatUsingDirective(string namespaceName, ref string usingDirective) {
            usingDirective = this.FormatUsingDirective(namespaceName);
        }
        #endregion

        #region leHtml
        /// <summary>
        /// Serves ASP.NET markup and VB Razor.
        /// </summary>
        private void leAspHtml_FormatUsingDirective(string namespaceName, ref string usingDirective) {
            usingDirective = this.FormatUsingDirective(namespaceName);
        }

        /// <summary>
        /// Default HTML tokenizing for ASP.NET markup.
        /// </summary>
        private TokenCollection leAspHtml_GetTokens(string text) {
            return HtmlTokensHelper.GetTokens(text);
        }

        /// <summary>
        /// Razor tokenizing with C# as the code language.
        /// </summary>
        private TokenCollection leHtmlCS_GetTokens(string text) {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.HtmlRazorCS, DotNetLanguageType.CSharp);
        }
        /// <summary>
        /// Passes the Basic language type with the same language kind as the C# variant.
        /// </summary>
        private TokenCollection leHtmlVB_GetTokens(string text) {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.HtmlRazorCS, DotNetLanguageType.Basic);
        }

        /// <summary>
        /// Token categories for ASP.NET, XML, XAML and both Razor extensions.
        /// </summary>
        private string leAspHtml_GetTokenCategory(Token token) {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
        #endregion

        #region lePureHtml
        /// <summary>
        /// Plain HTML uses the same default tokenizing and categories as ASP.NET markup.
        /// </summary>
        private TokenCollection lePureHtml_GetTokens(string text) {
            return HtmlTokensHelper.GetTokens(text);
        }

        private string lePureHtml_GetTokenCategory(Token token) {
            return HtmlTokensHelper.GetTokenCategory(token);
        }
        #endregion

        #region leHtml
        /// <summary>
        /// A new HTML project loader is created for ASP.NET and plain HTML alike.
        /// </summary>
        private void leAspHtml_GetProjectLoader(ref ProjectLoaderBase loader) {
            loader = new HtmlProjectLoader();
        }

        private void lePureHtml_GetProjectLoader(ref ProjectLoaderBase loader) {
            loader = new HtmlProjectLoader();
        }

        /// <summary>
        /// A null project leaves isSupported as the host passed it. Otherwise support follows the
        /// web-project test.
        /// </summary>
        private void leAspHtml_CheckProject(EnvDTE.Project project, ref bool isSupported) {
            if(project == null)
                return;
            isSupported = WebProject.IsWebProject(project);
        }

        /// <summary>
        /// True when the enclosing attribute declares a script language other than Html, for
        /// example an event attribute holding script.
        /// </summary>
        private bool ElementIsInsideWebEventHandler(IElement element) {
            if(element == null)
                return false;
            var attr = element.GetParent(LanguageElementType.HtmlAttribute) as IHtmlAttribute;
            if(attr == null)
                return false;
            if(attr.ScriptLanguage == DotNetLanguageType.Html)
                return false;
            return true;
        }

        /// <summary>
        /// True when the enclosing attribute carries an inline code expression.
        /// </summary>
        private bool ElementIsInsideAttributeWithCodeEmbedding(IElement element) {
            if(element == null)
                return false;
            var attr = element.GetParent(LanguageElementType.HtmlAttribute) as IHtmlAttribute;
            if(attr == null || attr.InlineExpression == null)
                return false;
            return true;
        }
        /// <summary>
        /// Shared by ASP.NET markup, plain HTML and both Razor extensions. Any one condition is
        /// enough, and in a web-handler file every element qualifies.
        /// </summary>
        private bool leAspHtml_NeedChangeLanguage(LanguageElement element, SourcePoint caret) {
            if(element == null)
                return false;
            return element is AspCodeEmbedding
                || element is HtmlScriptDefinition
                || this.ElementIsInsideScript(element)
                || AspHelper.IsWebHandlerFile(element.FileNode)
                || this.ElementIsInsideWebEventHandler(element)
                || this.ElementIsInsideAttributeWithCodeEmbedding(element)
                || this.InsideCodeNugget(element, caret);
        }

        /// <summary>
        /// Web-handler files use the simpler, caret-independent rule; all other files go through
        /// GetLangaugeID.
        /// </summary>
        private string leAspHtml_GetActiveLanguageID(IElement element, SourcePoint caret) {
            if(element == null)
                return string.Empty;
            if(AspHelper.IsWebHandlerFile(element.FirstFile as SourceFile))
                return this.GetLanguageIDInWebHandler(element);
            return GetLangaugeID(element, caret);
        }
        #endregion

        #region lngExtXAML
        /// <summary>
        /// Shared by the XML and XAML extensions.
        /// </summary>
        private void lngExtXAML_GetParser(ref ParserBase parser) {
            parser = new HtmlParser(true);
        }

        /// <summary>
        /// XML tokenizing for both the XML and XAML extensions.
        /// </summary>
        private TokenCollection lngExtXAML_GetTokens(string text) {
            return HtmlTokensHelper.GetTokens(text, LanguageKind.Xml);
        }
        #endregion
        #region leAspHtml
        /// <summary>
        /// Reports an open code embedding when the caret sits after an unmatched double quote on
        /// each side. For example, left text `&lt;a href="x` has 1 quote and right text `y"&gt;`
        /// has 1, both odd, so the result is OpenCodeEmbedding. Empty text on either side returns
        /// Default, and single quotes are not counted.
        /// </summary>
        private CaretLocation leAspHtml_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement) {
            var result = CaretLocation.Default;
            if (String.IsNullOrEmpty(leftText) || String.IsNullOrEmpty(rightText))
                return result;
            bool leftTextOpenQuote = this.GetQuotesCount(leftText) % 2 != 0;
            bool rightTextOpenQuote = this.GetQuotesCount(rightText) % 2 != 0;                
            if (leftTextOpenQuote && rightTextOpenQuote)
                result = CaretLocation.OpenCodeEmbedding;
            return result;
        }
        
        private int GetQuotesCount(string text) {
            int result = 0;
            if (String.IsNullOrEmpty(text))
                return result;
            foreach (char c in text) {
                if(c == '"')
                    result++;
            }
            return result;
        }
        #endregion

        #region leCSS
        /// <summary>
        /// A new CSS helper is created for each token or text.
        /// </summary>
        private string leCSS_GetTokenCategory(Token token) {
            return new DevExpress.CodeRush.StructuralParser.Css.CssTokensCategoryHelper().GetTokenCategory(token);
        }

        private TokenCollection leCSS_GetTokens(string text) {
            return new DevExpress.CodeRush.StructuralParser.Css.CssTokensCategoryHelper().GetTokens(text);
        }
        #endregion
        
        #region leCsRazor
        /// <summary>
        /// C# Razor parser. The VB variant differs only in the language type.
        /// </summary>
        private void leCsRazor_GetParser(ref ParserBase parser) {
            parser = new HtmlParser(true, false, DotNetLanguageType.CSharp);
        }
        #endregion

        #region leVbRazor
        private void leVbRazor_GetParser(ref ParserBase parser) {
            parser = new HtmlParser(true, false, DotNetLanguageType.Basic);
        }
        #endregion

        #region lngExtXAML

        private SourceRange lngExtXAML_GetLanguageElementCollapsibleRange(LanguageElement element) {
            var xmlElement = element as XmlNode;
            if(xmlElement == null || xmlElement.NameRange.IsEmpty)
                return SourceRange.Empty;
            var htmlElement = xmlElement as HtmlElement;
            if(htmlElement == null || !htmlElement.HasCloseTag)
                return SourceRange.Empty;
            int start = xmlElement.NameRange.End.Line;
            int end = htmlElement.CloseTagNameRange.End.Line;
            if(start == end)
                return SourceRange.Empty;
            int startOffset = xmlElement.NameRange.End.Offset;
            int endOffset = htmlElement.CloseTagNameRange.End.Offset;
            return new SourceRange(start, startOffset, end, endOffset);
        }

        /// <summary>
        /// Same preconditions as the range method, but here the line test compares the name start
        /// with the element's range end.
        /// </summary>
        private bool lngExtXAML_GetLanguageElementIsCollapsible(LanguageElement element) {
            var xmlElement = element as XmlNode;
            if(xmlElement == null || xmlElement.NameRange.IsEmpty)
                return false;
            var htmlElement = xmlElement as HtmlElement;
            if(htmlElement == null || !htmlElement.HasCloseTag)
                return false;
            return element.NameRange.Start.Line != element.Range.End.Line;
        }
        #endregion

        #region leVbRazor

        /// <summary>
        /// Used by both Razor extensions; only Razor comments are offered.
        /// </summary>
        private void leVbRazor_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea) {
            ea.PrefferedBeginEnd = new Tuple<string, string>("@*", "*@");
            ea.BeginEndPairs = new Tuple<string, string>[] {
                new Tuple<string, string>("@*", "*@"),
            };
        }
     
        #endregion
        #region leHtml
        /// <summary>
        /// Starts from HTML comments; an ASPX file switches to server comments and a Razor file to
        /// Razor comments. The later check wins if both match, and a missing source service leaves
        /// the active file null.
        /// </summary>
        private void leAspHtml_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea) {
            SourceFile fileElement = CodeRush.Source != null ? CodeRush.Source.ActiveSourceFile : null;
            ea.PrefferedBeginEnd = new Tuple<string, string>("<!--", "-->");
            if(SourceModelUtils.IsAspxFile((ISourceFile)fileElement))
                ea.PrefferedBeginEnd = new Tuple<string, string>("<%--", "--%>");
            if(SourceModelUtils.IsRazorFile((ISourceFile)fileElement))
                ea.PrefferedBeginEnd = new Tuple<string, string>("@*", "*@");
            ea.BeginEndPairs = new Tuple<string, string>[] {
                new Tuple<string, string>("<%--", "--%>"),
                new Tuple<string, string>("@*", "*@"),
                new Tuple<string, string>("<!--", "-->"),
                new Tuple<string, string>("@*", "*@"),
            };
        }

        /// <summary>
        /// Shared by the XML and XAML extensions.
        /// </summary>
        private void lngExtPureXml_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea) {
            ea.PrefferedBeginEnd = new Tuple<string, string>("<!--", "-->");
            ea.BeginEndPairs = new Tuple<string, string>[] {
                new Tuple<string, string>("<!--", "-->"),
            };
        }
        #endregion

        #region lePureHtml
        /// <summary>
        /// Plain HTML prefers HTML comments but still recognises the server and Razor pairs.
        /// </summary>
        private void lePureHtml_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea) {
            ea.PrefferedBeginEnd = new Tuple<string, string>("<!--", "-->");
            ea.BeginEndPairs = new Tuple<string, string>[] {
                new Tuple<string, string>("<%--", "--%>"),
                new Tuple<string, string>("@*", "*@"),
                new Tuple<string, string>("<!--", "-->"),
                new Tuple<string, string>("@*", "*@"),
            };
        }
        #endregion

        #region leCSS
        /// <summary>
        /// CSS offers only block comments.
        /// </summary>
        private void leCSS_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea) {
            ea.PrefferedBeginEnd = new Tuple<string, string>("/*", "*/");
            ea.BeginEndPairs = new Tuple<string, string>[] {
                new Tuple<string, string>("/*", "*/"),
            };
        }
        #endregion
        
        #region GetLanguageElementIsCollapsible
        /// <summary>
        /// Returns false unless the host version check passes. Beyond that, only ASP code
        /// embeddings spanning at least two lines fold. Shared by ASP.NET, plain HTML and both
        /// Razor extensions.
        /// </summary>
        private bool GetLanguageElementIsCollapsible(LanguageElement element) {
            if(!CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2005))
                return false;
            if(element == null)
                return false;
            if(((int)element.Range.LineCount) < 2)
                return false;
            switch(element.ElementType) {
                case LanguageElementType.AspCodeEmbedding:
                    return true;
                default:
                    return false;
            }
        }
        #endregion
        #region GetLanguageElementCollapsibleRange
        private SourceRange GetLanguageElementCollapsibleRange(LanguageElement element) {
            if(!CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2005))
                return SourceRange.Empty;
            if(element == null || ((int)element.Range.LineCount) < 2)
                return SourceRange.Empty;
            switch(element.ElementType) {
                case LanguageElementType.AspCodeEmbedding:
                    if(element.Document == null)
                        return SourceRange.Empty;
                    int start = element.Range.Start.Line;
                    int startOffset = element.Document.LengthOfLine(start) + 1;

                    int end = element.Range.End.Line;
                    int endOffset = element.Range.End.Offset;

                    return new SourceRange(start, startOffset, end, endOffset);
                default:
                    return SourceRange.Empty;
            }
        }
        #endregion
        #region leCsRazor
        /// <summary>
        /// C# Razor folds ASP code embeddings through the shared helpers.
        /// </summary>
        private bool leCsRazor_GetLanguageElementIsCollapsible(LanguageElement element) {
            return GetLanguageElementIsCollapsible(element);
        }

        private SourceRange leCsRazor_GetLanguageElementCollapsibleRange(LanguageElement element) {
            return GetLanguageElementCollapsibleRange(element);
        }
        #endregion
    
        #region lePureHtml
        /// <summary>
        /// Plain HTML uses the same embedding-based folding.
        /// </summary>
        private SourceRange lePureHtml_GetLanguageElementCollapsibleRange(LanguageElement element) {
            return GetLanguageElementCollapsibleRange(element);
        }

        private bool lePureHtml_GetLanguageElementIsCollapsible(LanguageElement element) {
            return GetLanguageElementIsCollapsible(element);
        }
        #endregion
        #region leHtml
        /// <summary>
        /// ASP.NET markup uses the same embedding-based folding.
        /// </summary>
        private SourceRange leAspHtml_GetLanguageElementCollapsibleRange(LanguageElement element) {
            return GetLanguageElementCollapsibleRange(element);
        }

        private bool leAspHtml_GetLanguageElementIsCollapsible(LanguageElement element) {
            return GetLanguageElementIsCollapsible(element);
        }
        #endregion

        #region leVbRazor
        /// <summary>
        /// VB Razor uses the same embedding-based folding as C# Razor.
        /// </summary>
        private SourceRange leVbRazor_GetLanguageElementCollapsibleRange(LanguageElement element) {
            return GetLanguageElementCollapsibleRange(element);
        }

        private bool leVbRazor_GetLanguageElementIsCollapsible(LanguageElement element) {
            return GetLanguageElementIsCollapsible(element);
        }
        #endregion
    }
}
