/*
 * Builds HTML help pages for the duplicate-line patterns of one language: a summary table of all
 * patterns, and a detail page for one pattern picked by name. The language is read from stored
 * settings, falling back to the active CodeRush language, and setting it writes it back. Pattern
 * text goes through SetUpLinks, which escapes angle brackets and turns percent-delimited and
 * angle-quote-delimited fields into command links to other help pages. Both page builders take
 * their patterns from the collection DuplicateLineLanguages holds for the current Language.
 */
using System;
using DevExpress.CodeRush.Core;
using System.Text.RegularExpressions;

namespace CR_DuplicateLine
{
	public class DuplicateLineDoc
	{
		private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";
		private const string STR_DuplicateLineImg = @"HdrImg_DuplicateLine.jpg";
		private const string STR_DuplicateLineDetailDoc = @"DuplicateLineDetail.htm";

		private const string STR_SmartPasteDocHtml = @"SmartPasteDoc.htm";
		private const string STR_ContextProviderDoc = @"ContextProviderDoc.htm";
		private const string STR_TemplateCategoryDoc = @"TemplateCategoryDoc.htm";
		private const string STR_TemplateDoc = @"TemplateDoc.htm";
		private const string STR_TextCommandDoc = @"TextCommandDoc.htm";

		private const string STR_StringProviderDoc = @"StringProviderDoc.htm";
		private const string STR_RegExDoc = @"RegExDoc.htm";

		/// <summary>
		/// Raw angle-quote characters that delimit fields in pattern text, and the HTML entities
		/// written in their place so converted output no longer holds the raw delimiters.
		/// </summary>
		private const string STR_LeftAngle = "\xAB";
		private const string STR_RightAngle = "\xBB";
		private const string STR_LeftAngleHtml = @"&laquo;";
		private const string STR_RightAngleHtml = @"&raquo;";

		private string _Title;			// Title at the top of page
		private string _Language;
		public string Title
		{
			get { return _Title; }
		}
		public string Language
		{
			get { return _Language; }
            // Same or empty values are ignored, so only a real change reaches storage.
            set { 
                if (_Language == value ||
                    value==""
                    )
                    return;
                _Language = value;
                SaveLastLanguage();
            }
		}

		public DuplicateLineDoc()
		{
			_Title = "The table below lists all duplications:";
			LoadLastLanguage();
		}

		#region Language

		private void LoadLastLanguage()
		{
            string activeLanguage = CodeRush.Language.Active;
            // Falls back to the active language when nothing has been stored under
            // Doc/LastLanguage.
            _Language = OptDuplicateLine.Storage.ReadString("Doc","LastLanguage", activeLanguage);
		}
        private void SaveLastLanguage()
        {
            using (DecoupledStorage storage = OptDuplicateLine.Storage)
            {
                storage.WriteString("Doc", "LastLanguage", _Language);
            }
        }

		#endregion
		#region SetUp Html Links
		/// <summary>
		/// Drops any argument list: "Paste(1)" becomes "Paste", and text without "(" comes back
		/// unchanged.
		/// </summary>
		string ExtractCommandName(string contents)
		{
			string result = contents;
			int end = contents.IndexOf("(");
			if (end > -1)
			{
				result = contents.Substring(0, end);
			}
			return result;
		}
		/// <summary>
		/// A trailing digit is dropped from the link target but kept in the visible text, so
		/// "Identifier2" links to the "Identifier" page and still shows "Identifier2". The percent
		/// signs are written back as the &amp;#37; entity.
		/// </summary>
		string ReplaceRegExAlias(string contents)
		{
			string result = contents;
			if (char.IsDigit(CodeRush.StrUtil.LastChar(result)))
				result = result.Substring(0, contents.Length - 1);

			return "&#37;" + GetRegExLink(result, contents) + "&#37;";
		}
		string ReplaceTemplateAlias(string contents)
		{
			return "&laquo;:" + contents + STR_RightAngleHtml;
		}
		string ReplaceStringProvider(string contents)
		{
			string result = ExtractCommandName(contents);
			result = GetStringProviderLink(result, contents);
			result = "&laquo;?" + result + STR_RightAngleHtml;
			return result;
		}
		string ReplaceTextCommand(string contents)
		{
			string result = ExtractCommandName(contents);
			result = GetTextCommandLink(result, contents);
			result = STR_LeftAngleHtml + result + STR_RightAngleHtml;
			return result;
		}

