using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace ZenmeRix.Constants
{
	///<summary>This class contains constant values for commonly used readymade text.</summary>
	[Obsolete("Use DevExpress.ZenmeRix.Constants.Str instead.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Str
	{
		///<summary>The Carriage Return and Line Feed characters, in sequence.</summary>
		public const string CarriageReturnLineFeed = "\r\n";

		///<summary>The system Carriage Return character.</summary>
		public const string CarriageReturn = "\r";

		///<summary>The system Line Feed character.</summary>
		public const string LineFeed = "\n";

		///<summary>The tab character.</summary>
		public const string Tab = "\t";

		///<summary>A single space character (whitespace).</summary>
		public const string Space = " ";

		///<summary>A period (a dot).</summary>
		public const string Dot = ".";

		///<summary>A colon.</summary>
		public const string Colon = ":";

		///<summary>A semi-colon.</summary>
		public const string Semicolon = ";";

		///<summary>A double-quote character.</summary>
		public const string DoubleQuote = "\"";

		///<summary>A comma.</summary>
		public const string Comma = ",";

		///<summary>A backslash (a reverse slash \ ).</summary>
		public const string BackSlash = "\\";

		///<summary>A forward slash.</summary>
		public const string ForwardSlash = "/";

		///<summary>An asterisk.</summary>
		public const string Asterisk = "*";

		///<summary>An open parenthesis.</summary>
		public const string OpenParen = "(";

		///<summary>A close parenthesis.</summary>
		public const string CloseParen = ")";

		///<summary>An equals sign.</summary>
		public const string EqualsSign = "=";

		///<summary>A bit group delimiter in an RTF file.</summary>
		public const string BitGroupDelimiter = "v";

		///<summary>A place holder for a new identifier with the assigned name.</summary>
		public const string NewName = "%NewName%";

		/// <summary>
		/// Every member of this class and its nested classes is a const, so its value is copied
		/// into each assembly that uses it. A changed value reaches callers only after they are
		/// rebuilt. The private constructor means no instance can be created from outside; the
		/// class only groups values.
		/// </summary>
		private Str()
		{
		}

	#region Sub Class Str.Asp
		///<summary>This class contains constant strings used with ASP.NET languages.</summary>
		public sealed class Asp
		{
		/// <summary><para>"#"</para><para>The ASP.NET pound sign.</para></summary>
		public const string Sharp = "#";

		///<summary><para>"C#"</para><para>Note that the ASP.NET 2.0 Language property value is "C#" but
		/// CodeRush parses this language in the .aspx or .ascx file as "CSharp". Use the Engine.Language file
		/// language value, available in FileNode.Language.
		/// </para></summary>
		public const string CS = "C#";

		///<summary><para>"VB"</para><para>Note that the ASP.NET 2.0 Language property value is "VB" but
		/// CodeRush parses this language in the .aspx or .ascx file as "Basic". Use the Engine.Language file
		/// language value, available in FileNode.Language.
		/// </para></summary>
		public const string VB = "VB";

		/// <summary><para>"Language"</para><para>The ASP.NET language property.</para></summary>
		public const string Language = "Language";

		/// <summary><para>"Inherits"</para><para>The Inherits ASP.NET page directive property for code-behind pages.</para></summary>
		public const string Inherits = "Inherits";

		/// <summary><para>"CodeBehind"</para><para>The Web User Control page directive property for code-behind pages.</para></summary>
		public const string CodeBehind = "CodeBehind";

		/// <summary><para>"CodeFile"</para><para>The Page directive property for code-behind pages.</para></summary>
		public const string CodeFile = "CodeFile";

		/// <summary><para>"WebUserControl"</para><para>The language element FileType value for ASCX web user control files.</para></summary>
		public const string WebUserControl = "WebUserControl";

		/// <summary><para>"Qualified"</para><para>The language element value for IElement.Language in code-behind pages.</para></summary>
		public const string Qualified = "Qualified";

		/// <summary><para>"Universal"</para><para>The language element value for IElement.Language in server control expressions.</para></summary>
		public const string Universal = "Universal";

		/// <summary><para>"runat"</para><para>The ASP.NET page directive for server page code.</para></summary>
		public const string Runat = "runat";

		/// <summary><para>"server"</para><para>The ASP.NET page directive for server page code.</para></summary>
		public const string Server = "server";

		/// <summary><para>"id"</para><para>The HTML element ID attribute name.</para></summary>
		public const string Id = "id";

		/// <summary><para>"asp"</para><para>The ASP.NET page directive causing tags to be interpreted as server code.</para></summary>
		public const string asp = "asp";

		/// <summary><para>"Page"</para><para>The ASP.NET main page directive.</para></summary>
		public const string Page = "Page";

		/// <summary><para>"link"</para><para>The HTML element name for a style link.</para></summary>
		public const string Link = "link";

		/// <summary><para>"style"</para><para>The HTML element name for a style.</para></summary>
		public const string Style = "style";

		/// <summary><para>"class"</para><para>The HTML element name for a CSS class.</para></summary>
		public const string Class = "class";

		/// <summary><para>"CssClass"</para><para>The ASP.NET element property for a CSS class.</para></summary>
		public const string CssClass = "CssClass";

		/// <summary><para>"body"</para><para>The HTML element name for a Body section.</para></summary>
		public const string Body = "body";

		/// <summary><para>"head"</para><para>The HTML element name for a Head section.</para></summary>
		public const string Head = "head";

		/// <summary><para>"html"</para><para>The HTML element name for an HTML section.</para></summary>
		public const string Html = "html";

		/// <summary><para>"form"</para><para>The HTML element name for a Form section.</para></summary>
		public const string Form = "form";

		/// <summary><para>"div"</para><para>The HTML element name for a Div section.</para></summary>
		public const string Div = "div";

		/// <summary><para>"AutoEventWireUp"</para><para>The ASP.NET page directive for event wire-up.</para></summary>
		public const string AutoEventWireUp = "AutoEventWireUp";

		/// <summary><para>".master"</para><para>The ASP.NET master page file extension.</para></summary>
		public const string MasterFileExt = ".master";

		/// <summary><para>".aspx"</para><para>The ASP.NET form file extension.</para></summary>
		public const string AspxFileExt = ".aspx";

		/// <summary><para>".ascx"</para><para>The ASP.NET user control file extension.</para></summary>
		public const string AscxFileExt = ".ascx";

		/// <summary><para>".skin"</para><para>The ASP.NET custom control skin file extension.</para></summary>
		public const string SkinFileExt = ".skin";

		/// <summary><para>".css"</para><para>The cascading style sheet file extension.</para></summary>
		public const string CssFilExt = ".css";

		/// <summary><para>".cs"</para><para>The c# file extension.</para></summary>
		public const string CsFileExt = ".cs";

		/// <summary><para>".vb"</para><para>The Visual Basic file extension.</para></summary>
		public const string VbFileExt = ".vb";
		
		/// <summary><para>"CompareValidator"</para><para>ASP.NET Compare Validator control</para></summary>
		public const string CompareValidator = "CompareValidator";

		/// <summary><para>"RangeValidator"</para><para>ASP.NET Range Validator control</para></summary>
		public const string RangeValidator = "RangeValidator";

		/// <summary><para>"CustomValidator"</para><para>ASP.NET Custom Validator control</para></summary>
		public const string CustomValidator = "CustomValidator";

		/// <summary><para>"RegularExpressionValidator"</para><para>ASP.NET RegularExpressionValidator control</para></summary>
		public const string RegularExpressionValidator = "RegularExpressionValidator";

		/// <summary><para>"RequiredFieldValidator"</para><para>ASP.NET RequiredFieldValidator control</para></summary>
		public const string RequiredFieldValidator = "RequiredFieldValidator";
		
		/// <summary>
		/// Asp.CS and Asp.VB hold the page-directive spellings "C#" and "VB". Language.CSharp and
		/// Language.VisualBasic hold "CSharp" and "Basic". Comparing a FileNode.Language value with
		/// Asp.CS or Asp.VB never matches. The private constructor keeps this grouping class from
		/// being instantiated.
		/// </summary>
		private Asp()
		{
		}
		}
	#endregion

	#region Sub Class Str.CSharp
		///<summary>This class contains constant strings used by the C# languages.</summary>
		public sealed class CSharp
		{
		/// <summary><para>"void"</para><para>The C# void type identifier.</para></summary>
		public const string Void = "void";
		/// <summary><para>"unsafe"</para><para>The C# unsafe type identifier.</para></summary>
		public const string Unsafe = "unsafe";
		/// <summary><para>"{"</para><para>Open brace.</para></summary>
		public const string BraceBegin = "{";
		/// <summary><para>"}"</para><para>Close brace.</para></summary>
		public const string BraceEnd = "}";
		/// <summary>
		/// The private constructor keeps this grouping class from being instantiated; only its
		/// constants are meant for use.
		/// </summary>
		private CSharp()
		{
		}
		}
	#endregion

	#region Sub Class Str.Language
		///<summary>This class contains constants about programming languages.</summary>
		public sealed class Language
		{
		///<summary>"true"</summary>
		public const string True = "true";

		///<summary>"false"</summary>
		public const string False = "false";

		///<summary>"CSharp" identifies the c# programming language when used with the FileNode.Language properties.</summary>
		public const string CSharp = "CSharp";

		///<summary>"Basic" identifies the Visual Basic programming language when used with the FileNode.Language properties.</summary>
		public const string VisualBasic = "Basic";

		///<summary>"C/C++" identifies the c and c++ programming language when used with the FileNode.Language properties.</summary>
		public const string CPlusPlus = "C/C++";

		///<summary>"CSS" identifies the Cascading Style Sheets language when used with the FileNode.Language properties.</summary>
		public const string CSS = "CSS";

		///<summary>"HTML" identifies the Hyptertext Markup Language when used with the FileNode.Language properties.</summary>
		public const string HTML = "HTML";

		///<summary>"HTML/XML" identifies the Hyptertext Markup Language or Extensible markup language when used with the FileNode.Language properties.</summary>
		public const string XML = "HTML/XML";

		///<summary>"XML" identifies the Extensible markup language or Hyptertext Markup Language when used with the FileNode.Language properties.</summary>
		public const string XMLOnly = "XML";

		///<summary>"XAML" identifies the Extensible application markup language when used with the FileNode.Language properties.</summary>
		public const string XAML = "XAML";

		///<summary>The maximum number of characters Visual Basic allows in variable names.</summary>
		public const int VisualBasicMaxNameLength = 1023;

		///<summary>The maximum number of characters C# allows in variable names.</summary>
		public const int CSharpMaxNameLength = 511;

		/// <summary>
		/// XML holds "HTML/XML", not "XML". A file whose language is reported as plain "XML"
		/// matches XMLOnly, so a test against XML alone misses it. The two name-length limits are
		/// plain counts of characters; for example, a 512-character name exceeds
		/// CSharpMaxNameLength but not VisualBasicMaxNameLength.
		/// </summary>
		private Language()
		{
		}
		}
	#endregion

	#region Sub Class Str.Tag
		///<summary>This class contains constants - string delimiters used in text - that help format text.</summary>
		public sealed class Tag
		{
		///<summary>"«Link("</summary>
		public const string LinkStart = "«Link(";

		///<summary>")»"</summary>
		public const string LinkEnd = ")»";

		///<summary>"<<<?"</summary>
		public const string Open = "<<<?";

		///<summary>"?>>>"</summary>
		public const string Close = "?>>>";

		///<summary>"<<<#"</summary>
		public const string OpenSharp = "<<<#";

		///<summary>"#>>>"</summary>
		public const string CloseSharp = "#>>>";

		///<summary>"<<"</summary>
		public const string SecondaryOpen = "<<";

		///<summary>">>"</summary>
		public const string SecondaryClose = ">>";
		/// <summary>
		/// The tags are used in matching pairs: LinkStart with LinkEnd, Open with Close, OpenSharp
		/// with CloseSharp, and SecondaryOpen with SecondaryClose. SecondaryOpen "&lt;&lt;" is a
		/// prefix of both Open and OpenSharp, so a scan that tests SecondaryOpen first also matches
		/// the start of those longer tags. LinkStart and LinkEnd contain non-ASCII guillemets, so
		/// this file's encoding must keep those characters intact.
		/// </summary>
		private Tag()
		{
		}
		}
	#endregion

	#region Sub Class Str.Type
		///<summary>This class contains constants representing some common data types.</summary>
		public sealed class Type
		{
		///<summary>"object"</summary>
		public const string Object = "object";

		/// <summary>
		/// Object has the same text as the fallback type name in ArgumentRange. Changing one
		/// without the other makes them disagree.
		/// </summary>
		private Type()
		{
		}
		}
	#endregion

	#region Sub Class Str.Attribute
		///<summary>This class contains constants - attribute names - are contained in.</summary>
		public sealed class Attribute
		{
		///<summary>"Obsolete"</summary>
		public const string Obsolete = "Obsolete";

		///<summary>"EditorBrowsable"</summary>
		public const string EditorBrowsable = "EditorBrowsable";

		///<summary>"EditorBrowsableState.Never"</summary>
		public const string EditorBrowsableStateNever = "EditorBrowsableState.Never";
		/// <summary>
		/// The values are attribute names without the "Attribute" suffix. EditorBrowsableStateNever
		/// is the qualified argument text, not a single identifier.
		/// </summary>
		private Attribute()
		{
		}
		}
	#endregion

	#region Sub Class Str.Provider
		///<summary>This class contains constants used with CodeRush Code Providers.</summary>
		public sealed class Provider
		{
		///<summary>"PropertyNameFromLocal"</summary>
		public const string PropertyNameFromLocal = "PropertyNameFromLocal";

		///<summary>"PropertyNameFromField"</summary>
		public const string PropertyNameFromField = "PropertyNameFromField";

		///<summary>"PropertyNameFromParam"</summary>
		public const string PropertyNameFromParam = "PropertyNameFromParam";

		///<summary>"FormatLocalName"</summary>
		public const string FormatLocalName = "FormatLocalName";
		/// <summary>
		/// These names are compared as exact strings wherever providers are looked up, so spelling
		/// and case must stay as they are.
		/// </summary>
		private Provider()
		{
		}
		}
	#endregion

	#region Sub Class Str.TextCommand
		///<summary>This class contains the CodeRush TextCommand constant constructors.</summary>
		public sealed class TextCommand
		{
		///<summary>"Marker"</summary>
		public const string Marker = "Marker";

		///<summary>"HardMarker"</summary>
		public const string HardMarker = "HardMarker";

		///<summary>"EndFormat"</summary>
		public const string EndFormat = "EndFormat";

		///<summary>"BeginFormat"</summary>
		public const string BeginFormat = "BeginFormat";

		///<summary>"StoreInsertionPoint"</summary>
		public const string StoreInsertionPoint = "StoreInsertionPoint";

		///<summary>"GotoInsertionPoint"</summary>
		public const string GotoInsertionPoint = "GotoInsertionPoint";

		///<summary>"GotoCutPoint"</summary>
		public const string GotoCutPoint = "GotoCutPoint";

		///<summary>"BlockAnchor"</summary>
		public const string BlockAnchor = "BlockAnchor";

		///<summary>"Field"</summary>
		public const string Field = "Field";

		///<summary>"FieldStart"</summary>
		public const string FieldStart = "FieldStart";

		///<summary>"FieldEnd"</summary>
		public const string FieldEnd= "FieldEnd";

		///<summary>"Target"</summary>
		public const string Target = "Target";

		///<summary>"FinalTarget"</summary>
		public const string FinalTarget = "FinalTarget";

		///<summary>"ClearFields"</summary>
		public const string ClearFields = "ClearFields";
		
		///<summary>"Cursor"</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use Str.Caret instead.")]
		public const string Cursor = "Cursor";

		///<summary>"Caret"</summary>
		public const string Caret = "Caret";

		///<summary>"Link"</summary>
		public const string Link = "Link";

		///<summary>"MultiLink"</summary>
		public const string MultiLink = "MultiLink";

		///<summary>"TextLink"</summary>
		public const string TextLink = "TextLink";

		/// <summary>
		/// These are bare command names. The TextCommands class below passes them to
		/// CodeRush.TextCommands.Format to build the text embedded in templates. Cursor still holds
		/// "Cursor", not "Caret"; the obsolete TextCommands.Cursor property formats Caret instead.
		/// </summary>
		private TextCommand()
		{
		}
		}
	#endregion

	#region Sub Class Str.Using
		///<summary>These "using" imports/namespaces are often used in CodeRush Code Providers.</summary>
		public sealed class Using
		{
		///<summary>"System"</summary>
		public const string System = "System";

		///<summary>"System.Collections"</summary>
		public const string SystemCollections = "System.Collections";

		///<summary>"System.ComponentModel"</summary>
		public const string SystemComponentModel = "System.ComponentModel";

		///<summary>"System.Configuration"</summary>
		public const string SystemConfiguration = "System.Configuration";

		///<summary>"System.Data"</summary>
		public const string SystemData = "System.Data";

		///<summary>"System.Drawing"</summary>
		public const string SystemDrawing = "System.Drawing";

		///<summary>"System.Web"</summary>
		public const string SystemWeb = "System.Web";

		///<summary>"System.Web.Security"</summary>
		public const string SystemWebSecurity = "System.Web.Security";

		///<summary>"System.Web.SessionState"</summary>
		public const string SystemWebSessionState = "System.Web.SessionState";

		///<summary>"System.Web.UI"</summary>
		public const string SystemWebUI = "System.Web.UI";

		///<summary>"System.Web.UI.HtmlControls"</summary>
		public const string SystemWebUIHtmlControls = "System.Web.UI.HtmlControls";

		///<summary>"System.Web.UI.Page"</summary>
		public const string SystemWebUIPage = "System.Web.UI.Page";

		///<summary>"System.Web.UI.WebControls"</summary>
		public const string SystemWebUIWebControls = "System.Web.UI.WebControls";

		///<summary>"System.Web.UI.WebControls.WebParts"</summary>
		public const string SystemWebUIWebControlsWebParts = "System.Web.UI.WebControls.WebParts";

		/// <summary>
		/// Values are bare namespace names with no keyword and no terminator. The caller adds
		/// whatever import syntax the target language needs.
		/// </summary>
		private Using()
		{
		}
		}
	#endregion
		
	#region Sub Class Str.Action
		///<summary>This class contains action constants.</summary>
		public sealed class Action
		{
			#region Refactor Target Actions

			///<summary>"Refactor Target Move Left"</summary>
			public const string RefactorTargetMoveLeft = "Refactor Target Move Left";

			///<summary>"Refactor Target Move Right"</summary>
			public const string RefactorTargetMoveRight = "Refactor Target Move Right";

			///<summary>"Refactor Target Move Up"</summary>
			public const string RefactorTargetMoveUp = "Refactor Target Move Up";

			///<summary>"Refactor Target Move Down"</summary>
			public const string RefactorTargetMoveDown = "Refactor Target Move Down";

			///<summary>"Refactor Focus Next"</summary>
			public const string RefactorFocusNext = "Refactor Focus Next";

			///<summary>"Refactor Focus Previous"</summary>
			public const string RefactorFocusPrevious = "Refactor Focus Previous";

			///<summary>"Refactor Accept"</summary>
			public const string RefactorAccept = "Refactor Accept";

			///<summary>"Refactor Cancel"</summary>
			public const string RefactorCancel = "Refactor Cancel";

			///<summary>"Refactor Target Check"</summary>
			public const string RefactorTargetCheck = "Refactor Target Check";

			#endregion Refactor Target Actions

			#region TextReplacer Actions

			///<summary>"Text Replacer Show Next"</summary>
			public const string TextReplacerShowNext = "Text Replacer Show Next";

			///<summary>"Text Replacer Show Previous"</summary>
			public const string TextReplacerShowPrevious = "Text Replacer Show Previous";

			///<summary>"Text Replacer Accept"</summary>
			public const string TextReplacerAccept = "Text Replacer Accept";

			///<summary>"Text Replacer Accept All"</summary>
			public const string TextReplacerAcceptAll = "Text Replacer Accept All";

			///<summary>"Text Replacer Cancel"</summary>
			public const string TextReplacerCancel = "Text Replacer Cancel";

			///<summary>"Text Replacer Stop"</summary>
			public const string TextReplacerStop = "Text Replacer Stop";

			///<summary>"Text Replacer Suspend"</summary>
			public const string TextReplacerSuspend = "Text Replacer Suspend";

			///<summary>"Text Replacer Resume"</summary>
			public const string TextReplacerResume = "Text Replacer Resume";

			#endregion TextReplacer Actions

			/// <summary>
			/// Action names contain spaces and are compared as whole strings. Renaming one breaks
			/// any binding that uses the old text.
			/// </summary>
			private Action() { }
		}
	#endregion

	}

	/// <summary>
	/// Legacy support.
	/// </summary>
	[Obsolete("Use DevExpress.ZenmeRix.Constants.TextCommands instead.")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class TextCommands
	{
		/// <summary>
		/// Every member formats its command again on each call through
		/// CodeRush.TextCommands.Format. Nothing is cached, so each read returns a new string in
		/// whatever syntax that call produces.
		/// </summary>
		private TextCommands() { }
		///<summary>The "Link" text command with the passed name in quotes as a format argument.</summary>
		public static string Link(string name)
		{
			// The name is passed as the single format argument; Link, TextLink and MultiLink
			// differ only in the command name.
			return CodeRush.TextCommands.Format(Str.TextCommand.Link, name);
		}
		///<summary>The "TextLink" text command with the passed name in quotes as a format argument.</summary>
		public static string TextLink(string name)
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.TextLink, name);
		}
		///<summary>The "MultiLink" text command with the passed name in quotes as a format argument.</summary>
		public static string MultiLink(string name)
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.MultiLink, name);
		}
		///<summary>The "SelectedLink" text command with the passed name in quotes as a format argument.</summary>
		public static string SelectedLink(string name)
		{
			// The link is placed between Caret and BlockAnchor, so the formatted link is the span
			// that the Selected wrapper marks.
			return Selected(Link(name));
		}
		///<summary>The text with caret and blockanchor commands around it.</summary>
		public static string Selected(string text)
		{
			// Caret comes before the text and BlockAnchor after it; swapping the two reverses
			// which end of the span is which.
			return Caret + text + BlockAnchor;
		}
		///<summary>The "SelectedLink" text command with the passed name in quotes as a format argument.</summary>
		public static string FormatName(string name)
		{
			// This returns exactly what SelectedLink returns for the same name.
			return SelectedLink(name);
		}
		///<summary>Store the current insertion point in CodeRush's position stack.</summary>
		public static string StoreInsertionPoint()
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.StoreInsertionPoint);
		}
		///<summary>Store the current insertion point in CodeRush's position stack, with the passed name in quotes as a format argument.</summary>
		public static string StoreInsertionPoint(string name)
		{
			// Unlike the parameterless overload, this passes the name as a format argument, so the
			// stored insertion point carries that name.
			return CodeRush.TextCommands.Format(Str.TextCommand.StoreInsertionPoint, name);
		}
		///<summary>The "Caret" text command.</summary>
		[Obsolete("Use Caret instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string Cursor
		{
			// This delegates to Caret, so it formats Str.TextCommand.Caret rather than the
			// obsolete Str.TextCommand.Cursor value.
			get { return Caret; }
		}
		///<summary>The "Caret" text command.</summary>
		public static string Caret
		{
			// This and the following properties take no argument; each read calls Format with the
			// command name alone.
			get { return CodeRush.TextCommands.Format(Str.TextCommand.Caret); }
		}
		///<summary>The "BlockAnchor" text command.</summary>
		public static string BlockAnchor
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.BlockAnchor); }
		}
		///<summary>The "GotoCutPoint" text command.</summary>
		public static string GotoCutPoint
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.GotoCutPoint); }
		}
		///<summary>The "GotoInsertionPoint" text command.</summary>
		public static string GotoInsertionPoint
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.GotoInsertionPoint); }
		}
		///<summary>The "BeginFormat" text command.</summary>
		public static string BeginFormat
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.BeginFormat); }
		}
		///<summary>The "EndFormat" text command.</summary>
		public static string EndFormat
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.EndFormat); }
		}
		///<summary>The "HardMarker" text command.</summary>
		public static string HardMarker
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.HardMarker); }
		}
		///<summary>The "Marker" text command.</summary>
		public static string Marker
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.Marker); }
		}
		///<summary>The "Field" text command with the passed name in quotes and formatted as the name of the field.</summary>
		public static string Field(string name)
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.Field, name);
		}
		///<summary>The "Field" text command with the passed name and a description in quotes.</summary>
		public static string Field(string name, string description)
		{
			// The argument order is name, then description, and both are passed to Format in that
			// order.
			return CodeRush.TextCommands.Format(Str.TextCommand.Field, name, description);
		}
		///<summary>The "FieldStart" text command.</summary>
		public static string FieldStart()
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.FieldStart);
		}
		///<summary>The "FieldStart" text command and a description passed in quotes.</summary>
		public static string FieldStart(string description)
		{
			// Only the description is passed as a format argument; this overload has no field
			// name.
			return CodeRush.TextCommands.Format(Str.TextCommand.FieldStart, description);
		}
		///<summary>The "FieldEnd" text command.</summary>
		public static string FieldEnd()
		{
			return CodeRush.TextCommands.Format(Str.TextCommand.FieldEnd);
		}
		///<summary>The "FieldEnd" text command and a description passed in quotes.</summary>
		public static string FieldEnd(string description)
		{
			// As with FieldStart, the single argument is the description.
			return CodeRush.TextCommands.Format(Str.TextCommand.FieldEnd, description);
		}
		///<summary>The "Target" text command.</summary>
		public static string Target
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.Target); }
		}
		///<summary>The "FinalTarget" text command.</summary>
		public static string FinalTarget
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.FinalTarget); }
		}
		///<summary>The "ClearFields" text command.</summary>
		public static string ClearFields
		{
			get { return CodeRush.TextCommands.Format(Str.TextCommand.ClearFields); }
		}
	}
}
