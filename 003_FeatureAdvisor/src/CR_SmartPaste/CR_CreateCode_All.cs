/*
 * Builds HTML help pages for smart-paste entries and holds the stored definitions those pages
 * describe. SmartPasteDoc reads a remembered language from DecoupledStorage, takes that language's
 * SmartPasteRegexCollection from a SmartPasteLanguages store, and renders either a table of every
 * entry or a detail page for one named entry. While rendering, it turns percent and guillemet
 * markers in match and paste text into command links. SmartPasteLanguages keeps one
 * SmartPasteRegexCollection per language and returns it already typed through its indexer.
 * SmartPasteRegex holds one entry's settings, loads and saves them under a storage section, and
 * tests whether its context is satisfied.
 */
namespace CR_SmartPaste {
	using System;

	public class SmartPasteDoc
	{
		/// <summary>
		/// Header image and gradient-line image names, followed by the help page names that
		/// Html.CommandLink receives as link targets for each kind of link.
		/// </summary>
		private const string STR_SmarpPasteImg = "HdrImg_SmartPaste.jpg";
		private const string STR_GradientLineImg = "..\\ZenmeRix\\LightBlueGradientLine.gif";
		private const string STR_SmartPasteDocHtml = "IntelligentPasteDoc.htm";
		private const string STR_ContextProviderDoc = "ContextProviderDoc.htm";
		private const string STR_TemplateCategoryDoc = "TemplateCategoryDoc.htm";
		private const string STR_TemplateDoc = "TemplateDoc.htm";
		private const string STR_TextCommandDoc = "TextCommandDoc.htm";
		private const string STR_StringProviderDoc = "StringProviderDoc.htm";
		private const string STR_RegExDoc = "RegExDoc.htm";
		/// <summary>
		/// Raw guillemet delimiters and their HTML entity forms; the replace helpers emit the
		/// entity forms, so later passes no longer see raw guillemets.
		/// </summary>
		private const string STR_LeftAngle = "«";
		private const string STR_RightAngle = "»";
		private const string STR_LeftAngleHtml = "&laquo;";
		private const string STR_RightAngleHtml = "&raquo;";

	#region Member Variables

		/// <summary>
		/// _RegexCollection always holds the entries for one language taken from
		/// _SmartPasteRegexes, and it is re-selected whenever Language or SmartPasteRegexes is
		/// assigned.
		/// </summary>
		private SmartPasteLanguages _SmartPasteRegexes;
		private SmartPasteRegexCollection _RegexCollection;
		private string _Language;
	#endregion

	#region Constructors
		/// <summary>
		/// LoadLastLanguage must run before InitializeRegexCollection, because the collection
		/// lookup is indexed by Language, which is unset until the stored value is read.
		/// </summary>
		public SmartPasteDoc(SmartPasteLanguages regexes)
		{
			_SmartPasteRegexes = regexes;
			LoadLastLanguage();
			InitializeRegexCollection();
		}
		#endregion

		/// <summary>
		/// Re-selects the entry collection for the current Language; Language's setter calls it
		/// after each change.
		/// </summary>
		public void InitializeRegexCollection() {
			_RegexCollection = _SmartPasteRegexes[this.Language];
		}

		#region LoadLastLanguage
		/// <summary>
		/// Reads key "LastLanguage" from section "Doc", falling back to the active CodeRush
		/// language when nothing is stored; the using block disposes the storage object afterwards.
		/// </summary>
		private void LoadLastLanguage()
		{
			string language = DevExpress.CodeRush.Core.CodeRush.Language.Active;
			using (DevExpress.CodeRush.Core.DecoupledStorage storage = optSmartPaste.Storage)
			{
				_Language = (string) storage.ReadString("Doc", "LastLanguage", language);
			}
		}

		#endregion

		#region SaveLastLanguage
		/// <summary>
		/// Writes the current language under the same section and key that LoadLastLanguage reads,
		/// so the next instance opens on that language.
		/// </summary>
		private void SaveLastLanguage()
		{
			using (DevExpress.CodeRush.Core.DecoupledStorage storage = optSmartPaste.Storage)
			{
				storage.WriteString("Doc", "LastLanguage", _Language);
			}
		}