		/// <summary>
		/// Order matters: brackets are escaped first so pattern text shows literally, and the «:
		/// and «? passes run before the plain « pass, which would otherwise take those fields as
		/// text commands. Each pass writes entities instead of raw « and », so later passes skip
		/// text already converted.
		/// </summary>
		string SetUpLinks(string expansion)
		{
			string result = FormatDocString(expansion);
			result = CodeRush.StrUtil.ReplaceInnerText(result, "%", "%", new ReplaceTextDelegate(ReplaceRegExAlias));
			result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle + ":", STR_RightAngle, new ReplaceTextDelegate(ReplaceTemplateAlias));
			result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle + "?", STR_RightAngle, new ReplaceTextDelegate(ReplaceStringProvider));
			result = CodeRush.StrUtil.ReplaceInnerText(result, STR_LeftAngle, STR_RightAngle, new ReplaceTextDelegate(ReplaceTextCommand));
			return result;
		}
		private string FormatDocString(string s)
		{
			return s.Replace("<", "&lt;").Replace(">", "&gt;");
		}
		/// <summary>
		/// Turns a multi-line expansion into one code block: angle quotes become entities, each tab
		/// two non-breaking spaces, and each CRLF a "&lt;/br&gt;" break.
		/// </summary>
		private string FormatExpansion(string expansion)
		{
			return Html.Code(expansion.Replace(STR_LeftAngle, STR_LeftAngleHtml)
							   .Replace(STR_RightAngle, STR_RightAngleHtml)
							   .Replace("\t", Html.nbsp() + Html.nbsp())
							   .Replace("\r\n", "</br>"));
		}
		#region Link Functions
		string GetStringProviderLink(string target, string contents)
		{
			return Html.CommandLink(target, STR_StringProviderDoc, contents);
		}
		string GetTextCommandLink(string target, string contents)
		{
			return Html.CommandLink(target, STR_TextCommandDoc, contents);
		}

		/// <summary>
		/// Backslashes and slashes in the name become $s$ and $bs$ before it is joined to path;
		/// categories holding templates get a link carrying language, category and path, empty ones
		/// only bold text.
		/// </summary>
		private string GetCategoryLink(string path, TemplateCategory category)
		{
			string name = category.Name;
			name = name.Replace("\\", "$s$");
			name = name.Replace("/", "$bs$");
			string link = path + "\\" + name;
			string args = string.Format("(Language={0},Category={1},Path={2})", Language, category.Name, link);
			if (category.Templates.Count > 0)
				name = Html.CommandLink(name, args, STR_TemplateCategoryDoc, category.Name);
			else
				name = Html.Bold(name);
			return name;
		}
		/// <summary>
		/// Quotes become &amp;quot; so the name can sit inside the argument string; the category
		/// argument is left empty.
		/// </summary>
		private string GetTemplateLink(string template)
		{
			string name = template.Replace("\"", "&quot;");
			string args = string.Format("(Template={0}, Category={1})", name, "");
			name = Html.CommandLink(name, args, STR_TemplateDoc, template);
			return name;
		}

		private string SmartPasteLink(string name)
		{
			string url = name.Replace("\"", "&quot;");
			string args = string.Format("(SmartPaste={0})", url);
			url = Html.CommandLink(url, args, STR_SmartPasteDocHtml, name);
			return url;
		}
		string GetContextLink(string name, string path)
		{
			// get past the brackets
			int index = name.IndexOf("(");
			// Both name and path are cut at their first "(", so path is expected to hold one
			// whenever name does.
			if (index != -1)
			{
				name = name.Substring(0, index);
				index = path.IndexOf("(");
				path = path.Substring(0, index);
			}
			string identifier = "(DocTitle=" + name + ")";
			return Html.CommandLink(path, identifier, STR_ContextProviderDoc, name);
		}
		string GetRegExLink(string regex, string name)
		{
			return Html.CommandLink(regex, STR_RegExDoc, name);
		}
		private string GetDuplicateLineLink(DuplicateLineRegex duplicateLine)
		{
			string name = duplicateLine.Name.Replace("\"", "&quot;");
			string args = string.Format("(DetailName={0},Category={1})", name, "DuplicateLine");
			name = Html.CommandLink(name, args, STR_DuplicateLineDetailDoc, duplicateLine.Name);
			return name;
		}
		#endregion
		#endregion

		/// <summary>
		/// ReplaceWith marks breaks with "&lt;/br&gt;". Text before the first break is kept, and
		/// "..." is added only with two or more breaks, since one break makes first and last index
		/// equal: "a&lt;/br&gt;b" gives "a", "a&lt;/br&gt;b&lt;/br&gt;c" gives "a...". A null
		/// pattern gives an empty string without the code wrapper.
		/// </summary>
		string GetFirstLineOfReplace(DuplicateLineRegex duplicateLineRegex)
		{
			string firstLine = "";
			if (duplicateLineRegex == null)
				return firstLine;
			string replaceWith = duplicateLineRegex.ReplaceWith;

			if (replaceWith.Length > 0)
			{
				int firstIndex = replaceWith.IndexOf("</br>");
				int lastIndex = replaceWith.LastIndexOf("</br>");
				if (firstIndex > -1)
				{
					firstLine += replaceWith.Substring(0, firstIndex);
				}
				else
				{
					firstLine += replaceWith;
				}
				if (lastIndex != firstIndex)
				{
					firstLine += "...";
				}
			}

			return Html.Code(SetUpLinks(firstLine)) + Html.br();
		}

		/// <summary>
		/// An explicit comment wins; a null or empty one falls back to the first line of the
		/// replacement text.
		/// </summary>
		string GetComment(DuplicateLineRegex regex)
		{
			string comment = "";
			if (regex.Comment != null && regex.Comment != "")
			{
				comment = Html.GetDescription(regex.Comment);
			}
			else
			{ // Use First Line of ReplaceWith
				comment = GetFirstLineOfReplace(regex);
			}
			return comment;
		}
		/// <summary>
		/// White space only gives "White space  will be ignored when matching this pattern.",
		/// comments only starts with "Comments ", and neither gives an empty string.
		/// </summary>
		string GetStripInfoLine(DuplicateLineRegex regex)
		{
			string info = "";
			if (regex.StripWhiteSpace)
			{
				info = "White space ";
			}
			if (regex.StripComment && info=="")
			{
				info = "Comments ";
			}
			else if (regex.StripComment && info!="") {
                info += " and comments ";
			}
			if (info != "")
			{
				info += " will be ignored when matching this pattern.";
			}
			return info;
		}

		// The real work starts here
		public DuplicateLineRegexCollection GetDuplicateLineList()
		{
			// A new DuplicateLineLanguages is built on every call and indexed by the current
			// Language.
			DuplicateLineLanguages options = new DuplicateLineLanguages();
			DuplicateLineRegexCollection collection = options[Language];
			return collection;
		}
		/// <summary>
		/// A null collection gives an empty string; otherwise one row per pattern holds its name
		/// link and comment.
		/// </summary>
		public string GetDuplicateLineDoc(DuplicateLineRegexCollection lineCollection)
		{
			string s = "";
			int nextColor = 0; // used to determine the row color
			if (lineCollection == null)
				return s;

			s += Html.p(Title);
			s += Html.TableStart();
			s += Html.HeaderRow(new string[] { "Name", "Comment" });

			foreach (DuplicateLineRegex lineDetail in lineCollection)
			{
				string name = GetDuplicateLineLink(lineDetail);
				string comment = GetComment(lineDetail);
				// nextColor goes by reference so Html.Row can carry it from one row to the next.
				s += Html.Row(ref nextColor, new object[] { name, comment });
			}
			s += Html.TableEnd();
			s += Html.br();
			return s;
		}
		/// <summary>
		/// Reloads the list for the current language and renders only the first pattern whose name
		/// matches exactly, case included; no match or an empty list gives an empty string.
		/// </summary>
		public string GetDuplicateLineDetail(string duplicateLineName)
		{
			string s = "";
			DuplicateLineRegexCollection lineCollection = GetDuplicateLineList();
			if (lineCollection == null || lineCollection.Count == 0)
				return s;
			foreach (DuplicateLineRegex lineDetail in lineCollection)
			{
				if (lineDetail.Name == duplicateLineName)
				{
					s += Html.GetTitleTable(STR_DuplicateLineImg, duplicateLineName);
					string comment = GetComment(lineDetail);
					s += Html.p(comment);
					s += Html.h4("Match Pattern");
					s += Html.BlueText(Html.Code(SetUpLinks(lineDetail.MatchWith)));
					s += Html.p(GetStripInfoLine(lineDetail));
					s += Html.h4("New Line");
					s += Html.BlueText(Html.Code(SetUpLinks(lineDetail.ReplaceWith)))
						+ Html.br()
						+ Html.br();
					s += Html.h4("Context");
					if (lineDetail.ReadableContext != null && lineDetail.ReadableContext != "")
					{
						// Context names are turned into links by GetContextLink while the readable
						// context is built.
						s += Html.p(lineDetail.GetReadableContext(new ContextNameDecorator(GetContextLink)));
					}
					else
					{
						s += Html.p("A binding context has not been specified for this item.");
					}
					s += Html.img(STR_GradientLineImg) + Html.br();
					break;
				}
			}
			return s;
		}
	}
}
