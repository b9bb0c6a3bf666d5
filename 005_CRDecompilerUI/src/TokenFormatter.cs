/*
 * Converts source code into colour-coded HTML for display in a web page, and builds the styles and
 * scripts that the page needs. Format gets tokens from the language's category helper and copies
 * the text between them with tabs expanded. Each token becomes a span whose CSS class comes from
 * its category, and a token becomes a link when it matches a supplied element. Number tokens are
 * recorded as decimal/hex pairs in _ValuesDictionary, which BuildPopupDiv writes out as a script
 * array. A page uses BuildHeadDefinition in its head, the formatted code, BuildPopupDiv, and
 * finally BuildInitializationScript, whose calls scan spans that already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DecompilerUI
{
	public class TokenFormatter
	{
		#region Fields
		#region Placeholder
		/// <summary>
		/// Any token whose value contains this text is left out of the output by Format.
		/// </summary>
		public const string STR_PlaceHolder = "__PlaceHolder__";
		public const string TextCategory = "Text";
		public const string KeywordCategory = "Keyword";
		public const string OperatorCategory = "Operator";
		public const string StringCategory = "String";
		public const string NumberCategory = "Number";
		public const string CommentCategory = "Comment";
		public const string XmlCommentCategory = "XML Doc Tag";
		public const string IdentifierCategory = "Identifier";
		public const string UserTypesCategory = "User Types";

		/// <summary>
		/// These categories have no entry in _CssCategoryNames, so a token reported with one of
		/// them makes the class lookup in FormatToken throw KeyNotFoundException.
		/// </summary>
		private const string PreprocessorKeywordCategory = "Preprocessor Keyword";
		private const string CssCommentCategory = "CSS Comment";
		private const string CssKeywordCategory = "CSS Keyword";
		private const string CssPropertyNameCategory = "CSS Property Name";
		private const string CssPropertyValueCategory = "CSS Property Value";
		private const string CssSelectorCategory = "CSS Selector";
		private const string CssStringValueCategory = "CSS String Value";
		private const string HtmlServerSideScriptCategory = "HTML Server-Side Script";
		private const string HtmlElementNameCategory = "HTML Element Name";
		private const string HtmlEntityCategory = "HTML Entity";
		private const string HtmlOperatorCategory = "HTML Operator";
		private const string HtmlCommentCategory = "HTML Comment";
		private const string HtmlAttributeNameCategory = "HTML Attribute Name";
		private const string HtmlAttributeValueCategory = "HTML Attribute Value";
		private const string HtmlString = "HTML String";
		private const string HtmlTagDelimiterCategory = "HTML Tag Delimiter";
		#endregion
		/// <summary>
		/// Maps a token category to the CSS class used in the HTML. Class names cannot contain
		/// spaces, so "User Types" becomes "UserTypes". The embedded scripts compare against these
		/// class names, so changing one breaks highlighting or the popup.
		/// </summary>
		private Dictionary<string, string> _CssCategoryNames = new Dictionary<string, string>();
		/// <summary>
		/// Elements that can become links; FindElement matches them against token ranges. It is
		/// null when the one-argument constructor is used.
		/// </summary>
		private IEnumerable<IElement> _Elements;
		/// <summary>
		/// Root element used by MergeTokensIfNeeded to find the node at a token's position; when it
		/// is null, no tokens are merged.
		/// </summary>
		private LanguageElement _ParsedElement;
		private ParserLanguageID _LanguageID;
		private ITokenCategoryHelper _TokensHelper;
		private short _TabSize;
		/// <summary>
		/// One tab expanded to _TabSize spaces, filled in by the constructor.
		/// </summary>
		private string _Spaces = string.Empty;
		/// <summary>
		/// Pairs such as ["255", "0xFF"] collected while formatting. Format never clears them, so
		/// they build up across calls on the same instance.
		/// </summary>
		private List<string> _ValuesDictionary = new List<string>();
		#endregion

		/// <summary>
		/// Called once from the constructor; a second call would throw, because Dictionary.Add
		/// rejects duplicate keys.
		/// </summary>
		void InitializeCssCategories()
		{
			_CssCategoryNames.Add(TextCategory, TextCategory);
			_CssCategoryNames.Add(KeywordCategory, KeywordCategory);
			_CssCategoryNames.Add(OperatorCategory, OperatorCategory);
			_CssCategoryNames.Add(StringCategory, StringCategory);
			_CssCategoryNames.Add(NumberCategory, NumberCategory);
			_CssCategoryNames.Add(CommentCategory, CommentCategory);
			_CssCategoryNames.Add(IdentifierCategory, IdentifierCategory);
			_CssCategoryNames.Add(UserTypesCategory, "UserTypes");
			_CssCategoryNames.Add(XmlCommentCategory, "XMLDocTag");
		}
		/// <summary>
		/// Falls back to Consolas when no editor settings are available.
		/// </summary>
		private string FontName { get { return (CodeRush.VSSettings != null) ? CodeRush.VSSettings.FontName : "Consolas"; } }
		/// <summary>
		/// Scales the editor point size to pixels: an editor size of 10 gives (int)(10 * 1.4f) =
		/// 14px, which is also the fallback.
		/// </summary>
		private int FontSize { get { return (CodeRush.VSSettings == null) ? 14 : (int)(CodeRush.VSSettings.FontSize * 1.4f); } }

		/// <summary>
		/// Returns 2 without settings. C# uses the C# editor tab size, and every other language
		/// uses the Basic one.
		/// </summary>
		short GetTabSize(ParserLanguageID languageID)
		{
			if(CodeRush.VSSettings == null)
				return 2;

			if(languageID == ParserLanguageID.CSharp)
				return CodeRush.VSSettings.TextEditor.CSharp.TabSize;
			else 
				return CodeRush.VSSettings.TextEditor.Basic.TabSize;
		}

		/// <summary>
		/// Produces a rule such as span.UserTypes { color, font-family, font-size }. The doubled
		/// braces are escapes for string.Format. The colour is looked up by the category name, and
		/// the selector uses the mapped class name.
		/// </summary>
		string GetCategoryStyleRule(string textCategory)
		{
			string name = _CssCategoryNames[textCategory];
			return string.Format(@"span.{0}  {{
                               color : {1};
                               font-family : {2}; 
                               font-size : {3}px;
                             }}", name, ColorSettings.GetHtmlColorCode(textCategory), FontName, FontSize);
		}

		/// <summary>
		/// Emits four rules (link, visited, hover, active) for anchors of one class, all with the
		/// same colour and font. Text is underlined only on hover and active.
		/// </summary>
		string GetLinkCategoryStyleRule(string category)
		{
			StringBuilder sb = new StringBuilder();
			string name = _CssCategoryNames[category];
			sb.AppendLine(String.Format(@"a.{0}:link  {{color :{1}; text-decoration:none; font-family : {2}; font-size : {3}px; }}", name, ColorSettings.GetHtmlColorCode(category), FontName, FontSize));
			sb.AppendLine(String.Format(@"a.{0}:visited  {{color :{1}; text-decoration:none; font-family : {2}; font-size : {3}px; }}", name, ColorSettings.GetHtmlColorCode(category), FontName, FontSize));
			sb.AppendLine(String.Format(@"a.{0}:hover  {{color :{1};text-decoration:underline; font-family : {2}; font-size : {3}px; }}", name, ColorSettings.GetHtmlColorCode(category), FontName, FontSize));
			sb.AppendLine(String.Format(@"a.{0}:active  {{color :{1};text-decoration:underline; font-family : {2}; font-size : {3}px; }}", name, ColorSettings.GetHtmlColorCode(category), FontName, FontSize));
			return sb.ToString();
		}
		
		/// <summary>
		/// With no settings the rule is empty, so the page keeps the browser's default background.
		/// </summary>
		string GetBodyStyleRule()
		{
			if (CodeRush.VSSettings == null)
				return string.Empty;

			return String.Format(@"body {{background : {0};}}", ColorSettings.GetColorClause(CodeRush.VSSettings.BackgroundColor));
		}

		string GetTableStyleRule()
		{
			StringBuilder sb = new StringBuilder();
			// Dark theme is reported as false when settings are missing, so the light palette is
			// the default.
			bool isDarkTheme = (CodeRush.VSSettings != null) && CodeRush.VSSettings.IsDarkThemeEnabled();
			// Tables use a fixed Arial 14px font and not the editor font. The border colour
			// depends on the theme, and the text colour comes from the Text category.
			sb.AppendLine(String.Format(@"table, td, th {{ border-collapse: collapse; border: 1px solid {0}; font-family: {2}; font-size: {3}px; color: {1}; padding-left: 3px; padding-right: 3px; }}", isDarkTheme ? ColorSettings.GetColorClause(Color.DarkGray) : "#7C95CA", ColorSettings.GetHtmlColorCode(TextCategory), "Arial", 14));
			sb.AppendLine(String.Format(@"th {{ background-color: {0};  color: {1}; margin : 2px;}}", isDarkTheme ? "#1F3A52" : "#D8E3F8", isDarkTheme ? "#8EB5D5" : "#506798"));
			// Preformatted text takes the identifier foreground colour, or black without settings.
			sb.AppendLine(String.Format(@"pre {{ color: {0}; font-family: {1}; font-size: {2}px; }}", ColorSettings.GetColorClause(CodeRush.VSSettings != null ? CodeRush.VSSettings.Identifier.ForegroundColor : Color.Black), FontName, FontSize));
			return sb.ToString();
		}

		/// <summary>
		/// The script highlights every Identifier, Keyword or UserTypes span whose text matches the
		/// one under the pointer. It fires after a 1.2s hover and clears after 3.5s off the
		/// element. The counters make sure only the last pending timeout acts, so quick pointer
		/// movement does not flicker.
		/// </summary>
		string GetRefereceHighlightingScript()
		{
			string result = @"<script type='text/javascript'>
	var logEnabled = false;
	var mouseOverText = '';
	var highlightedText = '';
	
	var overCounter = 0;
	var outCounter = 0;
	function log()
	{
		if(!logEnabled)
			return;
		var logElement = document.getElementById('log');
		logElement.innerHTML = 'overCounter = ' + overCounter + '<br/>';
		logElement.innerHTML += 'outCounter = ' + outCounter + '<br/>';
		logElement.innerHTML += 'mouseOverText = ' + mouseOverText + '<br/>';
		logElement.innerHTML += 'highlightedText = ' + highlightedText + '<br/>';
	}
	function RemoveTags(element) 
	{
		if(element == null)
			return '';
		if(element.children.length == 0)
			return element.innerHTML;
		
		var innerText = '';
		for(var i=0; i<element.children.length; i++)
			innerText += RemoveTags(element.children[i]);
			
		return innerText;
	}
	function Select(sender)
	{
		var text = RemoveTags(sender);
		var tags = document.getElementsByTagName('span');
		for(var i=0; i<tags.length; i++)
		{
			var tag = tags[i];
      var className = tag.className;
			if(className == 'Identifier' || className == 'Keyword' || className == 'UserTypes')
			{
				if(RemoveTags(tag) == text)
					tag.style.backgroundColor = '{0}';
				else
					tag.style.backgroundColor = 'transparent';
			}
		}
		highlightedText = text;
		log();
	}
	function SelectIdentifier(sender)
	{
		if(overCounter == 1)
			if(mouseOverText != '' && mouseOverText != highlightedText)
				Select(sender);
		overCounter--;
		log();
	}	
	function ClearSelection()
	{
		if(outCounter == 1)
			if(mouseOverText != highlightedText)
				Select(null);
		outCounter--;
		log();
	}	
	function Identifier_MouseOver(sender)
	{	
		mouseOverText = RemoveTags(sender);
		overCounter++;
		setTimeout(function() { SelectIdentifier(sender) }, 1200);
		log();
	}
	function Identifier_MouseOut(sender)
	{		
		mouseOverText = '';
		outCounter++;
		setTimeout(function() { ClearSelection() }, 3500);
		log();
	}
	function InitHighlighting()
	{
		var tags = document.getElementsByTagName('span');
		for(var i=0; i<tags.length; i++)
		{
			var tag = tags[i];
			var className = tag.className;
			if(className == 'Identifier' || className == 'UserTypes')
			{						
				tag.onmouseover = function(e) { Identifier_MouseOver(window.event.srcElement); };
				tag.onmouseout = function(e) { Identifier_MouseOut(window.event.srcElement); }
			}
		}
		
		tags = document.getElementsByTagName('a');
		for(var i=0; i<tags.length; i++)
		{
			var tag = tags[i];
			var className = tag.className;
			if(className == 'Keyword')
			{						
				tag.onmouseover = function(e) { Identifier_MouseOver(window.event.srcElement); };
				tag.onmouseout = function(e) { Identifier_MouseOut(window.event.srcElement); }
			}
		}
	}
</script>";
			// string.Replace is used and not string.Format, because the script's own braces would
			// break Format. The highlight colour is the bookmark background, or silver without
			// settings.
			if(CodeRush.VSSettings != null)
				return result.Replace("{0}", ColorSettings.GetColorClause(CodeRush.VSSettings.Bookmark.BackgroundColor));

			return result.Replace("{0}", ColorSettings.GetColorClause(Color.Silver));
		}


		/// <summary>
		/// The script shows a Decimal/Hexadecimal menu on right-click of a Number span. It swaps
		/// the span text using the [decimal, hex] pairs in valuesDictionary. The '&amp;amp;H'
		/// replacements are there because innerHTML escapes the ampersand of a Basic hex literal.
		/// </summary>
		string GetPopupMenuScript()
		{
			string result = @"<script type='text/javascript'>
	var popupEnabled = true;
	var valuesDictionary = [];

	function PopupDiv()
	{
		var popupDiv = document.getElementById('popupDiv');
		return popupDiv;
	}
	function HidePopup()
	{
		var popupDiv = PopupDiv();
		popupDiv.style.display = 'none';
		popupDiv.innerHTML = '';
	}
	var target;
	function InitPopup()
	{
		HidePopup();
		if(!popupEnabled)
			return;
			
		var tags = document.getElementsByTagName('span');
		for(var i=0; i<tags.length; i++)
		{
			var tag = tags[i];
			var className = tag.className;
			if(className == 'Number');
				tag.oncontextmenu = function(e) 
				{ 
					if(window.event.srcElement.className != 'Number')
						return true; 
						
					ShowPopup(window.event.srcElement); 
					return false; 
				};
		}
		
		var divs = document.getElementsByTagName('div');
		for(var i=0; i<divs.length; i++)
		{
			var div = divs[i];
			var className = div.className;
			if(className != 'popup-item')
				continue;
				
			div.onmouseover = function(e) { window.event.srcElement.className = 'popup-item-active'; };
			div.onmouseout = function(e) { window.event.srcElement.className = 'popup-item'; };
			div.onclick = function(e) { SetView(window.event.srcElement.innerHTML, target); };
		}

		document.getElementById('code').onclick = function(e) { HidePopup(); };
	}
	function GetPopupItem(name)
	{
		var result = '<div class = \'popup-item\'';
		result += ' onmouseover = ""window.event.srcElement.className = \'popup-item-active\'""';
		result += ' onmouseout = ""window.event.srcElement.className = \'popup-item\'""';
		result += ' onclick = ""SetView(window.event.srcElement.innerHTML, target)""';
		result += '>' + name + '</div>';
		return result;
	}
	function CanShow()
	{
		if(!popupEnabled)
			return false;
			
		var key = target.innerHTML;
		key = key.replace('&amp;H', '&H');
		if(GetValueString(key, 0, 0) == null && GetValueString(key, 1, 1) == null)
			return false;
		return true;
	}
	function GetValueString(key, keyIndex, valueIndex)
	{
		for(var i = 0; i < valuesDictionary.length; i++)
		{
			if(valuesDictionary[i][keyIndex] == key)
				return valuesDictionary[i][valueIndex];
		}
		return null;
	}
	function ShowPopup(sender)
	{
		target = sender;
		if(!CanShow())
			return;
		
		var popupDiv = PopupDiv();
		var items = GetPopupItem('Decimal') + GetPopupItem('Hexadecimal');
		popupDiv.innerHTML = '<div class = \'popup-menu\'>' + items + '</div>';
		
		popupDiv.style.position = 'absolute';
		var rect = sender.getBoundingClientRect();	
		popupDiv.className = 'shadow';
		popupDiv.style.backgroundColor = '#FFFFFF';
		popupDiv.style.left = rect.left + document.body.scrollLeft;
		popupDiv.style.top = rect.bottom + document.body.scrollTop;
		popupDiv.style.display = '';		
	}
	function SetView(caption, target)
	{
		var str = target.innerHTML;
		str = str.replace('&amp;H', '&H');
		if((str.charAt(1) == 'x' || str.charAt(1) == 'H') && caption == 'Decimal')
		{
			var value = GetValueString(str, 1, 0);
			if(value != null)
				target.innerHTML = value;
		}
		else if(caption == 'Hexadecimal')
		{
			var value = GetValueString(str, 0, 1);
			if(value != null)
				target.innerHTML = value.replace('&H', '&amp;H');
		}
		
		HidePopup();
	}
</script>";

			if(CodeRush.VSSettings != null)
				return result.Replace("{0}", ColorSettings.GetColorClause(CodeRush.VSSettings.BackgroundColor));

			return result.Replace("{0}", ColorSettings.GetColorClause(Color.White));
		}

		string GetPopupStyleRules()
		{
			// String.Replace fills the {n} markers here too, because the CSS braces would clash
			// with string.Format.
			string str = @"
.shadow { filter: progid:DXImageTransform.Microsoft.shadow(direction=120, color=#000000, strength=3); }
.popup-menu { border:1px solid {0}; background-color:{1}; font:13px Consolas; margin:1px; padding:2px }
.popup-item { padding:2px; background-color:transparent; }
.popup-item-active { padding:2px; background-color:{2}; }
";
			if(CodeRush.VSSettings != null)
			{
				str = str.Replace("{0}", ColorSettings.GetColorClause(CodeRush.VSSettings.Identifier.ForegroundColor));
				str = str.Replace("{1}", ColorSettings.GetColorClause(CodeRush.VSSettings.BackgroundColor));
				str = str.Replace("{2}", ColorSettings.GetColorClause(CodeRush.VSSettings.Bookmark.BackgroundColor));
				return str;
			}

			str = str.Replace("{0}", ColorSettings.GetColorClause(Color.Black));
			str = str.Replace("{1}", ColorSettings.GetColorClause(Color.White));
			str = str.Replace("{2}", ColorSettings.GetColorClause(Color.Silver));
			return str;
		}

		/// <summary>
		/// All category rules come before the link rules, and the popup rules come last. Both
		/// scripts follow the closing style tag, so the result belongs in the page head.
		/// </summary>
		public string BuildHeadDefinition()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<style type='text/css'>");
			sb.AppendLine(GetTableStyleRule());
			sb.AppendLine(GetBodyStyleRule());
			sb.AppendLine(GetCategoryStyleRule(TextCategory));
			sb.AppendLine(GetCategoryStyleRule(KeywordCategory));
			sb.AppendLine(GetCategoryStyleRule(OperatorCategory));
			sb.AppendLine(GetCategoryStyleRule(StringCategory));
			sb.AppendLine(GetCategoryStyleRule(NumberCategory));
			sb.AppendLine(GetCategoryStyleRule(CommentCategory));
			sb.AppendLine(GetCategoryStyleRule(XmlCommentCategory));
			sb.AppendLine(GetCategoryStyleRule(IdentifierCategory));
			sb.AppendLine(GetCategoryStyleRule(UserTypesCategory));
			sb.Append(GetLinkCategoryStyleRule(IdentifierCategory));
			sb.Append(GetLinkCategoryStyleRule(UserTypesCategory));
			sb.Append(GetLinkCategoryStyleRule(KeywordCategory));
			sb.Append(GetPopupStyleRules());
			sb.AppendLine("</style>");
			sb.AppendLine(GetRefereceHighlightingScript());
			sb.AppendLine(GetPopupMenuScript());
			return sb.ToString();
		}

		/// <summary>
		/// Target element for the highlighting script's log function, which writes to it only when
		/// logEnabled is true.
		/// </summary>
		public string BuildLogDiv()
		{
			return "<div id = 'log'></div>";
		}
		
		/// <summary>
		/// Writes the recorded number pairs as the JavaScript array valuesDictionary,
		/// comma-separated with no trailing comma. Formatting has to happen before this is built,
		/// or the array is missing. With no entries no script is emitted and valuesDictionary stays
		/// an empty array in the page.
		/// </summary>
		public string BuildPopupDiv()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<div id = 'popupDiv'>");
			if(_ValuesDictionary.Count > 0)
			{
				sb.AppendLine(@"<script type='text/javascript'>
valuesDictionary = [");
				for(int i = 0; i < _ValuesDictionary.Count; i++)
				{
					sb.Append(_ValuesDictionary[i]);
					// Breaks before appending a separator, so the last entry ends the array
					// directly.
					if(i == _ValuesDictionary.Count - 1)
						break;
					sb.AppendLine(",");
				}
				sb.AppendLine(@"];
</script>");
			}
			sb.AppendLine("</div>");
			return sb.ToString();
		}

		/// <summary>
		/// Must come after the formatted code and BuildPopupDiv. InitHighlighting only attaches
		/// handlers to spans already in the document, and InitPopup expects elements with the ids
		/// popupDiv and code.
		/// </summary>
		public string BuildInitializationScript()
		{
			return @"
<script type='text/javascript'>
		InitHighlighting();
		InitPopup();
</script>
";
		}

		/// <summary>
		/// A namespace without a parent is the outermost namespace, and it is never turned into a
		/// link.
		/// </summary>
		bool IsValidElement(IElement element)
		{
			if(element.ElementType == LanguageElementType.Namespace && element.Parent == null)
				return false;
			return true;
		}

		/// <summary>
		/// Scans linearly and returns the first element whose first name range equals the token's
		/// range exactly, skipping null entries. A token with no matching element stays plain text.
		/// </summary>
		IElement FindElement(SourceRange tokenRange)
		{
			if(_Elements == null)
				return null;

			foreach(IElement element in _Elements)
			{
				if(element == null)
					continue;

				if(element.FirstNameRange.ToSourceRange() == tokenRange && IsValidElement(element))
					return element;
			}
			return null;
		}

		/// <summary>
		/// The ampersand is replaced first; otherwise the '&amp;' inside '&amp;lt;' and the other
		/// entities added later would be escaped again. Example: "a&lt;b" becomes "a&amp;lt;b".
		/// Quotes are left as they are.
		/// </summary>
		public static string ReplaceSpecificHtmlSymbols(string text)
		{
			text = text.Replace("&", "&amp;");
			text = text.Replace("<", "&lt;");
			text = text.Replace(">", "&gt;");
			text = text.Replace("©", "&copy;");
			text = text.Replace("®", "&reg;");
			return text;
		}

		/// <summary>
		/// "get", "set", "base" and "this" match in any letter case, but "New" must match exactly,
		/// so "new" does not qualify.
		/// </summary>
		bool IsNavigableKeyword(Token token)
		{
			string value = token.Value;

			return value.Equals("get", StringComparison.OrdinalIgnoreCase) ||
				value.Equals("set", StringComparison.OrdinalIgnoreCase) ||
				value.Equals("base", StringComparison.OrdinalIgnoreCase) ||
				value.Equals("this", StringComparison.OrdinalIgnoreCase) ||
				value.Equals("New", StringComparison.Ordinal);
		}

		/// <summary>
		/// Returns the escaped token text, wrapped in an anchor when a matching element exists.
		/// Only Identifier, Keyword and Operator tokens, and the navigable keywords, are looked up.
		/// </summary>
		string GetNavigationMarker(Token token, ref string tokenCategory)
		{
			string token_value = ReplaceSpecificHtmlSymbols(token.Value);

			if(tokenCategory != IdentifierCategory && 
				tokenCategory != KeywordCategory && 
				tokenCategory != OperatorCategory && 
				!IsNavigableKeyword(token))
				return token_value;

			LanguageElement element = FindElement(token.Range) as LanguageElement;

			if(element != null)
			{
				// tokenCategory is passed by ref so FormatToken's span uses the corrected
				// category. A name that refers to a type is shown as UserTypes, and an operator
				// token naming a Method (an operator overload) is shown as Identifier.
				if(element is TypeReferenceExpression && tokenCategory == IdentifierCategory)
					tokenCategory = UserTypesCategory;
				if(element is Method && tokenCategory == OperatorCategory)
					tokenCategory = IdentifierCategory;

				// The href is the element's full name, so a link on type Foo in namespace Ns reads
				// href='Ns.Foo'.
				return string.Format(@"<a class = '{0}'{1} href='{2}'>{3}</a>", 
					_CssCategoryNames[tokenCategory],
					GetEventHandling(tokenCategory, false),
					element.FullName,
					token_value);
			}

			return token_value;
		}

		string GetEventHandling(string tokenCategory, bool checkIdentifierCategory)
		{
			return string.Empty;
		}

		/// <summary>
		/// Only plain decimal integers are recorded. int.TryParse rejects text such as "0xFF",
		/// "10L" or values beyond Int32, so those tokens get no popup entry. For "255" the hex form
		/// is "FF", giving ["255", "0xFF"] in C# or ["255", "&amp;HFF"] in Basic. Other languages
		/// add nothing.
		/// </summary>
		void AddValueToDictionaryIfNeed(string tokenCategory, Token token)
		{
			if(tokenCategory != NumberCategory)
				return;

			int number;
			string value = token.Value;

			if(!int.TryParse(value, out number))
				return;
			value = number.ToString("X");

			if(_LanguageID == ParserLanguageID.CSharp)
				_ValuesDictionary.Add(string.Format("[\"{0}\", \"0x{1}\"]", token.Value, value));
			else if(_LanguageID == ParserLanguageID.Basic)
				_ValuesDictionary.Add(string.Format("[\"{0}\", \"&H{1}\"]", token.Value, value));
		}

		/// <summary>
		/// The number is recorded with the category the helper reported. GetNavigationMarker may
		/// then change the category, and the span class uses the changed value. Example result:
		/// &lt;span class = 'UserTypes'&gt;&lt;a class = 'UserTypes'
		/// href='Ns.Foo'&gt;Foo&lt;/a&gt;&lt;/span&gt;.
		/// </summary>
		string FormatToken(ref int i, Token token, TokenCollection tokens)
		{
			string tokenCategory = _TokensHelper.GetTokenCategory(token);
			AddValueToDictionaryIfNeed(tokenCategory, token);
			string colorClause = ColorSettings.GetHtmlColorCode(tokenCategory);
			string navigationMarker = GetNavigationMarker(token, ref tokenCategory);
			string eventHandling = GetEventHandling(tokenCategory, true);

			return string.Format(@"<span class = '{0}'{1}>{2}</span>", _CssCategoryNames[tokenCategory], eventHandling, navigationMarker);
		}

		/// <summary>
		/// Merges a minus sign and the identifier after it into one Identifier token. This happens
		/// only when the parsed tree shows a MinusToken named "-" at the first token's position. It
		/// advances i past the second token, so the caller's loop does not format it again.
		/// </summary>
		Token MergeTokensIfNeeded(ref int i, string code, TokenCollection tokens)
		{
			if(_ParsedElement == null)
				return null;

			CategorizedToken first = tokens[i] as CategorizedToken;
			if(first == null || first.Category != TokenCategory.Miscellaneous)
				return null;

			CategorizedToken second = (i + 1 < tokens.Count) ? tokens[i + 1] as CategorizedToken : null;
			if(second == null || second.Category != TokenCategory.Identifier)
				return null;

			LanguageElement element = _ParsedElement.GetChildAt(first.Line, first.Column);
			if(element == null || element.ElementType != LanguageElementType.MinusToken || element.Name != "-")
				return null;

			i = i + 1;
			// A local index is used so the caller's position is not moved; the gap between the two
			// tokens becomes part of the merged value.
			int index = first.EndPosition;
			string textBetween = GetTextBetweenTokens(ref index, code, second);

			FormattingToken result = new FormattingToken(first.Language);
			result.StartPosition = first.StartPosition;
			result.Line = first.Line;
			result.Column = first.Column;
			result.EndPosition = second.EndPosition;
			result.EndLine = second.EndLine;
			result.EndColumn = second.EndColumn;
			result.Category = TokenCategory.Identifier;
			// Example: "-", then a space, then "x" gives the value "- x", with any tab in the gap
			// expanded to spaces.
			result.Value = first.Value + textBetween + second.Value;

			return result;
		}

		/// <summary>
		/// Copies the code from index up to the token's start and expands tabs, then moves index
		/// past the token. The token must start at or after index, or Substring throws.
		/// </summary>
		string GetTextBetweenTokens(ref int index, string code, Token token)
		{
			string result = code.Substring(index, token.StartPosition - index).Replace("\t", _Spaces);
			index = token.StartPosition + token.Length;
			return result;
		}

		public string Format(string code)
		{
			// Returns an empty string when the code is empty or the helper produces no tokens.
			if (string.IsNullOrEmpty(code))
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			TokenCollection tokens = _TokensHelper.GetTokens(code);
			if(tokens == null)
				return string.Empty;
			
			int index = 0;
			for(int i=0; i<tokens.Count; i++)
			{
				Token token = tokens[i];
				// index is not advanced for a skipped token, so its text stays in the gap that is
				// copied before the next token.
				if(token.Value.Contains(STR_PlaceHolder))
					continue;

				// Checked before the gap is copied, so a merged token's gap is measured from the
				// minus sign's position.
				Token mergedToken = MergeTokensIfNeeded(ref i, code, tokens);
				if(mergedToken != null)
					token = mergedToken;

				string textBetween = GetTextBetweenTokens(ref index, code, token);
				sb.Append(textBetween);
				sb.Append(FormatToken(ref i, token, tokens));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Without a parsed element or element list, no links are produced and no minus tokens are
		/// merged.
		/// </summary>
		public TokenFormatter(ParserLanguageID languageID) : this(languageID, null, null)
		{
		}

		public TokenFormatter(ParserLanguageID languageID, LanguageElement parsedElement, IEnumerable<IElement> elements)
		{
			_LanguageID = languageID;
			_TokensHelper = TokenCategoryHelperFactory.CreateHelper(languageID);
			_Elements = elements;
			_ParsedElement = parsedElement;
			// The tab size must be known before _Spaces is built. A tab size of 4 gives four
			// spaces, and 0 makes tabs disappear from the output.
			_TabSize = GetTabSize(languageID);
			for(int i=0; i<_TabSize; i++)
				_Spaces += " ";
			InitializeCssCategories();
		}

		public ITokenCategoryHelper TokensHelper
		{
			get { return _TokensHelper; }
		}

		/// <summary>
		/// The setter replaces the list, so pairs already collected are dropped unless the new list
		/// contains them. Entries added after that go to the new list.
		/// </summary>
		public List<string> ValuesDictionary
		{
			get { return _ValuesDictionary; }
			set { _ValuesDictionary = value; }
		}
	}
}
