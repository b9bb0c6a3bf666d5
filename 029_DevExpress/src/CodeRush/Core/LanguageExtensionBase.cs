/*
 * Describes one programming language to the rest of the CodeRush core through a set of settable
 * traits and dozens of events. The traits include operators, comment delimiters, keywords and
 * feature flags. Through the events, a concrete language extension supplies parsers, code
 * generators, type-name conversions, tokens and similar services. Callers go through the protected
 * internal On* methods rather than raising the events themselves; each one returns a fixed default
 * when nobody subscribed, and logs and swallows any exception a handler throws. The Supports*
 * properties report whether an event currently has a subscriber, and link clients are resolved
 * once through the Provide* events and then cached on the instance.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using System.ComponentModel;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Collections.Generic;

	using EnvDTE;
	using EnvDTE80;

	using DevExpress.CodeRush.StructuralParser;
	using Expression = DevExpress.CodeRush.StructuralParser.Expression;
	using Tuple = System.Tuple<string, string>;

	/// <summary>
	/// Abstract base for a language extension: a derived extension answers only the events it
	/// subscribes to, and for every other event the matching On* method falls back to its default
	/// value.
	/// </summary>
	public abstract class LanguageExtensionBase : ExtensionBase {
		protected LanguageExtensionBase() {
		}

		/// <summary>
		/// Lazily creates one DefaultTagLinkClient and caches it; there is no provider event for
		/// this client, so every call after the first returns that same instance.
		/// </summary>
		internal ITagLinkClient GetTagLinkClient() {
			if (_TagLinkClient != null)
				return _TagLinkClient;
			_TagLinkClient = new DefaultTagLinkClient();
			return _TagLinkClient;
		}

		/// <summary>
		/// Returns the cached type link client, resolving it on the first call. Each
		/// ProvideTypeLinkClient subscriber is called on its own through GetInvocationList, because
		/// invoking the multicast delegate as a whole would return only the last handler's value.
		/// The first non-null result wins and later handlers are not called. Because the result is
		/// cached, handlers added after the first call are never consulted, and an exception from a
		/// handler is not caught here.
		/// </summary>
		internal ITypeLinkClient GetTypeLinkClient() {
			if (_TypeLinkClient != null)
				return _TypeLinkClient;

			if (ProvideTypeLinkClient != null) {
				foreach (Delegate d in ProvideTypeLinkClient.GetInvocationList()) {
					ProvideTypeLinkClientEventHandler handler = (ProvideTypeLinkClientEventHandler)d;
					_TypeLinkClient = handler();
					if (_TypeLinkClient != null)
						break;
				}
			}

			// Still null here both when nobody subscribed and when every handler returned null;
			// either way the default client is used and cached.
			if (_TypeLinkClient == null)
				_TypeLinkClient = new DefaultTypeLinkClient();

			return _TypeLinkClient;
		}

		/// <summary>
		/// Resolves and caches the text link client the same way as GetTypeLinkClient, asking
		/// ProvideTextLinkClient handlers in order and falling back to DefaultTextLinkClient.
		/// </summary>
		internal ITextLinkClient GetTextLinkClient() {
			if (_TextLinkClient != null)
				return _TextLinkClient;

			if (ProvideTextLinkClient != null) {
				foreach (Delegate d in ProvideTextLinkClient.GetInvocationList()) {
					ProvideTextLinkClientEventHandler handler = (ProvideTextLinkClientEventHandler)d;
					_TextLinkClient = handler();
					if (_TextLinkClient != null)
						break;
				}
			}

			if (_TextLinkClient == null)
				_TextLinkClient = new DefaultTextLinkClient();

			return _TextLinkClient;
		}

		/// <summary>
		/// Resolves and caches the general link client the same way as GetTypeLinkClient, asking
		/// ProvideLinkClient handlers in order and falling back to DefaultLinkClient.
		/// </summary>
		internal ILinkClient GetLinkClient() {
			if (_LinkClient != null)
				return _LinkClient;

			if (ProvideLinkClient != null) {
				foreach (Delegate d in ProvideLinkClient.GetInvocationList()) {
					ProvideLinkClientEventHandler handler = (ProvideLinkClientEventHandler)d;
					_LinkClient = handler();
					if (_LinkClient != null)
						break;
				}
			}

			if (_LinkClient == null)
				_LinkClient = new DefaultLinkClient();

			return _LinkClient;
		}

		/// <summary>
		/// Formats a message naming the event and the runtime type of the derived extension (the
		/// derived class, not this base), then sends it with the exception to the diagnostics log;
		/// virtual so a derived extension can report differently.
		/// </summary>
		protected virtual void HandleException(string aEventName, Exception aException) {
			Diagnostics.Core.Log.SendException(string.Format("Exception thrown in a handler for the {0} event. Extension: {1}.", aEventName, this.GetType().FullName), aException);
		}
		
		/// <summary>
		/// Tests membership by wrapping both the list and the candidate in semicolons, so only
		/// whole entries match: with ".cs;.vb" the search text is ";.cs;.vb;", and ".vb" is found
		/// as ";.vb;" while ".v" is not. The comparison is case-sensitive, so ".CS" does not match
		/// ".cs". It reads the raw field, not the wrapped copy kept in Properties.
		/// </summary>
		protected internal virtual bool SupportsFileExtension(string fileExt) {
			string s = ";" + _SupportedFileExtensions + ";";
			return (s.IndexOf(";" + fileExt + ";")>= 0);
		}
		#region Properties
		/// <summary>
		/// Overrides the inherited category so every language extension reports the same fixed
		/// category string.
		/// </summary>
		protected internal override string ExtensionCategory {
			get {
				return "Language";
			}
		}

		[ Description("The ID string for the programming language represented by this LanguageExtension. This ID string must match the language ID string returned by CodeRush.Language.Active when a document that works with this language is open (e.g., \"CSharp\", \"C/C++\", \"Basic\").")]
		[ Category("CodeRush") ]
		public string LanguageID {
			// No backing field: the value lives only in the inherited Properties bag under
			// "languageid", and the getter returns whatever that key holds.
			set	{	Properties["languageid"] = value;	}
			get {	return Properties["languageid"]; }
		}

		[ Description("The file extensions supported by the parser (e.g., \".cs\", \".vb\", etc.). Separator two or more file extensions with semi-colons (\";\"). This property is consulted when a plug-in needs to parse a file on disk.")]
		[ Category("CodeRush") ]
		public string SupportedFileExtensions {
			// The raw text goes to the field for the getter and for SupportsFileExtension, while
			// the Properties bag gets a copy delimited on both sides, e.g. ".cs;.vb" is stored as
			// ";.cs;.vb;". Null or empty input is stored in the bag as an empty string.
			set	{	
				_SupportedFileExtensions = value;
				if (value == null || value.Length == 0)
					Properties["supported_file_extensions"] = string.Empty;
				else
					Properties["supported_file_extensions"] = ";" + _SupportedFileExtensions + ";";
			    }
			get	{	return _SupportedFileExtensions; }
		}

		[Description("Gets or sets the file DotNetLanguageType for the current language.")]
		[Category("Language")]
		public DotNetLanguageType DotNetLanguageType {
			// Misc, which is also the field's initial value, is written to the Properties bag as
			// an empty string; any other value is written as its enum name through ToString.
			set {
				_DotNetLanguageType = value;
				if (value == DotNetLanguageType.Misc)
					Properties["dotnet_language_type"] = string.Empty;
				else
					Properties["dotnet_language_type"] = value.ToString();
			}
			get { return _DotNetLanguageType; }
		}

		[ Description("The character that terminates statements in this language. For example, in C#, the statement terminator would be \";\", for VB this field would be empty.") ]
		[ Category("CodeRush") ]
		public string StatementTerminator {
			set	{	_StatementTerminator = value; }
			get	{	return _StatementTerminator; }
		}

		[ Description("The character(s) that allow access to members of a struct, class or interface. For example, in C# and VB, the member access operator is the \".\" character.") ]
		[ Category("CodeRush") ]
		public string MemberAccessOperator {
			set	{	_MemberAccessOperator = value; }
			get	{	return _MemberAccessOperator; }
		}

		[ Description("Gets or sets line continuation character for the active language (e.g., \"_\" in VB).") ]
		[ Category("CodeRush") ]
		public string LineContinuationCharacter {
			set	{	_LineContinuationCharacter = value; }
			get	{	return _LineContinuationCharacter; }
		}

		[ Description("The character(s) that allow access via pointer to members of a struct, class or interface.") ]
		[ Category("CodeRush") ]
		public string PointerAccessOperator {
			set	{	_PointerAccessOperator = value; }
			get	{	return _PointerAccessOperator; }
		}

		[ Description("The character(s) that allow access to the nested elements of type.") ]
		[ Category("CodeRush") ]
		public string TypeAccessOperator {
			set {	_TypeAccessOperator = value; }
			get {	return _TypeAccessOperator; }
		}

		[ Description("Gets or sets the keyword that allow access to the current instance of a class inside methods. For example, in C# the class instance keyword is \"this\".") ]
		[ Category("CodeRush") ]
		public string ClassInstanceKeyword {
			set {	_ClassInstanceKeyword = value; }
			get {	return _ClassInstanceKeyword; }
		}

		[ Description("Gets or sets the keyword that allow access to the base instance of a class inside methods. For example, in C# the class instance keyword is \"base\".") ]
		[ Category("CodeRush") ]
		public string BaseInstanceKeyword {
			set {	_BaseInstanceKeyword = value; }
			get {	return _BaseInstanceKeyword; }
		}

		[ Description("Set this property to true if the language is case-sensitive. For example, in C# this is true, while in VB it is false.") ]
		[ Category("CodeRush") ]
		public bool IsCaseSensitive {
			set {	_IsCaseSensitive = value; }
			get {	return _IsCaseSensitive; }
		}

		[ Description("Set this to true if this language supports visibility sections.") ]
		[ Category("Language") ]
		[ DefaultValue(false) ]
		public bool SupportsVisibilitySections {
			set {	_SupportsVisibilitySections = value; }
			get {	return _SupportsVisibilitySections; }
		}

		/// <summary>
		/// Content serialization makes the designer write out the members of the RegionKeywords
		/// object rather than assigning a new instance; the field starts with its own instance, so
		/// the getter is non-null unless null is assigned.
		/// </summary>
		[Category("Keywords")]
		[Description("Gets or sets the keywords that delimit the start and end of a hidden region in this language.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RegionKeywords RegionKeywords {
			set {	_RegionKeywords	= value; }
			get {	return _RegionKeywords; }
		}

		[ Description("The character or characters used to delimit a single-line comment. If this language does not support single-line comments, leave this property blank.") ]
		[ Category("Language") ]
		public string SingleLineCommentBegin {
			set {	_SingleLineCommentBegin = value; }
			get {	return _SingleLineCommentBegin; }
		}

		[ Description("The character or characters used to delimit a XML doc comment. If this language does not support XML doc comments, leave this property blank.") ]
		[ Category("Language") ]
		public string XMLDocCommentBegin {
			set {	_XMLDocCommentBegin = value; }
			get {	return _XMLDocCommentBegin; }
		}

		[ Description("The character or characters used to delimit a multiline XML doc comment. If this language does not support multiline XML doc comments, leave this property blank.") ]
		[ Category("Language") ]
		public string XMLMultilineDocCommentBegin {
			set {	_XMLMultilineDocCommentBegin = value; }
			get {	return _XMLMultilineDocCommentBegin; }
		}

		[ Description("The character or characters used to delimit the end of multiline XML doc comment. If this language does not support multiline XML doc comments, leave this property blank.") ]
		[ Category("Language") ]
		public string XMLMultilineDocCommentEnd {
			set {	_XMLMultilineDocCommentEnd = value; }
			get {	return _XMLMultilineDocCommentEnd; }
		}

		[ Description("Set this to true if language supports searching of the nested namespaces.") ]
		[ Category("Language") ]
		public bool SupportsNestedNamespaceSearch {
			set {	_SupportsNestedNamespaceSearch = value; }
			get {	return _SupportsNestedNamespaceSearch; }
		}

		[ Description("Set this to true if language supports type declarations") ]
		[ Category("Language") ]
		public bool SupportsTypes {
			set {	_SupportsTypes = value; }
			get {	return _SupportsTypes; }
		}

		[ Description("Set this to true if language supports method calls without parens.") ]
		[ Category("Language") ]
		public bool SupportsParenslessCalls {
			set {	_SupportsParenslessCalls = value; }
			get {	return _SupportsParenslessCalls; }
		}

		[ Description("Set this to true if language supports root namespace feature.") ]
		[ Category("Language") ]
		public bool SupportsRootNamespace {
			set {	_SupportsRootNamespace = value; }
			get {	return _SupportsRootNamespace; }
		}

		[ Description("Set this to true if language supports multi line comments.") ]
		[ Category("Language") ]
		public bool SupportsMultiLineComments {
			set {	_SupportsMultiLineComments = value; }
			get {	return _SupportsMultiLineComments; }
		}

		[ Description("Set this to true if this language supports ternary expressions.") ]
		[Category("Language")]
		[DefaultValue(false)]
		public bool SupportsTernaryExpressions {
			set { _SupportsTernaryExpressions = value; }
			get { return _SupportsTernaryExpressions; }
		}

		[ Description("Set this to true if language supports a decoupled declaration of the foreach iteration variable.") ]
		[ Category("Language") ]
		public bool SupportsDecoupledForeachDeclaration {
			set {	_SupportsDecoupledForeachDeclaration = value; }
			get {	return _SupportsDecoupledForeachDeclaration; }
		}

		[ Description("Set this to true if language supports out parameters.") ]
		[ Category("Language") ]
		public bool SupportsOutParameters {
			set {	_SupportsOutParameters = value; }
			get {	return _SupportsOutParameters; }
		}

		[ Description("Set this to true if language supports implicit implementation rename.") ]
		[ Category("Language") ]
		public bool SupportsImplicitImplementationRename {
			set {	_SupportsImplicitImplementationRename = value; }
			get {	return _SupportsImplicitImplementationRename; }
		}

		[ Description("Set this to true if language supports creation of the new objects using method declaration.") ]
		[ Category("Language") ]
		public bool SupportsObjectCreationFromMethod {
			set {	_SupportsObjectCreationFromMethod = value; }
			get {	return _SupportsObjectCreationFromMethod; }
		}

		[ Description("Set this to true if language supports location of the methods directly inside of the files and namespaces.") ]
		[ Category("Language") ]
		public bool SupportsRootMembers {
			set {	_SupportsRootMembers = value; }
			get {	return _SupportsRootMembers; }
		}

		[ Description("Set this to true if language supports nested languages.") ]
		[ Category("Language") ]
		public bool SupportsNestedLanguages {
			set {	_SupportsNestedLanguages = value; }
			get {	return _SupportsNestedLanguages; }
		}

		/// <summary>
		/// Returns true if the given language supports prototypes and implementations
		/// </summary>
		[ Description("Returns true if the given language supports prototypes and implementations.") ]
		[ Category("Language") ]
		public bool SupportsPrototypesAndImplementations {
			set { _SupportsPrototypesAndImplementations = value; }
			get { return _SupportsPrototypesAndImplementations; }
		}

		/// <summary>
		/// Obsolete alias hidden from the designer and editor completion; both accessors forward to
		/// SupportsPrototypesAndImplementations, so the two names always share one field.
		/// </summary>
		[Obsolete("Use SupportsPrototypesAndImplementations instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool SupportsPrototypesAndImplementions {
			set { SupportsPrototypesAndImplementations = value; }
			get { return SupportsPrototypesAndImplementations; }
		}

		/// <summary>
		/// Returns true if the given language supports a visibility keyword for auto-implemented properties.
		/// </summary>
		[ Description("Returns true if the given language supports a visibility keyword for auto-implemented properties.") ]
		[ Category("Language") ]		
		public bool SupportsAutoImplementedPropertyAccessorVisibility {
			set { _SupportsAutoImplementedPropertyAccessorVisibility = value; }
			get { return _SupportsAutoImplementedPropertyAccessorVisibility; }
		}

		[Category("Language")]
		public bool SupportsBackingFieldReferences {
			set { _SupportsBackingFieldReferences = value; }
			get { return _SupportsBackingFieldReferences; }
		}

		/// <summary>
		/// Returns true if the given language supports work with macroses
		/// </summary>
		[ Description("Returns true if the given language supports work with macroses.") ]
		[ Category("Language") ]
		public bool SupportsMacroses {
			set { _SupportsMacroses = value; }
			get { return _SupportsMacroses; }
		}

		/// <summary>
		/// Returns true if the given language supports with statements
		/// </summary>
		[ Description("Returns true if the given language supports with statements.") ]
		[ Category("Language") ]
		public bool SupportsWithStatement {
			set { _SupportsWithStatement = value; }
			get { return _SupportsWithStatement; }
		}

		/// <summary>
		/// Returns true if the given language supports constant declarations
		/// </summary>
		[ Description("Returns true if the given language supports constant declarations.") ]
		[ Category("Language") ]
		public bool SupportsConstantDeclarations {
			set { _SupportsConstantDeclarations = value; }
			get { return _SupportsConstantDeclarations; }
		}

		/// <summary>
		/// Returns true if the given language supports CLR settings
		/// </summary>
		[ Description("Returns true if the given language supports CLR settings.") ]
		[ Category("Language") ]
		public bool SupportsCLRSettings {
			set { _SupportsCLRSettings = value; }
			get { return _SupportsCLRSettings; }
		}

		/// <summary>
		/// Returns true if the given language supports implicit pointer declarations, e.g. C# or VB language. C++ language requires explicit pointers.
		/// </summary>
		[ Description("Returns true if the given language supports implicit pointer declarations, e.g. C# or VB language. C++ language requires explicit pointers.") ]
		[ Category("Language") ]
		public bool SupportsImplicitPointers {
			set { _SupportsImplicitPointers = value; }
			get { return _SupportsImplicitPointers; }
		}

		/// <summary>
		/// Returns true if the given language supports incremental parsing
		/// </summary>
		[ Description("Returns true if the given language supports incremental parsing.") ]
		[ Category("Language") ]
		public bool SupportsIncrementalParsing {
			set { _SupportsIncrementalParsing = value; }
			get { return _SupportsIncrementalParsing; }
		}

		[ Description("Set this to true if language has serial members order.") ]
		[ Category("Language") ]
		public bool HasSerialMembersOrder {
			set { _HasSerialMembersOrder = value; }
			get { return _HasSerialMembersOrder; }
		}

		[Description("Defines modifier for the variable declaraions.")]
		[Category("Language")]
		public string VariableModifier {
			set { _VariableModifier = value; }
			get { return _VariableModifier; }
		}

		[Description("Set this to true if language declares type before name in declarations (variables, parameters ...).")]
		[Category("Language")]
		public bool DeclaresTypeBeforeName {
			set {
				_DeclaresTypeBeforeName = value;
			}
			get {
				return _DeclaresTypeBeforeName; }
		}

		[ Description("Returns true if current language has serial members order.") ]
		[ Category("Language") ]
		public bool CheckBaseMemberVirtualModifier {
			set { _CheckBaseMemberVirtualModifier = value; }
			get { return _CheckBaseMemberVirtualModifier; }
		}

		[Description("Returns true if current language supports file build action.")]
		[Category("Language")]
		public bool SupportsFileBuildAction {
			set { _SupportsFileBuildAction = value; }
			get { return _SupportsFileBuildAction; }
		}

		#endregion
		#region Events

		/// <summary>
		/// Raised only through OnChangeElementSectionVisibility, which never passes a null element
		/// to handlers.
		/// </summary>
		[ Description("Handle this event when language supports visibility sections.") ]
		[ Category("ZenmeRix") ]
		public event ChangeElementSectionVisibilityEventHandler ChangeElementSectionVisibility;

		[ Description("Handle this event to check if the passed string is a legal keyword.") ]
		[ Category("ZenmeRix") ]
		public event CheckKeywordEventHandler CheckKeyword;

		/// <summary>
		/// Raised through OnCheckKeywordElement, which skips the call for a null element and leaves
		/// the caller's result unchanged.
		/// </summary>
		public event CheckKeywordElementEventHandler CheckKeywordElement;

		/// <summary>
		/// Raised through OnEscapeIdentifier; handlers rewrite the identifier in place through a
		/// ref parameter.
		/// </summary>
		public event EscapeIdentifierEventHandler EscapeIdentifier;

		[ Description("Handle this event to check if the passed string is a legal number.") ]
		[ Category("ZenmeRix") ]
		public event CheckNumberEventHandler CheckNumber;

		[ Description("Handle this event to check if the passed string is a legal built in simple type name.") ]
		[ Category("ZenmeRix") ]
		public event CheckBuiltInTypeEventHandler CheckBuiltInType;

		[ Description("Handle this event to check if the passed project is supported by language extension.") ]
		[ Category("ZenmeRix") ]
		public event CheckProjectEventHandler CheckProject;

		[ Description("Handle this event to format a region header and footer given its caption.") ]
		[ Category("ZenmeRix") ]
		public event FormatRegionEventHandler FormatRegion;

		[ Description("Handle this event to return a using directive (C#) or imports statement (VB) for the specified namespace (e.g., \"using System.IO;\" or \"Imports System.IO\").") ]
		[ Category("ZenmeRix") ]
		public event FormatUsingDirectiveEventHandler FormatUsingDirective;

		[ Description("Handle this event to process a string value and return an escaped string value. E.g., in C#, turn \\r characters into carriage-returns.") ]
		[ Category("ZenmeRix") ]
		public event EscapedStringEventHandler GetEscapedString;

		[ Description("Handle this event to return a descendant of DevExpress.CodeRush.StructuralParser.ParserBase capable of parsing this extension's language.") ]
		[ Category("ZenmeRix") ]
		public event GetParserEventHandler GetParser;

		[ Description("Handle this event to return a descendant of CodeDomProvider for this language extension.") ]
		[ Category("ZenmeRix") ]
		public event GetCodeDomProviderEventHandler GetCodeDomProvider;

		[ Description("Handle this event to convert a full type name (e.g., \"System.Boolean\") to a simple type alias defined by this language (e.g., \"bool\" in C# or \"Boolean\" in VB).") ]
		[ Category("ZenmeRix") ]
		public event GetSimpleTypeNameEventHandler GetSimpleTypeName;

		[ Description("Handle this event to return binary operator type name for the given left and right types.") ]
		[ Category("ZenmeRix") ]
		public event GetBinaryOperatorTypeEventHandler GetBinaryOperatorType;

		[ Description("Handle this event to get narrowing conversion table for the builtin types.") ]
		[ Category("ZenmeRix") ]
		public event GetBuiltInTypeNarrowingConversionTableEventHandler GetBuiltInTypeNarrowingConversionTable;

		[ Description("Handle this event to get widening conversion table for the builtin types.") ]
		[ Category("ZenmeRix") ]
		public event GetBuiltInTypeWideningConversionTableEventHandler GetBuiltInTypeWideningConversionTable;

		[ Description("Handle this event to convert a simple type name (e.g., \"boolean\") to a full type alias defined by this language (e.g., \"System.Boolean\").") ]
		[ Category("ZenmeRix") ]
		public event GetFullTypeNameEventHandler GetFullTypeName;

		[ Description("Handle this event to specify the names of visibilities (e.g., \"public\") and whether or not they are supported by this language.") ]
		[ Category("ZenmeRix") ]
		public event GetVisibilityEventHandler GetVisibility;

		[ Description("Handle this event to specify where the caret is located: in comment, in string etc.") ]
		[ Category("ZenmeRix") ]
		public event GetCaretLocationEventHandler GetCaretLocation;

		[ Description("Handle this event to create language element for particular language.") ]
		[ Category("ZenmeRix") ]
		public event CreateLanguageElementEventHandler CreateLanguageElement;

		[ Description("Handle this event to specify the source range of the variable.") ]
		[ Category("ZenmeRix") ]
		public event GetVariableRemoveRangesEventHandler GetVariableRemoveRanges;

		[ Description("Handle this event to return a descendant of DevExpress.CodeRush.StructuralParser.CodeGen capable of generating code for language elements.") ]
		[ Category("Code Generation") ]
		public event GetCodeGeneratorEventHandler GetCodeGenerator;

		[ Description("Handle this event to return a custom descendant of DevExpress.CodeRush.StructuralParser.ElementBuilder capable of generating LanguageElement trees.") ]
		[ Category("Code Generation") ]
		public event GetElementBuilderEventHandler GetElementBuilder;

		[ Description("Handle this event to return a descendant of DevExpress.CodeRush.StructuralParser.ExpressionCodeGenBase capable of generating code for language expressions.") ]
		[ Category("Code Generation") ]
		public event GetExpressionCodeGeneratorEventHandler GetExpressionCodeGenerator;

		[ Description("Handle this event to return a descendant of DevExpress.CodeRush.StructuralParser.XmlCodeGenBase capable of generating code for language expressions.") ]
		[ Category("Code Generation") ]
		public event GetXmlCodeGeneratorEventHandler GetXmlCodeGenerator;

		[ Description("Handle this event to return a descendant of DevExpress.CodeRush.StructuralParser.LanguageElementCodeGenBase capable of generating code for language expressions.") ]
		[ Category("Code Generation") ]
		public event GetLanguageElementCodeGeneratorEventHandler GetLanguageElementCodeGenerator;

		[ Description("Handle this event to return a start point of code block for the given element.") ]
		[ Category("ZenmeRix") ]
		public event GetCodeBlockStartEventHandler GetCodeBlockStart;

		[ Description("Handle this event to return information about the block adding nesessity for the given statement after inserting the new LanguageElement.") ]
		[ Category("ZenmeRix") ]
		public event GetBlockNecessityInformationEventHandler GetBlockNecessityInformation;

		[ Description("Handle this event to inform the ZenmeRix if a LanguageElement can be collapsed or not. Don't handle event if your language does not support code-folding.") ]
		[ Category("Code folding") ]
		public event GetLanguageElementIsCollapsibleEventHandler GetLanguageElementIsCollapsible;

		[ Description("Handle this event to return a DevExpress.CodeRush.StructuralParser.SourceRange representing the block of code that is collapsible for the specified LanguageElement.") ]
		[ Category("Code folding") ]
		public event GetLanguageElementCollapsibleRangeEventHandler GetLanguageElementCollapsibleRange;

		[ Description("Handle this event to supply a collection of assembly names that should be referenced into a project by default.") ]
		[ Category("Assembly References") ]
		public event GetDefaultAssemblyReferencesEventHandler GetDefaultAssemblyReferences;

		[ Description("Handle this event to get identifier from the given keyword.") ]
		[ Category("ZenmeRix") ]
		public event GetIdentifierFromKeywordEventHandler GetIdentifierFromKeyword;

		[ Description("Handle this event to remove keyword escape characters from the given identifier.") ]
		[ Category("ZenmeRix") ]
		public event RemoveKeywordEscapeCharactersFromIdentifierEventHandler RemoveKeywordEscapeCharactersFromIdentifier;

		[ Description("Handle this to implement code from the given interface.") ]
		[ Category("ZenmeRix") ]
		public event GetImplementsCodeEventHandler GetImplementsCode;

		[ Description("Handle this event to get a hexadecimal value presentation.") ]
		[ Category("ZenmeRix") ]
		public event GetHexadecimalValuePresentationEventHandler GetHexadecimalValuePresentation;

		[ Description("Handle this to get macro expansion in the specified file.") ]
		[ Category("ZenmeRix") ]
		public event GetMacroExpansionEventHandler GetMacroExpansion;

		[ Description("Handle this event to supply continue statement code.") ]
		[ Category("ZenmeRix") ]
		public event GetContinueStatementEventHandler GetContinueStatement;

		[Category("ZenmeRix")]
		public event GetBackingFieldPrefixEventHandler GetBackingFieldPrefix;

		[ Description("Handle this event to supply sealed keyword code.") ]
		[ Category("ZenmeRix") ]
		public event GetSealedKeywordEventHandler GetSealedKeyword;

		[ Description("Handle this event to supply tokens for the given text.") ]
		[ Category("ZenmeRix") ]
		public event GetTokensEventHandler GetTokens;

		[ Description("Handle this event to supply token category for the given token.") ]
		[ Category("ZenmeRix") ]
		public event GetTokenCategoryEventHandler GetTokenCategory;

		[ Description("Handle this event to return a null expression for reference type.") ]
		[ Category("ZenmeRix") ]
		public event GetNullReferenceExpressionEventHandler GetNullReferenceExpression;

		[ Description("Handle this event to return an onject type reference expression.") ]
		[ Category("ZenmeRix") ]
		public event GetObjectTypeReferenceExpressionEventHandler GetObjectTypeReferenceExpression;

		[ Description("Handle this event to return a default type parameter initializer.") ]
		[ Category("ZenmeRix") ]
		public event GetTypeParameterInitializerEventHandler GetTypeParameterInitializer;

		[ Description("Handle this event to supply project loader for the language.") ]
		[ Category("ZenmeRix") ]
		public event GetProjectLoaderEventHandler GetProjectLoader;

		[ Description("Handle this event to implement given interface for the given type.") ]
		[ Category("ZenmeRix") ]
		public event ImplementInterfaceEventHandler ImplementInterface;

		[ Description("Handle this event to inherit specified type for the given type.") ]
		[ Category("ZenmeRix") ]
		public event InheritTypeEventHandler InheritType;

		[ Description("Handle this event to the get parameters (an insertion point and code) required for the type inheritance.") ]
		[ Category("ZenmeRix") ]
		public event GetTypeInheritanceArgsEventHandler GetTypeInheritanceArgs;

		[ Description("Handle this event to provide full name for the given element.") ]
		[ Category("ZenmeRix") ]
		public event GetElementFullNameEventHandler GetElementFullName;

		/// <summary>
		/// Consulted only until GetLinkClient has cached a client; handlers are called one at a
		/// time and the first non-null instance is kept for the life of the extension.
		/// </summary>
		[ Description("Handle this event to provide an instance of an object implementing ILinkClient that is used to support standard linked identifiers.") ]
		[ Category("ZenmeRix") ]
		public event ProvideLinkClientEventHandler ProvideLinkClient;

		[ Description("Handle this event to provide an instance of an object implementing ITypeLinkClient that is used to support type-aware linked identifiers.") ]
		[ Category("ZenmeRix") ]
		public event ProvideTypeLinkClientEventHandler ProvideTypeLinkClient;

		[ Description("Handle this event to provide an instance of an object implementing ITextLinkClient that is used to support text linked identifiers.") ]
		[ Category("ZenmeRix") ]
		public event ProvideTextLinkClientEventHandler ProvideTextLinkClient;

		[ Description("Handle this event to provide suffix for the given type.") ]
		[ Category("ZenmeRix") ]
		public event GetTypeSuffixEventHandler GetTypeSuffix;

		[ Description("Handle this event to provide default value expression for the given primitive expression.") ]
		[ Category("ZenmeRix") ]
		public event GetDefaultValueExpressionHandler GetDefaultValueExpression;

		[ Description("Handle this event to provide expression for empty reference check.") ]
		[ Category("ZenmeRix") ]
		public event GetNullCheckExpressionHandler GetNullCheckExpression;

		[ Description("Handle this event to check if the passed type declaration is native.") ]
		[ Category("ZenmeRix") ]
		public event CheckNativeTypeEventHandler CheckNativeType;

		/// <summary>
		/// Obsolete event that OnCheckExtensionMethod does not raise; it is still counted by
		/// SupportsCheckExtensionMethod.
		/// </summary>
		[ Description("Handle this event to check if the passed method is extension.") ]
		[ Category("ZenmeRix") ]
		[Obsolete("Use CheckIsExtensionMethod event")]
		public event CheckExtensionMethodEventHandler CheckExtensionMethod;

		[ Description("Handle this event to check if the passed method is extension.") ]
		[ Category("ZenmeRix") ]
		public event CheckIsExtensionMethodEventHandler CheckIsExtensionMethod;

		[ Description("Handle this event to determine if it is necessary to change active language.") ]
		[ Category("ZenmeRix") ]
		public event NeedChangeLanguageHandler NeedChangeLanguage;

		[ Description("Handle this event to get active language ID.") ]
		[ Category("ZenmeRix") ]
		public event GetActiveLanguageIDHandler GetActiveLanguageID;

		[ Description("Handle this event to add type suffix for the given element and full type name.") ]
		[ Category("ZenmeRix") ]
		public event AddTypeSuffixEventHandler AddTypeSuffix;

		[ Description("Handle this event to return overloadable operator name for the given operator type.") ]
		[ Category("ZenmeRix") ]
		public event GetOverloadableOperatorNameEventHandler GetOverloadableOperatorName;

		[ Description("Handle this event to determine if it is necessary to populate array with initial values.") ]
		[ Category("ZenmeRix") ]
		public event NeedPopulateArrayWithInitialValuesHandler NeedPopulateArrayWithInitialValues;
		/// <summary>
		/// Follows the standard EventHandler pattern: OnGetMultilineCommentBeginEnd passes this as
		/// sender and reads both results back from the event args after every handler has run.
		/// </summary>
		[Category("ZenmeRix")]
		public event EventHandler<GetMultilineCommentBeginEndEventArgs> GetMultilineCommentBeginEnd;
		#endregion
		#region Invoke methods for events

		/// <summary>
		/// Starts from false, so no subscriber or a throwing handler means no language change. With
		/// several subscribers the delegate's return value is the last handler's, and earlier
		/// answers are discarded.
		/// </summary>
		protected internal virtual void OnNeedChangeLanguage(LanguageElement activeElement, SourcePoint caret, out bool result) {
			result = false;
			if (NeedChangeLanguage == null)
				return;

			try {
				result = NeedChangeLanguage(activeElement, caret);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Same shape as OnNeedChangeLanguage: false unless the last subscriber returns true.
		/// </summary>
		protected internal virtual void OnNeedPopulateArrayWithInitialValues(out bool result) {
			result = false;
			if (NeedPopulateArrayWithInitialValues == null)
				return;

			try {
				result = NeedPopulateArrayWithInitialValues();
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Seeds result with the currently active language before raising, so that language is kept
		/// when there is no subscriber, when the handler throws, or when it returns null or an
		/// empty string. Only a non-empty answer overrides it.
		/// </summary>
		protected internal virtual void OnGetActiveLanguageID(IElement activeElement, SourcePoint caret, out string result) {
			result = CodeRush.Language.Active;
			if (GetActiveLanguageID == null)
				return;

			try {
				result = GetActiveLanguageID(activeElement, caret);
				if (CodeRush.StrUtil.IsNullOrEmpty(result))
					result = CodeRush.Language.Active;
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility) {
			if (element == null || ChangeElementSectionVisibility == null)
				return;

			try {
				ChangeElementSectionVisibility(element, newVisibility);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// header and footer carry the caller's values in and out; with no subscriber they come
		/// back unchanged, so the caller must seed them. With several subscribers each one sees the
		/// strings left by the previous one, because a multicast delegate passes the same ref
		/// variables along.
		/// </summary>
		protected internal virtual void OnFormatRegion(string caption, ref string header, ref string footer) {
			if (FormatRegion == null)
				return;

			try {
				FormatRegion(caption, ref header, ref footer);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// The caller's initial result is the answer when nobody subscribed, or when a handler
		/// throws before setting it; the IsKeyword helper below seeds it with false.
		/// </summary>
		protected internal virtual void OnCheckKeyword(string keyword, ref bool result) {
			if (CheckKeyword == null) 
				return;

			try {
				CheckKeyword(keyword, ref result);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnCheckKeywordElement(IElement element, ref bool result) {
			if (CheckKeywordElement == null || element == null)
				return;

			try {
				CheckKeywordElement(element, ref result);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Without a subscriber the identifier comes back exactly as passed, so callers get the
		/// unescaped name.
		/// </summary>
		protected internal virtual void OnEscapeIdentifier(ref string identifier) {
			if (EscapeIdentifier == null) 
				return; 

			try {
				EscapeIdentifier(ref identifier);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		/// <summary>
		/// The caller's seed in result stands unless a handler changes it; exceptions are logged
		/// and the last assigned value is kept.
		/// </summary>
		protected internal virtual void OnCheckNumber(string number, ref bool result) {
			if (CheckNumber == null) 
				return; 

			try {
				CheckNumber(number, ref result);
			} catch(Exception e) { 
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		/// <summary>
		/// Same contract as OnCheckKeyword; the IsBuiltInType helper below seeds result with false.
		/// </summary>
		protected internal virtual void OnCheckBuiltInType(string typeName, ref bool result) {
			if (CheckBuiltInType == null) 
				return;

			try {
				CheckBuiltInType(typeName, ref result);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		protected internal virtual void OnCheckProject(EnvDTE.Project project, ref bool result) {
			if (CheckProject == null)
				return;

			try {
				CheckProject(project, ref result);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// usingDirective keeps the caller's value without a subscriber; SupportsUsingDirective
		/// lets a caller check for a handler first.
		/// </summary>
		protected internal virtual void OnFormatUsingDirective(string ns, ref string usingDirective) {
			if (FormatUsingDirective == null)
				return;

			try {
				FormatUsingDirective(ns, ref usingDirective);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		/// <summary>
		/// isVerbatim is passed through untouched for the handler to interpret; escapedValue keeps
		/// the caller's seed when nothing is subscribed.
		/// </summary>
		protected internal virtual void OnGetEscapedString(string value, bool isVerbatim, ref string escapedValue) {
			if (GetEscapedString == null)
				return;

			try {
				GetEscapedString(value, isVerbatim, ref escapedValue);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		/// <summary>
		/// The caller's parser reference is left as passed when nobody subscribed; SupportsParser
		/// reports the same condition ahead of time.
		/// </summary>
		protected internal virtual void OnGetParser(ref ParserBase parser) {
			if (GetParser == null)
				return;

			try {
				GetParser(ref parser);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		} 

		/// <summary>
		/// provider keeps the caller's value without a subscriber or after a caught exception.
		/// </summary>
		protected internal virtual void OnGetCodeDomProvider(ref CodeDomProvider provider) {
			if (GetCodeDomProvider == null) 
				return;

			try {
				GetCodeDomProvider(ref provider);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Seeds the output with the full name, so the caller's incoming value is discarded; with
		/// no subscriber or a throwing handler, the full name comes back, e.g. "System.Boolean"
		/// stays "System.Boolean".
		/// </summary>
		protected internal virtual void OnGetSimpleTypeName(string fullTypeName, ref string simpleTypeName) {
			simpleTypeName = fullTypeName;
			if (GetSimpleTypeName == null) 
				return;

			try {
				GetSimpleTypeName(fullTypeName, ref simpleTypeName);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// type keeps the caller's value when no handler is subscribed.
		/// </summary>
		protected internal virtual void OnGetBinaryOperatorType(PrimitiveType first, PrimitiveType second, ref PrimitiveType type) {
			if (GetBinaryOperatorType == null) 
				return;

			try {
				GetBinaryOperatorType(first, second, ref type);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// The out table must be assigned on every path, so it is null when there is no subscriber
		/// or when the handler throws before assigning it; callers must handle null.
		/// </summary>
		protected internal virtual void OnGetBuiltInTypeNarrowingConversionTable(out Hashtable conversionTable) {
			conversionTable = null;
			if (GetBuiltInTypeNarrowingConversionTable == null) 
				return;

			try {
				GetBuiltInTypeNarrowingConversionTable(out conversionTable);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Same contract as the narrowing table: null unless a handler assigns a table.
		/// </summary>
		protected internal virtual void OnGetBuiltInTypeWideningConversionTable(out Hashtable conversionTable) {
			conversionTable = null;
			if (GetBuiltInTypeWideningConversionTable == null) 
				return;

			try {
				GetBuiltInTypeWideningConversionTable(out conversionTable);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Mirror of OnGetSimpleTypeName: the output starts as the simple name, so without a
		/// handler the name is returned unchanged.
		/// </summary>
		protected internal virtual void OnGetFullTypeName(string simpleName, ref string fullName) {
			fullName = simpleName;
			if (GetFullTypeName == null) 
				return;

			try {
				GetFullTypeName(simpleName, ref fullName);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// supported is forced to true before raising, so with no subscriber every visibility
		/// counts as supported; name is not reset and keeps the caller's value unless a handler
		/// changes it.
		/// </summary>
		protected internal virtual void OnGetVisibility(MemberVisibility visibility, ref string name, ref bool supported) {
			supported = true;
			if (GetVisibility == null) 
				return;

			try {
				GetVisibility(visibility, ref name, ref supported);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

	  /// <summary>
	  /// Handlers add their ranges to the caller's list; with no subscriber the list is left as
	  /// passed.
	  /// </summary>
	  protected internal virtual void OnGetVariableRemoveRange(Variable variable, ArrayList ranges) {
			if (GetVariableRemoveRanges == null) 
				return;

			try {
				GetVariableRemoveRanges(variable, ranges);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
	  }

		/// <summary>
		/// The gate is SupportsCodeGeneration, which is true exactly when GetCodeGenerator has a
		/// subscriber, so without one the caller's generator is returned untouched.
		/// </summary>
		protected internal virtual void OnGetCodeGenerator(ref CodeGen generator) {
			if (!SupportsCodeGeneration) 
				return;

			try {
				GetCodeGenerator(ref generator);
			} catch(Exception e) { 
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnGetElementBuilder(ref ElementBuilder builder) {
			// This is gated on GetElementBuilder having a subscriber.
			if (GetElementBuilder == null) 
				return;

			try {
				// Clearing builder first means a subscribed handler that supplies nothing yields
				// null instead of the caller's incoming builder; without a subscriber the early
				// return keeps that incoming builder.
				builder = null;
				GetElementBuilder(ref builder);
			} catch(Exception e) { 
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Gated like OnGetCodeGenerator, through a Supports property that checks the same event
		/// for subscribers.
		/// </summary>
		protected internal virtual void OnGetExpressionCodeGenerator(ref ExpressionCodeGenBase generator) {
			if (!SupportsExpressionCodeGeneration) 
				return;

			try {
				GetExpressionCodeGenerator(ref generator);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnGetXmlCodeGenerator(ref XmlCodeGenBase generator) {
			if (!SupportsXmlCodeGeneration) 
				return;

			try {
				GetXmlCodeGenerator(ref generator);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// The element is passed to the handler so it can pick a generator per element; generator
		/// stays as passed when the event has no subscriber.
		/// </summary>
		protected internal virtual void OnGetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator) {
			if (!SupportsLanguageElementCodeGeneration) 
				return;

			try {
				GetLanguageElementCodeGenerator(element, ref generator);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// The Supports check stands in for a null check on GetNullReferenceExpression; expr is
		/// left as passed when it fails.
		/// </summary>
		protected internal virtual void OnGetNullReferenceExpression(ref Expression expr) {
			if (!SupportsGetNullReferenceExpression) 
				return;

			try {
				GetNullReferenceExpression(ref expr);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnGetObjectTypeReferenceExpression(ref TypeReferenceExpression expr) {
			if (!SupportsGetObjectTypeReferenceExpression) 
				return;

			try {
				GetObjectTypeReferenceExpression(ref expr);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// The type parameter name is forwarded and initializer stays as passed when
		/// GetTypeParameterInitializer has no subscriber.
		/// </summary>
		protected internal virtual void OnGetTypeParameterInitializer(string name, ref Expression initializer) {
			if (!SupportsGetTypeParameterInitializer) 
				return;

			try {
				GetTypeParameterInitializer(name, ref initializer);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// start keeps the caller's point unless a handler moves it.
		/// </summary>
		protected internal virtual void OnGetCodeBlockStart(LanguageElement element, ref SourcePoint start) {
			if (GetCodeBlockStart == null) 
				return;

			try {
				GetCodeBlockStart(element, ref start);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Handlers report their answer by filling the caller's args object; nothing is returned.
		/// </summary>
		protected internal virtual void OnGetBlockNecessityInformation(LanguageElement element, BlockInformationArgs args) {
			if (GetBlockNecessityInformation == null) 
				return;

			try {
				GetBlockNecessityInformation(element, args);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Unknown is the answer both when nobody subscribed and when a handler throws; with
		/// several subscribers the last handler's return wins.
		/// </summary>
		protected internal virtual CaretLocation OnGetCaretLocation(string leftText, string rightText, LanguageElement activeElement) {
			if (GetCaretLocation == null) 
				return CaretLocation.Unknown;

			try {
				return GetCaretLocation(leftText, rightText, activeElement);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
				return CaretLocation.Unknown;
			}
		}

		/// <summary>
		/// A fresh args object carries the requested element type to every handler. After they run,
		/// result is overwritten with whatever args.Result holds; it stays as passed when there is
		/// no subscriber or a handler throws.
		/// </summary>
		protected internal virtual void OnCreateLanguageElement(LanguageElementType type, ref LanguageElement result) {
			if (CreateLanguageElement == null)
				return;

			try {
				CreateLanguageElementEventArgs args = new CreateLanguageElementEventArgs(type);
				CreateLanguageElement(args);
				result = args.Result;
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Checks the element first, then SupportsCodeFolding, which needs both folding events
		/// subscribed; an extension that subscribes only to GetLanguageElementIsCollapsible
		/// therefore gets false for every element.
		/// </summary>
		protected internal virtual bool OnGetLanguageElementIsCollapsible(LanguageElement element) {
			if (element == null)
				return false;
			if (!SupportsCodeFolding) 
				return false;

			try {
				return GetLanguageElementIsCollapsible(element);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
				return false;
			}
		}

		/// <summary>
		/// Same double gate as OnGetLanguageElementIsCollapsible, with SourceRange.Empty as the
		/// answer for a null element, missing folding support or a caught exception.
		/// </summary>
		protected internal virtual SourceRange OnGetLanguageElementCollapsibleRange(LanguageElement element) {
			if (element == null)
				return SourceRange.Empty;
			if (!SupportsCodeFolding) 
				return SourceRange.Empty;

			try {
				return GetLanguageElementCollapsibleRange(element);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
				return SourceRange.Empty;
			}
		}

		/// <summary>
		/// Passed by ref, so a handler may fill the caller's collection or replace it with another
		/// one.
		/// </summary>
		protected internal virtual void OnGetDefaultAssemblyReferences(ref StringCollection assemblyNames) {
			if (GetDefaultAssemblyReferences == null) 
				return;

			try {
				GetDefaultAssemblyReferences(ref assemblyNames);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Converts the keyword in place; OnAddTypeSuffix uses it for type names that collide with
		/// keywords.
		/// </summary>
		protected internal virtual void OnGetIdentifierFromKeyword(ref string keyword) {
			if (GetIdentifierFromKeyword == null) 
				return;

			try {
				GetIdentifierFromKeyword(ref keyword);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnRemoveKeywordEscapeCharactersFromIdentifier(ref string identifier) {
			if (RemoveKeywordEscapeCharactersFromIdentifier == null) 
				return;

			try {
				RemoveKeywordEscapeCharactersFromIdentifier(ref identifier);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// code starts as an empty string, so a missing subscriber yields empty text rather than
		/// null; with several subscribers only the last handler's return is kept.
		/// </summary>
		protected internal virtual void OnGetImplementsCode(Interface element, Member member, bool isFirstImplement, out string code) {
			code = string.Empty;
			if (GetImplementsCode == null)
				return;

			try {
				code = GetImplementsCode(element, member, isFirstImplement);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// result is empty unless a handler returns a presentation for the byte.
		/// </summary>
		protected internal virtual void OnGetHexadecimalValuePresentation(byte value, out string result) {
			result = string.Empty;
			if (GetHexadecimalValuePresentation == null)
				return;

			try {
				result = GetHexadecimalValuePresentation(value);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Although expansion is passed by ref, it is reset to empty before raising, so the
		/// caller's incoming text is never used.
		/// </summary>
		protected internal virtual void OnGetMacroExpansion(SourceFile file, TextDocument document, SourceRange range, ref string expansion) {
			expansion = string.Empty;
			if (GetMacroExpansion == null)
				return;

			try {
				expansion = GetMacroExpansion(file, document, range);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// fullName is empty when nobody subscribed or the handler throws; otherwise it is exactly
		/// the handler's return value.
		/// </summary>
		protected internal virtual void OnGetElementFullName(IElement element, out string fullName) {
			fullName = string.Empty;
			if (GetElementFullName == null) 
				return;

			try {
				fullName = GetElementFullName(element);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// suffix is empty unless a handler returns one for the expression and type name.
		/// </summary>
		protected internal virtual void OnGetTypeSuffix(Expression expression, string type, out string suffix) {
			suffix = string.Empty;
			if (GetTypeSuffix == null) 
				return;

			try {
				suffix = GetTypeSuffix(expression, type);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Returns null without raising the event when valueName is null or empty, so handlers only
		/// ever see non-empty names.
		/// </summary>
		protected internal virtual void OnGetNullCheckExpression(string valueName, out Expression nullCheckExpression) {
			nullCheckExpression = null;
			if (valueName == null || valueName == string.Empty || GetNullCheckExpression == null)
				return; 

			try {
				nullCheckExpression = GetNullCheckExpression(valueName);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Defaults to the primitive itself, so without a subscriber or after an exception the
		/// caller gets its own expression back; a handler's return replaces it unconditionally.
		/// </summary>
		protected internal virtual void OnGetDefaultValueExpression(PrimitiveExpression primitive, out Expression defaultValue) {
			defaultValue = primitive;
			if (GetDefaultValueExpression == null) 
				return;

			try {
				defaultValue = GetDefaultValueExpression(primitive);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Empty when nobody subscribed; after a caught exception ret is still empty, because the
		/// assignment never completed.
		/// </summary>
		protected internal virtual string OnGetContinueStatement() {
			if (GetContinueStatement == null)
				return string.Empty;

			string ret = string.Empty;
			try {
				ret =  GetContinueStatement();
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// Same shape as OnGetContinueStatement: an empty prefix unless a handler returns one.
		/// </summary>
		protected internal virtual string OnGetBackingFieldPrefix() {
			if (GetBackingFieldPrefix == null)
				return string.Empty;

			string ret = string.Empty;
			try {
				ret =  GetBackingFieldPrefix();
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// Same shape as OnGetContinueStatement, returning the handler's keyword text or an empty
		/// string.
		/// </summary>
		protected internal virtual string OnGetSealedKeyword() {
			if (GetSealedKeyword == null)
				return string.Empty;

			string ret = string.Empty;
			try {
				ret =  GetSealedKeyword();
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// Starts with a new empty collection, so callers get an empty collection when there is no
		/// subscriber or the handler throws; otherwise the handler's return replaces it.
		/// </summary>
		protected internal virtual TokenCollection OnGetTokens(string text) {
			TokenCollection ret = new TokenCollection();
			if (GetTokens == null)
				return ret;

			try {
				ret =  GetTokens(text);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// Empty category text unless the handler answers without throwing.
		/// </summary>
		protected internal virtual string OnGetTokenCategory(Token token) {
			if (GetTokenCategory == null)
				return string.Empty;

			string ret = string.Empty;
			try {
				ret =  GetTokenCategory(token);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// null when no loader is supplied, whether because nobody subscribed or because the
		/// handler threw before setting ret.
		/// </summary>
		protected internal virtual ProjectLoaderBase OnGetProjectLoader() {
			if (GetProjectLoader == null) 
				return null;

			ProjectLoaderBase ret = null;
			try {
				GetProjectLoader(ref ret);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return ret;
		}

		/// <summary>
		/// Handlers edit the type declaration directly; nothing is returned to the caller.
		/// </summary>
		protected internal virtual void OnImplementInterface(TypeDeclaration type, Interface newInterface) {
			if (ImplementInterface == null) 
				return; 

			try {
				ImplementInterface(type, newInterface);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		protected internal virtual void OnInheritType(TypeDeclaration type, TypeDeclaration ancestor) {
			if (InheritType == null) 
				return; 

			try {
				InheritType(type, ancestor);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Both outputs are seeded before raising, so they are definitely assigned on the early
		/// return and after a caught exception; on those paths callers get SourcePoint.Empty and an
		/// empty string.
		/// </summary>
		protected internal virtual void OnGetTypeInheritanceArgs(TypeDeclaration type, string ancestorName, out SourcePoint insertionPoint, out string code) {
			insertionPoint = SourcePoint.Empty;
			code = string.Empty;
			if (GetTypeInheritanceArgs == null) 
				return; 

			try {
				GetTypeInheritanceArgs(type, ancestorName, out insertionPoint, out code);
			} catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// A local seeded with false is handed to the handler by ref, so no subscriber, no change
		/// or an exception all yield false.
		/// </summary>
		protected internal virtual bool OnCheckNativeType(TypeDeclaration type) {
			if (CheckNativeType == null) 
				return false; 

			try {
				bool result = false;
				CheckNativeType(type, ref result);
				return result;
			} catch (Exception e) { 
				Diagnostics.Core.Log.SendException(e);
			} 
			return false;
		}
		
		/// <summary>
		/// Convenience overload that passes a null resolver to the two-argument version.
		/// </summary>
		protected internal virtual bool OnCheckExtensionMethod(IMethodElement method) {
			return OnCheckExtensionMethod(null, method);
		}

		/// <summary>
		/// Raises only CheckIsExtensionMethod, passing this as sender, and returns ea.Result after
		/// all handlers run, so each handler can see and overwrite the previous answer.
		/// SupportsCheckExtensionMethod also counts the obsolete CheckExtensionMethod event, so an
		/// extension subscribed only to that event reports support while this method returns false.
		/// </summary>
		protected internal virtual bool OnCheckExtensionMethod(ISourceTreeResolver resolver, IMethodElement method) {
			if (CheckIsExtensionMethod == null)
				return false;
			try {
				CheckIsExtensionMethodEventArgs ea = new CheckIsExtensionMethodEventArgs(resolver, method);
				ea.Result = false;
				CheckIsExtensionMethod(this, ea);
				return ea.Result;
			} 
			catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			} 
			return false;
		}

		/// <summary>
		/// Static helper that asks the global parser language service rather than this extension.
		/// Without a service the name comes back unchanged; with one, only names the service
		/// recognizes as built-in are converted to its simple form.
		/// </summary>
		static string GetSimpleTypeNameForBuiltInType(string type) {
			if(!ParserServices.HasLanguageService)
				return type;
			ILanguageService service = ParserServices.LanguageService;
			if (service.IsBuiltInType(type))
				return service.GetSimpleTypeName(type);
			return type;
		}

		/// <summary>
		/// Seeds false, so an extension without a CheckKeyword subscriber treats no name as a
		/// keyword.
		/// </summary>
		bool IsKeyword(string keyword) {
			bool res = false;
			OnCheckKeyword(keyword, ref res);
			return res;
		}

		/// <summary>
		/// Seeds false, so without a CheckBuiltInType subscriber no name counts as a built-in type.
		/// </summary>
		bool IsBuiltInType(string typeName) {
			bool res = false;
			OnCheckBuiltInType(typeName, ref res);
			return res;
		}

		/// <summary>
		/// Builds the simple name in three steps before offering it to AddTypeSuffix. First the
		/// global language service turns a built-in full name into its simple form. Then the result
		/// goes through CodeRush.Source.StripNamespace. Finally, a name this extension reports as a
		/// keyword but not as a built-in type is passed through OnGetIdentifierFromKeyword, so a
		/// name that is both is left alone. The handler receives the original full name plus the
		/// computed simple name; with no subscriber or a throwing handler, the simple name is
		/// returned.
		/// </summary>
		protected internal virtual string OnAddTypeSuffix(LanguageElement element, string fullTypeName) {
			string simpleTypeName = GetSimpleTypeNameForBuiltInType(fullTypeName);
			simpleTypeName = CodeRush.Source.StripNamespace(simpleTypeName);

			if (IsKeyword(simpleTypeName) && !IsBuiltInType(simpleTypeName))
				OnGetIdentifierFromKeyword(ref simpleTypeName);

			if (AddTypeSuffix == null) 
				return simpleTypeName;

			try {
				return AddTypeSuffix(element, fullTypeName, simpleTypeName);
			} catch (Exception e) {
				Diagnostics.Core.Log.SendException(e);
			}
			return simpleTypeName;
		}

		/// <summary>
		/// op and count are forwarded untouched to the handler, which writes the name through a ref
		/// string that starts empty.
		/// </summary>
		protected internal virtual string OnGetOverloadableOperatorName(OperatorType op, int count) {
			if (GetOverloadableOperatorName == null)
				return string.Empty;
			try {
				string result = string.Empty;
				GetOverloadableOperatorName(op, count, ref result);
				return result;
			} 
			catch(Exception e) {
				Diagnostics.Core.Log.SendException(e);
			} 
			return string.Empty;
		}

		/// <summary>
		/// Both outputs start with defaults, an empty array and null, so a missing subscriber or a
		/// throwing handler yields an empty list and no preferred pair. Otherwise both are taken
		/// from the event args exactly as the handlers left them.
		/// </summary>
		protected virtual void OnGetMultilineCommentBeginEnd(out IEnumerable<Tuple> possible, out Tuple preffered)
		{
			possible = new Tuple[] { };
			preffered = null;
			if(GetMultilineCommentBeginEnd == null)
				return;
			try
			{
				var eventArgs = new GetMultilineCommentBeginEndEventArgs();
				GetMultilineCommentBeginEnd(this, eventArgs);
				possible = eventArgs.BeginEndPairs;
				preffered = eventArgs.PrefferedBeginEnd;
			}
			catch(Exception e)
			{
				Diagnostics.Core.Log.SendException(e);
			}
		}

		/// <summary>
		/// Raises the event on every call and keeps only the list; nothing is cached, so the answer
		/// reflects the current subscribers.
		/// </summary>
		public virtual IEnumerable<Tuple> GetPossibleMultilineCommentBeginEndPairs()
		{
			IEnumerable<Tuple> possible;
			Tuple preffered;
			OnGetMultilineCommentBeginEnd(out possible, out preffered);
			return possible;
		}

		/// <summary>
		/// Also raises the event afresh, so calling both getters raises it twice and may call every
		/// handler twice.
		/// </summary>
		public virtual Tuple GetPrefferedMultiLineCommentBeginEndPair()
		{
			IEnumerable<Tuple> possible;
			Tuple preffered;
			OnGetMultilineCommentBeginEnd(out possible, out preffered);
			return preffered;
		}
		#endregion

		/// <summary>
		/// Starts with its own instance, so RegionKeywords is non-null until a caller replaces it.
		/// </summary>
		RegionKeywords _RegionKeywords = new RegionKeywords();

		string _StatementTerminator;
		string _SupportedFileExtensions;
		string _MemberAccessOperator;
		string _PointerAccessOperator;
		string _TypeAccessOperator;
		string _ClassInstanceKeyword;
		string _BaseInstanceKeyword;
		bool _IsCaseSensitive;
		string _SingleLineCommentBegin;
		string _XMLDocCommentBegin;
		string _XMLMultilineDocCommentBegin;
		string _XMLMultilineDocCommentEnd;
		bool   _SupportsIncrementalParsing;
		bool   _SupportsRootNamespace;
		bool   _SupportsParenslessCalls;
		bool   _SupportsMultiLineComments;
		bool _SupportsTernaryExpressions;
		bool   _SupportsDecoupledForeachDeclaration;
		bool   _SupportsOutParameters;
		bool   _SupportsWithStatement;
		bool   _SupportsCLRSettings;
		bool   _SupportsObjectCreationFromMethod;
		bool   _SupportsRootMembers;
		bool   _SupportsNestedLanguages;
		bool   _SupportsConstantDeclarations;
		bool   _SupportsImplicitPointers;
		bool   _SupportsPrototypesAndImplementations;
		bool   _SupportsMacroses;
		bool   _HasSerialMembersOrder;
		/// <summary>
		/// Defaults to true, unlike most flags here, which start false.
		/// </summary>
		bool   _CheckBaseMemberVirtualModifier = true;
		/// <summary>
		/// Link client caches, filled on the first call to the matching Get*LinkClient method and
		/// never cleared in this class.
		/// </summary>
		ILinkClient _LinkClient;
		ITypeLinkClient _TypeLinkClient;
		ITextLinkClient _TextLinkClient;
		ITagLinkClient _TagLinkClient;
		bool _SupportsVisibilitySections;
		/// <summary>
		/// Misc is the initial language type, which the DotNetLanguageType setter maps to an empty
		/// string in Properties.
		/// </summary>
		DotNetLanguageType _DotNetLanguageType = DotNetLanguageType.Misc;
		string _LineContinuationCharacter;
		/// <summary>
		/// Starts as an empty string rather than null, so callers can concatenate it without a null
		/// check.
		/// </summary>
		string _VariableModifier = string.Empty;
		bool _SupportsAutoImplementedPropertyAccessorVisibility;
		bool _SupportsBackingFieldReferences;
		/// <summary>
		/// These four flags default to true, so a derived extension must turn them off explicitly.
		/// </summary>
		bool _DeclaresTypeBeforeName = true;
		bool _SupportsNestedNamespaceSearch = true;
		bool _SupportsTypes = true;
		bool _SupportsImplicitImplementationRename = true;
		bool _SupportsFileBuildAction;

		/// <summary>
		/// The Supports* properties from here on are computed from event subscriptions and have no
		/// state of their own, so they are hidden from the designer and its serializer. Each is
		/// true exactly when its event has at least one subscriber at the moment it is read.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsFormatRegion {
			get { return FormatRegion != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsCheckKeyword {
			get { return CheckKeyword != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsCheckKeywordElement {
			get { return CheckKeywordElement != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsCheckNumber {
			get { return CheckNumber != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsCheckBuiltInType {
			get { return CheckBuiltInType != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsUsingDirective {
			get { return FormatUsingDirective != null; }
		}

	  [Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetEscapedString	{ 
			get { return GetEscapedString != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsParser	{ 
			get { return GetParser != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCodeDomProvider {	
			get { return GetCodeDomProvider != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetSimpleTypeName	{
			get { return GetSimpleTypeName != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetBinaryOperatorType	{
			get { return GetBinaryOperatorType != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetBuiltInTypeWideningConversionTable	{
			get { return GetBuiltInTypeWideningConversionTable != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetBuiltInTypeNarrowingConversionTable	{
			get { return GetBuiltInTypeNarrowingConversionTable != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetNullReferenceExpression	{ 
			get { return GetNullReferenceExpression != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetObjectTypeReferenceExpression { 
			get { return GetObjectTypeReferenceExpression != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetTypeParameterInitializer { 
			get { return GetTypeParameterInitializer != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetFullTypeName	{
			get { return GetFullTypeName != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsVisibility {
			get { return GetVisibility != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsVariableRemoveRanges {
			get { return GetVariableRemoveRanges != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCreateLanguageElement {
			get { return CreateLanguageElement != null; }
		}
		/// <summary>
		/// Also the gate used by OnGetCodeGenerator; the same pattern applies to the expression,
		/// XML and language element generator properties that follow.
		/// </summary>
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCodeGeneration {
			get { return GetCodeGenerator != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsExpressionCodeGeneration {
			get { return GetExpressionCodeGenerator != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsXmlCodeGeneration {
			get { return GetXmlCodeGenerator != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsLanguageElementCodeGeneration {
			get { return GetLanguageElementCodeGenerator != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetBlockNecessityInformation {
			get { return GetBlockNecessityInformation != null; }
		}
		/// <summary>
		/// True only when both folding events are subscribed; OnGetLanguageElementIsCollapsible and
		/// OnGetLanguageElementCollapsibleRange both gate on it.
		/// </summary>
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCodeFolding {
			get { return GetLanguageElementIsCollapsible != null && GetLanguageElementCollapsibleRange != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsDefaultAssemblyReferences {
			get { return GetDefaultAssemblyReferences != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsIdentifierFromKeyword {
			get { return GetIdentifierFromKeyword != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetImplementsCode {
			get { return GetImplementsCode != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetHexadecimalValuePresentation {
			get { return GetHexadecimalValuePresentation != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetMacroExpansion {
			get { return GetMacroExpansion != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetContinueStatement {
			get { return GetContinueStatement != null; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetBackingFieldPrefix {
			get { return GetBackingFieldPrefix != null; }
		}
		
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetSealedKeyword {
			get { return GetSealedKeyword != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetTokens {
			get { return GetTokens != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetTokenCategory {
			get { return GetTokenCategory != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCheckProject {
			get { return CheckProject != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsProjectLoader {
			get { return GetProjectLoader != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsImplementInterface {
			get { return ImplementInterface != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsInheritType {
			get { return InheritType != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetElementFullName {
			get { return GetElementFullName != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetTypeSuffix {
			get { return GetTypeSuffix != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsGetDefaultValueExpression {
			get { return GetDefaultValueExpression != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsNeedChangeLanguage {
			get { return NeedChangeLanguage != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsNeedPopulateArrayWithInitialValues {
			get { return NeedPopulateArrayWithInitialValues != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetActiveLanguageID {
			get { return GetActiveLanguageID != null; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SupportsCheckNativeType {
			get { return CheckNativeType != null; }
		}
		/// <summary>
		/// True when either the obsolete CheckExtensionMethod event or CheckIsExtensionMethod has a
		/// subscriber.
		/// </summary>
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsCheckExtensionMethod {
			get { return CheckExtensionMethod != null || this.CheckIsExtensionMethod != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsAddTypeSuffix {
			get { return AddTypeSuffix != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetOverloadableOperatorName {
			get { return GetOverloadableOperatorName != null; }
		}
		[Browsable(false)]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	  public bool SupportsGetTypeInheritanceArgs {
			get { return GetTypeInheritanceArgs != null; }
		}

		}
}