		#endregion

	#region Properties
		/// <summary>
		/// The setter picks the collection for the active CodeRush language rather than for
		/// Language.
		/// </summary>
		public SmartPasteLanguages SmartPasteRegexes
		{
			get {return _SmartPasteRegexes;}
			set 
			{
				_SmartPasteRegexes = value;
				_RegexCollection = _SmartPasteRegexes[DevExpress.CodeRush.Core.CodeRush.Language.Active];
			}
		}

		public string Language
		{
			get {return _Language;}
			set
			{
				// Only a real change persists the language and swaps the collection; assigning the
				// current value does nothing.
				if (_Language != value) {
					_Language = value;
					SaveLastLanguage();
					InitializeRegexCollection();
				}
			}
		}
		#endregion

		/// <summary>
		/// Linear search using exact, case-sensitive name equality; with duplicate names the first
		/// one wins, and null means no entry has that name.
		/// </summary>
		private SmartPasteRegex FindSmartPaste(string name) {
			for (int i = 0; i < _RegexCollection.Count; ++i)
				if (_RegexCollection[i].Name == name)
					return _RegexCollection[i];
			return null;
		}
		
		/// <summary>
		/// Returns the text before the first "(", so "Foo(a,b)" gives "Foo" and "Foo" stays "Foo".
		/// </summary>
		private string ExtractCommandName(string contents) {
			string result = contents;
			int parenthesisPos = contents.IndexOf("(");
			if (parenthesisPos > -1) {
				result = contents.Substring(0, parenthesisPos);
			}
			return result;
		}

		/// <summary>
		/// A trailing digit is removed only from the link target: inner text "Name1" links to
		/// "Name" but still displays "Name1". The percent signs come back as &amp;#37;, so the
		/// output holds no raw percent sign.
		/// </summary>
		private string ReplaceRegExAlias(string contents) {
			string remaining = contents;
			if (Char.IsDigit(DevExpress.CodeRush.Core.CodeRush.StrUtil.LastChar(remaining)))
				remaining = remaining.Substring(0, contents.Length - 1);
			return ("&#37;" + GetRegExLink(remaining, contents) + "&#37;");
		}

		/// <summary>
		/// Template aliases get no link; they are only rewrapped, with the closing guillemet as an
		/// entity, so the later plain guillemet pass skips them.
		/// </summary>
		private string ReplaceTemplateAlias(string contents) {
			return ("&laquo;:" + contents + STR_RightAngleHtml);
		}
		
		/// <summary>
		/// For inner text "Foo(x)" the link targets "Foo", displays "Foo(x)", and is wrapped as
		/// &amp;laquo;?…&amp;raquo;.
		/// </summary>
		private string ReplaceStringProvider(string contents) {
			string result = ExtractCommandName(contents);
			result = GetStringProviderLink(result, contents);
			result = "&laquo;?" + result + STR_RightAngleHtml;
			return result;
		}

		/// <summary>
		/// Same shape as ReplaceStringProvider, but it links to the text-command page and uses no
		/// prefix character.
		/// </summary>
		private string ReplaceTextCommand(string contents) {
			string result = ExtractCommandName(contents);
			result = GetTextCommandLink(result, contents);
			result = STR_LeftAngleHtml + result + STR_RightAngleHtml;
			return result;
		}

		/// <summary>
		/// Order matters. Angle brackets are escaped first, so the link markup added afterwards is
		/// left unescaped. The prefixed «: and «? forms are handled before the plain «…» pass,
		/// which would otherwise also capture them. Each pass emits entities, so a later pass never
		/// rewrites earlier output.
		/// </summary>
		private string SetUpLinks(string expansion) {
			string result = FormatDocString(expansion);
			result = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(result, "%", "%", new DevExpress.CodeRush.Core.ReplaceTextDelegate(ReplaceRegExAlias));
			result = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(result, "«:", "»", new DevExpress.CodeRush.Core.ReplaceTextDelegate(ReplaceTemplateAlias));
			result = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(result, "«?", "»", new DevExpress.CodeRush.Core.ReplaceTextDelegate(ReplaceStringProvider));
			result = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(result, "«", "»", new DevExpress.CodeRush.Core.ReplaceTextDelegate(ReplaceTextCommand));
			return result;
		}

