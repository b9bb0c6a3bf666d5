/*
 * Turns template data into HTML documentation fragments through the Html helper: a page for one
 * template, a page for one category, and an indented table of all categories. Expansion text is
 * first HTML-escaped. Its «:name», «?name» and «name» markers are then rewritten into inlined
 * template text or command links, and finally line breaks and tabs are made displayable. Templates
 * are found through the NewTemplateEngine given to the constructor. Language is embedded in
 * category links and in the empty-list message. Category names carry $s$ and $bs$ placeholders
 * inside link arguments and are decoded when a path or name comes back in.
 */
using System;
using DevExpress.CodeRush.Core;

namespace CR_Templates {
	/// <summary>
	/// Contains routines used to generate template documentation strings.
	/// </summary>
	public class TemplateDoc {

		// Doc images.
		private const string STR_TemplateImg = "HdrImg_Template.gif";
		private const string STR_TemplateWithAlternateExpansionsImg = "HdrImg_TemplateWithAlternateExpansions.gif";
		private const string STR_TemplateCategoryImg = "HdrImg_TemplateCategory.gif";
		private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";

		// Doc topics.
		private const string STR_TemplateCategoryDoc = "TemplateCategoryDoc.htm";
		private const string STR_TemplateDoc = "TemplateDoc.htm";
		private const string STR_TextCommandDoc = "TextCommandDoc.htm";
		private const string STR_StringProviderDoc = "StringProviderDoc.htm";
		private const string STR_ContextProviderDoc = "ContextProviderDoc.htm";

		// Template angle characters.
		private const string STR_LeftAngle = "«";
		private const string STR_RightAngle = "»";

		// Template angle characters Html versions.
		private const string STR_LeftAngleHtml = "&laquo;";
		private const string STR_RightAngleHtml = "&raquo;";

		private NewTemplateEngine _TemplateEngine;
		private string _Language;

		public TemplateDoc(NewTemplateEngine engine) {
			_TemplateEngine = engine;
		}

		public string Language {
			get {
				return _Language;
			}
			set {
				if (_Language == value) return;
				_Language = value;
			}
		}

		/// <summary>
		/// Example: "Foo(1,2)" gives "Foo". Text without '(' is returned whole.
		/// </summary>
		private string ExtractCommandName(string contents) {
			string result = contents;
			int pos = contents.IndexOf("(");
			if (pos > -1) {
				result = contents.Substring(0, pos);
			}
			return result;
		}

		private string ReplaceTemplateAlias(string contents) {
			// An alias marker is replaced by the first expansion of the first template found under
			// that name. That expansion is itself run through GetFullExpansion, so aliases inside
			// aliases are expanded too.
			return GetFullTemplateExpansion(contents);
		}

		private string ReplaceStringProvider(string contents) {
			string name = ExtractCommandName(contents);
			name = GetStringProviderLink(name, contents);
			// The result is wrapped in entity forms rather than the « » characters, so the later
			// bare «…» pass in GetFullExpansion does not match it again.
			name = "&laquo;?" + name + "&raquo;";
			return name;
		}
		
		private string ReplaceTextCommand(string contents) {
			string name = ExtractCommandName(contents);
			name = GetTextCommandLink(name, contents);
			name = "&laquo;" + name + "&raquo;";
			return name;
		}

		private string GetFullExpansion(string expansion) {
			string fullExpansion = FormatDocString(expansion);
			// Order matters. The «: and «? passes run before the bare «…» pass, which would
			// otherwise claim those markers as text commands. Escaping < and > first keeps tags
			// written in the template text from acting as HTML, while the links inserted
			// afterwards stay intact.
			fullExpansion = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(fullExpansion, "«:", "»", new ReplaceTextDelegate(ReplaceTemplateAlias));
			fullExpansion = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(fullExpansion, "«?", "»", new ReplaceTextDelegate(ReplaceStringProvider));
			fullExpansion = DevExpress.CodeRush.Core.CodeRush.StrUtil.ReplaceInnerText(fullExpansion, "«", "»", new ReplaceTextDelegate(ReplaceTextCommand));
			return fullExpansion;
		}

