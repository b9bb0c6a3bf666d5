/*
 * Static helpers that work over the CodeRush parse tree of ASP.NET, HTML and CSS files. Most
 * lookups walk the node tree recursively through SearchTag or SearchFirstElement to find
 * directives, html/head/body/style elements, server controls and classes. The unique-name builders
 * collect every existing id, class, element name or CSS selector that starts with a base name,
 * then append the first free number. The range helpers turn matching attribute values into
 * FileSourceRange entries for renaming. Other helpers create files, folders and project items and
 * push matching undo units onto CodeRush's undo stack. The class holds only constants, so no state
 * is shared between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;
using DevExpress.Refactor.Core.ASP;

namespace DevExpress.Refactor.Core.ASP {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public class AspHelper {
		/// <summary>
		/// Tag and attribute names matched against parsed markup, mostly ignoring case; STR_CSharp
		/// and STR_Basic are the page language ids that GetAspPageLanguageID produces and
		/// GetLanguageString turns into "C#" and "VB".
		/// </summary>
		private const string STR_MasterPageFile_Attribute_Name = "MasterPageFile";
		private const string STR_AspContentControlName = "asp:Content";
		private const string STR_ScriptManager = "asp:ScriptManager";
		private const string STR_AspContent = "asp:Content";
		private const string STR_ContentPlaceHolderID = "ContentPlaceHolderID";
		private const string STR_SystemWebUIPage = "System.Web.UI.Page";
		private const string STR_UnderScore = "_";
		private const string STR_Page_Load = "Page_Load";
		private const string STR_EventArgs = "EventArgs";

		private const string STR_CSharp = "CSharp";
		private const string STR_Basic = "Basic";

		private const string STR_CS = "C#";
		private const string STR_VB = "VB";
		private const string STR_Control = "Control";

		#region SearchTag
		/// <summary>
		/// Depth-first search for an element of the given type whose name equals name, ignoring
		/// case. A node's children are searched only while nothing has been found yet, but later
		/// siblings are still compared directly, so a later direct match replaces an earlier find.
		/// Example: nodes [A (a descendant matches), B (matches)] first find the descendant of A,
		/// then B overwrites it and B is returned. A null list or an empty name gives null.
		/// </summary>
		static LanguageElement SearchTag(NodeList nodes, LanguageElementType type, string name) {
			if(nodes == null || string.IsNullOrEmpty(name))
				return null;
			LanguageElement element = null;
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement tagName = (LanguageElement)nodes[i];
				if(tagName.ElementType == type && string.Compare(((BaseElement)tagName).Name, name, true) == 0)
					element = tagName;
				if(element == null && ((BaseElement)tagName).Nodes.Count > 0)
					element = SearchTag(((BaseElement)tagName).Nodes, type, name);
			}
			return element;
		}
		#endregion
	 
		#region SearchFirstElement
		/// <summary>
		/// Pre-order search that returns the first element of the type at once. With a name, the
		/// element's Name or RootNamespaceLocation must equal it exactly, case included. A null
		/// name accepts the first element of the type.
		/// </summary>
		static LanguageElement SearchFirstElement(NodeList nodes, LanguageElementType type, string name) {
			if(nodes == null)
				return null;
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				if(element.ElementType == type) {
					if (name != null) {
						if(((BaseElement)element).Name == name || element.RootNamespaceLocation == name)
							return element;
					}
					else return element;
				}
				LanguageElement childElement = null;
				if(((BaseElement)element).Nodes.Count > 0)
					childElement =  SearchFirstElement(((BaseElement)element).Nodes, type, name);
				if(childElement != null)
					return childElement;
			}
			return null;
		}
		#endregion

		#region GetValidSelectedRange
		/// <summary>
		/// Merges several ranges into one that runs from the start of the first to the end of the
		/// last, relying on the collection's order. A single range is returned as is, and null
		/// gives SourceRange.Empty.
		/// </summary>
		static SourceRange GetValidSelectedRange(SourceRangeCollection selectedRanges) {
			if(selectedRanges == null)
				return SourceRange.Empty;
			if(selectedRanges.Count == 1)
				return selectedRanges[0];
			SourceRange startRange = (SourceRange)selectedRanges[0];
			SourceRange endRange = (SourceRange)selectedRanges[selectedRanges.Count - 1];
			return new SourceRange(startRange.Start, endRange.End);
		}
		#endregion

		#region StringStartsWith
		/// <summary>
		/// Case folding lowers both strings with ToLower under the current culture. Both arguments
		/// must be non-null, and every caller checks this first.
		/// </summary>
		static bool StringStartsWith(string stringToCheck, string startsWithPattern, bool ignoreCase) {
			if(ignoreCase)
				return stringToCheck.ToLower().StartsWith(startsWithPattern.ToLower());
			else return stringToCheck.StartsWith(startsWithPattern);
		}
		#endregion

		#region FillArrayWithOccurences
		/// <summary>
		/// Adds each distinct name (compared ignoring case) that starts with patternName, searching
		/// both Nodes and DetailNodes at every level. GetUniqueElementName builds its list of taken
		/// names this way.
		/// </summary>
		static void FillArrayWithOccurences(ArrayList list, NodeList nodes, string patternName) {
			if(list == null || nodes == null || patternName == null)
				return;
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				string name = ((BaseElement)element).Name;
				if(element != null && name != null && StringStartsWith(((BaseElement)element).Name, patternName, true) && !ExistsInArray(list, name))
					list.Add(name);
				if (((BaseElement)element).Nodes.Count > 0)
					FillArrayWithOccurences(list, ((BaseElement)element).Nodes, patternName);
				if (((BaseElement)element).DetailNodeCount > 0)
					FillArrayWithOccurences(list, ((BaseElement)element).DetailNodes, patternName);
			}
		}
		#endregion

		#region FillArrayWithCssOccurences
		/// <summary>
		/// Adds the names of selectors in the file's &lt;style&gt; block (as SearchTag picks it)
		/// that start with patternName. Duplicates may be added, which is harmless because the list
		/// is only tested for membership.
		/// </summary>
		static void FillArrayWithCssOccurences(ArrayList list, SourceFile fileNode, string patternName) {
			if(fileNode == null || CodeRush.StrUtil.IsNullOrEmpty(patternName))
				return;
			HtmlStyleDefinition styleDefinition = GetStyleDefinition(fileNode);
			if(styleDefinition == null)
				return;
			CssSelectorCollection selectors = GetCssSelectors(styleDefinition);
			foreach(CssSelector selector in (NodeList)selectors) {
				if(StringStartsWith(selector.Name, patternName, true))
					list.Add(selector.Name);
			}
		}
		#endregion

		#region FillArrayWithClassOrIDOccurences
		/// <summary>
		/// Collects id and class attribute values that start with patternName, searching Nodes and
		/// DetailNodes. A class value is taken whole: class="btn1 big" adds "btn1 big", not "btn1".
		/// </summary>
		static void FillArrayWithClassOrIDOccurences(ArrayList list, NodeList nodes, string patternName) {
			if(list == null || nodes == null || patternName == null)
				return;
			for(int i = 0; i < nodes.Count; i++) {
				HtmlElement element = nodes[i] as HtmlElement;
				if(element != null) {
					HtmlAttribute idAttribute = element.Attributes["id"];
					if (idAttribute != null) {
						string id = idAttribute.Value;
						if (!CodeRush.StrUtil.IsNullOrEmpty(id) && StringStartsWith(id, patternName, true) && !ExistsInArray(list, id))
							list.Add(id);
					}
					HtmlAttribute classAttribute = element.Attributes["class"];
					if (classAttribute != null) {
						string value = classAttribute.Value;
						if (!CodeRush.StrUtil.IsNullOrEmpty(value) && StringStartsWith(value, patternName, true) && !ExistsInArray(list, value))
							list.Add(value);
					}
					if (element.Nodes.Count > 0)
						FillArrayWithClassOrIDOccurences(list, element.Nodes, patternName);
					if (element.DetailNodeCount > 0)
						FillArrayWithClassOrIDOccurences(list, element.DetailNodes, patternName);
				}
			}
		}
		#endregion

		#region ExistsInArray
		/// <summary>
		/// Membership test that ignores case. Each item is enumerated as a string, so the list must
		/// hold only strings. A null list or an empty name gives false.
		/// </summary>
		static bool ExistsInArray(ArrayList list, string name) {
			if(list == null || string.IsNullOrEmpty(name))
				return false;
			foreach(string s in list) {
				if(string.Compare(s, name, true) == 0)
					return true;
			}
			return false;
		}
		#endregion

		#region GetCssSelectorsFromStyleSheet
		/// <summary>
		/// Appends the selectors of each rule that is a direct child of the sheet. Nodes that are
		/// not CssStyleRule are passed over together with everything inside them.
		/// </summary>
		static void GetCssSelectorsFromStyleSheet(CssSelectorCollection selectors, CssStyleSheet styleSheet) {
			if(selectors == null || styleSheet == null)
				return;
			for (int i = 0; i < styleSheet.NodeCount; i++) {
				CssStyleRule styleRule = styleSheet.Nodes[i] as CssStyleRule;
				if (styleRule != null && styleRule.Selectors != null) {
					foreach(CssSelector selector in (NodeList)styleRule.Selectors)
						selectors.Add(selector);
				}
			}
		}
		#endregion

		#region ValueExistsInArray(for ArrayList)
		/// <summary>
		/// Like ExistsInArray, but each item is compared through ToString, so any item type is
		/// allowed. An empty list gives false.
		/// </summary>
		static bool ValueExistsInArray(ArrayList arraylist, string valueToCheck) {
			if (arraylist == null || arraylist.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(valueToCheck))
				return false;
			for (int i = 0; i < arraylist.Count; i++) {
				if (string.Compare(valueToCheck, arraylist[i].ToString(), true) == 0)
					return true;
			}
			return false;
		}
		#endregion
		
		#region GetUniqueID
		/// <summary>
		/// Only the part after the last colon is used as the base, so "asp:Button" becomes
		/// "Button". The unique value is then looked up among the existing "id" attributes.
		/// </summary>
		public static string GetUniqueID(LanguageElement fileNode, string baseName) {
			if(fileNode == null || string.IsNullOrEmpty(baseName))
				return string.Empty;
			int index = baseName.LastIndexOf(":");
			return GetUniqueAttributeValue(fileNode, "id", index == -1 ? baseName : baseName.Substring(index + 1));
		}
		#endregion

		#region GetUniqueAttributeValue
		/// <summary>
		/// Here patternName is the attribute name and baseName the value prefix. Values that start
		/// with baseName are collected, then baseName1 to baseName9999 are tried in order. Example:
		/// existing ids "Button1" and "button2" make "Button1" and "Button2" taken (case is
		/// ignored), so "Button3" is returned. If all are taken, the last candidate tried is
		/// returned.
		/// </summary>
		public static string GetUniqueAttributeValue(LanguageElement fileNode, string patternName, string baseName) {
			if (fileNode == null || string.IsNullOrEmpty(patternName) || string.IsNullOrEmpty(baseName))
				return string.Empty;
			ArrayList idOccuranceArrayList = new ArrayList();
			GetAllAttributeValues(idOccuranceArrayList, fileNode.Nodes, patternName, baseName);
			string name = string.Empty;
			for (int i = 1; i < 10000; i++) {
				name = baseName + i.ToString();
				if (!ExistsInArray(idOccuranceArrayList, name))
					return name;
			}
			return name;
		}
		#endregion

		#region GetAllAttributeValues
		/// <summary>
		/// Recurses through Nodes only, not DetailNodes. Values are stored once each, ignoring
		/// case.
		/// </summary>
		public static void GetAllAttributeValues(ArrayList list, NodeList nodes, string attributeName, string patternName) {
			if (list == null || nodes == null || patternName == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				HtmlElement element = nodes[i] as HtmlElement;
				if (element != null) {
					HtmlAttribute attribute = element.Attributes[attributeName];
					if (attribute != null) {
						string value = attribute.Value;
						if (value != null && StringStartsWith(value, patternName, true) && !ExistsInArray(list, value))
							list.Add(value);
					}
					if (element.Nodes.Count > 0)
						GetAllAttributeValues(list, element.Nodes, attributeName, patternName);
				}
			}
		}
		#endregion

		#region GetAllAttributeRanges
		/// <summary>
		/// Collects the ranges of attributeName values that equal patternName or contain it as a
		/// space-separated word. With no elementName, or with a scope other than
		/// StyleScopes.HtmlElement, every match is added. Otherwise the element's own tag name must
		/// equal elementName, ignoring case.
		/// </summary>
		public static void GetAllAttributeRanges(FileSourceRangeCollection collection, NodeList nodes, string attributeName, 
												string patternName, SourceFile fileNode, string elementName, StyleScopes styleScope) {
			if (collection == null || nodes == null || patternName == null)
				return;
			for (int i = 0; i < nodes.Count; i++) {
				HtmlElement element = nodes[i] as HtmlElement;
				if (element != null) {
					HtmlAttribute attribute = element.Attributes[attributeName];
					SourceRange[] ranges = GetAttributeValueRanges(attribute, patternName);
					if (attribute != null && attribute.Value != null && ranges != null && ranges.Length > 0) { 
						if (CodeRush.StrUtil.IsNullOrEmpty(elementName))
							AddRanges(collection, fileNode, ranges);
						else {
							if(styleScope != StyleScopes.HtmlElement)
								AddRanges(collection, fileNode, ranges);
							else {
								string elName = element.Name;
								// Server control names are passed through
								// ASPControlToHtmlMapping.GetHtmlType before being compared with
								// the HTML element name.
								if(elName.IndexOf("asp:") != -1)
									elName = ASPControlToHtmlMapping.GetHtmlType(elName);
								if (string.Compare(elName, elementName, true) == 0)
									AddRanges(collection, fileNode, ranges);
							}
						}
					}
					if (element.Nodes.Count > 0)
						GetAllAttributeRanges(collection, element.Nodes, attributeName, patternName, fileNode, elementName, styleScope);
				} 
			}
		}
		#endregion
		
		#region GetAttributeRanges
		/// <summary>
		/// Splits a "name:value" text at colons into adjacent ranges. Every range except the last
		/// includes its trailing colon. Example: "color:red;" starting at offset 10 gives parts
		/// "color" and "red;", so the ranges are 10–16 and 16–20. Null or empty text gives an empty
		/// collection.
		/// </summary>
		public static SourceRangeCollection GetAttributeRanges(SourceRange attrRange, string attrValue) {
			SourceRangeCollection ranges = new SourceRangeCollection();
			if(attrValue == null || attrValue.Length == 0)
				return ranges;
			string[] parts;
			if(attrValue.EndsWith(";")) {
				parts = attrValue.Substring(0, attrValue.Length - 1).Split(new char[] { ':' });
				parts[parts.Length - 1] += ";";
			} 
			else
				parts = attrValue.Split(new char[] { ':' });
			if (parts == null || parts.Length == 0)
				return ranges;
			// Every range stays on attrRange's start line while the offsets advance by the length
			// of each part, so the value is taken to lie on a single line.
			SourcePoint start = attrRange.Start;
			SourcePoint end;
			for(int i = 0; i < parts.Length; i++) {
				if(i != parts.Length - 1)
					end = new SourcePoint(start.Line, start.Offset + parts[i].Length + 1);
				else end = new SourcePoint(start.Line, start.Offset + parts[i].Length);
				SourceRange range = new SourceRange(start, end);
				ranges.Add(range);
				start = end;
			}
			return ranges;
		}
		#endregion

		#region AddRanges
		/// <summary>
		/// Each range is wrapped with fileNode, so the collection records which file it belongs to.
		/// </summary>
		static void AddRanges(FileSourceRangeCollection collection, SourceFile fileNode, SourceRange[] ranges) {
			if(collection == null || fileNode == null || ranges == null)
				return;
			foreach(SourceRange range in ranges)
				collection.Add(new FileSourceRange(fileNode, range));
		}
		#endregion

		#region GetAttributeValueRanges
		/// <summary>
		/// A value that equals patternName (ignoring case) gives its whole ValueRange. Otherwise
		/// each line is split at spaces and each trimmed word that equals patternName gives its own
		/// range. Example: class="menu main" whose value starts at offset 20, with pattern "main":
		/// "menu" sits at 20, the offset moves to 25, and "main" gives 25–29. No match gives an
		/// empty array.
		/// </summary>
		static SourceRange[] GetAttributeValueRanges(HtmlAttribute attribute, string patternName) {
			if(attribute == null || attribute.Value == null)
				return new SourceRange[0];
			string value = attribute.Value;
			SourcePoint start = attribute.ValueRange.Start;
			if(string.Compare(value, patternName, true) == 0)
				return new SourceRange[] { attribute.ValueRange };
			if(value.ToLower().IndexOf(patternName.ToLower()) >= 0) {
				ArrayList ranges = new ArrayList();
				string[] lines = CodeRush.StrUtil.SplitLines(value);
				for(int count = lines.Length, i = 0; i < count; i++) {
					// The first line starts at the value's own offset and later lines at column 1.
					// The offset moves by the raw part length plus one for the space, so the empty
					// part between two spaces still advances it by one.
					int offset = i == 0 ? start.Offset : 1;
					foreach(string part in lines[i].Split(new char[] { ' ' })) {
						string word = part.Trim();
						if(string.Compare(word, patternName, true) == 0)
							ranges.Add(new SourceRange(start.Line + i, offset, start.Line + i, offset + word.Length));
						offset += part.Length + 1;
					}
				}
				if(ranges.Count > 0)
					return (SourceRange[])ranges.ToArray(typeof(SourceRange));
			}
			return new SourceRange[0];
		}
		#endregion
		
		#region FindFileByName
		/// <summary>
		/// Only the file name part is compared, ignoring case and directory. The first match in
		/// AllFiles order is returned.
		/// </summary>
		static SourceFile FindFileByName(ProjectElement project, string name) {
			if (project == null || string.IsNullOrEmpty(name))
				return null;
			NodeList list = project.AllFiles;
			for(int i = 0, count = list.Count; i < count; i++) {
				SourceFile file = list[i] as SourceFile;
				if(file != null && string.Compare(Path.GetFileName(file.Name), name, true) == 0)
					return file;
			}
			return null;
		}
		#endregion

		#region ServerControlAttributeWithValueExists
		/// <summary>
		/// Searches only through server control elements: children of ordinary HTML elements are
		/// not visited. The attribute value must equal patternName as a whole, ignoring case.
		/// </summary>
		public static bool ServerControlAttributeWithValueExists(NodeList nodes, string attributeName, string patternName) {
			if(nodes == null || CodeRush.StrUtil.IsNullOrEmpty(attributeName) || CodeRush.StrUtil.IsNullOrEmpty(patternName))
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				ServerControlElement element = nodes[i] as ServerControlElement;
				if (element != null) {
					HtmlAttribute attribute = element.Attributes[attributeName];
					if(attribute != null && attribute.Value != null && string.Compare(attribute.Value, patternName, true) == 0)
						return true;
					if(element.Nodes.Count > 0 && ServerControlAttributeWithValueExists(element.Nodes, attributeName, patternName))
						return true;
				}
			}
			return false;
		}
		#endregion

		#region HtmlElementAttributeWithValueExists
		/// <summary>
		/// Matches when the whole value, or any token split at spaces and tabs, equals patternName
		/// ignoring case. Example: class="a big" matches "big". Repeated separators produce empty
		/// tokens, which cannot match a non-empty pattern.
		/// </summary>
		public static bool HtmlElementAttributeWithValueExists(NodeList nodes, string elementType, string attributeName, string patternName) {
			if(nodes == null || CodeRush.StrUtil.IsNullOrEmpty(attributeName) || CodeRush.StrUtil.IsNullOrEmpty(patternName))
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				HtmlElement element = nodes[i] as HtmlElement;
				if (element != null) {
					HtmlAttribute attribute = element.Attributes[attributeName];
					if (attribute != null && attribute.Value != null)	{
						string value = attribute.Value;
						if (string.Compare(value, patternName, true) == 0)
							return true;
						string[] values = value.Split(new char[] {' ', '\t'});
						if (values != null && values.Length > 0) {
							foreach (string stringValue in values) {
								if (string.Compare(stringValue, patternName, true) == 0)
									return true;
							}
						}
					}
					if(element.Nodes.Count > 0 && HtmlElementAttributeWithValueExists(element.Nodes, elementType, attributeName, patternName))
						return true;
				}
			}
			return false;
		}
		#endregion

		#region GetRegisterDirectives
		/// <summary>
		/// Only the file's top-level children are checked. A null file gives null; a file without
		/// directives gives an empty list.
		/// </summary>
		public static ArrayList GetRegisterDirectives(SourceFile fileNode) {
			if(fileNode == null)
				return null;
			ArrayList directives = new ArrayList();
			for(int i = 0; i < fileNode.NodeCount; i ++) {
				RegisterDirective directive = fileNode.Nodes[i] as RegisterDirective;
				if(directive != null)
					directives.Add(directive);
			}
			return directives;
		}
		#endregion

		#region GetImportDirectives
		/// <summary>
		/// Returns namespace strings, not directive objects, skipping imports with an empty
		/// namespace.
		/// </summary>
		public static ArrayList GetImportDirectives(SourceFile fileNode) {
			if(fileNode == null)
				return null;
			ArrayList directives = new ArrayList();
			for(int i = 0; i < fileNode.NodeCount; i ++) {
				AspImportDirective directive = fileNode.Nodes[i] as AspImportDirective;
				if(directive != null && !CodeRush.StrUtil.IsNullOrEmpty(directive.Namespace))
					directives.Add(directive.Namespace);
			}
			return directives;
		}
		#endregion


		#region GetPageDirective
		/// <summary>
		/// The Page directive is located by SearchTag under the name "Page", so the walk follows
		/// that method's rules.
		/// </summary>
		public static PageDirective GetPageDirective(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.PageDirective, "Page") as PageDirective;
		}
		#endregion


		#region GetControlDirective
		public static ControlDirective GetControlDirective(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.ControlDirective, AspHelper.STR_Control) as ControlDirective;
		}
		#endregion

		#region HasPageDirective
		public static bool HasPageDirective(LanguageElement fileNode) {
			return GetPageDirective(fileNode) != null;
		}
		#endregion

		#region GetHtmlElement
		public static HtmlElement GetHtmlElement(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "html") as HtmlElement;
		}
		#endregion

		#region HasHtmlElement
		public static bool HasHtmlElement(LanguageElement fileNode) {
			return GetHtmlElement(fileNode) != null;
		}
		#endregion

		#region GetHtmlElement(optionally in master page)
		/// <summary>
		/// Without a master page that resolves on disk and in the project, the file's own html
		/// element is used. A node that is not a SourceFile resolves no master page, so it also
		/// falls back.
		/// </summary>
		public static HtmlElement GetHtmlElement(LanguageElement fileNode, bool searchInMasterPage) {
			if(fileNode == null)
				return null;
			if (!searchInMasterPage)
				return GetHtmlElement(fileNode);
			SourceFile masterPageNode = GetMasterPageFileNode(fileNode as SourceFile);
			if (masterPageNode != null)
				return GetHtmlElement(masterPageNode);
			return GetHtmlElement(fileNode);
		}
		#endregion

		#region HasHtmlElement(optionally in master page)
		public static bool HasHtmlElement(LanguageElement fileNode, bool searchInMasterPage) {
			return GetHtmlElement(fileNode, searchInMasterPage) != null;
		}
		#endregion

		#region GetHeadElement(optionally in master page)
		/// <summary>
		/// The fileNode null check is left to the overloads called here, which return null for it.
		/// </summary>
		public static HtmlElement GetHeadElement(SourceFile fileNode, bool searchInMasterPage) {
			if (!searchInMasterPage)
				return GetHeadElement(fileNode);
			SourceFile masterPageNode = GetMasterPageFileNode(fileNode);
			if (masterPageNode != null)
				return GetHeadElement(masterPageNode);
			return GetHeadElement(fileNode);
		}
		#endregion

		#region GetMasterPageFileNode
		/// <summary>
		/// Reads the page directive's MasterPageFile attribute. A missing or empty attribute gives
		/// null before any path work is done.
		/// </summary>
		static SourceFile GetMasterPageFileNode(SourceFile contentNode) {
			PageDirective directive = GetPageDirective(contentNode);
			if (directive == null)
				return null;
			HtmlAttribute Attribute = directive.Attributes[STR_MasterPageFile_Attribute_Name];
			if (Attribute == null || String.IsNullOrEmpty(Attribute.Value))
				return null;
			string masterPageFileName = Attribute.Value;
			return GetMasterPageFileNode(contentNode, masterPageFileName);
		}
		#endregion

		#region GetMasterPageFileNode(SourceFile contentNode, string masterPageFileName)
		/// <summary>
		/// The path is resolved against the project folder. For a web site, FilePath is used as
		/// that folder; otherwise the directory of the project file is used. Example: project file
		/// C:\Web\Web.csproj with "~/Site.master" gives C:\Web\Site.master. The file must exist on
		/// disk before the project is asked for it.
		/// </summary>
		private static SourceFile GetMasterPageFileNode(SourceFile contentNode, string masterPageFileName) {
			if (contentNode == null || string.IsNullOrEmpty(masterPageFileName))
				return null;
            ProjectElement project = contentNode.Project as ProjectElement;
			if (project == null)
				return null;
			string filePath = project.FilePath;
			if(!project.IsWebSite)
				filePath = Path.GetDirectoryName(project.FilePath);
			string fileName = masterPageFileName;
			// Only a leading "~/" is removed; other relative forms such as "../" are normalised by
			// GetFullPath.
			if(fileName.StartsWith(@"~/"))
				fileName = fileName.Remove(0, 2);
			fileName = Path.Combine(filePath, fileName);
			fileName = Path.GetFullPath(fileName);
			if(String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return null;
			return project.FindDiskFile(fileName);
		}
		#endregion
		
		#region GetHeadElement
		public static HtmlElement GetHeadElement(SourceFile fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "head") as HtmlElement;
		}
		#endregion

		#region GetActiveStyleDefinition
		/// <summary>
		/// Returns the element itself when it is a style definition. Otherwise it returns its
		/// nearest parent of type HtmlStyle.
		/// </summary>
		public static HtmlStyleDefinition GetActiveStyleDefinition(LanguageElement active) {
			if(active == null)
				return null;
			if(active is HtmlStyleDefinition)
				return active as HtmlStyleDefinition;
			return active.GetParent(LanguageElementType.HtmlStyle) as HtmlStyleDefinition;
		}
		#endregion

		#region GetCssSelectors(from HtmlStyleDefinition)
		/// <summary>
		/// Gathers selectors from every style sheet directly under the &lt;style&gt; element. A
		/// null style gives null, not an empty collection.
		/// </summary>
		public static CssSelectorCollection GetCssSelectors(HtmlStyleDefinition style) {
			if(style == null) 
				return null;
			CssSelectorCollection selectors = new CssSelectorCollection();
			for(int i = 0; i < style.NodeCount; i++) {
				CssStyleSheet styleSheet = style.Nodes[i] as CssStyleSheet;
				if(styleSheet != null)
					GetCssSelectorsFromStyleSheet(selectors, styleSheet);
			}
			return selectors;
		}
		#endregion
	
		#region GetCssSelectors(from SourceFile)
		/// <summary>
		/// Handles files whose style sheets sit at the top level of the file, as in a standalone
		/// style sheet.
		/// </summary>
		public static CssSelectorCollection GetCssSelectors(SourceFile fileNode) {
			if(fileNode == null) 
				return null;
			CssSelectorCollection selectors = new CssSelectorCollection();
			for(int i = 0; i < fileNode.NodeCount; i++) {
				CssStyleSheet styleSheet = fileNode.Nodes[i] as CssStyleSheet;
				if(styleSheet != null)
					GetCssSelectorsFromStyleSheet(selectors, styleSheet);
			}
			return selectors;
		}
		#endregion
	
		#region GetBodyElement
		public static HtmlElement GetBodyElement(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "body") as HtmlElement;
		}
		#endregion
	
		#region GetFormElement
		public static HtmlElement GetFormElement(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "form") as HtmlElement;
		}
		#endregion
	
		#region GetDivElement
		public static HtmlElement GetDivElement(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlElement, "div") as HtmlElement;
		}
		#endregion
	
		#region GetStyleDefinition
		/// <summary>
		/// The &lt;style&gt; element is found by SearchTag under the name "style", with the same
		/// rules as the html, head, body, form and div lookups above.
		/// </summary>
		public static HtmlStyleDefinition GetStyleDefinition(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchTag(fileNode.Nodes, LanguageElementType.HtmlStyle, "style") as HtmlStyleDefinition;
		}
		#endregion
		
		#region GetClassElement()
		/// <summary>
		/// Returns the first class in pre-order, whatever its name.
		/// </summary>
		public static DevExpress.CodeRush.StructuralParser.Class GetClassElement(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			return SearchFirstElement(fileNode.Nodes, LanguageElementType.Class, null) as DevExpress.CodeRush.StructuralParser.Class;
		}
		#endregion

		#region GetClassElement(string name)
		/// <summary>
		/// The name must equal the class's Name or its RootNamespaceLocation exactly.
		/// </summary>
		public static DevExpress.CodeRush.StructuralParser.Class GetClassElement(LanguageElement fileNode, string name) {
			if (fileNode == null)
				return null;
			// A project's disk file (the proxy its file manager holds) has no nodes: its parsed tree is searched.
			if (fileNode is SourceFile)
				fileNode = ((SourceFile)fileNode).ParsedTree;
			return SearchFirstElement(fileNode.Nodes, LanguageElementType.Class, name) as DevExpress.CodeRush.StructuralParser.Class;
		}
		#endregion

		#region GetNodesForExtraction
		public static LanguageElement[] GetNodesForExtraction(LanguageElement rootElement, TextViewSelection selection) {
			if(rootElement == null || !selection.Exists)
				return null;
			SourceRange range = selection.LogicalRange;
			// The tags that enclose the selection are no part of it: only those the selection touches below them count.
			List<LanguageElement> nodes = new List<LanguageElement>();
			foreach (LanguageElement node in SourceModelUtils.GetNodesAffectedByRange(rootElement, range))
				if (node.Range == range || !node.Range.Contains(range))
					nodes.Add(node);
			// Only top-level nodes are returned, so a node is not listed again beneath an ancestor
			// that is already taken.
			return SourceModelUtils.GetTopLevelNodes(nodes.ToArray());
		}
		#endregion

		#region GetNodesCode
		/// <summary>
		/// An existing selection in the active view decides the range; otherwise the range spanning
		/// the nodes is used.
		/// </summary>
		public static string GetNodesCode(TextDocument document, LanguageElementCollection nodes) {
			if(document == null || nodes == null)
				return string.Empty;
			SourceRange codeRange = nodes.GetRange();
			TextViewSelection selection = document.ActiveView.Selection;
			if(selection != null && selection.Exists)
				codeRange = selection.Range;
			// the indentation before the first node is taken too, so that the lines keep theirs among them
			if(document.GetText(new SourceRange(codeRange.Start.Line, 1, codeRange.Start.Line, codeRange.Start.Offset)).Trim().Length == 0)
				codeRange = new SourceRange(codeRange.Start.Line, 1, codeRange.End.Line, codeRange.End.Offset);
			return document.GetText(codeRange);
		}
		#endregion

		#region RangeContainsAllNodes
		/// <summary>
		/// Text nodes need not fall inside the range, so whitespace around the selection does not
		/// make the check fail. An empty range or an empty node list gives false.
		/// </summary>
		public static bool RangeContainsAllNodes(LanguageElementCollection nodes, SourceRange range) {
			if(nodes == null || nodes.Count == 0)
				return false;
			if(range.IsEmpty)
				return false;
			for(int i = 0, count = nodes.Count; i < count; i++) {
				LanguageElement element = nodes[i];
				if(!(element is HtmlText) && !range.Contains(element.Range))
					return false;
			}
			return true;
		}
		#endregion

		#region CantHtmlNode
		/// <summary>
		/// Attributes and CSS elements are never taken as extraction nodes on their own.
		/// </summary>
		static bool CantHtmlNode(LanguageElement element) {
			return element == null || element is HtmlAttribute || element is BaseCssElement;
		}
		#endregion

		#region GetExtractionNodes
		/// <summary>
		/// The default overload clones each node.
		/// </summary>
		public static LanguageElementCollection GetExtractionNodes(LanguageElement rootElement, TextViewSelection selection) {
			return GetExtractionNodes(rootElement, selection, true);
		}
		#endregion

		#region GetExtractionNodes(overload)
		/// <summary>
		/// With clone, each node added is the result of Clone(), not the node in the document's
		/// tree. Attributes and CSS nodes are dropped.
		/// </summary>
		public static LanguageElementCollection GetExtractionNodes(LanguageElement rootElement, TextViewSelection selection, bool clone) {
			if(rootElement == null || selection == null)
				return null;
			LanguageElement[] nodes = GetNodesForExtraction(rootElement, selection);
			if(nodes == null)
				return null;
			LanguageElementCollection list = new LanguageElementCollection();
			for(int i = 0; i < nodes.Length; i++) {
				if (CantHtmlNode(nodes[i]))
					continue;
				LanguageElement node = nodes[i];
				if(clone)
					node =  node.Clone() as LanguageElement;
				list.Add(node);
			}
			return list;
		}
		#endregion
	
		#region GetTagsByName
		/// <summary>
		/// Collects the elements accepted by an ElementNameFilter for name, enumerated from
		/// element. A null element or an empty name gives the shared Empty collection.
		/// </summary>
		public static LanguageElementCollection GetTagsByName(LanguageElement element, string name) {
			if(element == null || string.IsNullOrEmpty(name))
				return LanguageElementCollection.Empty;
			LanguageElementCollection list = new LanguageElementCollection();
			ElementNameFilter nameFilter = new ElementNameFilter(name, false);
			ElementEnumerable enumerable = new ElementEnumerable(element, nameFilter, true);
			foreach(LanguageElement e in enumerable)
				list.Add(e);
			return list;
		}
		#endregion
	
		#region GetLinkedStyleSheets
		/// <summary>
		/// Keeps &lt;link&gt; elements that have an href and a rel equal to "stylesheet", ignoring
		/// case. A rel with more than one word does not match.
		/// </summary>
		public static LanguageElementCollection GetLinkedStyleSheets(LanguageElement scope) {
			if(scope == null)
				return LanguageElementCollection.Empty;
            LanguageElementCollection links = AspHelper.GetTagsByName(scope, "link");
			if(links == null)
				return new LanguageElementCollection();
			LanguageElementCollection styleSheets = new LanguageElementCollection();
			for(int i = 0, count = links.Count; i < count; i++) {
				HtmlElement link = links[i] as HtmlElement;
				if(link != null) {
                    HtmlAttribute href = link.Attributes["href"];
                    HtmlAttribute rel = link.Attributes["rel"];
					if(href != null && rel != null && string.Compare(rel.Value, "stylesheet", true) == 0)
						styleSheets.Add(link);
				}
			}
			return styleSheets;
		}
		#endregion
	
		#region GetScriptManager
		public static ServerControlElement GetScriptManager(LanguageElement fileNode) {
			if(fileNode == null)
				return null;
			// The script manager is looked for as an AspAnchor element named "asp:ScriptManager",
			// ignoring case.
			return SearchTag(fileNode.Nodes, LanguageElementType.AspAnchor, STR_ScriptManager) as ServerControlElement;
		}
		#endregion

		#region HasScriptManager
		public static bool HasScriptManager(LanguageElement fileNode) {
			return GetScriptManager(fileNode) != null;
		}
		#endregion
		
		#region GetUniqueElementName
		/// <summary>
		/// Candidates pattern1 to pattern999 are tried against all names starting with the pattern.
		/// Example: pattern "Style" with "Style1" present gives "Style2". If every candidate is
		/// taken, "Style999" is returned.
		/// </summary>
		public static string GetUniqueElementName(LanguageElement fileNode, string patternName) {
			if(fileNode == null || string.IsNullOrEmpty(patternName))
				return string.Empty;
			ArrayList styleOccuranceArrayList = new ArrayList();
			FillArrayWithOccurences(styleOccuranceArrayList, fileNode.Nodes, patternName);
			string name = string.Empty;
			for(int i = 1; i < 1000; i++) {
				name = patternName + i.ToString();
				if(!ExistsInArray(styleOccuranceArrayList, name))
					return name;
			}
			return name;
		}
		#endregion

		#region GetUniqueClassOrIDName
		/// <summary>
		/// fileNode is cast to SourceFile, so any other element type throws here. Taken names
		/// include whole id and class values and the selector names from the file's &lt;style&gt;
		/// block.
		/// </summary>
		public static string GetUniqueClassOrIDName(LanguageElement fileNode, string patternName) {
			if(fileNode == null || string.IsNullOrEmpty(patternName))
				return string.Empty;
			ArrayList occuranceArrayList = new ArrayList();
			FillArrayWithClassOrIDOccurences(occuranceArrayList, fileNode.Nodes, patternName);
			FillArrayWithCssOccurences(occuranceArrayList, (SourceFile)fileNode, patternName);
			string name = string.Empty;
			for(int i = 1; i < 1000; i++) {
				name = patternName + i.ToString();
				if(!ExistsInArray(occuranceArrayList, name))
					return name;
			}
			return name;
		}
		#endregion

		#region IsPartialSelectionValid
		/// <summary>
		/// Decides using the active view's selection. The check passes when at least one style
		/// property lies wholly inside the selection and no other property starts or ends strictly
		/// inside it. Example: in "color:red; width:5px", selecting "color:red; wid" cuts through
		/// width, so the result is false.
		/// </summary>
		public static bool IsPartialSelectionValid(HtmlAttribute attribute) {
			if(attribute == null)
				return false;
			CssPropertyDeclarationCollection styles = attribute.StyleProperties;
			if(styles == null || styles.Count == 0)
				return false;
			TextViewSelection selection = CodeRush.TextViews.Active.Selection;
			ArrayList selectedProperties = new ArrayList();
			for(int i = 0; i < styles.Count; i++) {
				CssPropertyDeclaration style = styles[i];
				if(style == null)
					continue;
				if(selection.Contains(style.Range))
					selectedProperties.Add(style);
				else {
					if(InnerRangeContainsPoint(selection.Range, style.Range.Start))
						return false;
					if(InnerRangeContainsPoint(selection.Range, style.Range.End))
						return false;
				}
			}
			return selectedProperties.Count > 0;
		}
		#endregion

		#region InnerRangeContainsPoint
		/// <summary>
		/// The comparison is strict, so a point on either boundary does not count as inside.
		/// </summary>
		static bool InnerRangeContainsPoint(SourceRange range, SourcePoint point) {
			return point > range.Start && point < range.End;
		}
		#endregion

		#region IsAspLanguage
		/// <summary>
		/// Exact, case-sensitive comparison with the parser language ids listed.
		/// </summary>
		public static bool IsAspLanguage(string language) {
			return language == "HTML" || language == "HTMLX" ||
				language == "HTML/XML" || language == "XML"
				|| language == "XAML";
		}
		#endregion

		#region GetIDAttribute
		public static HtmlAttribute GetIDAttribute(HtmlElement element) {
			if(element == null)
				return null;
			return element.Attributes["id"];
		}
		#endregion
		
		#region HasIDAttribute
		public static bool HasIDAttribute(HtmlElement element) {
			if(element == null)
				return false;
			return GetIDAttribute(element) != null;
		}
		#endregion

		#region GetStyleName
		public static string GetStyleName(TextDocument doc, string parentName) {
			if(doc == null || CodeRush.StrUtil.IsNullOrEmpty(parentName))
				return String.Empty;
			// Example: "asp:Button" gives "ButtonStyle", and GetUniqueClassOrIDName always appends
			// a number to it, giving "ButtonStyle1" when that name is free.
			string name = parentName.Substring(parentName.LastIndexOf(":") + 1) + "Style";
			return GetUniqueClassOrIDName(doc.FileNode, name);
		}
		#endregion

		#region StyleNameDefinitionExists
		/// <summary>
		/// Only style blocks that are direct children of &lt;head&gt; are checked, and only class
		/// selectors, compared ignoring case.
		/// </summary>
		public static bool StyleNameDefinitionExists(SourceFile fileNode, string styleName) {
			if (fileNode == null || styleName == string.Empty)
				return false;
			HtmlElement headElement = GetHeadElement(fileNode);
			if(headElement == null)
				return false;
			for (int i = 0; i < headElement.NodeCount; i++) {
				HtmlStyleDefinition styleDefinition = headElement.Nodes[i] as HtmlStyleDefinition;
				if(styleDefinition != null) {
					CssSelectorCollection selectors = GetCssSelectors(styleDefinition);
					if(selectors != null) {
						foreach(CssSelector selector in (NodeList)selectors) {
							if(selector.SelectorType == CssSelectorType.Class && string.Compare(selector.Name, styleName, true) == 0)        
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region IsSelectionOfHtmlElementSiblings
		/// <summary>
		/// True when the first and the last selected nodes are sibling HTML elements, the node
		/// after the last one does not start at or after the selection's end, and the selection
		/// does not run past the parent element's inner range.
		/// </summary>
		public static bool IsSelectionOfHtmlElementSiblings(LanguageElement firstSelectedNode, 
			LanguageElement lastSelectedNode, TextViewSelection selection, LanguageElement[] selectedNodes) {
			if(firstSelectedNode == null || lastSelectedNode == null || selection == null ||
				selectedNodes == null || selectedNodes.Length == 0)
				return false;
			// Climbs from the last node to its parent while the node does not end before the
			// parent does and the parent is itself among the selected nodes. A selection that ends
			// exactly where a selected parent ends is therefore judged at the parent's level.
			while(lastSelectedNode != null &&
				(!lastSelectedNode.Range.EndsBefore(lastSelectedNode.Parent.Range) && NodeIsContainedBy(lastSelectedNode.Parent, selectedNodes)))
				lastSelectedNode = lastSelectedNode.Parent;
			bool firstSelectedNodeIsHTMLElement = firstSelectedNode is HtmlElement;
			bool lastSelectedNodeIsHTMLElement = lastSelectedNode is HtmlElement;
			bool firstAndLastSelectedNodeSiblings = firstSelectedNode.IsSibling(lastSelectedNode);
			// Holds only when a next node exists and starts at or after the selection's logical
			// end.
			bool lastSelectdNodeIsLast = lastSelectedNode.NextNode != null && lastSelectedNode.NextNode.Range.Start >= selection.LogicalRange.End;
			bool lastNodeParentIsHTMLElementAndNotCompletelySelect =
				lastSelectedNode.Parent != null && lastSelectedNode.Parent is HtmlElement &&
				selection.LogicalRange.End > ((HtmlElement)lastSelectedNode.Parent).InnerRange.End;
			return firstSelectedNodeIsHTMLElement && lastSelectedNodeIsHTMLElement && firstAndLastSelectedNodeSiblings &&
			   !lastSelectdNodeIsLast && !lastNodeParentIsHTMLElementAndNotCompletelySelect;
		}
		#endregion

		#region NodeIsContainedBy
		/// <summary>
		/// Membership is tested by reference, not by comparing ranges or names.
		/// </summary>
		public static bool NodeIsContainedBy(LanguageElement element, LanguageElement[] elementArray) {
			if (element == null || elementArray == null || elementArray.Length == 0)
				return false;
			foreach (LanguageElement e in elementArray)
				if (e == element)
					return true;
			return false;
		}
		#endregion

		#region FindByID
		/// <summary>
		/// Pre-order search for an id equal to the given one, ignoring case. Children are passed as
		/// HtmlElement, so the subtree under any child of another type becomes a null argument and
		/// is not searched.
		/// </summary>
		public static HtmlElement FindByID(LanguageElement element, string id) {
			if (element == null || CodeRush.StrUtil.IsNullOrEmpty(id))
				return null;
			if (element is HtmlElement) {
				HtmlAttribute IDAttribute = GetIDAttribute(element as HtmlElement);
				if (IDAttribute != null && string.Compare(IDAttribute.Value, id, true) == 0)
					return element as HtmlElement;
			}
			foreach (LanguageElement child in element.Nodes) {
				HtmlElement found = FindByID(child as HtmlElement, id);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion

		#region FindElementByAttributeValue
		/// <summary>
		/// Unlike FindByID, the search descends through children of every type, while only HTML
		/// elements are tested. Attribute values are compared ignoring case.
		/// </summary>
		public static HtmlElement FindElementByAttributeValue(LanguageElement element, string attributeName, string value) {
			if (element == null || attributeName == null || value == null)
				return null;
			if (element is HtmlElement) {
				HtmlElement htmlElement = element as HtmlElement;
				if (htmlElement != null) {
					HtmlAttribute attribute = htmlElement.Attributes[attributeName];
					if (attribute != null && string.Compare(attribute.Value, value, true) == 0)
						return htmlElement;
				}
			}
			foreach (LanguageElement child in element.Nodes) {
				HtmlElement found = FindElementByAttributeValue(child, attributeName, value);
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion
	
		#region GetElementIdRange
		/// <summary>
		/// Returns the value range of the first element in pre-order whose id matches. It gives
		/// SourceRange.Empty when nothing matches.
		/// </summary>
		public static SourceRange GetElementIdRange(SourceFile fileNode, string id) {
			if (fileNode == null)
				return SourceRange.Empty;
			HtmlElement htmlElem = FindElementByAttributeValue(fileNode, "id", id);
			if (htmlElem == null)
				return SourceRange.Empty;
			HtmlAttribute idAttribute = htmlElem.Attributes["id"];
			if (idAttribute == null)
				return SourceRange.Empty;
			return idAttribute.ValueRange;
		}
		#endregion

		#region GetElementContentPlaceHolderIdRange
		/// <summary>
		/// Same as GetElementIdRange, but the match is made on the ContentPlaceHolderID attribute.
		/// </summary>
		public static SourceRange GetElementContentPlaceHolderIdRange(SourceFile fileNode, string id) {
			if(fileNode == null)
				return SourceRange.Empty;
			HtmlElement htmlElem = FindElementByAttributeValue(fileNode, AspHelper.STR_ContentPlaceHolderID, id);
			if(htmlElem == null)
				return SourceRange.Empty;
			HtmlAttribute idAttribute = htmlElem.Attributes[AspHelper.STR_ContentPlaceHolderID];
			if(idAttribute == null)
				return SourceRange.Empty;
			return idAttribute.ValueRange;
		}
		#endregion

		#region FindContentPlaceHolderRecursive
		/// <summary>
		/// For each node, checks the node itself and then what FindChildByElementType finds under
		/// it. The first holder found in list order wins.
		/// </summary>
		public static ContentPlaceHolder FindContentPlaceHolderRecursive(LanguageElementCollection nodes) {
			if(nodes == null)
				return null;
			for(int c = nodes.Count, i = 0; i < c; i++) {
				LanguageElement node = nodes[i];
				ContentPlaceHolder holder = node as ContentPlaceHolder;
				if(holder != null)
					return holder;
				holder = node.FindChildByElementType(LanguageElementType.ContentPlaceHolder) as ContentPlaceHolder;
				if(holder != null)
					return holder;
			}
			return null;
		}
		#endregion

		#region ContainsContentPlaceHolder
		public static bool ContainsContentPlaceHolder(LanguageElementCollection nodes) {
			return FindContentPlaceHolderRecursive(nodes) != null;
		}
		#endregion

		#region GetContentPlaceHolder
		/// <summary>
		/// Walks upward from the element itself through its HTML parents and stops at the first
		/// asp:ContentPlaceHolder or asp:Content tag. It gives null when the walk runs out of HTML
		/// parents.
		/// </summary>
		public static HtmlElement GetContentPlaceHolder(HtmlElement element) {
			if (element == null)
				return null;
			if (string.Compare(element.Name, "asp:ContentPlaceHolder", true) == 0)
				return element;
			if (string.Compare(element.Name, AspHelper.STR_AspContent, true) == 0)
				return element;
			if (element.Parent != null && element.Parent is HtmlElement)
				return GetContentPlaceHolder(element.Parent as HtmlElement);
			return null;
		}
		#endregion
		
		#region IsInContentPlaceHolder
		/// <summary>
		/// The walk starts at the element itself, so a holder passed in becomes its own result.
		/// IsParentedBy then decides whether the element lies under that holder.
		/// </summary>
		public static bool IsInContentPlaceHolder(HtmlElement element) {
			if(element == null)
				return false;
			HtmlElement holder = GetContentPlaceHolder(element);
			return element.IsParentedBy((LanguageElement)holder);
		}
		#endregion
		
		#region IsInUserControl
		public static bool IsInUserControl(LanguageElement element) {
			if(element == null || element.FileNode == null)
				return false;
			// A user control is detected only by the .ascx file extension, ignoring case.
			return string.Compare(Path.GetExtension(element.FileNode.FilePath), ".ascx", true) == 0;
		}
		#endregion

        #region IsMasterPageFile
        public bool IsMasterPageFile(SourceFile sourceFile) {
            if (sourceFile == null)
                return false;
            // A file is treated as a master page when the parse tree contains a MasterPage
            // element.
            return sourceFile.FindChildByElementType(LanguageElementType.MasterPage) != null;
        }
        #endregion

        #region CreateContentElement
        /// <summary>
        /// Builds a detached asp:Content server control that targets the given placeholder and
        /// carries runat="server".
        /// </summary>
        public static ServerControlElement CreateContentElement(string contentPlaceHolderId) {
			if(string.IsNullOrEmpty(contentPlaceHolderId))
				return null;
			ServerControlElement content = new ServerControlElement();
			content.Name = AspHelper.STR_AspContentControlName;
			content.AddAttribute(STR_ContentPlaceHolderID, contentPlaceHolderId);
			content.AddAttribute("runat", "server");
			return content;
		}
		#endregion
		
		#region GetAspPageLanguageID
		/// <summary>
		/// Maps a .NET language to its page language id; languages other than C# and VB give an
		/// empty string.
		/// </summary>
		public static string GetAspPageLanguageID(DotNetLanguageType type) {
			switch(type) {
				case DotNetLanguageType.CS:
					return AspHelper.STR_CSharp;
				case DotNetLanguageType.VB:
					return AspHelper.STR_Basic;
				default:
					return string.Empty;
			}
		}
		#endregion

		#region GetLanguageString
		/// <summary>
		/// Inverse of GetAspPageLanguageID: "CSharp" gives "C#", "Basic" gives "VB", and any other
		/// id gives an empty string.
		/// </summary>
		public static string GetLanguageString(string pageLngID) {
			string language = string.Empty;
			switch(pageLngID) {
				case STR_CSharp:
					language = STR_CS;
					break;
				case STR_Basic:
					language = STR_VB;
					break;
			}
			return language;
		}
		#endregion

		#region GetSelectorValues
		/// <summary>
		/// Builds one "name:value" string per property of the rule that owns the selector, joining
		/// the terms with single spaces. Example: margin: 0 auto gives "margin:0 auto". A selector
		/// not directly under a style rule gives null.
		/// </summary>
		public static ArrayList GetSelectorValues(CssSelector selector) {
			if (selector == null)
				return null;
			CssStyleRule styleRule = selector.Parent as CssStyleRule;
			if (styleRule == null)
				return null;
			ArrayList valuesList = new ArrayList();
			foreach (CssPropertyDeclaration propertyDeclaration in (NodeList)styleRule.Properties) {
				string values = string.Empty;
				CssTermCollection termCollection = propertyDeclaration.Values;
				for (int i = 0; i < termCollection.Count; i++) {
					CssTerm term = termCollection[i];
					if (term != null)
						values += term.Name + " ";
				}
				valuesList.Add(propertyDeclaration.Name + ":" + values.Trim());
			}
			return valuesList;
		}
		#endregion

		#region AreEqualArrayLists
		/// <summary>
		/// Equal when both lists have the same count and every item of the first list appears in
		/// the second, ignoring case. Duplicates are not counted: ["a","a"] and ["a","b"] compare
		/// as equal.
		/// </summary>
		public static bool AreEqualArrayLists(ArrayList existingProperties, ArrayList newProperties) {
			if (existingProperties == null || newProperties == null || existingProperties.Count != newProperties.Count)
				return false;
			for (int i = 0; i < existingProperties.Count; i++) {
				if (!ValueExistsInArray(newProperties, existingProperties[i].ToString()))
					return false;
			}
			return true;
		}
		#endregion

		#region CreateNewLIDList
		public static ILinkedIdentifierList CreateNewLIDList(TextDocument doc) {
			if (doc == null)
				return null;
			// Opens a new list in the linked identifier storage of the document.
			return CodeRush.LinkedIdentifiers.GetStorage(doc).NewList();
		}
		#endregion

		#region GetStyleDefinitionRange
		public static SourceRange GetStyleDefinitionRange(StyleScopes styleScope, SourceFile fileNode, string styleName, char selectorType, string elementType) {
			if(fileNode == null || CodeRush.StrUtil.IsNullOrEmpty(styleName))
				return SourceRange.Empty;
			CssSelectorType type = CssSelectorType.Element;
			// A '#' selects CssSelectorType.Class; any other character selects Element.
			if(selectorType == '#')
				type = CssSelectorType.Class;
			// Searches the selectors of the file's <style> block and compares the leaf selector of
			// each one. The returned range starts one character after the selector's start,
			// dropping its first character.
			CssSelectorCollection cssSelectors = GetCssSelectors(GetStyleDefinition(fileNode));
			if (cssSelectors != null) {
				foreach (CssSelector oldSelector in (NodeList)cssSelectors) {
					CssSelector selector = GetLeafSelector(oldSelector);
					if (string.Compare(selector.Name, styleName, true) == 0 && selector.SelectorType == type) {
						SourceRange sourceRange = selector.Range;
						return new SourceRange(new SourcePoint(sourceRange.Start.Line, sourceRange.Start.Offset + 1), selector.Range.End);
					}
				}
			}
			return SourceRange.Empty;
		}
		#endregion


		#region GetLeafSelector
		/// <summary>
		/// Follows the ChildSelector chain while each child is a child or descendant combinator. It
		/// stops at the first child of any other kind and returns the last selector reached.
		/// </summary>
		public static CssSelector GetLeafSelector(CssSelector selector) {
			if(selector == null)
				return null;
			CssSelector leafSelector = selector;
			while(leafSelector.ChildSelector != null) {
				CssSelector childSelector = leafSelector.ChildSelector;
				if(childSelector == null || childSelector.ElementType != LanguageElementType.CssChildCombinator &&
					childSelector.ElementType != LanguageElementType.CssDescendantCombinator)
					break;
				leafSelector = leafSelector.ChildSelector;
			}
			return leafSelector;
		}
		#endregion

		#region AddFileToProject
		public static void AddFileToProject(Project project, string filePath) {
			AddFileToProject(project, filePath, true);
		}
		/// <summary>
		/// The file is added through the solution by project name. An undo unit for the addition is
		/// pushed when addToUndoStack is set.
		/// </summary>
		public static void AddFileToProject(Project project, string filePath, bool addToUndoStack) {
			if(project == null || string.IsNullOrEmpty(filePath))
				return;
			CodeRush.Solution.AddFileToProject(project.Name, filePath);
			if(addToUndoStack) {
				AddedProjectFileUndoUnit undo = new AddedProjectFileUndoUnit(project.Name, filePath);
				CodeRush.UndoStack.Add(undo);
			}
		}
		#endregion

		#region CreateFile
		public static void CreateFile(string path, string code) {
			CreateFile(path, code, true);
		}
		public static void CreateFile(string path, string code, bool addToUndoStack) {
			CreateFile(path, code, addToUndoStack, Encoding.Default);
		}
		/// <summary>
		/// Overwrites any existing file, since append is false. The default overloads write with
		/// Encoding.Default. Empty code writes nothing and records no undo. Any write failure is
		/// rethrown to the caller.
		/// </summary>
		public static void CreateFile(string path, string code, bool addToUndoStack, Encoding encoding) {
			if(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(code))
				return;
			try {
				using(StreamWriter file = new StreamWriter(path, false, encoding))
					file.Write(code);
				if(addToUndoStack) {
					CreatedFileUndoUnit undo = new CreatedFileUndoUnit(path, code);
					CodeRush.UndoStack.Add(undo);
				}
			}
			catch(Exception ex) {
				throw ex;
			}
		}
		#endregion

		#region AddDirectoryToProject
		public static void AddDirectoryToProject(Project project, string dirPath) {
			AddDirectoryToProject(project, dirPath, true);
		}
		/// <summary>
		/// Does nothing when the project already has the directory, so no undo unit is recorded for
		/// it.
		/// </summary>
		public static void AddDirectoryToProject(Project project, string dirPath, bool addToUndoStack) {
			if(project == null || string.IsNullOrEmpty(dirPath) || CodeRush.Solution.ProjectDirectoryIsExist(project.Name, dirPath))
				return;
			CodeRush.Solution.AddDirectoryToProject(project.Name, dirPath);
			if(addToUndoStack) {
				AddedProjectDirUndoUnit undo = new AddedProjectDirUndoUnit(project.Name, dirPath);
				CodeRush.UndoStack.Add(undo);
			}
		}
		#endregion

		#region CreateDirectory
		public static void CreateDirectory(string dirPath) {
			CreateDirectory(dirPath, true);
		}
		/// <summary>
		/// An existing directory is left alone and adds no undo unit.
		/// </summary>
		public static void CreateDirectory(string dirPath, bool addToUndoStack) {
			if(string.IsNullOrEmpty(dirPath) || Directory.Exists(dirPath))
				return;
			Directory.CreateDirectory(dirPath);
			if(addToUndoStack) {
				CreatedDirectoryUndo undo = new CreatedDirectoryUndo(dirPath);
				CodeRush.UndoStack.Add(undo);
			}
		}
		#endregion
		
		#region GenerateAspElement
		public static string GenerateAspElement(LanguageElement element) {
			if(element == null)
				return string.Empty;
			// Generates markup text for a single element through an HTML element builder.
			ElementBuilder builder = ElementBuilderFactory.CreateElementBuilder(ParserLanguageID.Html);
			builder.AddNode(null, element);
			return builder.GenerateCode();
		}
		#endregion

		#region GetAllTagIdInScope
		public static string[] GetAllTagIdInScope(LanguageElement scope) {
			if(scope == null)
				return null;
			ArrayList ids = new ArrayList();
			// Gathers the value of every attribute named "id" (ignoring case) anywhere under
			// scope, duplicates included.
			ElementEnumerable enumerable = new ElementEnumerable(scope, typeof(HtmlAttribute), true);
			foreach(HtmlAttribute attribute in enumerable) {
				if(string.Compare(attribute.Name, "id", true) == 0)
					ids.Add(attribute.Value);
			}
			return (string[])ids.ToArray(typeof(string));
		}
		#endregion

		#region IsNameUnique
		/// <summary>
		/// Unlike the other lookups here, this comparison is case-sensitive. A null or empty list
		/// makes any name unique.
		/// </summary>
		public static bool IsNameUnique(string[] names, string name) {
			if(names == null || names.Length == 0)
				return true;
			int nameCount = names.Length;
			bool ignoreCase = false;
			for(int i = 0; i < nameCount; i++) {
				if(string.Compare(names[i], name, ignoreCase) == 0)
					return false;
			}
			return true;
		}
		#endregion
		
		#region GetUniqueTagId
		/// <summary>
		/// The name itself is tried first, then name1, name2 and so on. Example: with ids "btn" and
		/// "btn1" taken, "btn2" is returned. The loop has no upper bound.
		/// </summary>
		public static string GetUniqueTagId(LanguageElement scope, string name) {
			if(scope == null || string.IsNullOrEmpty(name))
				return string.Empty;
			string[] ids = GetAllTagIdInScope(scope);
			int suffix = 0;
			string uniqueName = name;
			while(!IsNameUnique(ids, uniqueName)) {
				suffix++;
				uniqueName = name + suffix;
			}
			return uniqueName;
		}
		#endregion

		#region GetClassName
		/// <summary>
		/// Returns the file name unchanged; BuildCodeBehindCode passes the code file name without
		/// its last extension.
		/// </summary>
		public static string GetClassName(string fileName) {
			return fileName;
		}
		#endregion
		
		#region BuildCodeBehindCode
		public static string BuildCodeBehindCode(string languageID, string codeFileName) {
			return BuildCodeBehindCode(languageID, codeFileName, STR_SystemWebUIPage);
		}
		public static string BuildCodeBehindCode(string languageID, string codeFileName, string baseType) {
			return BuildCodeBehindCode(languageID, null, codeFileName, baseType);
		}
		/// <summary>
		/// Builds a code-behind class named after the code file, deriving from baseType, with an
		/// empty protected void Page_Load(sender, e), which the page wires by name, and optional extra members. Only the last extension
		/// is removed from the file name, so "Default.aspx.cs" gives a class named "Default.aspx".
		/// Any missing input, or a failed builder step, gives an empty string rather than partial
		/// code.
		/// </summary>
		public static string BuildCodeBehindCode(string languageID, string innerCode, string codeFileName, string baseType) {
			if(string.IsNullOrEmpty(languageID) || string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(baseType))
				return string.Empty;
			string className = Path.GetFileNameWithoutExtension(codeFileName);
			if(string.IsNullOrEmpty(className))
				return string.Empty;
			ElementBuilder builder = CodeRush.Language.GetElementBuilder(languageID);
			if(builder == null)
				return string.Empty;
			// The namespace references stand in one list, so that the blank line that ends them follows the last only.
			LanguageElement usings = builder.AddNode(null, new ElementList());
			builder.AddNamespaceReference(usings, "System");
			builder.AddNamespaceReference(usings, "System.Data");
			builder.AddNamespaceReference(usings, "System.Configuration");
			builder.AddNamespaceReference(usings, "System.Web");
			builder.AddNamespaceReference(usings, "System.Web.Security");
			builder.AddNamespaceReference(usings, "System.Web.UI");
			builder.AddNamespaceReference(usings, "System.Web.UI.WebControls");
			builder.AddNamespaceReference(usings, "System.Web.UI.WebControls.WebParts");
			builder.AddNamespaceReference(usings, "System.Web.UI.HtmlControls");
			DevExpress.CodeRush.StructuralParser.Class newClass = builder.AddClass(null, GetClassName(className));
			if(newClass == null)
				return string.Empty;
			newClass.Visibility = MemberVisibility.Public;
			// The class is made partial only from Visual Studio 2005 on.
			if(CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.vs2005))
				newClass.IsPartial = true;
			newClass.PrimaryAncestorType = new TypeReferenceExpression(baseType);
			DevExpress.CodeRush.StructuralParser.Method method = builder.AddMethod(newClass, string.Empty, STR_Page_Load);
			if(method == null)
				return string.Empty;
			method.Visibility = MemberVisibility.Protected;
			// The sender parameter takes the language's full name for object, so each language
			// gets its own spelling.
			string senderType = CodeRush.Language.GetFullTypeName(PrimitiveType.Object);
			builder.AddInParam(method, senderType, "sender");
			string eventArgs = STR_EventArgs;
			builder.AddInParam(method, eventArgs, "e");
			// Extra members are added as a raw snippet inside the class, after Page_Load.
			if(innerCode != null)
				builder.AddSnippetCodeElement(newClass, innerCode);
			return builder.GenerateCode(languageID);
		}
		#endregion
		
		#region GetCodeBehindFileName
		public static string GetCodeBehindFileName(string codeFileName, string pageLngID) {
			return GetCodeBehindFileName(codeFileName, pageLngID, ".aspx");
		}
		/// <summary>
		/// Appends the first entry of the language's colon-separated extension list to the content
		/// file name. Example: if that list begins with ".cs", "Default" gives "Default.aspx.cs".
		/// </summary>
		public static string GetCodeBehindFileName(string codeFileName, string pageLngID, string ext) {
			if(string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(pageLngID) || string.IsNullOrEmpty(ext))
				return string.Empty;
			string fileName = GetContentFileName(codeFileName, pageLngID, ext);
			string definedExt = CodeRush.Language.GetSupportedFileExtensions(pageLngID).Split(new char[] { ':' })[0];
			return string.Format("{0}{1}", fileName, definedExt);
		}
		#endregion

		#region GetContentFileName
		public static string GetContentFileName(string codeFileName, string pageLngID) {
			return GetContentFileName(codeFileName, pageLngID, ".aspx");
		}
		/// <summary>
		/// Adds ext only when the name has no extension: "Default" gives "Default.aspx", while
		/// "Default.ascx" stays as it is.
		/// </summary>
		public static string GetContentFileName(string codeFileName, string pageLngID, string ext) {
			if(string.IsNullOrEmpty(codeFileName) || string.IsNullOrEmpty(pageLngID) || string.IsNullOrEmpty(ext))
				return string.Empty;
			string fileName = codeFileName;
			string definedExt = Path.GetExtension(fileName);
			if(definedExt == null || definedExt.Length == 0) {
				definedExt = ext;
				fileName = Path.ChangeExtension(codeFileName, definedExt);
			}
			return fileName;
		}
		#endregion

		#region GetRegisterDirectiveInsertionPoint
		/// <summary>
		/// Starts at the file's beginning, moves to the line after the Page directive, then to the
		/// line after the last top-level Register directive if that directive ends at or after the
		/// current point.
		/// </summary>
		public static SourcePoint GetRegisterDirectiveInsertionPoint(SourceFile fileNode) {
			if(fileNode == null || fileNode.Range.IsEmpty)
				return SourcePoint.Empty;
			SourcePoint insertionPoint = fileNode.Range.Start;
			PageDirective pageDirective = GetPageDirective(fileNode);
			if(pageDirective != null)
				insertionPoint = new SourcePoint(pageDirective.EndLine + 1, 1);
			ArrayList registerDirectives = GetRegisterDirectives(fileNode);
			if(registerDirectives != null && registerDirectives.Count > 0) {
				int lastIndex = registerDirectives.Count;
				RegisterDirective lastRegisterDirective = registerDirectives[lastIndex - 1] as RegisterDirective;
				if(lastRegisterDirective != null && lastRegisterDirective.Range.End >= insertionPoint)
					insertionPoint = new SourcePoint(lastRegisterDirective.EndLine + 1, 1);
			}
			return insertionPoint;
		}
		#endregion

		#region GenerateUniqueBaseFileName
		/// <summary>
		/// Numbering starts at 0, so "Page" with ".aspx" tries "Page0.aspx" first. Only file names
		/// are compared, ignoring folder and case. If all 100 tries are taken, the last one tried
		/// is returned.
		/// </summary>
		public static string GenerateUniqueBaseFileName(ProjectElement project, string fileName, string ext) {
			if(project == null || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(ext))
				return string.Empty;
			string baseName = string.Format("{0}{1}", fileName, ext);
			const int numTries = 100;
			for(int i = 0; i < numTries; i++) {
				baseName = string.Format("{0}{1}{2}", fileName, i, ext);
				if(FindFileByName(project, baseName) == null)
					return baseName;
			}
			return baseName;
		}
		#endregion

		#region IsContentPage
		public static bool IsContentPage(SourceFile source) {
			if(source == null)
				return false;
			// A content page is a file whose Page directive carries a MasterPageFile attribute;
			// the attribute's value is not checked.
			PageDirective pageDirective = source.FindChildByElementType(LanguageElementType.PageDirective, false) as PageDirective;
			if(pageDirective == null)
				return false;
			return pageDirective.HasAttributes && pageDirective.Attributes[STR_MasterPageFile_Attribute_Name] != null;
		}
		#endregion

		#region IsAspContentControl
		/// <summary>
		/// Only server control elements named asp:Content (compared ordinally, ignoring case)
		/// count.
		/// </summary>
		public static bool IsAspContentControl(LanguageElement element) {
			ServerControlElement server = element as ServerControlElement;
			if (server == null)
				return false;
			return string.Compare(server.Name, AspHelper.STR_AspContentControlName, StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion

		#region CanExtractAspNodes
		/// <summary>
		/// Every node in the list must pass; an empty list passes.
		/// </summary>
		public static bool CanExtractAspNodes(NodeList nodes) {
			if (nodes == null)
				return false;
			for (int c = nodes.Count, i = 0; i < c; i++) {
				if (!CanExtractAspNode(nodes[i] as LanguageElement))
					return false;
			}
			return true;
		}
		#endregion

		#region CanExtractAspNode
		/// <summary>
		/// A node blocks extraction if it, or anything below it, is a placeholder, Page or Register
		/// directive, attribute or asp:Content control.
		/// </summary>
		public static bool CanExtractAspNode(LanguageElement node) {
			if (node == null)
				return false;
			if (node is ContentPlaceHolder)
				return false;
			if (node is PageDirective)
				return false;
			if (node is RegisterDirective)
				return false;
			if (node is HtmlAttribute)
				return false;
			if (AspHelper.IsAspContentControl(node))
				return false;
			if (node.NodeCount == 0)
				return true;
			return AspHelper.CanExtractAspNodes(node.Nodes);
		}
		#endregion

		/// <summary>
		/// Always false up to Visual Studio 2010. Because &amp;&amp; binds tighter than ||, ASPX
		/// and HTML files qualify on any later version, while XAML files qualify only after Visual
		/// Studio 2012.
		/// </summary>
		public static bool AutomaticTagsRenamingIsActive(LanguageElement active) {
			if(active == null)
				return false;
			if(CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.vs2010))
				return false;
			SourceFile sourceFile = active as SourceFile;
			if(sourceFile == null)
				sourceFile = active.FileNode;
			return SourceModelUtils.IsAspxFile(sourceFile) || SourceModelUtils.IsHtmlFile(sourceFile)
				|| SourceModelUtils.IsXamlFile(sourceFile) && CodeRush.VSSettings.VersionGreaterThan(VisualStudioVersion.vs2012);
		}
	}
}