		/// <summary>
		/// Escapes only &lt; and &gt;; ampersands and quotes pass through unchanged.
		/// </summary>
		private string FormatDocString(string s)
		{
			return s.Replace("<", "&lt;").Replace(">", "&gt;");
		}

		/// <summary>
		/// Converts guillemets to entities, each tab to two non-breaking spaces and each CRLF to
		/// "&lt;/br&gt;", then wraps the result as code.
		/// </summary>
		private string FormatExpansion(string expansion) {
			return DevExpress.CodeRush.Core.Html.Code(expansion.Replace("«", STR_LeftAngleHtml).Replace("»", STR_RightAngleHtml).Replace("\t", DevExpress.CodeRush.Core.Html.nbsp() + DevExpress.CodeRush.Core.Html.nbsp()).Replace("\r\n", "</br>"));
		}

		private string GetStringProviderLink(string target, string contents) {
			return DevExpress.CodeRush.Core.Html.CommandLink(target, STR_StringProviderDoc, contents);
		}

		private string GetTextCommandLink(string target, string contents) {
			return DevExpress.CodeRush.Core.Html.CommandLink(target, STR_TextCommandDoc, contents);
		}

		/// <summary>
		/// Path separators in the category name are encoded for the anchor: path "Root" with
		/// category "A/B" gives anchor "A$bs$B" and Path "Root\A$bs$B". A category without
		/// templates is shown in bold with no link.
		/// </summary>
		private string GetCategoryLink(string path, DevExpress.CodeRush.Core.TemplateCategory category) {
			string anchor = category.Name;
			anchor = anchor.Replace("\\", "$s$");
			anchor = anchor.Replace("/", "$bs$");
			string newPath = path + "\\" + anchor;
			string link = string.Format("(Language={0},Category={1},Path={2})", this.Language, category.Name, newPath);
			if (category.Templates.Count > 0)
				anchor = DevExpress.CodeRush.Core.Html.CommandLink(anchor, link, STR_TemplateCategoryDoc, category.Name);
			else
				anchor = DevExpress.CodeRush.Core.Html.Bold(anchor);
			return anchor;
		}

		/// <summary>
		/// Quotes become &amp;quot; in both the displayed text and the link parameters, and the
		/// Category parameter is always empty.
		/// </summary>
		private string GetTemplateLink(string template) {
			string anchor = template.Replace("\"", "&quot;");
			string link = string.Format("(Template={0}, Category={1})", anchor, "");
			anchor = DevExpress.CodeRush.Core.Html.CommandLink(anchor, link, STR_TemplateDoc, template);
			return anchor;
		}

		/// <summary>
		/// Quotes are escaped the same way, so a name containing quotes cannot break the
		/// "(SmartPaste=…)" parameter string.
		/// </summary>
		private string SmartPasteLink(string name) {
			string anchor = name.Replace("\"", "&quot;");
			string link = string.Format("(SmartPaste={0})", anchor);
			anchor = DevExpress.CodeRush.Core.Html.CommandLink(anchor, link, STR_SmartPasteDocHtml, name);
			return anchor;
		}
		
		/// <summary>
		/// When name contains "(", both name and path are cut at their first "(". In that case path
		/// must also contain "(", otherwise Substring(0, -1) throws ArgumentOutOfRangeException.
		/// </summary>
		private string GetContextLink(string name, string path) {
			int pos = name.IndexOf("(");
			if (pos != -1) {
				name = name.Substring(0, pos);
				pos = path.IndexOf("(");
				path = path.Substring(0, pos);
			}
			string link = "(DocTitle=" + name + ")";
			return DevExpress.CodeRush.Core.Html.CommandLink(path, link, STR_ContextProviderDoc, name);
		}

		private string GetRegExLink(string regex, string name) {
			return DevExpress.CodeRush.Core.Html.CommandLink(regex, STR_RegExDoc, name);
		}
		