		private string GetFullTemplateExpansion(Template template) {
			return GetFullTemplateExpansion(template, 0);
		}

		private string GetFullTemplateExpansion(string templateName) {
			return GetFullTemplateExpansion(templateName, 0, 0);
		}

		private string GetFullTemplateExpansion(Template template, int index) {
			string fullExpansion = "";
			// An expansion index out of range, or a template with no items, yields an empty string
			// instead of an exception.
			if (template.Items.Count > 0 && index >= 0 && index <= template.Items.Count-1)
				fullExpansion = GetFullExpansion(template.Items[index].Expansion);
			return fullExpansion;
		}

		private string GetFullTemplateExpansion(string templateName, int templateIndex, int expansionIndex) {
			string fullExpansion = "";
			TemplateList list = FindTemplateList(templateName);
			// The shown callers pass 0 for both indexes, so the first matching template and its
			// first expansion are used.
			if (list.Count > 0 && templateIndex >= 0 && templateIndex <= list.Count-1) {
				Template template = list[templateIndex];
				fullExpansion = GetFullTemplateExpansion(template, expansionIndex);
			}
			return fullExpansion;
		}

		private string FormatDocString(string s) {
			string res = s.Replace("<", "&lt;").Replace(">", "&gt;");
			return res;
		}

		private string FormatExpansion(string expansion) {
			// Tabs become two non-breaking spaces and CRLF becomes </br>; GetFirstLineOfExpansion
			// relies on that marker to find line ends.
			string res = expansion.Replace(STR_LeftAngle, STR_LeftAngleHtml).Replace(STR_RightAngle, STR_RightAngleHtml).Replace("\t", Html.nbsp()+Html.nbsp()).Replace("\r\n", "</br>");
			res = Html.Code(res);
			return res;
		}

