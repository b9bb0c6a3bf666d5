/*
 * Renders a code element as syntax-highlighted HTML in an embedded web browser and turns clicks on
 * links in that page into Navigating events. ShowCode generates source text for the element,
 * reparses it, and lets a token formatter mark up tokens and navigation references. It then wraps
 * the markup in a page, writes it to a temporary file and points the browser there. Types,
 * namespaces and properties are formatted in two passes: their children are swapped for a
 * placeholder comment, the outer shell is formatted, and the children are formatted separately and
 * substituted back. Formatter values build up in one static list that ShowCode clears both before
 * and after building each page.
 */
namespace CR_DecompilerUI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;

	[ToolboxItem(true)]
	partial class CodeBrowser : UserControl {
		/// <summary>
		/// Static, so every CodeBrowser instance shares it; each per-element formatting pass
		/// appends to it, and ShowCode hands the result to the page-level formatter.
		/// </summary>
		static List<string> _ValuesDictionary = new List<string>();
		ParserLanguageID _LanguageID;
		/// <summary>
		/// The temp page now on screen, deleted when a new page replaces it or when the control is
		/// disposed.
		/// </summary>
		string _LastHtmlFile;

		public event EventHandler Navigated;
		public event CodeBrowserNavigatingEventHandler Navigating;

		public CodeBrowser() {
			InitializeComponent();
			Disposed += delegate { DeleteLastHtmlFile(); };
			// Shows an empty page so the browser holds a document from the start.
			ShowCode(null, null);
		}
		void DeleteLastHtmlFile() {
			if (_LastHtmlFile != null)
				File.Delete(_LastHtmlFile);
			_LastHtmlFile = null;
		}
		/// <summary>
		/// Yields the elements under element whose FullName passes filter; items that are not
		/// LanguageElement never reach the filter.
		/// </summary>
		static IEnumerable<IElement> GetNavigationReferences(LanguageElement element, Predicate<string> filter) {
			return SourceModelUtils.GetElementEnumerator(element, new PredicateElementFilter(delegate(IElement el) {
				LanguageElement cur = el as LanguageElement;
				if (cur == null)
					return false;
				return filter(cur.FullName);
			}));
		}
		/// <summary>
		/// Matches on the short Name rather than FullName, and only for methods, properties and
		/// fields; a null filter gives an empty list.
		/// </summary>
		List<LanguageElement> GetNavigationDeclarations(LanguageElement element, Predicate<string> filter) {
			List<LanguageElement> result = new List<LanguageElement>();
			if (filter == null) return result;
			foreach (IElement currentElement in SourceModelUtils.GetElementEnumerator(element, new ElementTypeFilter(typeof(IMethodElement), typeof(IPropertyElement), typeof(IFieldElement)))) {
				LanguageElement currentLanguageElement = currentElement as LanguageElement;
				if (currentLanguageElement != null) {
					string name = currentLanguageElement.Name;
					if (filter(name))
						result.Add(currentLanguageElement);
				}
			}
			return result;
		}

		public void Clear() {
			ShowCode(null, null);
		}

		/// <summary>
		/// Indents every line of each node by one unit: the IDE's indentation size for this
		/// language when settings exist, otherwise two spaces. For example, node text "a\r\nb" with
		/// a four-space unit becomes "    a\r\n    b\r\n".
		/// </summary>
		static string GetFormattedCode(NodeList nodes, ParserLanguageID languageID, LanguageElement parent, Predicate<string> navigateFilter, CodeGen codeGen, ParserBase parser) {
			if (nodes == null) return String.Empty;
			StringBuilder result = new StringBuilder();
			string tab = "  ";
			if (CodeRush.VSSettings != null) {
				ITabSettings tabSetting = CodeRush.VSSettings.GetTabSettings(languageID);
				if (tabSetting != null)
					tab = new String(' ', tabSetting.IndentationSize);
			}
			foreach (LanguageElement node in nodes) {
				string nodeCode = GetFormattedCode(node, languageID, parent, navigateFilter, codeGen, parser);
				result.Append(tab);
				result.Append(nodeCode.Replace("\r\n", "\r\n" + tab));
				// Ensures the next node starts on its own line.
				if (!nodeCode.EndsWith("\r\n"))
					result.Append("\r\n");
			}
			return result.ToString();
		}
		static string GetFormattedCode(LanguageElement languageElement, ParserLanguageID languageID, Predicate<string> navigateFilter, CodeGen codeGen, ParserBase parser) {
			return GetFormattedCode(languageElement, languageID, null, navigateFilter, codeGen, parser);
		}
		/// <summary>
		/// C# only: copies the constructor flag and name from the source method onto the reparsed
		/// method, which is parsedElement itself or its last child. If the source has an
		/// initializer, the reparsed call and its reference lose their names, a MyClassExpression
		/// qualifier becomes a this reference, and the qualifier is detached from its parent.
		/// </summary>
		static void CorrectParsedConstructorLocationIfNeed(ParserLanguageID languageID, LanguageElement languageElement, LanguageElement parsedElement) {
			if (languageID != ParserLanguageID.CSharp)
				return;
			Method method = languageElement as Method;
			if (method == null)
				return;
			Method parsedMethod = parsedElement as Method;
			if (parsedMethod == null)
				parsedMethod = parsedElement.LastChild as Method;
			if (parsedMethod == null)
				return;
			parsedMethod.IsConstructor = method.IsConstructor;
			parsedMethod.Name = method.Name;
			if (!method.HasInitializer)
				return;
			MethodCall parsedInitializer = parsedMethod.FirstChild as MethodCall;
			if (parsedInitializer == null)
				return;
			parsedInitializer.Name = string.Empty;
			MethodReferenceExpression parsedInitializerReference = parsedInitializer.FirstChild as MethodReferenceExpression;
			if (parsedInitializerReference == null)
				return;
			parsedInitializerReference.Name = string.Empty;
			if (parsedInitializerReference.Qualifier is MyClassExpression) {
				ThisReferenceExpression thisExpression = new ThisReferenceExpression();
				parsedInitializerReference.ReplaceDetailNode(parsedInitializerReference.Qualifier, thisExpression);
				parsedInitializerReference.Qualifier = thisExpression;
			}
			if (parsedInitializerReference.Qualifier != null) {
				parsedInitializerReference.Qualifier.SetParent(null);
			}
		}
		/// <summary>
		/// A name that is not a simple identifier is replaced on languageElement by a same-length
		/// run of 'x' before code generation. It is put back on the caller's element after parsing,
		/// and on the parsed child that carries it. The placeholder must be used consistently,
		/// because the formatted text is searched for it at the end.
		/// </summary>
		static string GetFormattedCode(LanguageElement languageElement, ParserLanguageID languageID, LanguageElement parent, Predicate<string> navigateFilter, CodeGen codeGen, ParserBase parser) {
			string tempName = languageElement.Name;
			bool isSnippet = languageElement is SnippetCodeElement || IsValidIdentifier(tempName);
			string safeName = isSnippet ? tempName : GetSafeElementName(tempName);
			if (!isSnippet) {
				languageElement.Name = safeName;
			}
			string code = codeGen.GenerateCode(languageElement);
			SourceStringReader reader = new SourceStringReader(code);
			LanguageElement parsedElement = parser.ParseString(code);
			// The parsed copy sits under parent, which is the outer element during the second pass
			// and null otherwise.
			parsedElement.SetParent(parent);
			CorrectParsedConstructorLocationIfNeed(languageID, languageElement, parsedElement);
			if (!isSnippet) {
				LanguageElement temp = parsedElement.FindChildByName(safeName);
				if (temp != null)
					temp.Name = tempName;
				languageElement.Name = tempName;
			}
			IEnumerable<IElement> navigationReferences = GetNavigationReferences(parsedElement, navigateFilter);
			TokenFormatter formatter = new TokenFormatter(languageID, parsedElement, navigationReferences);
			code = formatter.Format(code);
			if (!isSnippet) {
				// The placeholder name is replaced with the original name, HTML-escaped. For
				// example, "op<T>" becomes "xxxxx" during parsing and then "op&lt;T&gt;" in the
				// page.
				code = code.Replace(safeName, TokenFormatter.ReplaceSpecificHtmlSymbols(tempName));
			}
			// This element's formatter values are added to the shared list that ShowCode later
			// passes to the page formatter.
			_ValuesDictionary.AddRange(formatter.ValuesDictionary);
			return code;
		}
		/// <summary>
		/// Allows only letters, digits, '_' and '.'; "op&lt;T&gt;" fails on '&lt;', and an empty
		/// name passes.
		/// </summary>
		static bool IsValidIdentifier(string name) {
			foreach(char ch in name) {
				if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '.') {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Keeps the length, so "op&lt;T&gt;" becomes "xxxxx".
		/// </summary>
		static string GetSafeElementName(string name) {
			StringBuilder builder = new StringBuilder();
			builder.Append('x', name.Length);
			return builder.ToString();
		}
		/// <summary>
		/// Produces the code generator's own comment text for a fixed marker, trimmed, so the
		/// formatted shell can later be searched for it as a plain string.
		/// </summary>
		static string GetPlaceHolder(CodeGen codeGen) {
			Comment comment = new Comment { Name = "__PlaceHolder__" };
			return codeGen.GenerateCode(comment).Trim(new[] { ' ', '\r', '\n' });
		}
		/// <summary>
		/// A null element or filter returns an empty string, as does a language with no code
		/// generator. Methods, and elements that are neither containers nor properties, take a
		/// single pass.
		/// </summary>
		public static string GetFormattedCode(LanguageElement languageElement, ParserLanguageID languageID, Predicate<string> navigateFilter) {
			if (languageElement == null || navigateFilter == null) {
				return string.Empty;
			}
			CodeGen codeGen = CodeGenFactory.CreateCodeGen(languageID);
			if (codeGen == null) return String.Empty;
			ParserBase parser = ParserFactory.CreateParser(languageID);
			if (languageElement.ElementType == LanguageElementType.Method ||
				(!LiteModelUtils.IsTypeDeclarationOrNamespace(languageElement) && languageElement.ElementType != LanguageElementType.Property)) {
				return GetFormattedCode(languageElement, languageID, navigateFilter, codeGen, parser);
			}
			LanguageElementCollection collection = new LanguageElementCollection();
			collection.AddRange(languageElement.Nodes);
			string placeHolder = GetPlaceHolder(codeGen);
			// The children leave languageElement and a placeholder snippet takes their place, so
			// the shell is generated without its body.
			languageElement.RemoveNodes(collection);
			languageElement.AddNode(new SnippetCodeElement(placeHolder));
			string result = GetFormattedCode(languageElement, languageID, navigateFilter, codeGen, parser);
			// Children are formatted with languageElement as their parent and indented one level.
			string replaceString = GetFormattedCode(collection, languageID, languageElement, navigateFilter, codeGen, parser);
			// With an empty shell the children stand alone; otherwise the trimmed children text
			// replaces the placeholder.
			result =
				string.IsNullOrEmpty(result)
					? replaceString
					: result.Replace(placeHolder, replaceString.Trim(new[] { ' ', '\r', '\n' }));
			return result;
		}
		string ConvertPathToUNC(string path) {
			int volumeHeader = path.IndexOf(Path.VolumeSeparatorChar);
			if (volumeHeader < 0) return path;
			char volume = path[0];
			path = path.Substring(volumeHeader + 1);
			return string.Format(@"\\127.0.0.1\{0}${1}", volume, path);
		}
		public void ShowCode(LanguageElement languageElement, Predicate<string> navigateFilter) {
			StringBuilder builder = new StringBuilder();
			try {
				_ValuesDictionary.Clear();
				string code = string.Empty;
				// A null element or a Location element takes the snippet branch, where only a
				// SnippetCodeElement contributes code and anything else yields an empty page.
				if (languageElement != null && languageElement.ElementType != LanguageElementType.Location) {
					code = GetFormattedCode(languageElement, _LanguageID, navigateFilter);
				}
				else {
					SnippetCodeElement snippet = languageElement as SnippetCodeElement;
					code = snippet != null ? snippet.Code : string.Empty;
				}
				// This formatter only builds the page scaffolding, using the values gathered while
				// formatting.
				TokenFormatter formatter = new TokenFormatter(_LanguageID);
				formatter.ValuesDictionary = _ValuesDictionary;
				builder.AppendLine("<html>");
				builder.AppendLine("<head>");
				builder.AppendLine("<meta http-equiv='Content-Type' content='text/html; charset=utf-8' />");
				builder.AppendLine(formatter.BuildHeadDefinition());
				builder.AppendLine("</head>");
				builder.AppendLine("<body>");
				builder.AppendLine(formatter.BuildLogDiv());
				builder.AppendLine(formatter.BuildPopupDiv());
				builder.AppendLine("<div id='code' style = 'width:100%; height:100%'>");
				builder.AppendLine("<pre>");
				builder.Append(code);
				builder.AppendLine("</pre>");
				builder.AppendLine("</div>");
				builder.AppendLine(formatter.BuildInitializationScript());
				builder.AppendLine("</body>");
				builder.AppendLine("</html>");
			}
			finally {
				// Clearing in finally keeps values from leaking into the next page even when
				// formatting throws.
				_ValuesDictionary.Clear();
			}
			// The reserved temp file is deleted and only its name is reused with an .html
			// extension, which is a separate path.
			string fileName = Path.GetTempFileName();
			File.Delete(fileName);
			fileName = Path.ChangeExtension(fileName, ".html");
			DeleteLastHtmlFile();
			_LastHtmlFile = fileName;
			using(FileStream fs = File.Create(fileName))
			using (StreamWriter writer = new StreamWriter(fs)) {
				writer.Write(builder.ToString());
				writer.Flush();
				writer.Close();
				fs.Close();
			}
			string declarationFile = ConvertPathToUNC(fileName);
			// The loopback-share path is used only if it resolves to an existing file.
			if (File.Exists(declarationFile))
				fileName = declarationFile;
			browser.Navigate(fileName);
		}
		/// <summary>
		/// The last URL segment is the link target. An empty segment, or one ending in ".html" such
		/// as the page itself, navigates normally. Any other segment has a fixed set of percent
		/// escapes decoded, so "List%3CT%3E" becomes "List&lt;T&gt;", and the browser navigation is
		/// cancelled before Navigating is raised with that text.
		/// </summary>
		private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
			if (e.Url.Segments.Length == 0)
				return;
			string value = e.Url.Segments[e.Url.Segments.Length - 1];
			if (string.IsNullOrEmpty(value) || value.EndsWith(".html"))
				return;
			value = value.Replace("%20", " ");
			value = value.Replace("%3C", "<");
			value = value.Replace("%3E", ">");
			value = value.Replace("%7B", "{");
			value = value.Replace("%7D", "}");
			value = value.Replace("%5B", "[");
			value = value.Replace("%5D", "]");
			value = value.Replace("%60", "`");
			e.Cancel = true;
			CodeBrowserNavigatingEventArgs args = new CodeBrowserNavigatingEventArgs(value);
			Navigating(this, args);
		}
		public ParserLanguageID LanguageID {
			get { return _LanguageID; }
			set { _LanguageID = value; }
		}

		/// <summary>
		/// Both scroll positions read 0 while no document body is loaded.
		/// </summary>
		public int ScrollPositionX {
			get {
				if (browser.Document == null || browser.Document.Body == null)
					return 0;
				return browser.Document.Body.ScrollLeft;
			}
		}
		public int ScrollPositionY {
			get {
				if (browser.Document == null || browser.Document.Body == null)
					return 0;
				return browser.Document.Body.ScrollTop;
			}
		}
		/// <summary>
		/// Does nothing until a document body exists.
		/// </summary>
		public void ScrollTo(int x, int y) {
			if (browser.Document == null || browser.Document.Body == null)
				return;
			browser.Document.Body.ScrollLeft = x;
			browser.Document.Body.ScrollTop = y;
		}
		/// <summary>
		/// Forwards the event with the browser, not this control, as sender.
		/// </summary>
		private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			if (Navigated != null)
				Navigated(sender, e);
		}
	}
}