		#region GetAllSmartPastesDoc
		/// <summary>
		/// Produces one table row per entry in the current collection. An entry with a null or
		/// empty comment shows its linked paste text in blue code. rowCount is passed by ref so
		/// Html.Row can update it from one row to the next.
		/// </summary>
		public string GetAllSmartPastesDoc() {
			string result = "";
			int rowCount = 0;
			result += DevExpress.CodeRush.Core.Html.p(string.Format("The table below lists all currently registered {0} intelligent pastes:", this.Language));
			result += DevExpress.CodeRush.Core.Html.br();
			result += DevExpress.CodeRush.Core.Html.TableStart();
			result += DevExpress.CodeRush.Core.Html.HeaderRow(new string[] { "Name", "Comment" });
			for (int i = 0; i < _RegexCollection.Count; ++i) {
				SmartPasteRegex smartPaste = _RegexCollection[i];
				string name = SmartPasteLink(smartPaste.Name);
				string comment;
				comment = smartPaste.Comment;
				if (comment == null || comment == "")
					comment = DevExpress.CodeRush.Core.Html.BlueText(DevExpress.CodeRush.Core.Html.Code(SetUpLinks(smartPaste.ReplaceWith)));
				else
					comment = DevExpress.CodeRush.Core.Html.GetDescription(comment);
				result += DevExpress.CodeRush.Core.Html.Row(ref rowCount, new object[] { name, comment });
			}
			result += DevExpress.CodeRush.Core.Html.TableEnd();
			return result;
		}
		#endregion
		
		#region GetSmartPasteDoc
		/// <summary>
		/// Returns an empty string when no entry has that name. The context check tests
		/// ReadableContext, which uses undecorated names, and then rebuilds the text with
		/// GetContextLink, so each context name becomes a link.
		/// </summary>
		public string GetSmartPasteDoc(string smartPaste) {
			string result = "";
			SmartPasteRegex template = FindSmartPaste(smartPaste);
			if (template != null) {
				result += DevExpress.CodeRush.Core.Html.GetTitleTable(STR_SmarpPasteImg, template.Name);
				if (template.Comment != null && template.Comment != "")
					result += DevExpress.CodeRush.Core.Html.GetDescription(template.Comment) + DevExpress.CodeRush.Core.Html.br();
				result += DevExpress.CodeRush.Core.Html.h4("Match Pattern");
				result += DevExpress.CodeRush.Core.Html.BlueText(DevExpress.CodeRush.Core.Html.Code(SetUpLinks(template.MatchWith)));
				result += DevExpress.CodeRush.Core.Html.h4("Paste");
				result += DevExpress.CodeRush.Core.Html.BlueText(DevExpress.CodeRush.Core.Html.Code(SetUpLinks(template.ReplaceWith)));
				result += DevExpress.CodeRush.Core.Html.h4("Context");
				
				if (template.ReadableContext != null && template.ReadableContext != "")
					result += DevExpress.CodeRush.Core.Html.p(template.GetReadableContext(new DevExpress.CodeRush.Core.ContextNameDecorator(GetContextLink)));
				else
					result += DevExpress.CodeRush.Core.Html.p("A binding context has not been specified for this item.");
				result += DevExpress.CodeRush.Core.Html.img(STR_GradientLineImg) + DevExpress.CodeRush.Core.Html.br();
			}
			return result;
		}
		#endregion
	}
}
namespace CR_SmartPaste {
	using System;
	using System.Text.RegularExpressions;

	using DevExpress.CodeRush.Core;

	/// <summary>
	/// Per-language storage of smart-paste entries, with each language's value held as a
	/// SmartPasteRegexCollection.
	/// </summary>
	public class SmartPasteLanguages : DevExpress.CodeRush.Core.LanguageStorage
	{
		#region Constructors
		/// <summary>
		/// Both constructors pass a category and page name to the base storage: one takes them from
		/// a given options page, the other from optSmartPaste.
		/// </summary>
		public SmartPasteLanguages(DevExpress.CodeRush.Core.OptionsPage optionsPage) : base(optionsPage.Category, optionsPage.PageName)
		{
		}
		
