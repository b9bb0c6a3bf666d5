/*
 * Defines a CodeRush plug-in that registers two language extensions, one for .xml files and one
 * internal HTML extension, and answers their events with parsers, tokenizers, a code generator, an
 * element builder and comment delimiters. InitializeComponent configures both LanguageExtension
 * components and wires their event handlers. InitializePlugIn also registers an XML doc parser,
 * which FinalizePlugIn unregisters. The parser, tokenizer-helper and code-generator handlers
 * create a new object on each request instead of sharing one.
 */
#region Using Directives
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Extensions;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser.Xml;
using DevExpress.CodeRush.StructuralParser.Html;
using DevExpress.CodeRush.Diagnostics;
#endregion
namespace DX_XmlLanguage {
    public class XmlLanguagePlugIn : StandardPlugIn
    {
        /// <summary>
        /// Serves files with the ".xml" extension under the language ID "HTML/XML".
        /// </summary>
        private LanguageExtension lngExtXml;
        /// <summary>
        /// Has an empty SupportedFileExtensions, so no file extension maps to it, unlike lngExtXml.
        /// </summary>
        private LanguageExtension leInternalHtml;

        public XmlLanguagePlugIn() {
			InitializeComponent();
		}			
		
		public override void InitializePlugIn() {
			base.InitializePlugIn();
            var parser = CreateXmlParser();
            // Registered only after base initialization completes; FinalizePlugIn undoes this
            // registration.
            ParserServices.RegisterXmlDocParser(parser);
        }
		
		public override void FinalizePlugIn() {
            // Unregisters before base finalization, the reverse of the order used in
            // InitializePlugIn.
            ParserServices.UnregisterXmlDocParser();
            base.FinalizePlugIn();
        }

