/*
 * Supplies code-style answers to the editor: naming rules, default member visibility, formatting
 * switches and organization settings. It reads them from option storage into fields and serves
 * them through the service interface properties and through named string and context providers
 * that templates query. Name requests go from a provider handler to FormatFieldName,
 * FormatLocalName or FormatParamName, which share FormatIdentifier and pass it the matching style,
 * prefix and suffix. LoadSettings runs at plug-in start and again when the document language or a
 * relevant options page changes. Organization settings and the formatting service are built lazily
 * on first use and then cached.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using TextDocument=DevExpress.CodeRush.Core.TextDocument;
using Path=System.IO.Path;
using DorbeVia.Formatting;

#endregion

namespace DorbeVia {
	public class CodeStylePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn, DevExpress.ZenmeRix.CodeStyle.ICodeStyleServices {

		#region Fields
		/// <summary>
		/// Created in InitializePlugIn and cleaned up and nulled in FinalizePlugIn, so it is null
		/// before start and after shutdown; Format File and its availability check test for that.
		/// </summary>
		private VSIntegration _VSIntegration;
		/// <summary>
		/// Default-name records for the active language. FormatIdentifier looks a record up by the
		/// raw identifier, then by the simplified name, then by the full type name.
		/// </summary>
		private DefaultNameRecordCollection _DefaultNameRecordCollection;
		/// <summary>
		/// Copied from the collection's Enabled flag; when false, FormatIdentifier ignores
		/// default-name records entirely.
		/// </summary>
		private bool _UseDefVals;
		/// <summary>
		/// Each identifier kind has its own style, prefix and suffix. LoadDefaultSettings fills
		/// them first, then the identifier records for the active language overwrite them.
		/// </summary>
		private IdentiferStyle _FieldStyle;
		private string _FieldPrefix;
		private string _FieldSuffix;
		private IdentiferStyle _ParamStyle;
		private string _ParamPrefix;
		private string _ParamSuffix;
		private IdentiferStyle _LocalStyle;
		private string _LocalPrefix;
		private string _LocalSuffix;
		/// <summary>
		/// Visibility settings for ordinary files. The scope string providers and the Scope
		/// properties return nothing or the default value while this is null.
		/// </summary>
		private ScopeOptions _ScopeOptions;
		/// <summary>
		/// Used in place of _ScopeOptions by the string providers when the active document's name,
		/// minus its extension, contains ".aspx".
		/// </summary>
		private ScopeOptions _CodeBehindScopeOptions;
		private bool _SuppressDefaultAccessModifiers;
		private bool _FormatTemplate;
		private bool _FormatSmartPaste;
		private bool _FormatDuplicateLine;
		private bool _FormatMultiLineEmbedding;
		private bool _FormatSingleLineEmbedding;
		private bool _FormatAutoDeclaration;
		private bool _FormatRefactoring;
		private bool _FormatSelectionInversion;
		private MethodReferenceStyle _MethodAsParameter;
		private bool _UseImplicitVariable;
		private bool _UseBuiltInTypes;
		/// <summary>
		/// Lazy cache behind OrganizationSettings; set to null when the organization options page
		/// changes so that the next access reloads it.
		/// </summary>
		private CodeOrganizationSettings _Settings;
		/// <summary>
		/// Created on first access to Formatting from the current _VSIntegration and dropped in
		/// FinalizePlugIn.
		/// </summary>
		private FormattingService _FormattingRules;
		#endregion

		#region Components
		/// <summary>
		/// Each provider is registered under the ProviderName set in InitializeComponent and
		/// answers through its matching _GetString or _ContextSatisfied handler.
		/// </summary>
		private DevExpress.CodeRush.Extensions.StringProvider spPropertyNameFromLocal;
		private DevExpress.CodeRush.Extensions.StringProvider spMethodScope;
		private DevExpress.CodeRush.Extensions.StringProvider spFieldScope;
		private DevExpress.CodeRush.Extensions.StringProvider spPropertyScope;
		private DevExpress.CodeRush.Extensions.StringProvider spTypeScope;
		private DevExpress.CodeRush.Extensions.StringProvider spEventScope;
		private DevExpress.CodeRush.Extensions.StringProvider spNestedTypeScope;
		private DevExpress.CodeRush.Extensions.StringProvider spPropertyNameFromParam;
		private DevExpress.CodeRush.Extensions.StringProvider spFormatFieldName;
		private DevExpress.CodeRush.Extensions.StringProvider spFormatParamName;
		private DevExpress.CodeRush.Extensions.StringProvider spFormatLocalName;
		private DevExpress.CodeRush.Extensions.StringProvider spPropertyNameFromField;
		private DevExpress.CodeRush.Extensions.StringProvider spConstantScope;
		private DevExpress.CodeRush.Extensions.StringProvider strPrefixLocal;
		private DevExpress.CodeRush.Extensions.StringProvider strSuffixLocal;
		private DevExpress.CodeRush.Extensions.StringProvider strPrefixField;
		private DevExpress.CodeRush.Extensions.StringProvider strSuffixField;
		private DevExpress.CodeRush.Extensions.StringProvider strPrefixParam;
		private DevExpress.CodeRush.Extensions.StringProvider strSuffixParam;
		private DevExpress.CodeRush.Extensions.StringProvider spRootFormatLocalName;
		private DevExpress.CodeRush.Extensions.StringProvider spRootFormatFieldName;
		private DevExpress.CodeRush.Extensions.StringProvider spRootFormatParamName;
		private DevExpress.CodeRush.Extensions.StringProvider spMethodAsParameter;
		private DevExpress.CodeRush.Core.Action actFormatFile;
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxCodeStyleUseImplicitVariable;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxCodeStyleDoNotGenerateByVal;
		private DevExpress.CodeRush.Extensions.ContextProvider ctxCodeStyleUseMemberSections;
		#endregion
		
		/// <summary>
		/// Only builds and wires the components; no settings are read until InitializePlugIn calls
		/// LoadSettings.
		/// </summary>
		public CodeStylePlugIn(){
			InitializeComponent();
		}

		/// <summary>
		/// Registers this instance as both the code-style engine and the parser code-style service,
		/// loads settings, then creates and initializes the VS integration helper.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeRush.Interfaces.RegisterCodeStyleEngine(this);
			ParserServices.RegisterCodeStyleService(this);
			LoadSettings();
			_VSIntegration = new VSIntegration(this);
			_VSIntegration.Init();
		}

		/// <summary>
		/// Reverses InitializePlugIn: unregisters both services, drops the cached formatting
		/// service and cleans up the integration helper before the base class finalizes.
		/// </summary>
		public override void FinalizePlugIn() {
			CodeRush.Interfaces.UnregisterCodeStyleEngine();
			ParserServices.UnregisterCodeStyleService();
			_FormattingRules = null;
			if (_VSIntegration != null)
			{
				_VSIntegration.CleanUp();
				_VSIntegration = null;
			}
			base.FinalizePlugIn();
		}

		#region InitializeComponent
		/// <summary>
		/// Bracketed by BeginInit and EndInit, this creates every provider, gives each one its
		/// provider name and parameters, and hooks up its handler. Providers that format names take
		/// a single required string parameter, and the method and property scope providers take an
		/// optional IsAbstract boolean.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeStylePlugIn));
			DevExpress.CodeRush.Core.Parameter formatFieldNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter formatParamNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter formatLocalNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter fieldNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter localNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter paramNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter methodIsAbstractParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			DevExpress.CodeRush.Core.Parameter propertyIsAbstractParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			DevExpress.CodeRush.Core.Parameter rootLocalNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter rootFieldNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter rootParamNameParam = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			this.spFormatFieldName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spFormatParamName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spFormatLocalName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spPropertyNameFromField = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spPropertyNameFromLocal = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spPropertyNameFromParam = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spMethodScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spFieldScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spPropertyScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spTypeScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spEventScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spNestedTypeScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spConstantScope = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strPrefixLocal = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strSuffixLocal = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strPrefixParam = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strSuffixParam = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strPrefixField = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.strSuffixField = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spRootFormatLocalName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spRootFormatFieldName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spRootFormatParamName = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.spMethodAsParameter = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
			this.actFormatFile = new DevExpress.CodeRush.Core.Action(this.components);
			this.ctxCodeStyleUseMemberSections = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.ctxCodeStyleUseImplicitVariable = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.ctxCodeStyleDoNotGenerateByVal = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.spFormatFieldName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatParamName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatLocalName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spFieldScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spTypeScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spEventScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spNestedTypeScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spConstantScope)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixField)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatLocalName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatFieldName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatParamName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodAsParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actFormatFile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleUseMemberSections)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleUseImplicitVariable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleDoNotGenerateByVal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spFormatFieldName
			// 
			this.spFormatFieldName.Description = resources.GetString("spFormatFieldName.Description");
			formatFieldNameParam.DefaultValue = "";
			formatFieldNameParam.Description = "Name of the field to format";
			formatFieldNameParam.Name = "Name";
			formatFieldNameParam.Optional = false;
			this.spFormatFieldName.Parameters.Add(formatFieldNameParam);
			this.spFormatFieldName.ProviderName = "FormatFieldName";
			this.spFormatFieldName.Register = true;
			this.spFormatFieldName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spFormatFieldName_GetString);
			// 
			// spFormatParamName
			// 
			this.spFormatParamName.Description = resources.GetString("spFormatParamName.Description");
			formatParamNameParam.DefaultValue = "";
			formatParamNameParam.Description = "Name of the parameter to format";
			formatParamNameParam.Name = "Name";
			formatParamNameParam.Optional = false;
			this.spFormatParamName.Parameters.Add(formatParamNameParam);
			this.spFormatParamName.ProviderName = "FormatParamName";
			this.spFormatParamName.Register = true;
			this.spFormatParamName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spFormatParamName_GetString);
			// 
			// spFormatLocalName
			// 
			this.spFormatLocalName.Description = resources.GetString("spFormatLocalName.Description");
			formatLocalNameParam.DefaultValue = "";
			formatLocalNameParam.Description = "Name of the local variable to format";
			formatLocalNameParam.Name = "Name";
			formatLocalNameParam.Optional = false;
			this.spFormatLocalName.Parameters.Add(formatLocalNameParam);
			this.spFormatLocalName.ProviderName = "FormatLocalName";
			this.spFormatLocalName.Register = true;
			this.spFormatLocalName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spFormatLocalName_GetString);
			// 
			// spPropertyNameFromField
			// 
			this.spPropertyNameFromField.Description = "Converts a field name (passed as a parameter to this StringProvider) to a property name. You can change style options in the Editor\\Code Style section of the CodeRush Options dialog.";
			fieldNameParam.DefaultValue = "";
			fieldNameParam.Description = "The field name to convert";
			fieldNameParam.Name = "FieldName";
			fieldNameParam.Optional = false;
			this.spPropertyNameFromField.Parameters.Add(fieldNameParam);
			this.spPropertyNameFromField.ProviderName = "PropertyNameFromField";
			this.spPropertyNameFromField.Register = true;
			this.spPropertyNameFromField.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spPropertyNameFromField_GetString);
			// 
			// spPropertyNameFromLocal
			// 
			this.spPropertyNameFromLocal.Description = "Converts a local name (passed as a parameter to this StringProvider) to a property name. You can change style options in the Editor\\Code Style section of the CodeRush Options dialog.";
			localNameParam.DefaultValue = "";
			localNameParam.Description = "The local name to convert";
			localNameParam.Name = "LocalName";
			localNameParam.Optional = false;
			this.spPropertyNameFromLocal.Parameters.Add(localNameParam);
			this.spPropertyNameFromLocal.ProviderName = "PropertyNameFromLocal";
			this.spPropertyNameFromLocal.Register = true;
			this.spPropertyNameFromLocal.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spPropertyNameFromLocal_GetString);
			// 
			// spPropertyNameFromParam
			// 
			this.spPropertyNameFromParam.Description = "Converts a parameter name (passed as a parameter to this StringProvider) to a property name. You can change style options in the Editor\\Code Style section of the CodeRush Options dialog.";
			paramNameParam.DefaultValue = "";
			paramNameParam.Description = "The parameter name to convert";
			paramNameParam.Name = "ParamName";
			paramNameParam.Optional = false;
			this.spPropertyNameFromParam.Parameters.Add(paramNameParam);
			this.spPropertyNameFromParam.ProviderName = "PropertyNameFromParam";
			this.spPropertyNameFromParam.Register = true;
			this.spPropertyNameFromParam.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spPropertyNameFromParam_GetString);
			// 
			// spMethodScope
			// 
			this.spMethodScope.Description = "Returns default scope for methods.";
			methodIsAbstractParam.DefaultValue = false;
			methodIsAbstractParam.Description = "Defines if member is abstract and scope can't be private.";
			methodIsAbstractParam.Name = "IsAbstract";
			methodIsAbstractParam.Optional = true;
			this.spMethodScope.Parameters.Add(methodIsAbstractParam);
			this.spMethodScope.ProviderName = "ScopeMethod";
			this.spMethodScope.Register = true;
			this.spMethodScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spMethodScope_GetString);
			// 
			// spFieldScope
			// 
			this.spFieldScope.Description = "Returns default scope for fields";
			this.spFieldScope.ProviderName = "ScopeField";
			this.spFieldScope.Register = true;
			this.spFieldScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spFieldScope_GetString);
			// 
			// spPropertyScope
			// 
			this.spPropertyScope.Description = "Returns default scope for properties.";
			propertyIsAbstractParam.DefaultValue = false;
			propertyIsAbstractParam.Description = "Defines if member is abstract and scope can't be private.";
			propertyIsAbstractParam.Name = "IsAbstract";
			propertyIsAbstractParam.Optional = true;
			this.spPropertyScope.Parameters.Add(propertyIsAbstractParam);
			this.spPropertyScope.ProviderName = "ScopeProperty";
			this.spPropertyScope.Register = true;
			this.spPropertyScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spPropertyScope_GetString);
			// 
			// spTypeScope
			// 
			this.spTypeScope.Description = "Returns default scope for types.";
			this.spTypeScope.ProviderName = "ScopeType";
			this.spTypeScope.Register = true;
			this.spTypeScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spTypeScope_GetString);
			// 
			// spEventScope
			// 
			this.spEventScope.Description = "Returns default scope for events.";
			this.spEventScope.ProviderName = "ScopeEvent";
			this.spEventScope.Register = true;
			this.spEventScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spEventScope_GetString);
			// 
			// spNestedTypeScope
			// 
			this.spNestedTypeScope.Description = "Returns default scope for nested types.";
			this.spNestedTypeScope.ProviderName = "ScopeNestedType";
			this.spNestedTypeScope.Register = true;
			this.spNestedTypeScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spNestedTypeScope_GetString);
			// 
			// spConstantScope
			// 
			this.spConstantScope.Description = "Returns default scope for constants.";
			this.spConstantScope.ProviderName = "ScopeConstant";
			this.spConstantScope.Register = true;
			this.spConstantScope.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spConstantScope_GetString);
			// 
			// strPrefixLocal
			// 
			this.strPrefixLocal.Description = "Returns the prefix associated with local variables for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strPrefixLocal.ProviderName = "PrefixLocal";
			this.strPrefixLocal.Register = true;
			this.strPrefixLocal.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strPrefixLocal_GetString);
			// 
			// strSuffixLocal
			// 
			this.strSuffixLocal.Description = "Returns the suffix associated with local variables for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strSuffixLocal.ProviderName = "SuffixLocal";
			this.strSuffixLocal.Register = true;
			this.strSuffixLocal.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strSuffixLocal_GetString);
			// 
			// strPrefixParam
			// 
			this.strPrefixParam.Description = "Returns the prefix associated with parameters for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strPrefixParam.ProviderName = "PrefixParam";
			this.strPrefixParam.Register = true;
			this.strPrefixParam.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strPrefixParam_GetString);
			// 
			// strSuffixParam
			// 
			this.strSuffixParam.Description = "Returns the suffix associated with parameters for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strSuffixParam.ProviderName = "SuffixParam";
			this.strSuffixParam.Register = true;
			this.strSuffixParam.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strSuffixParam_GetString);
			// 
			// strPrefixField
			// 
			this.strPrefixField.Description = "Returns the prefix associated with field variables for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strPrefixField.ProviderName = "PrefixField";
			this.strPrefixField.Register = true;
			this.strPrefixField.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strPrefixField_GetString);
			// 
			// strSuffixField
			// 
			this.strSuffixField.Description = "Returns the suffix associated with field variables for the active language based on customer settings (on the Editor\\Code Style\\Identifiers options page).";
			this.strSuffixField.ProviderName = "SuffixField";
			this.strSuffixField.Register = true;
			this.strSuffixField.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strSuffixField_GetString);
			// 
			// spRootFormatLocalName
			// 
			this.spRootFormatLocalName.Description = "Returns the local variable name formatted according to customer preferences (either camel case or pascal case) without a leading prefix or a trailing suffix.";
			rootLocalNameParam.DefaultValue = "";
			rootLocalNameParam.Description = "Name of the local variable to format";
			rootLocalNameParam.Name = "Name";
			rootLocalNameParam.Optional = false;
			this.spRootFormatLocalName.Parameters.Add(rootLocalNameParam);
			this.spRootFormatLocalName.ProviderName = "RootFormatLocalName";
			this.spRootFormatLocalName.Register = true;
			this.spRootFormatLocalName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spRootFormatLocalName_GetString);
			// 
			// spRootFormatFieldName
			// 
			this.spRootFormatFieldName.Description = "Returns the field variable name formatted according to customer preferences (either camel case or pascal case) without a leading prefix or a trailing suffix.";
			rootFieldNameParam.DefaultValue = "";
			rootFieldNameParam.Description = "Name of the local variable to format";
			rootFieldNameParam.Name = "Name";
			rootFieldNameParam.Optional = false;
			this.spRootFormatFieldName.Parameters.Add(rootFieldNameParam);
			this.spRootFormatFieldName.ProviderName = "RootFormatFieldName";
			this.spRootFormatFieldName.Register = true;
			this.spRootFormatFieldName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spRootFormatFieldName_GetString);
			// 
			// spRootFormatParamName
			// 
			this.spRootFormatParamName.Description = "Returns the parameter variable name formatted according to customer preferences (either camel case or pascal case) without a leading prefix or a trailing suffix.";
			rootParamNameParam.DefaultValue = "";
			rootParamNameParam.Description = "Name of the local variable to format";
			rootParamNameParam.Name = "Name";
			rootParamNameParam.Optional = false;
			this.spRootFormatParamName.Parameters.Add(rootParamNameParam);
			this.spRootFormatParamName.ProviderName = "RootFormatParamName";
			this.spRootFormatParamName.Register = true;
			this.spRootFormatParamName.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spRootFormatParamName_GetString);
			// 
			// spMethodAsParameter
			// 
			this.spMethodAsParameter.Description = "Returns the type reference of method that will be associated with refactorings (and code providers) that work with method references (on the Editor\\Code Style\\Identifiers options page).";
			this.spMethodAsParameter.ProviderName = "Method As Parameter";
			this.spMethodAsParameter.Register = true;
			this.spMethodAsParameter.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spMethodAsParameter_GetString);
			// 
			// actFormatFile
			// 
			this.actFormatFile.ActionName = "FormatFile";
			this.actFormatFile.ButtonText = "Format File";
			this.actFormatFile.CommonMenu = default(DevExpress.CodeRush.Menus.VsCommonBar);
			this.actFormatFile.Description = "Format File";
			this.actFormatFile.ImageBackColor = System.Drawing.Color.Empty;
			this.actFormatFile.ToolbarItem.ButtonIsPressed = false;
			this.actFormatFile.ToolbarItem.Caption = null;
			this.actFormatFile.ToolbarItem.Image = null;
			this.actFormatFile.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actFormatFile_Execute);
			this.actFormatFile.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actFormatFile_CheckAvailability);
			// 
			// ctxCodeStyleUseMemberSections
			// 
			this.ctxCodeStyleUseMemberSections.Description = "Satisfied if the Editor | Code Style | Organization | Use Member Section option is enabled.";
			this.ctxCodeStyleUseMemberSections.ProviderName = "Editor\\Code\\Style\\Use Member Sections";
			this.ctxCodeStyleUseMemberSections.Register = true;
			this.ctxCodeStyleUseMemberSections.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCodeStyleUseMemberSections_ContextSatisfied);
			// 
			// ctxCodeStyleUseImplicitVariable
			// 
			this.ctxCodeStyleUseImplicitVariable.Description = "Satisfied if the Editor | Code Style | Implicit Variable Usage | Use Implicit Variable option is enabled.";
			this.ctxCodeStyleUseImplicitVariable.ProviderName = "Editor\\Code\\Style\\Use Implicit Variable";
			this.ctxCodeStyleUseImplicitVariable.Register = true;
			this.ctxCodeStyleUseImplicitVariable.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCodeStyleUseImplicitVariable_ContextSatisfied);
			// 
			// ctxCodeStyleDoNotGenerateByVal
			// 
			this.ctxCodeStyleDoNotGenerateByVal.Description = "Satisfied if the Editor | Code Formatting | Other / LanguageSpecific | Do not generate the ByVal modifier option is enabled for the Visual Basic";
			this.ctxCodeStyleDoNotGenerateByVal.ProviderName = "Editor\\Code\\Style\\Do not generate the ByVal modifier";
			this.ctxCodeStyleDoNotGenerateByVal.Register = true;
			this.ctxCodeStyleDoNotGenerateByVal.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxCodeStyleDoNotGenerateByVal_ContextSatisfied);
			this.ctxCodeStyleDoNotGenerateByVal.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.ctxCodeStyleDoNotGenerateByVal_LanguageSupported);
			// 
			// CodeStylePlugIn
			// 
			this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.CodeStylePlugIn_DocumentLanguageChanged);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CodeStylePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.spFormatFieldName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatParamName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFormatLocalName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyNameFromParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spFieldScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spPropertyScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spTypeScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spEventScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spNestedTypeScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spConstantScope)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixLocal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strPrefixField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.strSuffixField)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatLocalName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatFieldName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spRootFormatParamName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spMethodAsParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actFormatFile)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleUseMemberSections)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleUseImplicitVariable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxCodeStyleDoNotGenerateByVal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		/// <summary>
		/// Wrappers that pair FormatIdentifier with the style, prefix and suffix for one identifier
		/// kind; rootOnly leaves the prefix and suffix off.
		/// </summary>
		private string FormatFieldName(string identifier, bool rootOnly) {
			return FormatIdentifier(identifier, _FieldStyle, _FieldPrefix, _FieldSuffix, rootOnly);
		}

		private string FormatLocalName(string identifier, bool rootOnly) {
			return FormatIdentifier(identifier, _LocalStyle, _LocalPrefix, _LocalSuffix, rootOnly);
		}

		private string FormatParamName(string identifier, bool rootOnly) {
			return FormatIdentifier(identifier, _ParamStyle, _ParamPrefix, _ParamSuffix, rootOnly);
		}

		/// <summary>
		/// Collects the active language's member, pointer and type access operators, skipping any
		/// that are null or empty, so the result can hold zero to three entries.
		/// </summary>
		private string[] GetDelimiters() {
			ArrayList list = new ArrayList();
			if (!CodeRush.StrUtil.IsNullOrEmpty(CodeRush.Language.MemberAccessOperator))
			{
				list.Add(CodeRush.Language.MemberAccessOperator);
			}
			if (!CodeRush.StrUtil.IsNullOrEmpty(CodeRush.Language.PointerAccessOperator))
			{
				list.Add(CodeRush.Language.PointerAccessOperator);
			}
			if (!CodeRush.StrUtil.IsNullOrEmpty(CodeRush.Language.TypeAccessOperator))
			{
				list.Add(CodeRush.Language.TypeAccessOperator);
			}
			return (string[])list.ToArray(typeof(string));
		}

		/// <summary>
		/// Returns the largest LastIndexOf position over all values, and through lastValue the
		/// delimiter found there. It returns -1 with an empty lastValue for empty text, no values,
		/// or no match. For "A::B.C" with "::" and ".", "::" is at 1 and "." is at 4, so it returns
		/// 4 and ".".
		/// </summary>
		private int GetLastIndex(string text, string[] values, out string lastValue) {
			lastValue = string.Empty;
			int startIndex = -1;
			if (CodeRush.StrUtil.IsNullOrEmpty(text) || values == null || values.Length == 0)
				return startIndex;
			int length = values.Length;
			for (int i = 0; i < length; i++) {
				int num3 = text.LastIndexOf(values[i]);
				if (num3 > startIndex) {
					startIndex = num3;
					lastValue = values[i];
				}
			}
			return startIndex;
		}

		/// <summary>
		/// A name matches when it carries the prefix and suffix, is longer than the prefix, and its
		/// first character after the prefix has the case the style requires. With camel case and
		/// prefix "_", "_count" passes because 'c' is lower case. Any other style always fails.
		/// </summary>
		private bool HasSimilarStyle(string name, IdentiferStyle style, string prefix, string suffix) {
			if (CodeRush.StrUtil.IsNullOrEmpty(name) || prefix == null || suffix == null)
				return false;
			if (!name.StartsWith(prefix))
				return false;
			if (!name.EndsWith(suffix))
				return false;
			if (name.Length <= prefix.Length)
				return false;
			switch (style) {
				case IdentiferStyle.CamelCase:
					return char.IsLower(name, prefix.Length);
				case IdentiferStyle.PascalCase:
					return char.IsUpper(name, prefix.Length);
				default:
					return false;
			}
		}

		/// <summary>
		/// Keeps only the text after the last access operator, so "a.b.c" becomes "c". Null or
		/// empty input gives an empty string, and a name with no delimiter comes back unchanged.
		/// </summary>
		private string RemoveDelimiters(string name) {
			string lastValue;
			if (name == null || name == string.Empty)
				return string.Empty;
			string[] delimiters = GetDelimiters();
			if (delimiters == null || delimiters.Length == 0)
				return name;
			int lastIndex = GetLastIndex(name, delimiters, out lastValue);
			if (lastIndex < 0)
				return name;
			return name.Substring(lastIndex + lastValue.Length);
		}

		/// <summary>
		/// Maps the stored method-reference style to the string returned by the "Method As
		/// Parameter" provider. Any value outside the three handled cases yields an empty string.
		/// </summary>
		private string MethodAsParameter() {
			string result = string.Empty;
			switch (_MethodAsParameter) {
				case MethodReferenceStyle.AlwaysUseDelegates:
					result = "UseDelegateAlways";
					break;
				case MethodReferenceStyle.WhenNeededUseDelegates:
					result = "UseDelegateWhenNeeded";
					break;
				case MethodReferenceStyle.AlwaysUseMethodReferences:
					result = "UseMethodReferences";
					break;
			}
			return result;
		}

		/// <summary>
		/// Drops every character the active language rejects as an identifier character. When
		/// useUppercase is set, the next kept character is upper-cased. So "first-name" becomes
		/// "firstName" if '-' is rejected and letters are accepted. Null or empty input is returned
		/// as is.
		/// </summary>
		private string RemoveNotTrailingSymbols(string name, bool useUppercase) {
			if (CodeRush.StrUtil.IsNullOrEmpty(name))
				return name;
			int length = name.Length;
			string result = string.Empty;
			bool prevSymbolIsBad = false;
			for (int i = 0; i < length; i++) {
				char c = name[i];
				if (!CodeRush.Language.IsTrailingIdentifierChar(c))
					prevSymbolIsBad = true;
				else {
					if (prevSymbolIsBad && useUppercase)
						c = char.ToUpper(c);
					prevSymbolIsBad = false;
					result += c.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Decides whether name already begins with prefix. A prefix that does not start with a
		/// letter, such as "_", only has to occur at index 0. A letter prefix such as "m" also
		/// needs the next character to be upper case or a repeat of the prefix. So "mName" and
		/// "mmx" count as prefixed, while "message" does not.
		/// </summary>
		private bool NameStartsWithPrefix(string name, string prefix) {
			if (CodeRush.StrUtil.IsNullOrEmpty(name) || CodeRush.StrUtil.IsNullOrEmpty(prefix))
				return false;
			int prefixIndex = name.IndexOf(prefix);
			if (prefixIndex != 0)
				return false;
			int prefixLen = prefix.Length;
			if (name.Length == prefixLen)
				return true;
			if (!Char.IsLetter(prefix[0]))
				return true;
			string restOfName = name.Substring(prefixLen);
			return restOfName.StartsWith(prefix) || Char.IsUpper(name, prefixLen);
		}

		/// <summary>
		/// Builds a styled identifier in several steps. It simplifies the name, strips
		/// access-operator qualifiers, and optionally swaps in a configured default name. Then it
		/// removes characters that are not valid in an identifier, applies camel or pascal case to
		/// the first character after any existing prefix, and adds whatever prefix or suffix is
		/// missing. With camel case and prefix "_", "Customer" becomes "_customer". "_Customer" is
		/// found to be prefixed already, so only index 1 is lowered, giving "_customer".
		/// </summary>
		private string FormatIdentifier(string identifier, IdentiferStyle style, string prefix, string suffix, bool rootOnly) {
			if (string.IsNullOrEmpty(identifier))
				return string.Empty;
			string name = CodeRush.Language.GetSimpleTypeName(identifier);
			name = RemoveDelimiters(name);
			// Records are tried by raw identifier, then simplified name, then full type name. Only
			// a non-empty default value replaces the name.
			if (_UseDefVals) {
				DefaultNameRecord record = _DefaultNameRecordCollection[identifier];
				if (record == null)
					record = _DefaultNameRecordCollection[name];
				if (record == null)
					record = _DefaultNameRecordCollection[CodeRush.Language.GetFullTypeName(identifier)];
				if (record != null && record.DefaultValue != null && record.DefaultValue != string.Empty)
					name = record.DefaultValue;
			}
			if (name == null)
				return string.Empty;
			name = RemoveNotTrailingSymbols(name, true);
			// hasPrefix and hasPostfix mean that the affix is still missing and has to be added,
			// not that it is present.
			bool hasPrefix = prefix != null && prefix != string.Empty && !NameStartsWithPrefix(name, prefix);
			bool hasPostfix = suffix != null && suffix != string.Empty && !name.EndsWith(suffix);
			if (name.Length > 0) {
				int startIndex = 0;
				// When the name already carries the prefix, casing starts after it; the startIndex
				// < name.Length check keeps a name made only of the prefix from being indexed past
				// its end.
				if (!hasPrefix && !string.IsNullOrEmpty(prefix))
					startIndex = prefix.Length;
				if (startIndex < name.Length) {
					char[] charArray;
					switch (style) {
						case IdentiferStyle.CamelCase:
							charArray = name.ToCharArray();
							charArray[startIndex] = char.ToLower(charArray[startIndex]);
							name = new string(charArray);
							break;
						case IdentiferStyle.PascalCase:
							charArray = name.ToCharArray();
							charArray[startIndex] = char.ToUpper(charArray[startIndex]);
							name = new string(charArray);
							break;
					}
				}
			}
			// If the fully affixed name would be a built-in type name of the language, "Var" is
			// appended to the root to avoid the clash.
			string withoutAffixes = prefix + name + suffix;
			if (CodeRush.Language.IsBuiltInType(withoutAffixes))
				name += "Var";
			if (rootOnly) {
				hasPrefix = false;
				hasPostfix = false;
			}
			if (hasPrefix)
				name = prefix + name;
			if (hasPostfix)
				name += suffix;
			// Keyword escaping is applied only to full names with no prefix, because a prefixed
			// name cannot equal a keyword in the same way.
			if (!rootOnly && CodeRush.StrUtil.IsNullOrEmpty(prefix))
				name = CodeRush.Language.GetIdentifierFromKeyword(name);
			return name;
		}

		/// <summary>
		/// Turns a variable name into a property name. It removes a leading prefix and trailing
		/// suffix, unescapes any keyword, upper-cases the first letter and re-escapes the result if
		/// it is a keyword. With prefix "_" and an empty suffix, "_name" becomes "Name".
		/// </summary>
		private string PropertyNameFromVariable(string identifier, string prefix, string suffix) {
			if (!string.IsNullOrEmpty(prefix) && identifier.StartsWith(prefix))
				identifier = CodeRush.StrUtil.RightString(identifier, identifier.Length - prefix.Length);
			if (identifier.EndsWith(suffix))
				identifier = CodeRush.StrUtil.LeftString(identifier, identifier.Length - suffix.Length);
			CodeRush.Language.RemoveKeywordEscapeCharactersFromIdentifier(ref identifier);
			if (identifier.Length > 0)
				identifier = ConvertFirstLetterCharToUpperCase(identifier);
			return CodeRush.Language.GetIdentifierFromKeyword(identifier);
		}
		
		/// <summary>
		/// Upper-cases the first letter, skipping any leading non-letters, so "_x1" becomes "_X1".
		/// A string with no letters is returned unchanged.
		/// </summary>
		private string ConvertFirstLetterCharToUpperCase(string identifier){
			if(string.IsNullOrEmpty(identifier))
				return identifier;
			for(int i = 0; i < identifier.Length; i++) {
				if(!char.IsLetter(identifier[i]))
					continue;
				char[] charArray = identifier.ToCharArray();
				charArray[i] = char.ToUpper(charArray[i]);
				return new string(charArray);
			}
			return identifier;
		}

		/// <summary>
		/// Fallback naming used when the active language has no identifier record for a kind: camel
		/// case with no affixes everywhere, except that Basic fields get a "_" prefix.
		/// </summary>
		private void LoadDefaultSettings() {
			_FieldStyle = IdentiferStyle.CamelCase;
			_FieldPrefix = "";
			if(CodeRush.Language.IsBasic)
				_FieldPrefix = "_";
			_FieldSuffix = "";
			_ParamStyle = IdentiferStyle.CamelCase;
			_ParamPrefix = "";
			_ParamSuffix = "";
			_LocalStyle = IdentiferStyle.CamelCase;
			_LocalPrefix = "";
			_LocalSuffix = "";
		}

		private void LoadScopeOptions() {
			_ScopeOptions = ScopeOptions.Default;
			using (DecoupledStorage storage = OptCodeStyleScopes.Storage)
				_ScopeOptions.Load(storage);
			_CodeBehindScopeOptions = ScopeOptions.Default;
			using (DecoupledStorage storage = OptCodeBehindStyleScopes.Storage)
				_CodeBehindScopeOptions.Load(storage);
		}

		/// <summary>
		/// Reads visibility, formatting, method-reference and programming-style switches, each with
		/// its own default. Naming defaults are applied before the identifier records so that the
		/// records override them. It finishes by loading the default-name collection for the active
		/// language.
		/// </summary>
		private void LoadSettings() {
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Code Style", "Visibility")) {
				_SuppressDefaultAccessModifiers = storage.ReadBoolean("Preferences", "SuppressDefaultAccessModifiers", false);
			}
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Code Style", "Formatting")) {
				_FormatTemplate = storage.ReadBoolean("Preferences", "FormatTemplate", true);
				_FormatSmartPaste = storage.ReadBoolean("Preferences", "FormatSmartPaste", true);
				_FormatDuplicateLine = storage.ReadBoolean("Preferences", "FormatDuplicateLine", true);
				_FormatSelectionInversion = storage.ReadBoolean("Preferences", "FormatSelectionInversion", true);
				_FormatMultiLineEmbedding = storage.ReadBoolean("Preferences", "FormatMultiLineEmbedding", true);
				_FormatSingleLineEmbedding = storage.ReadBoolean("Preferences", "FormatSingleLineEmbedding", true);
				_FormatRefactoring = storage.ReadBoolean("Preferences", "FormatRefactoring", true);
				_FormatAutoDeclaration = storage.ReadBoolean("Preferences", "FormatAutoDeclaration", true);
			}
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Editor\\Code Style", "Method References")) {
				_MethodAsParameter = storage.ReadEnum<MethodReferenceStyle>("MethodReferences", "UseAsParameterType", MethodReferenceStyle.AlwaysUseDelegates);
			}
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(OptCodeStyleProgrammingStyle.GetCategory(), OptCodeStyleProgrammingStyle.GetPageName())) {
				_UseImplicitVariable = storage.ReadBoolean("ProgrammingStyle", "UseImplicitVariable", false);
				_UseBuiltInTypes = storage.ReadBoolean("ProgrammingStyle", "UseBuiltInTypes", true);
			}
			LoadDefaultSettings();
			LoadScopeOptions();
			IdentifierLanguages identifierLanguages = new IdentifierLanguages();
			// Only records named Fields, Parameters or LocalVariables are used; any other record
			// name is ignored.
			IdentifierRecordCollection identifierRecordCollection = identifierLanguages[CodeRush.Language.Active];
			for (int i = 0; i < identifierRecordCollection.Count; i++) {
				IdentifierRecord record = identifierRecordCollection[i];
				switch (record.Name) {
					case IdentifierName.Fields:
						_FieldStyle = record.Style;
						_FieldPrefix = record.Prefix;
						_FieldSuffix = record.Suffix;
						break;
					case IdentifierName.Parameters:
						_ParamStyle = record.Style;
						_ParamPrefix = record.Prefix;
						_ParamSuffix = record.Suffix;
						break;
					case IdentifierName.LocalVariables:
						_LocalStyle = record.Style;
						_LocalPrefix = record.Prefix;
						_LocalSuffix = record.Suffix;
						break;
				}
			}
			DefaultNameLanguages defaultNameLanguages = new DefaultNameLanguages();
			_DefaultNameRecordCollection = defaultNameLanguages[CodeRush.Language.Active];
			_UseDefVals = _DefaultNameRecordCollection.Enabled;
		}

		/// <summary>
		/// Naming rules and default names are per language, so everything is reloaded when the
		/// document language changes.
		/// </summary>
		private void CodeStylePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea) {
			LoadSettings();
		}

		/// <summary>
		/// Any of the six naming, scope, formatting or style pages triggers a full reload. The
		/// organization page only clears the cache, which the next OrganizationSettings access
		/// reloads.
		/// </summary>
		private void CodeStylePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if (ea.OptionsPages.Contains(typeof(OptCodeStyleIdentifiers))
				|| ea.OptionsPages.Contains(typeof(OptCodeStyleDefaultNames))
				|| ea.OptionsPages.Contains(typeof(OptCodeStyleScopes))
				|| ea.OptionsPages.Contains(typeof(OptCodeStyleFormatting))
				|| ea.OptionsPages.Contains(typeof(OptCodeStyleProgrammingStyle))
				|| ea.OptionsPages.Contains(typeof(OptCodeStyleMethodReferences))) {
				LoadSettings();
			}
			if (ea.OptionsPages.Contains(typeof(OptCodeStyleOrganization))) {
				_Settings = null;
			}
		}

		private void spFormatFieldName_GetString(GetStringEventArgs ea) {
			// The whole parameter text is used as the identifier, not the named "Name" parameter.
			string identifier = ea.Parameters.All;
			ea.Value = FormatFieldName(identifier, false);
		}

		private void spFormatLocalName_GetString(GetStringEventArgs ea) {
			string identifier = ea.Parameters.All;
			ea.Value = FormatLocalName(identifier, false);
		}

		private void spFormatParamName_GetString(GetStringEventArgs ea) {
			string identifier = ea.Parameters.All;
			ea.Value = FormatParamName(identifier, false);
		}

		private void spPropertyNameFromField_GetString(GetStringEventArgs ea) {
			// The three property-name providers read their named parameter and strip the affixes
			// of the matching identifier kind.
			ea.Value = PropertyNameFromVariable(ea.Parameters["FieldName"].ValueAsStr, _FieldPrefix, _FieldSuffix);
		}

		private void spPropertyNameFromLocal_GetString(GetStringEventArgs ea) {
			ea.Value = PropertyNameFromVariable(ea.Parameters["LocalName"].ValueAsStr, _LocalPrefix, _LocalSuffix);
		}

		private void spPropertyNameFromParam_GetString(GetStringEventArgs ea) {
			ea.Value = PropertyNameFromVariable(ea.Parameters["ParamName"].ValueAsStr, _ParamPrefix, _ParamSuffix);
		}

		private void spMethodAsParameter_GetString(GetStringEventArgs ea) {
			ea.Value = MethodAsParameter();
		}

		private void spRootFormatFieldName_GetString(GetStringEventArgs ea) {
			// Root providers pass rootOnly as true, so the result comes back without the
			// configured prefix and suffix.
			string identifier = ea.Parameters.All;
			ea.Value = FormatFieldName(identifier, true);
		}

		private void spRootFormatLocalName_GetString(GetStringEventArgs ea) {
			string identifier = ea.Parameters.All;
			ea.Value = FormatLocalName(identifier, true);
		}

		private void spRootFormatParamName_GetString(GetStringEventArgs ea) {
			string identifier = ea.Parameters.All;
			ea.Value = FormatParamName(identifier, true);
		}

		/// <summary>
		/// True when the active document's file name, minus its last extension, still contains
		/// ".aspx". For example "Default.aspx.cs" gives "Default.aspx". It is false when there is
		/// no active document or it has no path.
		/// </summary>
		private bool InCodeBehindFile() { 
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			if(doc == null)
				return false;
			string path = doc.FullName;
			if(CodeRush.StrUtil.IsNullOrEmpty(path))
				return false;
			path = Path.GetFileNameWithoutExtension(path);
			return path != null && path.Contains(".aspx");
		} 

		/// <summary>
		/// Reads the optional IsAbstract parameter and treats its absence as false.
		/// </summary>
		private bool IsAbstract(GetStringEventArgs ea) {
			bool result = false;
			if(ea.Parameters.Contains("IsAbstract")) 
				result = ea.Parameters["IsAbstract"].ValueAsBool;
			return result;
		}

		/// <summary>
		/// Picks the code-behind method scope for ".aspx" files and passes IsAbstract to the
		/// expansion helper. If _ScopeOptions is null, ea.Value is left untouched.
		/// </summary>
		private void spMethodScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.MethodScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.MethodScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active, this.IsAbstract(ea));
		}

		private void spFieldScope_GetString(GetStringEventArgs ea) {
			if(_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.FieldScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.FieldScope;
			// If the scope expands to nothing, the language's variable modifier plus a trailing
			// space is used instead, so a field declaration still begins with a keyword. Languages
			// without such a modifier get an empty string.
			string result = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active);
			if(CodeRush.StrUtil.IsNullOrEmpty(result)) {
				string modifier = CodeRush.Language.GetVariableModifier();
				if(!CodeRush.StrUtil.IsNullOrEmpty(modifier))
					result = modifier + " ";
			}
			ea.Value = result;
		}

		private void spPropertyScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.PropertyScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.PropertyScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active, this.IsAbstract(ea));
		}

		private void spTypeScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.TypeScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.TypeScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active);
		}

		private void spEventScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.EventScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.EventScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active);
		}

		private void spNestedTypeScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.NestedTypeScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.NestedTypeScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active);
		}

		private void spConstantScope_GetString(GetStringEventArgs ea) {
			if (_ScopeOptions == null)
				return;
			MemberScope scope = _ScopeOptions.ConstantScope;
			if(InCodeBehindFile())
				scope = _CodeBehindScopeOptions.ConstantScope;
			ea.Value = Utils.GetMemberScopeExpansion(scope, CodeRush.Language.Active);
		}

		/// <summary>
		/// The six prefix and suffix providers return the matching property, which maps a null
		/// setting to an empty string.
		/// </summary>
		private void strPrefixLocal_GetString(GetStringEventArgs ea) {
			ea.Value = PrefixLocal;
		}

		private void strSuffixLocal_GetString(GetStringEventArgs ea) {
			ea.Value = SuffixLocal;
		}

		private void strPrefixParam_GetString(GetStringEventArgs ea) {
			ea.Value = PrefixParam;
		}

		private void strSuffixParam_GetString(GetStringEventArgs ea) {
			ea.Value = SuffixParam;
		}

		private void strPrefixField_GetString(GetStringEventArgs ea) {
			ea.Value = PrefixField;
		}

		private void strSuffixField_GetString(GetStringEventArgs ea) {
			ea.Value = SuffixField;
		}
		
		#region ICodeStyleServices Members

		public bool SuppressDefaultAccessModifiers {
			get { return _SuppressDefaultAccessModifiers; }
		}

		public bool FormatTemplate {
			get { return _FormatTemplate; }
		}

		public bool FormatSmartPaste {
			get { return _FormatSmartPaste; }
		}

		public bool FormatDuplicateLine {
			get { return _FormatDuplicateLine; }
		}

		public bool FormatMultiLineEmbedding {
			get { return _FormatMultiLineEmbedding; }
		}

		public bool FormatSingleLineEmbedding {
			get { return _FormatSingleLineEmbedding; }
		}

		public bool FormatCodeLibraryClip {
			get { return false; }
		}
		
		public bool FormatAutoDeclaration {
			get { return _FormatAutoDeclaration; }
		}
		
		public bool FormatRefactoring {
			get { return _FormatRefactoring; }
		}

		public bool FormatSelectionInversion {
			get { return _FormatSelectionInversion; }
		}
		
		/// <summary>
		/// These properties always read the ordinary-file scope options, even in code-behind files,
		/// and fall back to the enum default while no options are loaded.
		/// </summary>
		public MemberVisibility ScopeField {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.FieldScope);
			}
		}

		public MemberVisibility ScopeConstant {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.ConstantScope);
			}
		}

		public MemberVisibility ScopeMethod {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.MethodScope);
			}
		}

		public MemberVisibility ScopeProperty {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.PropertyScope);
			}
		}

		public MemberVisibility ScopeEvent {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.EventScope);
			}
		}

		public MemberVisibility ScopeType {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.TypeScope);
			}
		}

		public MemberVisibility ScopeNestedType {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.NestedTypeScope);
			}
		}
		
		/// <summary>
		/// The prefix and suffix getters turn a null setting into an empty string, so callers never
		/// receive null.
		/// </summary>
		public string PrefixLocal {
			get {
				if (_LocalPrefix == null)
					return string.Empty;
				return _LocalPrefix;
			}
		}
		
		public string SuffixLocal {
			get {
				if (_LocalSuffix == null)
					return string.Empty;
				return _LocalSuffix;
			}
		}

		public string PrefixParam {
			get {
				if (_ParamPrefix == null)
					return string.Empty;
				return _ParamPrefix;
			}
		}
		
		public string SuffixParam {
			get {
				if (_ParamSuffix == null)
					return string.Empty;
				return _ParamSuffix;
			}
		}

		public string PrefixField {
			get {
				if (_FieldPrefix == null)
					return string.Empty;
				return _FieldPrefix;
			}
		}
		
		public string SuffixField {
			get {
				if (_FieldSuffix == null)
					return string.Empty;
				return _FieldSuffix;
			}
		}

		/// <summary>
		/// The three style checks share HasSimilarStyle and differ only in which style, prefix and
		/// suffix they pass.
		/// </summary>
		public bool HasLocalStyle(string name) {
			return HasSimilarStyle(name, this._LocalStyle, this._LocalPrefix, this._LocalSuffix);
		}

		public bool HasFieldStyle(string name) {
			return HasSimilarStyle(name, this._FieldStyle, this._FieldPrefix, this._FieldSuffix);
		}

		public bool HasParamStyle(string name) {
			return HasSimilarStyle(name, this._ParamStyle, this._ParamPrefix, this._ParamSuffix);
		}

		/// <summary>
		/// Built on first access around the current integration helper and reused until
		/// FinalizePlugIn clears it.
		/// </summary>
		public IFormattingService Formatting {
			get {
				if (_FormattingRules == null)
					_FormattingRules = new FormattingService(_VSIntegration);
				return _FormattingRules;
			}
		}

		/// <summary>
		/// Both organization properties read and write through the lazily loaded cache, so a setter
		/// changes the cached object in memory.
		/// </summary>
		public bool UseMemberSections {
			get { return OrganizationSettings.UseMemberSections; }
			set { OrganizationSettings.UseMemberSections = value; }
		}

		public NamespaceReferencesLocation NamespaceReferencesLocation {
			get { return OrganizationSettings.NamespaceReferencesLocation; }
			set { OrganizationSettings.NamespaceReferencesLocation = value; }
		}

		#endregion

		#region New Interface Members

		public bool UseImplicitVariable {
			get { return _UseImplicitVariable; }
		}

		public bool UseBuiltInTypes {
			get { return _UseBuiltInTypes; }
		}

		/// <summary>
		/// Loaded from the organization options storage the first time it is needed after start or
		/// after the organization page changes.
		/// </summary>
		internal CodeOrganizationSettings OrganizationSettings {
			get { 
				if(_Settings == null) {
					_Settings = new CodeOrganizationSettings();
					using (DecoupledStorage storage = OptCodeStyleOrganization.Storage)
						_Settings.Load(storage);
				}
				return _Settings; 
			}
		}

		#endregion

		#region Obsolete Members

		/// <summary>
		/// Older names kept for compatibility; each returns the same value as its Scope
		/// counterpart.
		/// </summary>
		[Obsolete("Use ScopeField instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility FieldScope {
			get { 
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.FieldScope);
			}
		}

		[Obsolete("Use ScopeConstant instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility ConstantScope {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.ConstantScope);
			}
		}

		[Obsolete("Use ScopeMethod instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility MethodScope {
			get { 
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.MethodScope);
			}
		}

		[Obsolete("Use ScopeProperty instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility PropertyScope {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.PropertyScope);
			}
		}

		[Obsolete("Use ScopeEvent instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility EventScope {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.EventScope);
			}
		}

		[Obsolete("Use ScopeType instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility TypeScope {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.TypeScope);
			}
		}

		[Obsolete("Use ScopeNestedType instead.", false)]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public MemberVisibility NestedTypeScope {
			get {
				if (_ScopeOptions == null)
					return default(MemberVisibility);
				return Utils.GetVisibilityFromScope(_ScopeOptions.NestedTypeScope);
			}
		}

		#endregion

	    /// <summary>
	    /// Formats the whole range of the active source file through the integration helper; it
	    /// does nothing without a helper or an active source file.
	    /// </summary>
	    private void actFormatFile_Execute(ExecuteEventArgs ea) {
			if (_VSIntegration == null)
				return;
			SourceFile sourceFile = CodeRush.Source.ActiveFileNode as SourceFile;
			if(sourceFile == null)
				return;
			_VSIntegration.FormatRange(sourceFile, sourceFile.Range);
		}

		/// <summary>
		/// Enables the action only when an integration helper and an active file node exist;
		/// otherwise Available keeps its incoming value.
		/// </summary>
		private void actFormatFile_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			if (_VSIntegration == null || CodeRush.Source.ActiveFileNode == null)
				return;
			ea.Available = true;
		}

		private void ctxCodeStyleUseMemberSections_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = OrganizationSettings.UseMemberSections;
		}

		private void ctxCodeStyleUseImplicitVariable_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = UseImplicitVariable;
		}

		/// <summary>
		/// Limits the ByVal context to documents whose language ID is "Basic".
		/// </summary>
		private void ctxCodeStyleDoNotGenerateByVal_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "Basic";
		}

		/// <summary>
		/// Starts as not satisfied and becomes satisfied only if the Basic formatting rules contain
		/// an enabled rule with exactly this name.
		/// </summary>
		private void ctxCodeStyleDoNotGenerateByVal_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
			if (Formatting == null)
				return;
			FormattingRuleCollection rules = Formatting[ParserLanguageID.Basic];
			if (rules == null || rules.Count == 0)
				return;
			BaseFormattingRule rule = rules.Find("Do not generate the ByVal modifier");
			if (rule == null)
				return;
			ea.Satisfied = rule.Enabled;
		}
	}
}