		public SmartPasteLanguages() : base(optSmartPaste.GetCategory(), optSmartPaste.GetPageName())
		{
		}		

		#endregion

		#region NewItem
		/// <summary>
		/// Override of the base item factory; it returns a new, empty SmartPasteRegexCollection.
		/// </summary>
		protected override object NewItem()
		{
			return(new SmartPasteRegexCollection());
		}

		#endregion

		#region Indexer
		/// <summary>
		/// Hides the base indexer and casts GetValue's result; the cast throws if that language
		/// holds an object of any other type.
		/// </summary>
		public new SmartPasteRegexCollection this[string languageID]
		{
			get
			{
				SmartPasteRegexCollection result = (SmartPasteRegexCollection) GetValue(languageID);
				return result;
			}
		}

		#endregion
	}
	#region SmartPasteRegex

	/// <summary>
	/// One smart-paste definition: the pattern to match, the replacement text, flags, optional test
	/// strings and a context selection.
	/// </summary>
	public class SmartPasteRegex : IComparable, ICloneable
	{
		private string _Name;
		private bool _Enabled;
		private string _MatchWith;
		private string _ReplaceWith;
		private string _Comment;
		private ContextPickerData _Context;
		private string[] _Tests;
		private bool _IsRegEx;
		private bool _FormatAfterPaste;
		private bool _PreserveWhiteSpace;
		private bool _OptionalWhiteSpace;
		private bool _MultiLine;
		private bool _AllowPartialLine;
		private bool _StripWhiteSpace;
		private bool _StripComment;
		private ContextNode _ContextRoot;

		#region Constructors
		/// <summary>
		/// A new entry starts enabled, with partial-line matching and whitespace preservation on.
		/// _ContextRoot stays null until a context is loaded or assigned, so the root part of
		/// ContextMatches passes until then.
		/// </summary>
		public SmartPasteRegex()
		{
			_Name = "";
			_Enabled = true;
			_MatchWith = "";
			_ReplaceWith = "";
			_Comment = "";
			_Context = new ContextPickerData();
			_Tests = null;
			_IsRegEx = false;
			_FormatAfterPaste = true;
			_PreserveWhiteSpace = true;
			_OptionalWhiteSpace = true;
			_MultiLine = false;
			_AllowPartialLine = true;
			_StripWhiteSpace = false;
			_StripComment = false;
			_ContextRoot = null;
		}
		#endregion

		/// <summary>
		/// Older layout, with a "TestCount" value followed by keys "Test0" to "Test{count-1}".
		/// </summary>
		private void OldLoadTests(DecoupledStorage storage, string section) {
			int count = storage.ReadInt32(section, "TestCount");
			_Tests = new string[count];
			for (int i = 0; i < count; ++i) {
				_Tests[i] = storage.ReadString(section, "Test" + i.ToString(), true);
			}
		}

		#region LoadFromStorage
		/// <summary>
		/// Flags read with an explicit true default keep the constructor's defaults when their key
		/// is missing. Tests use the older layout only when "TestCount" exists. The context must be
		/// loaded before _ContextRoot is rebuilt from its Selected value.
		/// </summary>
		public void LoadFromStorage(DecoupledStorage storage, string section)
		{
			_Name = storage.ReadString(section, "Name");
			_Enabled = storage.ReadBoolean(section, "Enabled", true);
			_MatchWith = storage.ReadString(section, "MatchWith");
			_ReplaceWith = storage.ReadString(section, "ReplaceWith", true);
			_Comment = storage.ReadString(section, "Comment");
			_IsRegEx = storage.ReadBoolean(section, "IsRegEx");
			_FormatAfterPaste = storage.ReadBoolean(section, "FormatAfterPaste", true);
			_PreserveWhiteSpace = storage.ReadBoolean(section, "PreserveWhiteSpace", true);
			_OptionalWhiteSpace = storage.ReadBoolean(section, "OptionalWhiteSpace", true);
			_MultiLine = storage.ReadBoolean(section, "MultiLine");
			_AllowPartialLine = storage.ReadBoolean(section, "AllowPartialLine");
			_StripWhiteSpace = storage.ReadBoolean(section, "StripWhiteSpace");
			_StripComment = storage.ReadBoolean(section, "StripComment");
			if (storage.ValueExists(section, "TestCount"))
				OldLoadTests(storage, section);
			else
				_Tests = storage.ReadStrings(section, "Tests", true);
			_Context.Load(storage, section, "Context");
			_ContextRoot = new ContextNode(_Context.Selected);
		}
		#endregion
		