        #region Visual Studio Generated Designer Stuff. You should not need to modify this code.
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// BeginInit and EndInit bracket the property assignments on both components and the
        /// plug-in itself.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lngExtXml = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.leInternalHtml = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leInternalHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // lngExtXml
            // 
            this.lngExtXml.BaseInstanceKeyword = null;
            this.lngExtXml.CheckBaseMemberVirtualModifier = true;
            this.lngExtXml.ClassInstanceKeyword = null;
            this.lngExtXml.DeclaresTypeBeforeName = true;
            this.lngExtXml.Description = "";
            this.lngExtXml.DotNetLanguageType = DevExpress.CodeRush.StructuralParser.DotNetLanguageType.XML;
            this.lngExtXml.ExtensionName = "XmlExtension";
            this.lngExtXml.HasSerialMembersOrder = false;
            this.lngExtXml.IsCaseSensitive = true;
            this.lngExtXml.LanguageID = "HTML/XML";
            this.lngExtXml.LineContinuationCharacter = null;
            this.lngExtXml.MemberAccessOperator = null;
            this.lngExtXml.PointerAccessOperator = null;
            this.lngExtXml.RegionKeywords.End = "";
            this.lngExtXml.RegionKeywords.Start = "";
            this.lngExtXml.Register = true;
            this.lngExtXml.SingleLineCommentBegin = null;
            this.lngExtXml.StatementTerminator = null;
            this.lngExtXml.SupportedFileExtensions = ".xml";
            this.lngExtXml.SupportsDecoupledForeachDeclaration = false;
            this.lngExtXml.SupportsFileBuildAction = false;
            this.lngExtXml.SupportsImplicitPointers = false;
            this.lngExtXml.SupportsMultiLineComments = false;
            this.lngExtXml.SupportsNestedLanguages = true;
            this.lngExtXml.SupportsNestedNamespaceSearch = true;
            this.lngExtXml.SupportsObjectCreationFromMethod = false;
            this.lngExtXml.SupportsOutParameters = false;
            this.lngExtXml.SupportsParenslessCalls = false;
            this.lngExtXml.SupportsPrototypesAndImplementations = false;
            this.lngExtXml.SupportsRootMembers = false;
            this.lngExtXml.SupportsRootNamespace = false;
            this.lngExtXml.SupportsTypes = false;
            this.lngExtXml.SupportsWithStatement = false;
            this.lngExtXml.TypeAccessOperator = null;
            this.lngExtXml.VariableModifier = "";
            this.lngExtXml.XMLDocCommentBegin = null;
            this.lngExtXml.XMLMultilineDocCommentBegin = null;
            this.lngExtXml.XMLMultilineDocCommentEnd = null;
            this.lngExtXml.GetParser += new DevExpress.CodeRush.Core.GetParserEventHandler(this.lngExtXml_GetParser);
            this.lngExtXml.GetCodeGenerator += new DevExpress.CodeRush.Core.GetCodeGeneratorEventHandler(this.lngExtXml_GetCodeGenerator);
            this.lngExtXml.GetElementBuilder += new DevExpress.CodeRush.Core.GetElementBuilderEventHandler(this.lngExtXml_GetElementBuilder);
            this.lngExtXml.GetTokens += new DevExpress.CodeRush.Core.GetTokensEventHandler(this.lngExtXml_GetTokens);
            this.lngExtXml.GetMultilineCommentBeginEnd += new System.EventHandler<DevExpress.CodeRush.Core.GetMultilineCommentBeginEndEventArgs>(this.lngExtXml_GetMultilineCommentBeginEnd);
            // 
            // leInternalHtml
            // 
            this.leInternalHtml.BaseInstanceKeyword = null;
            this.leInternalHtml.CheckBaseMemberVirtualModifier = true;
            this.leInternalHtml.ClassInstanceKeyword = null;
            this.leInternalHtml.DeclaresTypeBeforeName = true;
            this.leInternalHtml.Description = "";
            this.leInternalHtml.DisplayName = "XmlExtension";
            this.leInternalHtml.DotNetLanguageType = DevExpress.CodeRush.StructuralParser.DotNetLanguageType.XML;
            this.leInternalHtml.ExtensionName = "InternalHTMLExtension";
            this.leInternalHtml.HasSerialMembersOrder = false;
            this.leInternalHtml.IsCaseSensitive = true;
            this.leInternalHtml.LanguageID = "InternalHTML";
            this.leInternalHtml.LineContinuationCharacter = null;
            this.leInternalHtml.MemberAccessOperator = null;
            this.leInternalHtml.PointerAccessOperator = null;
            this.leInternalHtml.RegionKeywords.End = "";
            this.leInternalHtml.RegionKeywords.Start = "";
            this.leInternalHtml.Register = true;
            this.leInternalHtml.SingleLineCommentBegin = null;
            this.leInternalHtml.StatementTerminator = null;
            this.leInternalHtml.SupportedFileExtensions = "";
            this.leInternalHtml.SupportsDecoupledForeachDeclaration = false;
            this.leInternalHtml.SupportsFileBuildAction = false;
            this.leInternalHtml.SupportsImplicitPointers = false;
            this.leInternalHtml.SupportsMultiLineComments = false;
            this.leInternalHtml.SupportsNestedLanguages = true;
            this.leInternalHtml.SupportsNestedNamespaceSearch = true;
            this.leInternalHtml.SupportsObjectCreationFromMethod = false;
            this.leInternalHtml.SupportsOutParameters = false;
            this.leInternalHtml.SupportsParenslessCalls = false;
            this.leInternalHtml.SupportsPrototypesAndImplementations = false;
            this.leInternalHtml.SupportsRootMembers = false;
            this.leInternalHtml.SupportsRootNamespace = false;
            this.leInternalHtml.SupportsTypes = false;
            this.leInternalHtml.SupportsWithStatement = false;
            this.leInternalHtml.TypeAccessOperator = null;
            this.leInternalHtml.VariableModifier = "";
            this.leInternalHtml.XMLDocCommentBegin = null;
            this.leInternalHtml.XMLMultilineDocCommentBegin = null;
            this.leInternalHtml.XMLMultilineDocCommentEnd = null;
            this.leInternalHtml.GetParser += new DevExpress.CodeRush.Core.GetParserEventHandler(this.leInternalHtml_GetParser);
            this.leInternalHtml.GetTokens += new DevExpress.CodeRush.Core.GetTokensEventHandler(this.leInternalHtml_GetTokens);
            this.leInternalHtml.GetMultilineCommentBeginEnd += new System.EventHandler<DevExpress.CodeRush.Core.GetMultilineCommentBeginEndEventArgs>(this.leInternalHtml_GetMultilineCommentBeginEnd);
            ((System.ComponentModel.ISupportInitialize)(this.lngExtXml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leInternalHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        
        private NewXmlParser CreateXmlParser() {
            return new NewXmlParser();
        }

        private void lngExtXml_GetParser(ref ParserBase parser) {

            // Goes through CreateXmlParser, so this handler returns the same parser type that
            // InitializePlugIn registers.
            parser = CreateXmlParser();
        }

        private void lngExtXml_GetCodeGenerator(ref CodeGen generator) {
            generator = GetCodeGenerator();
        }

        private CodeGen GetCodeGenerator() {
            return new HtmlXmlCodeGen();
        }

        private void lngExtXml_GetElementBuilder(ref ElementBuilder builder) {
            builder = ElementBuilderFactory.CreateElementBuilder();
        }

        private void leInternalHtml_GetParser(ref ParserBase parser) {
            parser = new HtmlParser();
        }
        
        private TokenCollection lngExtXml_GetTokens(string text) {
            XmlTokensCategoryHelper helper = new XmlTokensCategoryHelper();
            return helper.GetTokens(text);
        }

        private TokenCollection leInternalHtml_GetTokens(string text) {
            HtmlTokensCategoryHelper helper = new HtmlTokensCategoryHelper();
            return helper.GetTokens(text);
        }

        private void leInternalHtml_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea)
        {
            var file = CodeRush.Source?.ActiveSourceFile;
            // Starts with the HTML comment pair, which the ASPX and Razor checks below may
            // replace; because the Razor check runs last, a file that passes both checks gets "@*"
            // and "*@".
            ea.PrefferedBeginEnd = new Tuple<String, String>("<!--", "-->");

            if (SourceModelUtils.IsAspxFile(file))
            {
                ea.PrefferedBeginEnd = new Tuple<String, String>("<%--","--%>");
            }

            if (SourceModelUtils.IsRazorFile(file))
            {
                ea.PrefferedBeginEnd = new Tuple<String, String>("@*", "*@");
            }

            // Replaces any earlier value with every delimiter pair that can be recognized,
            // whatever the preferred pair is.
            ea.BeginEndPairs = new[]
            {
                new Tuple<String, String>("<%--", "--%>"), 
                new Tuple<String, String>("@*", "*@"),
                new Tuple<String, String>("<!--", "-->"),
                new Tuple<String, String>("@*", "*@")
            };
        }

        private void lngExtXml_GetMultilineCommentBeginEnd(object sender, GetMultilineCommentBeginEndEventArgs ea)
        {
            ea.PrefferedBeginEnd = new Tuple<String, String>("<!--", "-->");
            // XML recognizes only the standard comment pair, and that pair is also the preferred
            // one.
            ea.BeginEndPairs = new[] {new Tuple<String, String>("<!--", "-->")};
        }
    }
}
