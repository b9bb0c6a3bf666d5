/*
 * Registers a Visual Basic language extension and four editor context providers with the host, so
 * its parsing, code generation and refactoring services can ask VB-specific questions through
 * events. InitializeComponent sets the extension's fixed syntax facts (Me and MyBase, the
 * underscore line continuation, case insensitivity, apostrophe comments) and wires each event to a
 * private handler in this class. Most handlers are thin: they forward to one lazily created,
 * static VB language object held by the VBLanguage property, chosen from the running Visual Studio
 * version, and pass its answer back through a ref, out or return value. The rest build VB text
 * directly (Imports, #Region, bracketed names) or inspect the caret, the active document and the
 * parsed tree to answer context queries.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.VisualBasic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.VB;

namespace RalsaBex
{
    /// <summary>
    /// Plug-in that supplies VB language knowledge to the host; it holds no per-document state, and
    /// its only shared state is the static language object behind VBLanguage.
    /// </summary>
    public class VBLanguagePlugIn : StandardPlugIn
    {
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
        /// Building the components in the constructor means the extension and context providers are
        /// configured and their handlers attached before InitializePlugIn or any event can run.
        /// </summary>
        public VBLanguagePlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every component is created in the shared container and placed in BeginInit before any
        /// property or handler is set, and EndInit runs only after all of them are set, following
        /// the ISupportInitialize batch pattern so no component acts on a half-set configuration.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lngExtVB = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
            this.ctxInModule = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.ctxHasLineContinuation = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.ctxInXMLLiteral = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            this.ctxInArrayNameModifier = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lngExtVB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInModule)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasLineContinuation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXMLLiteral)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInArrayNameModifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // lngExtVB
            // 
            this.lngExtVB.BaseInstanceKeyword = "MyBase";
            this.lngExtVB.CheckBaseMemberVirtualModifier = true;
            this.lngExtVB.ClassInstanceKeyword = "Me";
            this.lngExtVB.DeclaresTypeBeforeName = false;
            this.lngExtVB.Description = "Visual Basic language extension.";
            this.lngExtVB.DotNetLanguageType = DevExpress.CodeRush.StructuralParser.DotNetLanguageType.VB;
            this.lngExtVB.ExtensionName = "VBExtension";
            this.lngExtVB.HasSerialMembersOrder = false;
            this.lngExtVB.IsCaseSensitive = false;
            this.lngExtVB.LanguageID = "Basic";
            this.lngExtVB.LineContinuationCharacter = "_";
            this.lngExtVB.MemberAccessOperator = ".";
            this.lngExtVB.PointerAccessOperator = ".";
            this.lngExtVB.RegionKeywords.End = "#End Region";
            this.lngExtVB.RegionKeywords.Start = "#Region";
            this.lngExtVB.Register = true;
            this.lngExtVB.SingleLineCommentBegin = "\'";
            this.lngExtVB.StatementTerminator = "";
            this.lngExtVB.SupportedFileExtensions = ".vb";
            this.lngExtVB.SupportsAutoImplementedPropertyAccessorVisibility = false;
            this.lngExtVB.SupportsBackingFieldReferences = true;
            this.lngExtVB.SupportsCLRSettings = false;
            this.lngExtVB.SupportsConstantDeclarations = true;
            this.lngExtVB.SupportsDecoupledForeachDeclaration = true;
            this.lngExtVB.SupportsFileBuildAction = true;
            this.lngExtVB.SupportsImplicitImplementationRename = false;
            this.lngExtVB.SupportsImplicitPointers = true;
            this.lngExtVB.SupportsIncrementalParsing = true;
            this.lngExtVB.SupportsMacroses = false;
            this.lngExtVB.SupportsMultiLineComments = true;
            this.lngExtVB.SupportsNestedLanguages = false;
            this.lngExtVB.SupportsNestedNamespaceSearch = true;
            this.lngExtVB.SupportsObjectCreationFromMethod = false;
            this.lngExtVB.SupportsOutParameters = false;
            this.lngExtVB.SupportsParenslessCalls = true;
            this.lngExtVB.SupportsPrototypesAndImplementations = false;
            this.lngExtVB.SupportsRootMembers = false;
            this.lngExtVB.SupportsRootNamespace = true;
            this.lngExtVB.SupportsTypes = true;
            this.lngExtVB.SupportsWithStatement = true;
            this.lngExtVB.TypeAccessOperator = ".";
            this.lngExtVB.VariableModifier = "Dim";
            this.lngExtVB.XMLDocCommentBegin = "\'\'\'";
            this.lngExtVB.XMLMultilineDocCommentBegin = null;
            this.lngExtVB.XMLMultilineDocCommentEnd = null;
            this.lngExtVB.CheckKeyword += new DevExpress.CodeRush.Core.CheckKeywordEventHandler(this.lngExtVB_CheckKeyword);
            this.lngExtVB.EscapeIdentifier += new DevExpress.CodeRush.Core.EscapeIdentifierEventHandler(this.lngExtVB_EscapeIdentifier);
            this.lngExtVB.CheckNumber += new DevExpress.CodeRush.Core.CheckNumberEventHandler(this.lngExtVB_CheckNumber);
            this.lngExtVB.CheckBuiltInType += new DevExpress.CodeRush.Core.CheckBuiltInTypeEventHandler(this.lngExtVB_CheckBuiltInType);
            this.lngExtVB.CheckProject += new DevExpress.CodeRush.Core.CheckProjectEventHandler(this.lngExtVB_CheckProject);
            this.lngExtVB.FormatRegion += new DevExpress.CodeRush.Core.FormatRegionEventHandler(this.lngExtVB_FormatRegion);
            this.lngExtVB.FormatUsingDirective += new DevExpress.CodeRush.Core.FormatUsingDirectiveEventHandler(this.lngExtVB_FormatUsingDirective);
            this.lngExtVB.GetEscapedString += new DevExpress.CodeRush.Core.EscapedStringEventHandler(this.lngExtVB_GetEscapedString);
            this.lngExtVB.GetParser += new DevExpress.CodeRush.Core.GetParserEventHandler(this.lngExtVB_GetParser);
            this.lngExtVB.GetCodeDomProvider += new DevExpress.CodeRush.Core.GetCodeDomProviderEventHandler(this.lngExtVB_GetCodeDomProvider);
            this.lngExtVB.GetSimpleTypeName += new DevExpress.CodeRush.Core.GetSimpleTypeNameEventHandler(this.lngExtVB_GetSimpleTypeName);
            this.lngExtVB.GetBinaryOperatorType += new DevExpress.CodeRush.Core.GetBinaryOperatorTypeEventHandler(this.lngExtVB_GetBinaryOperatorType);
            this.lngExtVB.GetBuiltInTypeNarrowingConversionTable += new DevExpress.CodeRush.Core.GetBuiltInTypeNarrowingConversionTableEventHandler(this.lngExtVB_GetBuiltInTypeNarrowingConversionTable);
            this.lngExtVB.GetBuiltInTypeWideningConversionTable += new DevExpress.CodeRush.Core.GetBuiltInTypeWideningConversionTableEventHandler(this.lngExtVB_GetBuiltInTypeWideningConversionTable);
            this.lngExtVB.GetFullTypeName += new DevExpress.CodeRush.Core.GetFullTypeNameEventHandler(this.lngExtVB_GetFullTypeName);
            this.lngExtVB.GetVisibility += new DevExpress.CodeRush.Core.GetVisibilityEventHandler(this.lngExtVB_GetVisibility);
            this.lngExtVB.GetCaretLocation += new DevExpress.CodeRush.Core.GetCaretLocationEventHandler(this.lngExtVB_GetCaretLocation);
            this.lngExtVB.CreateLanguageElement += new DevExpress.CodeRush.Core.CreateLanguageElementEventHandler(this.lngExtVB_CreateLanguageElement);
            this.lngExtVB.GetVariableRemoveRanges += new DevExpress.CodeRush.Core.GetVariableRemoveRangesEventHandler(this.lngExtVB_GetVariableRemoveRanges);
            this.lngExtVB.GetCodeGenerator += new DevExpress.CodeRush.Core.GetCodeGeneratorEventHandler(this.lngExtVB_GetCodeGenerator);
            this.lngExtVB.GetElementBuilder += new DevExpress.CodeRush.Core.GetElementBuilderEventHandler(this.lngExtVB_GetElementBuilder);
            this.lngExtVB.GetExpressionCodeGenerator += new DevExpress.CodeRush.Core.GetExpressionCodeGeneratorEventHandler(this.lngExtVB_GetExpressionCodeGenerator);
            this.lngExtVB.GetXmlCodeGenerator += new DevExpress.CodeRush.Core.GetXmlCodeGeneratorEventHandler(this.lngExtVB_GetXmlCodeGenerator);
            this.lngExtVB.GetLanguageElementCodeGenerator += new DevExpress.CodeRush.Core.GetLanguageElementCodeGeneratorEventHandler(this.lngExtVB_GetLanguageElementCodeGenerator);
            this.lngExtVB.GetCodeBlockStart += new DevExpress.CodeRush.Core.GetCodeBlockStartEventHandler(this.lngExtVB_GetCodeBlockStart);
            this.lngExtVB.GetBlockNecessityInformation += new DevExpress.CodeRush.Core.GetBlockNecessityInformationEventHandler(this.lngExtVB_GetBlockNecessityInformation);
            this.lngExtVB.GetLanguageElementIsCollapsible += new DevExpress.CodeRush.Core.GetLanguageElementIsCollapsibleEventHandler(this.lngExtVB_GetLanguageElementIsCollapsible);
            this.lngExtVB.GetLanguageElementCollapsibleRange += new DevExpress.CodeRush.Core.GetLanguageElementCollapsibleRangeEventHandler(this.lngExtVB_GetLanguageElementCollapsibleRange);
            this.lngExtVB.GetDefaultAssemblyReferences += new DevExpress.CodeRush.Core.GetDefaultAssemblyReferencesEventHandler(this.lngExtVB_GetDefaultAssemblyReferences);
            this.lngExtVB.GetIdentifierFromKeyword += new DevExpress.CodeRush.Core.GetIdentifierFromKeywordEventHandler(this.lngExtVB_GetIdentifierFromKeyword);
            this.lngExtVB.RemoveKeywordEscapeCharactersFromIdentifier += new DevExpress.CodeRush.Core.RemoveKeywordEscapeCharactersFromIdentifierEventHandler(this.lngExtVB_RemoveKeywordEscapeCharactersFromIdentifier);
            this.lngExtVB.GetImplementsCode += new DevExpress.CodeRush.Core.GetImplementsCodeEventHandler(this.lngExtVB_GetImplementsCode);
            this.lngExtVB.GetHexadecimalValuePresentation += new DevExpress.CodeRush.Core.GetHexadecimalValuePresentationEventHandler(this.lngExtVB_GetHexadecimalValuePresentation);
            this.lngExtVB.GetContinueStatement += new DevExpress.CodeRush.Core.GetContinueStatementEventHandler(this.lngExtVB_GetContinueStatement);
            this.lngExtVB.GetBackingFieldPrefix += new DevExpress.CodeRush.Core.GetBackingFieldPrefixEventHandler(this.lngExtVB_GetBackingFieldPrefix);
            this.lngExtVB.GetSealedKeyword += new DevExpress.CodeRush.Core.GetSealedKeywordEventHandler(this.lngExtVB_GetSealedKeyword);
            this.lngExtVB.GetTokens += new DevExpress.CodeRush.Core.GetTokensEventHandler(this.lngExtVB_GetTokens);
            this.lngExtVB.GetTokenCategory += new DevExpress.CodeRush.Core.GetTokenCategoryEventHandler(this.lngExtVB_GetTokenCategory);
            this.lngExtVB.GetNullReferenceExpression += new DevExpress.CodeRush.Core.GetNullReferenceExpressionEventHandler(this.lngExtVB_GetNullReferenceExpression);
            this.lngExtVB.GetObjectTypeReferenceExpression += new DevExpress.CodeRush.Core.GetObjectTypeReferenceExpressionEventHandler(this.lngExtVB_GetObjectTypeReferenceExpression);
            this.lngExtVB.GetTypeParameterInitializer += new DevExpress.CodeRush.Core.GetTypeParameterInitializerEventHandler(this.lngExtVB_GetTypeParameterInitializer);
            this.lngExtVB.GetProjectLoader += new DevExpress.CodeRush.Core.GetProjectLoaderEventHandler(this.lngExtVB_GetProjectLoader);
            this.lngExtVB.ImplementInterface += new DevExpress.CodeRush.Core.ImplementInterfaceEventHandler(this.lngExtVB_ImplementInterface);
            this.lngExtVB.InheritType += new DevExpress.CodeRush.Core.InheritTypeEventHandler(this.lngExtVB_InheritType);
            this.lngExtVB.GetTypeInheritanceArgs += new DevExpress.CodeRush.Core.GetTypeInheritanceArgsEventHandler(this.lngExtVB_GetTypeInheritanceArgs);
            this.lngExtVB.ProvideLinkClient += new DevExpress.CodeRush.Core.ProvideLinkClientEventHandler(this.lngExtVB_ProvideLinkClient);
            this.lngExtVB.ProvideTypeLinkClient += new DevExpress.CodeRush.Core.ProvideTypeLinkClientEventHandler(this.lngExtVB_ProvideTypeLinkClient);
            this.lngExtVB.GetDefaultValueExpression += new DevExpress.CodeRush.Core.GetDefaultValueExpressionHandler(this.lngExtVB_GetDefaultValueExpression);
            this.lngExtVB.GetNullCheckExpression += new DevExpress.CodeRush.Core.GetNullCheckExpressionHandler(this.lngExtVB_GetNullCheckExpression);
            this.lngExtVB.CheckIsExtensionMethod += new DevExpress.CodeRush.Core.CheckIsExtensionMethodEventHandler(this.lngExtVB_CheckIsExtensionMethod);
            this.lngExtVB.GetOverloadableOperatorName += new DevExpress.CodeRush.Core.GetOverloadableOperatorNameEventHandler(this.lngExtVB_GetOverloadableOperatorName);
            this.lngExtVB.NeedPopulateArrayWithInitialValues += new DevExpress.CodeRush.Core.NeedPopulateArrayWithInitialValuesHandler(this.lngExtVB_NeedPopulateArrayWithInitialValues);
            // 
            // ctxInModule
            // 
            this.ctxInModule.Description = "True if the caret is inside a VB Module.";
            this.ctxInModule.ProviderName = "Editor\\Code\\InModule";
            this.ctxInModule.Register = true;
            this.ctxInModule.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInModule_ContextSatisfied);
            // 
            // ctxHasLineContinuation
            // 
            this.ctxHasLineContinuation.Description = "True if previous line has line-continuationthe.";
            this.ctxHasLineContinuation.ProviderName = "Editor\\Line\\HasLineContinuation";
            this.ctxHasLineContinuation.Register = true;
            this.ctxHasLineContinuation.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.IsLineContinuation_ContextSatisfied);
            // 
            // ctxInXMLLiteral
            // 
            this.ctxInXMLLiteral.Description = "True if the caret is inside a XML Literal.";
            this.ctxInXMLLiteral.ProviderName = "Editor\\Code\\InXMLLiteral";
            this.ctxInXMLLiteral.Register = true;
            this.ctxInXMLLiteral.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInXMLLiteral_ContextSatisfied);
            // 
            // ctxInArrayNameModifier
            // 
            this.ctxInArrayNameModifier.Description = "Satisfied when the editor caret is inside  a array-size initializer. ";
            this.ctxInArrayNameModifier.ProviderName = "Editor\\Code\\InArrayNameModifier";
            this.ctxInArrayNameModifier.Register = true;
            this.ctxInArrayNameModifier.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxInArrayNameModifier_ContextSatisfied);
            ((System.ComponentModel.ISupportInitialize)(this.lngExtVB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInModule)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasLineContinuation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXMLLiteral)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInArrayNameModifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Maps a requested element kind to a new, empty tree node. Property, PropertyGet and
        /// PropertySet all yield the same VBProperty class, Event, For and ForEach yield
        /// VB-specific node classes, and LocalVariable yields InitializedVariable. Any kind not
        /// listed returns null, so callers must handle that.
        /// </summary>
        public LanguageElement CreateLanguageElement(LanguageElementType type)
        {
            switch (type)
            {
                case LanguageElementType.NamespaceReference:
                    return new NamespaceReference();
                case LanguageElementType.Module:
                    return new Module();
                case LanguageElementType.Struct:
                    return new Struct();
                case LanguageElementType.Interface:
                    return new Interface();
                case LanguageElementType.Class:
                    return new Class();
                case LanguageElementType.Enum:
                    return new Enumeration();
                case LanguageElementType.EnumElement:
                    return new EnumElement();
                case LanguageElementType.AttributeSection:
                    return new AttributeSection();
                case LanguageElementType.Event:
                    return new VBEvent();
                case LanguageElementType.Delegate:
                    return new DelegateDefinition();
                case LanguageElementType.Method:
                    return new Method();
                case LanguageElementType.Param:
                    return new Param();
                case LanguageElementType.MethodCall:
                    return new MethodCall();
                case LanguageElementType.Property:
                    return new VBProperty();
                case LanguageElementType.PropertyGet:
                    return new VBProperty();
                case LanguageElementType.PropertySet:
                    return new VBProperty();
                case LanguageElementType.Variable:
                    return new Variable();
                case LanguageElementType.LocalVariable:
                    return new InitializedVariable();
                case LanguageElementType.With:
                    return new With();
                case LanguageElementType.While:
                    return new While();
                case LanguageElementType.Lock:
                    return new Lock();
                case LanguageElementType.Switch:
                    return new Switch();
                case LanguageElementType.Resume:
                    return new Resume();
                case LanguageElementType.RemoveHandler:
                    return new RemoveHandler();
                case LanguageElementType.If:
                    return new If();
                case LanguageElementType.For:
                    return new VBFor();
                case LanguageElementType.ForEach:
                    return new VBForEach();
                case LanguageElementType.Else:
                    return new Else();
                case LanguageElementType.ElseIf:
                    return new ElseIf();
                case LanguageElementType.Assignment:
                    return new Assignment();
                case LanguageElementType.Try:
                    return new Try();
                case LanguageElementType.Finally:
                    return new Finally();
                case LanguageElementType.Catch:
                    return new Catch();
                case LanguageElementType.Throw:
                    return new Throw();
                case LanguageElementType.Return:
                    return new Return();
                case LanguageElementType.Goto:
                    return new Goto();
                case LanguageElementType.Label:
                    return new Label();
            }
            return null;
        }

        /// <summary>
        /// Created on first access and then reused by every instance through the static field. The
        /// parser version is read from the host's Visual Studio version only on that first call, so
        /// a later change to the setting does not replace the cached object.
        /// </summary>
        public static VBLanguageExtensionBase VBLanguage
        {
            get
            {
                if (_VBLanguage == null)
                {
                    ParserVersion parserVersion = ParserServices.GetParserVersion((DevExpress.ZenmeRix.Common.VisualStudioVersion)CodeRush.VSSettings.VisualStudioVersion);
                    _VBLanguage = VBLanguageExtensionBase.FromVisualStudioVersion(parserVersion);
                }
                return _VBLanguage;
            }
        }

        #region Components
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The language extension whose events the lngExtVB_ handlers answer.
        /// </summary>
        private LanguageExtension lngExtVB;
        /// <summary>
        /// Context Editor\Code\InModule, answered by ctxInModule_ContextSatisfied.
        /// </summary>
        private ContextProvider ctxInModule;
        /// <summary>
        /// Context Editor\Line\HasLineContinuation, answered by
        /// IsLineContinuation_ContextSatisfied.
        /// </summary>
        private ContextProvider ctxHasLineContinuation;
        /// <summary>
        /// Context Editor\Code\InXMLLiteral, answered by ctxInXMLLiteral_ContextSatisfied.
        /// </summary>
        private ContextProvider ctxInXMLLiteral;
        /// <summary>
        /// Context Editor\Code\InArrayNameModifier, answered by
        /// ctxInArrayNameModifier_ContextSatisfied.
        /// </summary>
        private ContextProvider ctxInArrayNameModifier;
        #endregion

        #region FormatRegion
        /// <summary>
        /// Produces the same keywords set in RegionKeywords, with the caption quoted; for example,
        /// caption Init gives the header #Region "Init" and the footer #End Region.
        /// </summary>
        private void lngExtVB_FormatRegion(string caption, ref string header, ref string footer)
        {
            header = string.Format("#Region \"{0}\"", caption);
            footer = string.Format("#End Region");
        }
        #endregion
        #region FormatUsingDirective
        /// <summary>
        /// VB's counterpart of a using directive; for example, System.Text becomes Imports
        /// System.Text.
        /// </summary>
        private void lngExtVB_FormatUsingDirective(string aNamespace, ref string aUsingDirective)
        {
            aUsingDirective = string.Format("Imports {0}", aNamespace);
        }
        #endregion
        #region GetEscapedString
        /// <summary>
        /// Collapses each doubled quote into a single one, so a""b becomes a"b; isVerbatim does not
        /// change the result.
        /// </summary>
        private void lngExtVB_GetEscapedString(string value, bool isVerbatim, ref string escapedValue)
        {
            escapedValue = value.Replace("\"\"", "\"");
        }
        #endregion
        #region GetParser
        /// <summary>
        /// A new parser is handed out on each request, tagged with the parser version mapped from
        /// the current Visual Studio version, the same mapping the VBLanguage property uses once.
        /// </summary>
        private void lngExtVB_GetParser(ref ParserBase aParser)
        {
            VB10Parser parser = new VB10Parser();
            ParserVersion version = ParserServices.GetParserVersion((DevExpress.ZenmeRix.Common.VisualStudioVersion)CodeRush.VSSettings.VisualStudioVersion);
            parser.VsVersion = version;
            aParser = parser;
        }
        #endregion
        #region GetFullTypeName
        /// <summary>
        /// Name mapping is delegated to the shared language object, as is the reverse mapping
        /// below.
        /// </summary>
        private void lngExtVB_GetFullTypeName(string simpleName, ref string fullName)
        {
            fullName = VBLanguage.GetFullTypeName(simpleName);
        }
        #endregion
        #region GetSimpleTypeName
        private void lngExtVB_GetSimpleTypeName(string aFullTypeName, ref string aSimpleTypeName)
        {
            aSimpleTypeName = VBLanguage.GetSimpleTypeName(aFullTypeName);
        }
        #endregion
        #region GetVisibility
        /// <summary>
        /// VB spells internal as Friend, so Internal maps to Friend and ProtectedInternal maps to
        /// Protected Friend. Any other visibility sets aSupported to false and leaves aName
        /// unchanged; mapped values leave aSupported as the caller passed it.
        /// </summary>
        private void lngExtVB_GetVisibility(MemberVisibility aVisibility, ref string aName, ref bool aSupported)
        {
            switch (aVisibility)
            {
                case MemberVisibility.Public:
                    aName = "Public";
                    break;

                case MemberVisibility.Private:
                    aName = "Private";
                    break;

                case MemberVisibility.Protected:
                    aName = "Protected";
                    break;

                case MemberVisibility.Internal:
                    aName = "Friend";
                    break;

                case MemberVisibility.ProtectedInternal:
                    aName = "Protected Friend";
                    break;

                default:
                    aSupported = false;
                    break;
            }
        }
        #endregion
        #region GetCaretLocation
        /// <summary>
        /// Only the text to the left and right of the caret decides the location; activeElement is
        /// not consulted.
        /// </summary>
        private CaretLocation lngExtVB_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement)
        {
            return VBCaretLocationHelper.GetCaretLocation(leftText, rightText);
        }
        #endregion
        #region CheckKeyword
        private void lngExtVB_CheckKeyword(string keyword, ref bool result)
        {
            result = VBLanguage.CheckKeyword(keyword);
        }
        #endregion
        #region CreateLanguageElement
        /// <summary>
        /// Uses the public factory above, so an element kind it does not list yields a null Result.
        /// </summary>
        private void lngExtVB_CreateLanguageElement(CreateLanguageElementEventArgs ea)
        {
            ea.Result = CreateLanguageElement(ea.ElementType);
        }
        #endregion
        #region GetCodeDomProvider
        /// <summary>
        /// Each request gets a fresh VBCodeProvider rather than a shared one.
        /// </summary>
        private void lngExtVB_GetCodeDomProvider(ref System.CodeDom.Compiler.CodeDomProvider provider)
        {
            provider = new VBCodeProvider();
        }
        #endregion
        #region GetVariableRemoveRanges
        /// <summary>
        /// Collects the text spans to delete when a variable is removed, appending them to ranges.
        /// A null variable adds nothing.
        /// </summary>
        private void lngExtVB_GetVariableRemoveRanges(Variable variable, ArrayList ranges)
        {
            if (ranges == null)
                ranges = new ArrayList();
            if (variable != null)
            {
                // just variable
                if (!variable.IsInDeclarationList)
                {
                    // Outside a declaration list, the variable's whole Range is the only span
                    // removed.
                    ranges.Add(variable.Range);
                    return;
                }

                // First in a list, the span runs from this name to the next variable's name,
                // taking the separating comma with it; in Dim a, b the text "a, " goes. This
                // relies on NextVariable being set whenever IsStart is true.
                if (variable.IsStart)
                {
                    Variable next = variable.NextVariable;
                    ranges.Add(new SourceRange(variable.NameRange.Start, next.NameRange.Start));
                }
                else if (variable.IsEnd || variable.IsMiddle)
                {
                    // Later in a list, spans start at the previous variable's end so that the
                    // comma before this variable is removed as well.
                    Variable prev = variable.PreviousVariable;
                    // When the previous variable carries its own type, everything from its end to
                    // this variable's end goes in one span.
                    if (prev.HasType)
                        ranges.Add(new SourceRange(prev.Range.End, variable.Range.End));
                    else
                    {
                        // Otherwise the previous variable may share this variable's type clause,
                        // as in Dim a, b As Integer, so only the text up to this name is removed
                        // and the type stays for the rest. An initialized variable also loses the
                        // text after its type, its initializer.
                        ranges.Add(new SourceRange(prev.Range.End, variable.NameRange.End));
                        if (variable as InitializedVariable != null)
                            ranges.Add(new SourceRange(variable.TypeRange.End, (variable as InitializedVariable).Range.End));
                    }
                }
            }
        }
        #endregion
        #region CheckBuiltInType
        private void lngExtVB_CheckBuiltInType(string typeName, ref bool result)
        {
            result = VBLanguage.IsStandardType(typeName);
        }
        #endregion
        #region GetExpressionCodeGenerator
        /// <summary>
        /// Visual Studio 2010 and later get VBExpressionCodeGen, and earlier versions get the VB90
        /// variant; each generator receives its own new VBCodeGen.
        /// </summary>
        private void lngExtVB_GetExpressionCodeGenerator(ref ExpressionCodeGenBase generator)
        {
            if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                generator = new VBExpressionCodeGen(new VBCodeGen());
            else
                generator = new VB90ExpressionCodeGen(new VBCodeGen());
        }
        #endregion
        #region GetXmlCodeGenerator
        private void lngExtVB_GetXmlCodeGenerator(ref XmlCodeGenBase generator)
        {
            generator = new VBXmlCodeGen(new VBCodeGen());
        }
        #endregion
        #region GetLanguageElementCodeGenerator
        /// <summary>
        /// Picks a generator by the element's class, testing in the order written, and the first
        /// match wins, so an element that is both an Expression and a Member gets the expression
        /// generator. A null element, or one matching none of the tests, leaves generator null.
        /// </summary>
        private void lngExtVB_GetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator)
        {
            generator = null;
            if (element == null) return;

            if (element is Expression) // expressions
                generator = new VBExpressionCodeGen(new VBCodeGen());
            else if (element is Member) // members
                generator = new VBMemberCodeGen(new VBCodeGen());
            else if (element is Statement) // statements
                generator = new VBStatementCodeGen(new VBCodeGen());
            else if (element is SupportElement) // support elements
                generator = new VBSupportElementCodeGen(new VBCodeGen());
            else if (element is TypeDeclaration) // types
                generator = new VBTypeDeclarationCodeGen(new VBCodeGen());
            else if (element is XmlDocComment) // XML doc
                generator = new VBXmlCodeGen(new VBCodeGen());
            else if (element is NamespaceReference) // namespaces
                generator = new VBNamespaceReferenceGen(new VBCodeGen());
            else if (element is Namespace) // namespaces
                generator = new VBNamespaceGen(new VBCodeGen());
        }
        #endregion
        #region GetCodeBlockStart
        /// <summary>
        /// Finds where the body of a block begins. Null gives SourcePoint.Empty, and elements that
        /// are neither types nor delimited blocks use their own range start.
        /// </summary>
        private void lngExtVB_GetCodeBlockStart(LanguageElement element, ref SourcePoint start)
        {
            start = SourcePoint.Empty;
            if (element == null) return;

            start = element.Range.Start;

            if (element is TypeDeclaration)
            {
                TypeDeclaration type = (TypeDeclaration)element;
                start = new SourcePoint(type.Range.Start.Line + 1, 1);
                if (type.PrimaryAncestorType != null)
                    start = new SourcePoint(type.PrimaryAncestorType.Range.End.Line + 1, 1);
                if (type.SecondaryAncestorTypes != null && type.SecondaryAncestorTypes.Count > 0)
                {
                    int index = type.SecondaryAncestorTypes.Count - 1;
                    TypeReferenceExpression trExp = type.SecondaryAncestorTypes[index];
                    start = new SourcePoint(trExp.Range.End.Line + 1, 1);
                }
                // A type that ends on that line (written on one line) has its body before its End statement.
                if (start.Line > type.Range.End.Line && !type.BlockEnd.IsEmpty)
                    start = type.BlockEnd.Start;
            }
            else if (element is DelimiterCapableBlock)
            {
                DelimiterCapableBlock block = element as DelimiterCapableBlock;
                start = block.BlockCodeRange.Start;
                // If the block has no recorded code range, or the range starts on the block
                // opener's line (right after it), the body is taken to start at column 1 of the
                // line after the block opener.
                if (start.IsEmpty || start.Line == block.BlockStart.End.Line)
                    start = new SourcePoint(block.BlockStart.End.Line + 1, 1);
            }
        }
        #endregion
        #region GetLanguageElementCollapsibleRange
        private SourceRange lngExtVB_GetLanguageElementCollapsibleRange(LanguageElement element)
        {
            return VBLanguage.GetCollapsibleRangeFromLanguageElement(element);
        }
        #endregion
        #region GetLanguageElementIsCollapsible
        private bool lngExtVB_GetLanguageElementIsCollapsible(LanguageElement element)
        {
            return VBLanguage.IsLanguageElementCollapsible(element);
        }
        #endregion
        #region GetBlockNecessityInformation
        /// <summary>
        /// Reports a closing tag and point only for one-line If statements and single-line lambdas.
        /// All four fields are cleared first, so any other statement, or one that fails the checks
        /// below, reports empty values.
        /// </summary>
        private void lngExtVB_GetBlockNecessityInformation(LanguageElement statement, BlockInformationArgs ea)
        {
            ea.BlockStartTag = string.Empty;
            ea.BlockEndTag = string.Empty;
            ea.BlockStartPoint = SourcePoint.Empty;
            ea.BlockEndPoint = SourcePoint.Empty;
            if (statement is If)
                GetBlockInformation(statement as If, ea);
            else if (statement is LambdaExpression)
                GetBlockInformation(statement as LambdaExpression, ea);
        }

        /// <summary>
        /// Only a lambda whose range is non-empty, lies on one line and has both a first and a last
        /// child qualifies. It gets an empty start tag at the first child's start and End Sub at
        /// the last child's end.
        /// </summary>
        private void GetBlockInformation(LambdaExpression lambda, BlockInformationArgs ea)
        {
            if (lambda == null)
                return;

            SourceRange range = lambda.Range;
            if (range.IsEmpty)
                return;

            bool singleLine = range.LineCount == 1;
            if (!singleLine)
                return;

            LanguageElement firstNode = lambda.FirstChild;
            LanguageElement lastNode = lambda.LastChild;
            if (firstNode == null || lastNode == null)
                return;

            ea.BlockStartTag = "";
            ea.BlockStartPoint = firstNode.Range.Start;
            ea.BlockEndTag = "End Sub";
            ea.BlockEndPoint = lastNode.Range.End;
        }
        /// <summary>
        /// Only a one-line If with no Else qualifies. The end point comes from the block delimiters
        /// range, and an empty end leaves the cleared values; the start tag and start point stay
        /// empty in every case.
        /// </summary>
        private void GetBlockInformation(If ifStatement, BlockInformationArgs ea)
        {
            if (ifStatement == null)
                return;

            if (!ifStatement.IsOneLine || ifStatement.HasElseStatement)
                return;

            SourceRange bodyRange = SourceModelUtils.GetBlockDelimitersRange(ifStatement);
            if (bodyRange.End.IsEmpty)
                return;

            ea.BlockEndTag = "End If";
            ea.BlockEndPoint = bodyRange.End;
        }
        #endregion

        /// <summary>
        /// Returns the active type only when it is a Module; a class, a structure or no active type
        /// gives null.
        /// </summary>
        private LanguageElement GetActiveModule()
        {
            LanguageElement activeType = CodeRush.Source.ActiveType;
            if (activeType == null || activeType.ElementType != LanguageElementType.Module)
                return null;
            return activeType;
        }

        private void ctxInModule_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            LanguageElement activeModule = GetActiveModule();
            ea.Satisfied = activeModule != null;
        }

        private void lngExtVB_GetCodeGenerator(ref CodeGen generator)
        {
            generator = VBLanguage.GetCodeGenerator();
        }

        /// <summary>
        /// Leaves the collection as passed, adding no assembly names.
        /// </summary>
        private void lngExtVB_GetDefaultAssemblyReferences(ref StringCollection assemblyNames)
        {
        }

        /// <summary>
        /// These handlers only relay the shared language object's answer for continue statements,
        /// tokens, projects, loaders and element builders.
        /// </summary>
        private string lngExtVB_GetContinueStatement()
        {
            return VBLanguage.GetContinueStatement();
        }

        private string lngExtVB_GetTokenCategory(Token token)
        {
            return VBLanguage.GetTokenCategory(token);
        }

        private TokenCollection lngExtVB_GetTokens(string text)
        {
            return VBLanguage.GetTokenCollection(text);
        }

        private void lngExtVB_CheckProject(EnvDTE.Project project, ref bool isSupported)
        {
            isSupported = VBLanguage.IsProjectSupported(project);
        }

        private void lngExtVB_GetProjectLoader(ref ProjectLoaderBase loader)
        {
            loader = VBLanguage.CreateProjectLoader();
        }

        private void lngExtVB_GetElementBuilder(ref ElementBuilder builder)
        {
            builder = VBLanguage.GetElementBuilder();
        }


        /// <summary>
        /// A word that is a keyword or a standard type name is wrapped in brackets, so Integer
        /// becomes [Integer]. Other words, null and empty strings come back unchanged.
        /// </summary>
        private void lngExtVB_GetIdentifierFromKeyword(ref string keyword)
        {
            if (keyword == null || keyword.Length == 0)
            {
                return;
            }

            bool bConvertKeywordToIdentifier = VBLanguage.CheckKeyword(keyword) || VBLanguage.IsStandardType(keyword);
            if (!bConvertKeywordToIdentifier)
            {
                return;
            }

            keyword = string.Format("[{0}]", keyword);
        }

        /// <summary>
        /// Brackets are stripped only when both [ and ] occur, and then every bracket is removed,
        /// so [Select] becomes Select while a[b stays unchanged.
        /// </summary>
        private void lngExtVB_RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier)
        {
            if (identifier == null || identifier.Length <= 0)
            {
                return;
            }

            if (!identifier.Contains("[") || !identifier.Contains("]"))
            {
                return;
            }

            identifier = identifier.Replace("[", string.Empty).Replace("]", string.Empty);
        }

        private string lngExtVB_GetImplementsCode(Interface element, Member member, bool isFirstImplements)
        {
            return VBLanguage.GenerateImplementsCode(element, member, isFirstImplements);
        }

        private void lngExtVB_ImplementInterface(TypeDeclaration type, Interface newInterface)
        {
            VBLanguage.ImplementInterfaceForType(type, newInterface);
        }

        private ITypeLinkClient lngExtVB_ProvideTypeLinkClient()
        {
            return VBLanguage.GetTypeLinkClient();
        }

        private ILinkClient lngExtVB_ProvideLinkClient()
        {
            return VBLanguage.GetLinkClient();
        }

        /// <summary>
        /// Every type parameter gets the same null reference expression, whatever its name.
        /// </summary>
        private void lngExtVB_GetTypeParameterInitializer(string name, ref Expression initializer)
        {
            initializer = VBLanguage.GetNullReferenceExpression();
        }

        private void lngExtVB_GetNullReferenceExpression(ref Expression expr)
        {
            expr = VBLanguage.GetNullReferenceExpression();
        }

        private Expression lngExtVB_GetDefaultValueExpression(PrimitiveExpression primitive)
        {
            return VBLanguage.GetDefaultValueExpression(primitive);
        }

        private void lngExtVB_CheckNumber(string number, ref bool result)
        {
            result = VBLanguage.CheckNumber(number);
        }

        private void lngExtVB_GetObjectTypeReferenceExpression(ref TypeReferenceExpression expr)
        {
            expr = VBLanguage.GetObjectTypeReferenceExpression();
        }

        /// <summary>
        /// Passes no resolver, so CheckExtensionMethod creates its own SourceTreeResolver.
        /// </summary>
        private void lngExtVB_CheckExtensionMethod(IMethodElement method, ref bool isExtension)
        {
            isExtension = CheckExtensionMethod(null, method);
        }

        private void lngExtVB_GetBuiltInTypeWideningConversionTable(out Hashtable conversionTable)
        {
            conversionTable = VBLanguage.GetBuiltInTypeWideningConversionTable();
        }

        /// <summary>
        /// Satisfied when the line above the caret ends with an explicit underscore, or when the
        /// word before the caret is Select and the end of the line above lies inside a query
        /// expression.
        /// </summary>
        private void IsLineContinuation_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            int caretLine = CodeRush.Caret.Line;

            // Ignore first line.
            if (caretLine < 2)
            {
                ea.Satisfied = false;
                return;
            }

            //	Get last line text.
            TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
            int line = caretLine - 1;
            string lineText = activeTextDocument.GetText(line);

            // Index of the last character; an empty line gives -1, which the implicit check
            // rejects through its pos < 1 test.
            int pos = lineText.Length - 1;

            //	IsLineContinuation.
            ea.Satisfied = HasLineContinuation(lineText, line) || HasImplicitLineContinuation(pos, line);
        }

        /// <summary>
        /// True only when the line's last character is an underscore and the parsed node at that
        /// spot exists and is not an XML element or value, so an underscore that is text inside an
        /// XML literal is not taken as a continuation.
        /// </summary>
        private bool HasLineContinuation(string lineStr, int lineNumer)
        {
            if (lineStr == null || lineStr == string.Empty)
            {
                return false;
            }

            int pos = lineStr.Length - 1;

            //	Get active node.
            LanguageElement node = GetNodeFromActiveDocument(lineNumer, pos);
            if (node == null || (node.ElementType == LanguageElementType.XmlElement) ||
                (node.ElementType == LanguageElementType.XmlValue))
            {
                return false;
            }

            char chr = lineStr[pos];

            return chr == '_';
        }

        /// <summary>
        /// Takes the last space-separated word of the text before the caret; for before text "
        /// Select" the word is Select. TrimStart with an empty array trims leading whitespace.
        /// </summary>
        private bool HasImplicitLineContinuation(int pos, int lineNumer)
        {
            // Get the keyword before carret
            string before;
            string after;
            CodeRush.Caret.GetSurroundingText(out before, out after);
            if (string.IsNullOrEmpty(before))
            {
                return false;
            }

            string[] items = before.TrimStart(new char[0]).Split(new char[] { ' ' });

            if (items == null || items.Length == 0)
            {
                return false;
            }

            string templateName = items[items.Length - 1];

            return HasImplicitLineContinuation(pos, lineNumer, templateName);
        }

        /// <summary>
        /// The word must equal Select in any letter case, and pos &lt; 1 rejects lines shorter than
        /// two characters.
        /// </summary>
        private bool HasImplicitLineContinuation(int pos, int lineNumer, string templateName)
        {
            if (string.IsNullOrEmpty(templateName) || pos < 1)
            {
                return false;
            }

            return ((string.Compare(templateName, "Select", true) == 0) && (IsLineInSQL(lineNumer, pos)));
        }


        private LanguageElement GetNodeFromActiveDocument(int line, int pos)
        {
            TextDocument activeTextDocument = CodeRush.Documents.ActiveTextDocument;
            return activeTextDocument.GetNodeAt(line, pos);
        }

        /// <summary>
        /// Looks at the node at the given point and is true when it is an expression inside a
        /// query.
        /// </summary>
        private bool IsLineInSQL(int line, int pos)
        {
            Expression exp = GetNodeFromActiveDocument(line, pos) as Expression;
            return IsSqlEnd(exp);
        }

        /// <summary>
        /// Walks up through parents only while they are expressions, so the walk stops at the first
        /// statement or other non-expression parent.
        /// </summary>
        private bool IsSqlEnd(Expression exp)
        {
            while (exp != null)
            {
                if (exp is QueryExpression)
                {
                    return true;
                }
                exp = exp.Parent as Expression;
            }

            return false;
        }

        /// <summary>
        /// Builds the expression valueName Is followed by the language's null reference expression.
        /// </summary>
        private Expression lngExtVB_GetNullCheckExpression(string valueName)
        {
            ElementReferenceExpression valuePathExp = new ElementReferenceExpression(valueName);
            Expression nullReferenceExpression = VBLanguage.GetNullReferenceExpression();

            Expression isNullCompareExpress = new Is(valuePathExp, nullReferenceExpression);
            return isNullCompareExpress;
        }

        private void lngExtVB_GetOverloadableOperatorName(OperatorType op, int count, ref string operatorName)
        {
            operatorName = VBOperatorHelper.GetOperatorName(op, count);
        }

        /// <summary>
        /// Satisfied for any XML node at the caret except embedded ASP code blocks.
        /// </summary>
        private void ctxInXMLLiteral_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            XmlNode node = CodeRush.Source.Active as XmlNode;
            if (node == null || (node is AspCodeEmbedding))
            {
                ea.Satisfied = false;
                return;
            }
            ea.Satisfied = true;
        }

        private void lngExtVB_GetBuiltInTypeNarrowingConversionTable(out Hashtable conversionTable)
        {
            conversionTable = VBLanguage.GetBuiltInTypeNarrowingConversionTable();
        }

        /// <summary>
        /// Reparses first when the text has changed so the active node matches the current text.
        /// Satisfied when the active node is an ArrayNameModifier or sits inside one; with no
        /// active node, Satisfied is left as the caller set it.
        /// </summary>
        private void ctxInArrayNameModifier_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            CodeRush.Source.ParseIfTextChanged();
            LanguageElement activeNode = CodeRush.Source.Active;
            if (activeNode == null)
            {
                return;
            }
            ArrayNameModifier mod = activeNode as ArrayNameModifier;
            if (mod == null)
            {
                mod = activeNode.GetParent(LanguageElementType.ArrayNameModifier) as ArrayNameModifier;
            }
            ea.Satisfied = mod != null;
        }

        private void lngExtVB_InheritType(TypeDeclaration type, TypeDeclaration ancestor)
        {
            VBLanguage.InheritType(type, ancestor);
        }

        /// <summary>
        /// Two uppercase hex digits with VB's &amp;H prefix; 10 gives &amp;H0A and 255 gives
        /// &amp;HFF.
        /// </summary>
        private string lngExtVB_GetHexadecimalValuePresentation(byte color)
        {
            return string.Format("&H{0:X2}", color);
        }

        /// <summary>
        /// VB's keyword for a class that cannot be inherited.
        /// </summary>
        private string lngExtVB_GetSealedKeyword()
        {
            return "NotInheritable";
        }

        private bool lngExtVB_NeedPopulateArrayWithInitialValues()
        {
            return VBLanguage.NeedPopulateArrayWithInitialValues();
        }

        /// <summary>
        /// A cheap name filter before resolving: it accepts only an attribute named Extension or
        /// ExtensionAttribute, in any letter case, that is written with no arguments.
        /// </summary>
        private bool CanCheckExtensionAttribute(IAttributeElement attribute)
        {
            if (attribute == null)
                return false;
            string name = attribute.Name;
            if (string.IsNullOrEmpty(name) == true)
                return false;
            if (attribute.Arguments != null && attribute.Arguments.Count > 0)
                return false;
            return (string.Compare(name, "Extension", true) == 0 || string.Compare(name, "ExtensionAttribute", true) == 0);
        }

        /// <summary>
        /// A method counts as an extension only when its parent type is a module and one of its
        /// attributes passes the name filter and resolves to
        /// System.Runtime.CompilerServices.ExtensionAttribute. A matching name that resolves
        /// elsewhere or not at all is skipped, and the first confirmed attribute returns true.
        /// </summary>
        private bool CheckExtensionMethod(ISourceTreeResolver resolver, IMethodElement method)
        {
            if (method == null || !(method.ParentType is IModuleElement))
                return false;
            var attributes = (method as IHasAttributes).Attributes;
            if (attributes == null)
                return false;
            // A null resolver is replaced with a new SourceTreeResolver.
            if (resolver == null)
                resolver = new SourceTreeResolver();
            foreach (IAttributeElement attribute in attributes)
            {
                if (CanCheckExtensionAttribute(attribute))
                {
                    IElement declaration = resolver.FindAttributeDeclaration(attribute);
                    if (declaration != null)
                        if (declaration.FullName == "System.Runtime.CompilerServices.ExtensionAttribute")
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the resolver carried in the event args, which may be null.
        /// </summary>
        private void lngExtVB_CheckIsExtensionMethod(object sender, CheckIsExtensionMethodEventArgs args)
        {
            args.Result = CheckExtensionMethod(args.Resolver, args.Method);
        }

        private void lngExtVB_GetTypeInheritanceArgs(TypeDeclaration type, string ancestorName, out SourcePoint insertionPoint, out string code)
        {
            VBLanguage.GetTypeInheritanceArgs(type, ancestorName, out insertionPoint, out code);
        }

        private void lngExtVB_GetBinaryOperatorType(PrimitiveType first, PrimitiveType second, ref PrimitiveType type)
        {
            type = VBLanguage.GetBinaryOperatorType(first, second);
        }

        /// <summary>
        /// VB names the hidden field of an auto-implemented property with a leading underscore.
        /// </summary>
        private string lngExtVB_GetBackingFieldPrefix()
        {
            return "_";
        }

        /// <summary>
        /// Wraps every identifier, unlike GetIdentifierFromKeyword, which brackets only keywords
        /// and type names; Name becomes [Name].
        /// </summary>
        private void lngExtVB_EscapeIdentifier(ref string identifier)
        {
            identifier = "[" + identifier + "]";
        }

        /// <summary>
        /// Shared by all plug-in instances and set once, by the VBLanguage getter.
        /// </summary>
        private static VBLanguageExtensionBase _VBLanguage;
    }
}