		#region SaveToStorage
		/// <summary>
		/// Tests are always written in the newer "Tests" layout, so an entry loaded in the older
		/// layout is saved in the newer one.
		/// </summary>
		public void SaveToStorage(DecoupledStorage storage, string section)
		{
			storage.WriteString(section, "Name", _Name);
			storage.WriteBoolean(section, "Enabled", _Enabled);
			storage.WriteString(section, "MatchWith", _MatchWith);
			storage.WriteString(section, "ReplaceWith", _ReplaceWith, true);
			storage.WriteString(section, "Comment", _Comment);
			storage.WriteBoolean(section, "IsRegEx", _IsRegEx);
			storage.WriteBoolean(section, "FormatAfterPaste", _FormatAfterPaste);
			storage.WriteBoolean(section, "PreserveWhiteSpace", _PreserveWhiteSpace);
			storage.WriteBoolean(section, "OptionalWhiteSpace", _OptionalWhiteSpace);
			storage.WriteBoolean(section, "MultiLine", _MultiLine);
			storage.WriteBoolean(section, "AllowPartialLine", _AllowPartialLine);
			storage.WriteBoolean(section, "StripWhiteSpace", _StripWhiteSpace);
			storage.WriteBoolean(section, "StripComment", _StripComment);
			storage.WriteStrings(section, "Tests", _Tests, true);
			_Context.Save(storage, section, "Context");
		}

		#endregion

		#region ToString
		public override string ToString()
		{
			return _Name;
		}
		#endregion

		#region GetReadableContext
		/// <summary>
		/// Decorator that returns the context name unchanged, with no link; ReadableContext uses
		/// it.
		/// </summary>
		private string DefaultNameDecorator(string name, string path) {
			return name;
		}

		/// <summary>
		/// Returns an empty string when no context root exists; otherwise the root renders the
		/// context, with each name passed through the decorator.
		/// </summary>
		public string GetReadableContext(ContextNameDecorator decorator) {
			string result = "";
			if (_ContextRoot != null)
				result = _ContextRoot.GetReadableContext(_Context, decorator);
			return result;
		}
		#endregion

		#region Properties
		public string Name		
		{
			get {return _Name;}
			set {_Name = value;}
		}

		public string MatchWith		
		{
			get {return _MatchWith;}
			set {_MatchWith = value;}
		}
		public string ReplaceWith
		{
			get {return _ReplaceWith;}
			set {_ReplaceWith = value;}
		}

		public string Comment
		{
			get {return _Comment;}
			set {_Comment = value;}
		}

		/// <summary>
		/// Assigning null stores an empty array; any array goes through StrUtil.DuplicateArray
		/// before it is stored.
		/// </summary>
		public string[] Tests		
		{
			get {return _Tests;}
			set
			{
				if (value == null)
					value = new string[0];
				_Tests = DevExpress.CodeRush.Core.CodeRush.StrUtil.DuplicateArray(value);
			}
		}
		public bool Enabled		
		{
			get {return _Enabled;}
			set {_Enabled = value;}
		}

		public bool AllowPartialLine
		{
			get {return _AllowPartialLine;}
			set {_AllowPartialLine = value;}
		}

		public bool StripWhiteSpace
		{
			get {return _StripWhiteSpace;}
			set {_StripWhiteSpace = value;}
		}

		public bool StripComment
		{
			get {return _StripComment;}
			set {_StripComment = value;}
		}