		private string DecodePath(string path) {
			// Reverses EncodePath, so a category named "A/B" travels as the single path element
			// "A$bs$B" and comes back intact.
			string res = path.Replace("$s$", @"\");
			res = res.Replace("$bs$", @"/");
			return res;
		}

		private string EncodePath(string path) {
			string res = path.Replace(@"\", "$s$");
			res = res.Replace(@"/", "$bs$");
			return res;
		}

		private string GetStringProviderLink(string target, string contents) {
			return Html.CommandLink(target, STR_StringProviderDoc, contents);
		}

		private string GetTextCommandLink(string target, string contents) {
			return Html.CommandLink(target, STR_TextCommandDoc, contents);
		}

		private string GetContextLink(string name, string path) {
			// Name and path are both cut at their first '('. Example: "InScope(x)" gives the title
			// argument "(DocTitle=InScope)".
			int i = name.IndexOf("(");
			if (i != -1) {
				name = name.Substring(0, i);
				i = path.IndexOf("(");
				path = path.Substring(0, i);
			}
			string argument = "(DocTitle="+name+")";
			string res = Html.CommandLink(path, argument, STR_ContextProviderDoc, name);
			return res;
		}

		private string GetCategoryLink(string path, DevExpress.CodeRush.Core.TemplateCategory category) {
			string name = category.Name;
			name = EncodePath(name);
			// Child link paths are built with backslash separators from encoded names. Only
			// categories that hold templates become links; the others are shown in bold.
			string linkPath = path+"\\"+name;
			string argument = string.Format("(Language={0},Category={1},Path={2})", _Language, category.Name, linkPath);
			if (category.Templates.Count > 0)
				name = Html.CommandLink(name, argument, STR_TemplateCategoryDoc, category.Name);
			else
				name = Html.Bold(name);
			return name;
		}

		private string GetTemplateLink(Template template) {
			string name = "";
			// Quotes become &quot; so the name can sit inside the link argument. The category name
			// is encoded like a path element.
			name = template.Name.Replace("\"", "&quot;");
			string argument = string.Format("(Category={0},Template={1})", EncodePath(template.Category.Name), name);
			name = Html.CommandLink(name, argument, STR_TemplateDoc, template.Name);
			return name;
		}

		public TemplateCategory FindCategory(TemplateCategoryCollection collection, string name) {
			foreach (TemplateCategory category in collection) {
				// This is an exact, case-sensitive match at one level. The first match wins, and
				// the result is null when nothing matches.
				if (category.Name == name) return category;
			}
			return null;
		}

		public TemplateCategory FindCategoryByPath(TemplateCategoryCollection collection, string path) {
			TemplateCategory category = null;
			// A leading '/' is dropped, so "/A/B" and "A/B" resolve alike. Each decoded element is
			// looked up among the children of the previous one, and any missing element gives
			// null.
			if (path.StartsWith("/"))
				path = path.Substring(1);
			string[] elements = path.Split('/');
			for (int i = 0; i < elements.Length; i++) {
				string name = DecodePath(elements[i]);
				category = FindCategory(collection, name);
				if (category == null)
					return null;
				else
					collection = category.Categories;
			}
			return category;
		}

		public TemplateList FindTemplateList(string name) {
			TemplateList list = _TemplateEngine.Find(name, false);
			// The search is repeated with the second argument true only when the first search
			// returns nothing.
			if (list.Count == 0)
				list = _TemplateEngine.Find(name, true);
			return list;
		}

		public DevExpress.CodeRush.Core.TemplateCategoryCollection ObtainCategoryCollection(string language) {
			// Filtering runs before Templates is read. The result is null when the language has no
			// entry.
			_TemplateEngine.FilterTemplates(language);
			TemplateLanguages templates = _TemplateEngine.Templates;
			if (templates.Contains(language))
				return templates[language];
			else
				return null;
		}

		/// <summary>
		/// Example: indent 2 returns six non-breaking spaces, and the caller's indent becomes 3.
		/// </summary>
		private string GetIndent(ref int indent) {
			string s = "";
			for (int i = 0; i < indent; i++)
				s += Html.nbsp()+Html.nbsp()+Html.nbsp();
			indent++;
			return s;
		}

		private string GetFirstLineOfExpansion(TemplateDataCollection items) {
			string s = "";
			if (items.Count > 0) {
				string expansion = GetFullExpansion(items[0].Expansion);
				expansion = FormatExpansion(expansion);
				int pos = expansion.IndexOf("</br>");
				// Example: "a</br>b</br>c" gives "a...", while "a</br>b" gives just "a" because
				// the first and last break positions match. No items gives an empty string.
				int last = expansion.LastIndexOf("</br>");
				if (pos > -1)
					s = expansion.Substring(0, pos);
				else
					s = expansion;
				if (last != pos)
					s += "...";
				s += Html.br();
			}
			return s;
		}

		public string GetTemplatesDoc(string category, TemplateList templates) {
			string doc = "";
			string aliases = "";
			Template firstTemplate = null;
			for (int i = 0; i < templates.Count; i++) {
				Template template = templates[i];
				// With no category, the first template is the main one and the rest are listed as
				// aliases. With a category, the template in that category becomes the main one
				// (the last one if there are several) and all others become aliases. When none
				// matches, the result is empty.
				if (category == null || category == "") {
					if (i == 0) {
						firstTemplate = template;
						continue;
					}
				}
				if (template.Category.Name == category) {
					firstTemplate = template;
				}
				else {
					aliases = aliases + " "+GetTemplateLink(template)+" in "+Html.Bold(template.Category.Name)+";";
				}
			}
			if (firstTemplate != null) {
				// More than one item selects the header image for alternate expansions.
				if (firstTemplate.Items.Count > 1)
					doc += Html.GetTitleTable(STR_TemplateWithAlternateExpansionsImg, firstTemplate.Name);
				else
					doc += Html.GetTitleTable(STR_TemplateImg, firstTemplate.Name);
				if (firstTemplate.Comment != null && firstTemplate.Comment != "")
					doc = doc + Html.GetDescription(firstTemplate.Comment) + Html.br();
				doc = doc + "Category: "+Html.Bold(firstTemplate.Category.Name)+Html.br();
				doc = doc + "Enabled: "+Html.Bold(firstTemplate.Category.Enabled.ToString())+Html.br();
				if (aliases != "")
					doc = doc + "Aliases: "+aliases+Html.br();
				doc += Html.br();
				doc += Html.br();
				doc += Html.p("To trigger this template, enter "+Html.Code(Html.Bold(firstTemplate.Name))+" in the editor, followed by [keycmd command=\"TemplateExpand\"/]*.");
				doc += GetTemplateItemsDoc(firstTemplate.Items);
				doc = doc + "*"+Html.Link("Key_Context.htm", "Context")+" must be satisfied before templates can expand.";
			}
			return doc;
		}

		public string GetTemplateDoc(string template, string category) {
			string doc = "";
			string templateName = template;
			// The category arrives encoded and is decoded before it is compared with
			// Category.Name.
			string categoryName = DecodePath(category);
			TemplateList templates = FindTemplateList(templateName);
			if (templates.Count > 0)
				doc += GetTemplatesDoc(categoryName, templates);
			else
				doc += Html.RedText(string.Format("Template {0} is not found", templateName));
			return doc;
		}

		private string GetTemplateItemsDoc(TemplateDataCollection items) {
			string s = "";
			int index = 1;
			foreach (TemplateData item in items) {
				// Headings are numbered from 1, but only when there are several items.
				if (items.Count > 1)
					s += Html.h3("Alternate Expansion "+index++);
				else
					s += Html.h3("Expansion");
				s += Html.p(Html.BlueText(FormatExpansion(GetFullExpansion(item.Expansion))));
				s += Html.h4("Context");
				if (item.ReadableContext != null && item.ReadableContext != "")
					s += Html.p(item.GetReadableContext(new ContextNameDecorator(GetContextLink)));
				else
					s += Html.p("A binding context has not been specified for this item.");
				s = s + Html.img(STR_GradientLineImg)+Html.br();
			}
			return s;
		}

		private string GetTemplatesListDoc(TemplateCollection templates) {
			string s = "";
			// rowNum is passed by reference so Html.Row can advance one counter across all rows.
			int rowNum = 0;
			if (templates.Count > 0) {
				s += Html.TableStart();
				s += Html.HeaderRow(new string[] { "Template", "Description" });
				foreach (Template template in templates) {
					string name = GetTemplateLink(template);
					string description = Html.GetDescription(template.Comment);
					// A template without a comment is described by the first line of its first
					// expansion.
					if (template.Comment == null || template.Comment == "")
						description = GetFirstLineOfExpansion(template.Items);
					s += Html.Row(ref rowNum, name, description);
				}
				s += Html.TableEnd();
				s += Html.br();
			}
			return s;
		}

		public string GetCategoryDoc(TemplateCategory category) {
			if (category == null)
				return "Category contains no templates.";
			string s = "";
			s += Html.GetTitleTable(STR_TemplateCategoryImg, category.Name);
			if (category.Comments != null && category.Comments != "")
				s += Html.GetDescription(category.Comments);
			s += Html.p("Enabled: "+Html.Bold(category.Enabled.ToString()));
			s += GetTemplatesListDoc(category.Templates);
			return s;
		}

		public string GetCategoriesListDoc(TemplateCategoryCollection categories) {
			string s = "";
			int i = 0;
			s += "The table below lists all currently registered template categories:";
			s += Html.TableStart();
			s += Html.HeaderRow("Category", "Comments");
			s += GetCategoriesListDoc(ref i, "", 0, categories);
			s += Html.TableEnd();
			return s;
		}

		/// <summary>
		/// index is shared by reference through the recursion, so the row counter continues across
		/// nested levels. indent is passed by value, and GetIndent increments the local copy, so
		/// siblings share a depth and their children sit one level deeper. A null collection yields
		/// a message naming _Language.
		/// </summary>
		public string GetCategoriesListDoc(ref int index, string path, int indent, TemplateCategoryCollection categories) {
			if (categories == null)
				return string.Format("No {0} templates found.", _Language);
			string s = "";
			string indentString = GetIndent(ref indent);
			foreach (DevExpress.CodeRush.Core.TemplateCategory category in categories) {
				string categoryLink = GetCategoryLink(path, category);
				string linkPath = path+@"\"+EncodePath(category.Name);
				string description = Html.GetDescription(category.Comments);
				s += Html.Row(ref index, indentString+categoryLink, description);
				s += GetCategoriesListDoc(ref index, linkPath, indent, category.Categories);
			}
			return s;
		}

	}

}