		/// <summary>
		/// Null clears both the context and its root. Any other value is cloned, and the root is
		/// rebuilt from the clone's Selected value, so later changes to the caller's object do not
		/// reach this entry.
		/// </summary>
		public ContextPickerData Context		
		{
			get {return _Context;}
			set
			{
				if (value == null) {
					_Context = value;
					_ContextRoot = null;
				}
				else {
					_Context = value.Clone();
					_ContextRoot = new ContextNode(_Context.Selected);
				}
			}
		}

		public bool IsRegEx
		{
			get {return _IsRegEx;}
			set {_IsRegEx = value;}
		}

		public bool FormatAfterPaste
		{
			get {return _FormatAfterPaste;}
			set {_FormatAfterPaste = value;}
		}

		public bool PreserveWhiteSpace
		{
			get {return _PreserveWhiteSpace;}
			set {_PreserveWhiteSpace = value;}
		}

		public bool MultiLine
		{
			get {return _MultiLine;}
			set {_MultiLine = value;}
		}

		/// <summary>
		/// Plain-text form of the context, also used by GetSmartPasteDoc to check whether any
		/// context exists.
		/// </summary>
		public string ReadableContext     {
			get {return GetReadableContext(new ContextNameDecorator(DefaultNameDecorator));}
		}
		#endregion

		#region ContextMatches
		/// <summary>
		/// Without a root, the selected part counts as satisfied. The single &amp; evaluates both
		/// sides, so the Excluded check always runs even when ok is already false.
		/// </summary>
		public bool ContextMatches() {
			bool ok;
			if (_ContextRoot != null)
				ok = _ContextRoot.IsSatisfied();
			else
				ok = true;
			bool notOk = DevExpress.CodeRush.Core.CodeRush.Context.Satisfied(_Context.Excluded, false);
			return ok & notOk;
		}

		/// <summary>
		/// Same check as the parameterless overload, but evaluated against a regex Match.
		/// </summary>
		public bool ContextMatches(Match aMatch) {
			bool ok;
			if (_ContextRoot != null)
				ok = _ContextRoot.IsSatisfied(aMatch);
			else
				ok = true;
			bool notOk = DevExpress.CodeRush.Core.CodeRush.Context.Satisfied(_Context.Excluded, aMatch, false);
			return ok & notOk;
		}
		#endregion

		public bool OptionalWhiteSpace {
			get {return _OptionalWhiteSpace;}
			set {_OptionalWhiteSpace = value;}
		}

		/// <summary>
		/// Builds a default entry and then overwrites its fields from the given section.
		/// </summary>
		public static SmartPasteRegex FromStorage(DecoupledStorage aStorage, string aSection)
		{
			SmartPasteRegex result = new SmartPasteRegex();
			result.LoadFromStorage(aStorage, aSection);
			return result;
		}

		#region IComparable Members

		/// <summary>
		/// Orders entries by name; a null or non-SmartPasteRegex argument compares as equal (0).
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is SmartPasteRegex)
				return _Name.CompareTo(((SmartPasteRegex)obj).Name);
			else
				return 0;
		}

		#endregion

		/// <summary>
		/// Copies values through the public setters, so their handling applies: null Tests become
		/// an empty array, and Context is cloned with its root rebuilt.
		/// </summary>
		public SmartPasteRegex Clone() {
			SmartPasteRegex result = new SmartPasteRegex();
			result.MatchWith = this.MatchWith;
			result.ReplaceWith = this.ReplaceWith;
			result.Comment = this.Comment;
			result.Tests = this.Tests;
			result.Enabled = this.Enabled;
			result.AllowPartialLine = this.AllowPartialLine;
			result.StripWhiteSpace = this.StripWhiteSpace;
			result.StripComment = this.StripComment;
			result.Context = this.Context; // Automatically clones;
			result.IsRegEx = this.IsRegEx;
			result.FormatAfterPaste = this.FormatAfterPaste;
			result.PreserveWhiteSpace = this.PreserveWhiteSpace;
			result.MultiLine = this.MultiLine;
			result.OptionalWhiteSpace = this.OptionalWhiteSpace;
			return result;
		}

		#region ICloneable Members

		/// <summary>
		/// Explicit ICloneable implementation that returns the typed Clone result as object.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
		
	}
	#endregion
}
