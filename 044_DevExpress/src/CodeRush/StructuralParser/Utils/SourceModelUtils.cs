using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Static helpers over the source model (LanguageElement trees, their lite IElement views and the
	/// files and projects that hold them): what kind of file an element lives in, names, namespaces,
	/// type references, enumerations and selections of nodes.
	/// </summary>
	public static partial class SourceModelUtils
	{
		const string STR_XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
		const string STR_Xmlns = "xmlns";
		const char CHAR_XamlQualifierSeparator = ':';

		#region File kinds
		static bool HasExtension(string fileName, string extension)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			try
			{
				return string.Equals(Path.GetExtension(fileName), extension, StringComparison.OrdinalIgnoreCase);
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
		/// <summary>
		/// Where the braces of a statement written without them would go: from the start of its
		/// first child to the end of its last (if (a) x(); gives the range of x();). Empty for a
		/// statement without children.
		/// </summary>
		public static SourceRange GetBlockDelimitersRange(ParentingStatement statement)
		{
			if (statement == null || statement.NodeCount == 0)
				return SourceRange.Empty;
			LanguageElement first = statement.Nodes[0] as LanguageElement;
			LanguageElement last = statement.Nodes[statement.NodeCount - 1] as LanguageElement;
			if (first == null || last == null || first.Range.IsEmpty || last.Range.IsEmpty)
				return SourceRange.Empty;
			return new SourceRange(first.Range.Start, last.Range.End);
		}
		/// <summary>A designer view file (.viewxml), which the IDE shows through a shadow text file.</summary>
		/// <summary>The macro use whose name lies at <paramref name="point"/> in the file; null when there is none.</summary>
		public static MacroInfo GetMacroInfo(SourceFile file, SourcePoint point)
		{
			if (file == null || point.IsEmpty || file.MacroRanges == null)
				return null;
			foreach (MacroInfo info in file.MacroRanges.Values)
				if (info.MacroNameRange.Contains(point))
					return info;
			return null;
		}
		/// <summary>The macro use whose expansion holds <paramref name="range"/> in the file; null when there is none.</summary>
		public static MacroInfo GetMacroInfo(SourceFile file, SourceRange range)
		{
			if (file == null || range.IsEmpty || file.MacroRanges == null)
				return null;
			foreach (MacroInfo info in file.MacroRanges.Values)
				if (info.MacroFullRange.Contains(range))
					return info;
			return null;
		}
		public static bool IsDXViewFile(string fileName)
		{
			return HasExtension(fileName, ".viewxml");
		}
		/// <summary>The shadow text file (.viewshadowxml) that stands open for a .viewxml file.</summary>
		public static bool IsDXViewShadowFile(string fileName)
		{
			return HasExtension(fileName, ".viewshadowxml");
		}
		static string GetFilePath(IElement element)
		{
			if (element == null)
				return null;
			ISourceFile file = element as ISourceFile ?? element.FirstFile;
			return file == null ? null : file.FilePath;
		}
		static string GetExtension(IElement element)
		{
			string path = GetFilePath(element);
			if (string.IsNullOrEmpty(path))
				return string.Empty;
			try
			{
				return Path.GetExtension(path).ToLowerInvariant();
			}
			catch (ArgumentException)
			{
				return string.Empty;
			}
		}
		static bool HasExtension(IElement element, params string[] extensions)
		{
			string ext = GetExtension(element);
			if (ext.Length == 0)
				return false;
			foreach (string candidate in extensions)
				if (ext == candidate)
					return true;
			return false;
		}
		static readonly string[] AspxExtensions = { ".aspx", ".ascx", ".asmx", ".asax", ".ashx", ".master", ".svc" };

		public static bool IsXamlFile(IElement file) { return HasExtension(file, ".xaml"); }
		public static bool IsJavaScriptFile(IElement file) { return HasExtension(file, ".js"); }
		public static bool IsAspxFile(this IElement file) { return HasExtension(file, AspxExtensions); }
		public static bool IsRazorFile(IElement file) { return HasExtension(file, ".cshtml", ".vbhtml"); }
		public static bool IsCssFile(IElement file) { return HasExtension(file, ".css"); }
		public static bool IsHtmlFile(IElement file) { return HasExtension(file, ".htm", ".html"); }
		/// <summary>True when both elements stand for the same declaration (generic instances count as their template).</summary>
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			return LiteModelUtils.DeclarationsMatch(resolver, first, second);
		}
		public static bool IsXsdFile(IElement file) { return HasExtension(file, ".xsd"); }
		public static bool IsWsdlFile(IElement file) { return HasExtension(file, ".wsdl"); }
		public static bool IsResXFile(IElement file) { return HasExtension(file, ".resx"); }
		/// <summary>A file generated by a designer: Form1.Designer.cs, Page.aspx.designer.vb.</summary>
		public static bool IsDesignerFile(IElement file)
		{
			string path = GetFilePath(file);
			if (string.IsNullOrEmpty(path))
				return false;
			string name = Path.GetFileNameWithoutExtension(path);
			return name.EndsWith(".designer", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>The code file behind a page: Default.aspx.cs is the code behind Default.aspx.</summary>
		public static bool IsAspxCodeBehind(IElement file)
		{
			string path = GetFilePath(file);
			if (string.IsNullOrEmpty(path))
				return false;
			string pagePath = Path.GetFileNameWithoutExtension(path);
			string pageExt = Path.GetExtension(pagePath).ToLowerInvariant();
			return Array.IndexOf(AspxExtensions, pageExt) >= 0;
		}
		/// <summary>The language of a Razor page's code: Basic for .vbhtml, else CSharp.</summary>
		public static string GetRazorLanguage(IElement file)
		{
			return HasExtension(file, ".vbhtml") ? "Basic" : "CSharp";
		}
		#endregion

		#region ASP.NET pages
		static AspDirective GetPageDirective(LanguageElement file)
		{
			if (file == null)
				return null;
			foreach (LanguageElement element in new ElementEnumerable(file, typeof(AspDirective), true))
			{
				AspDirective directive = element as AspDirective;
				if (directive == null)
					continue;
				string name = directive.Name;
				if (string.Equals(name, "Page", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(name, "Control", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(name, "Master", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(name, "WebService", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(name, "Application", StringComparison.OrdinalIgnoreCase)
					|| directive is MasterDirective)
					return directive;
			}
			return null;
		}
		static string GetDirectiveValue(AspDirective directive, string name)
		{
			if (directive == null)
				return null;
			foreach (HtmlAttribute attribute in directive.Attributes)
				if (string.Equals(attribute.Name, name, StringComparison.OrdinalIgnoreCase))
					return attribute.Value;
			return null;
		}
		/// <summary>True when the element is an ASP code embedding (&lt;% %&gt;) or lies inside one.</summary>
		public static bool IsInsideAspCodeEmbedding(IElement element)
		{
			for (IElement current = element; current != null; current = current.Parent)
				if (current is IAspCodeEmbedding)
					return true;
			return false;
		}
		/// <summary>True for a page whose directive names no code file (CodeFile or CodeBehind): its code is in the page itself.</summary>
		public static bool AspxHasNoCodeFile(SourceFile file)
		{
			AspDirective directive = GetPageDirective(file);
			if (directive == null)
				return true;
			return string.IsNullOrEmpty(GetDirectiveValue(directive, "CodeFile"))
				&& string.IsNullOrEmpty(GetDirectiveValue(directive, "CodeBehind"))
				&& string.IsNullOrEmpty(GetDirectiveValue(directive, "Src"));
		}
		public static string GetAspxPageClassName(SourceFile file)
		{
			return GetAspxPageClassName(file, false);
		}
		/// <summary>
		/// The class the page compiles to: the one its directive inherits from, or, where none is named
		/// (or useGeneratedName is set), the class ASP.NET generates: ASP. and the file name with dots as
		/// underscores (ASP.default_aspx).
		/// </summary>
		public static string GetAspxPageClassName(SourceFile file, bool useGeneratedName)
		{
			if (file == null)
				return null;
			if (!useGeneratedName)
			{
				string inherits = GetDirectiveValue(GetPageDirective(file), "Inherits");
				if (!string.IsNullOrEmpty(inherits))
					return inherits;
			}
			string path = file.FilePath;
			if (string.IsNullOrEmpty(path))
				return null;
			return "ASP." + Path.GetFileName(path).Replace('.', '_').ToLowerInvariant();
		}
		/// <summary>True for an attribute whose value is script code (an on... event handler or a javascript: link).</summary>
		public static bool ContainsJScript(HtmlAttribute attribute)
		{
			if (attribute == null)
				return false;
			string name = attribute.Name ?? string.Empty;
			if (name.StartsWith("on", StringComparison.OrdinalIgnoreCase) && name.Length > 2)
				return true;
			string value = attribute.Value ?? string.Empty;
			return value.TrimStart().StartsWith("javascript:", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>True when element lies in the attribute's script code (its value).</summary>
		public static bool ContainsInScriptCode(HtmlAttribute attribute, LanguageElement element)
		{
			if (attribute == null || element == null)
				return false;
			if (element.IsParentedBy(attribute))
				return true;
			SourceRange valueRange = attribute.ValueRange;
			return !valueRange.IsEmpty && valueRange.Contains(element.Range);
		}
		/// <summary>True for runat="server".</summary>
		public static bool IsRunAtServerAttribute(HtmlAttribute attribute)
		{
			return attribute != null
				&& string.Equals(attribute.Name, "runat", StringComparison.OrdinalIgnoreCase)
				&& string.Equals((attribute.Value ?? string.Empty).Trim(), "server", StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region XAML names
		/// <summary>name with its prefix: x:Class; a name alone where there is no prefix.</summary>
		public static string GetXamlQualifiedName(string name, string qualifier)
		{
			if (string.IsNullOrEmpty(qualifier))
				return name;
			return qualifier + CHAR_XamlQualifierSeparator + name;
		}
		/// <summary>The prefix of a qualified name (x in x:Name), or an empty string.</summary>
		public static string GetXamlQualifierFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return string.Empty;
			int idx = name.IndexOf(CHAR_XamlQualifierSeparator);
			return idx < 0 ? string.Empty : name.Substring(0, idx);
		}
		public static string GetXamlQualifierFromName(IElement element)
		{
			return element == null ? string.Empty : GetXamlQualifierFromName(element.Name);
		}
		/// <summary>A qualified name without its prefix (Name in x:Name).</summary>
		public static string GetXamlNameWithoutQualifier(string name)
		{
			if (string.IsNullOrEmpty(name))
				return name;
			int idx = name.IndexOf(CHAR_XamlQualifierSeparator);
			return idx < 0 ? name : name.Substring(idx + 1);
		}
		/// <summary>True for xmlns and xmlns:prefix; qualifier gets the prefix (empty for the default namespace).</summary>
		public static bool IsXamlXmlnsName(string name, out string qualifier)
		{
			qualifier = null;
			if (string.IsNullOrEmpty(name))
				return false;
			if (name == STR_Xmlns)
			{
				qualifier = string.Empty;
				return true;
			}
			if (!name.StartsWith(STR_Xmlns + CHAR_XamlQualifierSeparator, StringComparison.Ordinal))
				return false;
			qualifier = name.Substring(STR_Xmlns.Length + 1);
			return true;
		}
		/// <summary>
		/// The prefix that the file maps to the XAML language namespace (x in xmlns:x="...");
		/// empty where it is the default namespace, null where the file maps none.
		/// </summary>
		public static string GetXamlNamesQualifier(SourceFile file)
		{
			if (file == null)
				return null;
			foreach (LanguageElement element in new ElementEnumerable(file, typeof(HtmlAttribute), true))
			{
				HtmlAttribute attribute = element as HtmlAttribute;
				string qualifier;
				if (attribute == null || !IsXamlXmlnsName(attribute.Name, out qualifier))
					continue;
				if (attribute.Value == STR_XamlNamespace)
					return qualifier;
			}
			return null;
		}
		/// <summary>
		/// The name of the x:Class attribute as the file writes it: Class with the prefix that the file
		/// maps to the XAML language namespace; null where the file maps none.
		/// </summary>
		public static string GetXamlClassQualifiedName(SourceFile file)
		{
			string qualifier = GetXamlNamesQualifier(file);
			return qualifier == null ? null : GetXamlQualifiedName("Class", qualifier);
		}
		#endregion

		#region Names
		/// <summary>An identifier without its escape: @class becomes class, [Error] becomes Error.</summary>
		public static string CleanUpName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return name;
			if (name[0] == '@')
				return name.Substring(1);
			if (name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']')
				return name.Substring(1, name.Length - 2);
			return name;
		}
		public static string[] CleanUpNames(string[] names)
		{
			if (names == null)
				return new string[0];
			string[] result = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
				result[i] = CleanUpName(names[i]);
			return result;
		}
		/// <summary>A full name written with C++ access operators (:: and ->) in the dotted form.</summary>
		public static string ReplaceAccessOperators(string fullName)
		{
			if (string.IsNullOrEmpty(fullName))
				return fullName;
			if (fullName.IndexOf("::", StringComparison.Ordinal) >= 0)
				fullName = fullName.Replace("::", ".");
			if (fullName.IndexOf("->", StringComparison.Ordinal) >= 0)
				fullName = fullName.Replace("->", ".");
			return fullName;
		}
		public static string RemoveSignaturePart(string name)
		{
			return LiteModelUtils.RemoveSignaturePart(name);
		}
		/// <summary>name within namespaceName; name alone where there is no namespace.</summary>
		public static string GetFullName(string namespaceName, string name)
		{
			if (string.IsNullOrEmpty(namespaceName))
				return name;
			if (string.IsNullOrEmpty(name))
				return namespaceName;
			return namespaceName + "." + name;
		}
		/// <summary>The root namespace of a project (VB projects put every type in it); empty where it has none.</summary>
		public static string GetRootNamespaceName(IElement project)
		{
			ProjectElement projectElement = project as ProjectElement;
			if (projectElement == null || !projectElement.HasRootNamespace)
				return string.Empty;
			return projectElement.RootNamespace ?? string.Empty;
		}
		#endregion

		#region Language options
		public static bool IsStrictOptionOff(IElement element)
		{
			return element != null && ParserServices.HasLanguageService && ParserServices.LanguageService.IsOptionStrictOff(element);
		}
		public static bool IsInferOptionOff(IElement element)
		{
			return element != null && ParserServices.HasLanguageService && ParserServices.LanguageService.IsOptionInferOff(element);
		}
		public static bool IsExplicitOptionOff(IElement element)
		{
			return element != null && ParserServices.HasLanguageService && ParserServices.LanguageService.IsOptionExplicitOff(element);
		}
		/// <summary>Whether two names are the same name, with or without case as the language compares them.</summary>
		public static bool NamesMatch(string name1, string name2, bool caseSensitive)
		{
			return string.Compare(name1, name2, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}
		#endregion

		#region Enumeration and parents
		/// <summary>Every element below scope (not scope itself), depth first, that filter accepts (all where filter is null).</summary>
		public static IEnumerable<IElement> GetElementEnumerator(this IElement scope, IElementFilter filter)
		{
			if (scope == null)
				yield break;
			// A project's disk file (the proxy its file manager holds) has no nodes of its own: its parsed tree is walked.
			SourceFile file = scope as SourceFile;
			if (file != null && file.NodeCount == 0)
				scope = file.ParsedTree;
			foreach (IElement element in scope.AllChildren)
			{
				if (element == null)
					continue;
				if (filter == null || filter.Apply(element))
					yield return element;
				foreach (IElement child in GetElementEnumerator(element, filter))
					yield return child;
			}
		}
		/// <summary>Like GetElementEnumerator, but through every child, the details (parameters, attributes) included.</summary>
		public static IEnumerable<IElement> GetAllChildrenEnumerator(IElement scope, IElementFilter filter)
		{
			if (scope == null)
				yield break;
			LanguageElement element = scope as LanguageElement;
			if (element == null)
			{
				foreach (IElement child in GetElementEnumerator(scope, filter))
					yield return child;
				yield break;
			}
			foreach (NodeList list in new NodeList[] { element.DetailNodes, element.Nodes })
				for (int i = 0; i < list.Count; i++)
				{
					LanguageElement child = list[i] as LanguageElement;
					if (child == null)
						continue;
					if (filter == null || filter.Apply(child))
						yield return child;
					foreach (IElement grandChild in GetAllChildrenEnumerator(child, filter))
						yield return grandChild;
				}
		}
		/// <summary>
		/// The element a declaration is visible in: its parent (the block, member, lambda, catch or
		/// loop that declares it); where that parent is itself a variable declaration (one that
		/// groups several variables), the parent of that.
		/// </summary>
		public static IElement GetParent(IElement declaration)
		{
			if (declaration == null)
				return null;
			IElement parent = declaration.Parent;
			while (parent is IBaseVariable && parent.Parent != null)
				parent = parent.Parent;
			return parent;
		}
		/// <summary>The element's parents from the root down, and the element itself last.</summary>
		public static List<IElement> GetParents(IElement element)
		{
			List<IElement> result = new List<IElement>();
			for (IElement current = element; current != null; current = current.Parent)
				result.Insert(0, current);
			return result;
		}
		static bool RangesContain(IElement element, SourcePoint point)
		{
			ITextRangeCollection ranges = element.Ranges;
			if (ranges != null && ranges.Count > 0)
			{
				for (int i = 0; i < ranges.Count; i++)
					if (((SourceRange)ranges[i]).Contains(point))
						return true;
				return false;
			}
			return ((SourceRange)element.FirstRange).Contains(point);
		}
		/// <summary>The innermost element below (or at) element whose range holds point; null where element does not hold it.</summary>
		public static IElement GetLiteChildAt(IElement element, SourcePoint point)
		{
			if (element == null || !RangesContain(element, point))
				return null;
			IElementCollection children = element.Children;
			if (children != null)
				foreach (IElement child in children)
				{
					IElement result = child == null ? null : GetLiteChildAt(child, point);
					if (result != null)
						return result;
				}
			return element;
		}
		/// <summary>The nearest element that is a parent of (or is) every node; null for none.</summary>
		public static LanguageElement GetCommonParent(LanguageElementCollection nodes)
		{
			if (nodes == null || nodes.Count == 0)
				return null;
			LanguageElement result = nodes[0].Parent ?? nodes[0];
			for (int i = 1; i < nodes.Count && result != null; i++)
			{
				LanguageElement node = nodes[i];
				while (result != null && node != result && !node.IsParentedBy(result))
					result = result.Parent;
			}
			return result;
		}
		/// <summary>
		/// The nearest element that holds both: an ancestor of each, or, with checkNodes, one of the
		/// two themselves when it holds the other (or both are one). Null when they share no tree.
		/// </summary>
		public static LanguageElement GetCommonParent(LanguageElement first, LanguageElement second, bool checkNodes)
		{
			if (first == null || second == null)
				return null;
			LanguageElement result = checkNodes ? first : first.Parent;
			while (result != null && !(checkNodes && result == second) && !second.IsParentedBy(result))
				result = result.Parent;
			return result;
		}
		/// <summary>The nearest ancestor of both elements (never one of the two themselves).</summary>
		public static LanguageElement GetCommonParent(LanguageElement first, LanguageElement second)
		{
			return GetCommonParent(first, second, false);
		}
		/// <summary>Every element of the collection with this name, in order.</summary>
		public static LanguageElementCollection FindElements(LanguageElementCollection elements, string name)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null)
				return result;
			foreach (LanguageElement element in elements)
				if (element != null && element.Name == name)
					result.Add(element);
			return result;
		}
		/// <summary>The element of the collection whose location (dotted full name) is the one given.</summary>
		public static LanguageElement FindElementByLocation(LanguageElementCollection elements, string location, bool caseSensitive)
		{
			if (elements == null)
				return null;
			return LiteModelUtils.FindElementByLocation(new IElementCollection(elements), location, caseSensitive) as LanguageElement;
		}
		/// <summary>The namespace within the element (at any depth) whose full name is location, matched without case.</summary>
		public static Namespace FindNamespaceByLocation(LanguageElement element, string location)
		{
			return LiteModelUtils.FindNamespaceByLocation(element, location) as Namespace;
		}
		/// <summary>The type or namespace within the element (at any depth) whose full name is location.</summary>
		public static LanguageElement FindTypeOrNamespaceByLocation(LanguageElement element, string location, bool caseSensitive)
		{
			return LiteModelUtils.FindTypeOrNamespaceByLocation(element, location, caseSensitive) as LanguageElement;
		}
		public static LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			if (elements == null)
				return null;
			foreach (LanguageElement element in elements)
				if (element != null && element.Name == name)
					return element;
			return null;
		}
		/// <summary>An element of a tree of namespaces and types by its dotted full name, looked for from the top of elements.</summary>
		public static LanguageElement FindElementByFullName(LanguageElementCollection elements, string fullName)
		{
			if (elements == null || string.IsNullOrEmpty(fullName))
				return null;
			string[] names = fullName.Split('.');
			LanguageElementCollection current = elements;
			LanguageElement found = null;
			foreach (string name in names)
			{
				found = FindElement(current, name);
				if (found == null)
					return null;
				current = new LanguageElementCollection(found.Nodes);
			}
			return found;
		}
		#endregion

		#region Namespaces in a collector
		/// <summary>
		/// The namespace of the dotted fullName in collector, created with each missing part: A.B.C gives
		/// A in collector, B in A and C in B; the last one comes back.
		/// </summary>
		public static Namespace RequestNamespace(LanguageElementCollection collector, string fullName)
		{
			if (collector == null || string.IsNullOrEmpty(fullName))
				return null;
			string[] names = fullName.Split('.');
			Namespace result = null;
			foreach (string name in names)
			{
				Namespace existing = null;
				if (result == null)
					existing = FindElement(collector, name) as Namespace;
				else
					for (int i = 0; i < result.NodeCount; i++)
					{
						Namespace candidate = result.Nodes[i] as Namespace;
						if (candidate != null && candidate.Name == name)
						{
							existing = candidate;
							break;
						}
					}
				if (existing == null)
				{
					existing = new Namespace(name);
					if (result == null)
						collector.Add(existing);
					else
						result.AddNode(existing);
				}
				result = existing;
			}
			return result;
		}
		/// <summary>Adds node to parent unless parent already holds a node of its kind and name.</summary>
		public static void AddNodeIfNeeded(LanguageElement parent, LanguageElement node)
		{
			if (parent == null || node == null)
				return;
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement existing = parent.Nodes[i] as LanguageElement;
				if (existing == node)
					return;
				if (existing != null && existing.ElementType == node.ElementType && existing.Name == node.Name)
					return;
			}
			parent.AddNode(node);
		}
		/// <summary>Puts element into the namespace namespaceName of collector (at its top where the name is empty).</summary>
		public static void PlaceElementToCollector(LanguageElementCollection collector, string namespaceName, LanguageElement element)
		{
			if (collector == null || element == null)
				return;
			if (string.IsNullOrEmpty(namespaceName))
			{
				if (!collector.Contains(element))
					collector.Add(element);
				return;
			}
			AddNodeIfNeeded(RequestNamespace(collector, namespaceName), element);
		}
		#endregion

		#region Type references
		/// <summary>
		/// A type reference of the full model for a type or a type reference of either model, named
		/// with its namespace and outer types (System.Collections.Generic.List&lt;T&gt;); callers shorten
		/// it against a file's usings (SimplifyTypeReference).
		/// </summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement type)
		{
			return CreateTypeReferenceExpression(type, true);
		}
		/// <summary>As above; where useFullName is not set, the type keeps the name it is declared with alone.</summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool useFullName)
		{
			if (type == null)
				return null;
			TypeReferenceExpression existing = type as TypeReferenceExpression;
			if (existing != null)
				return existing.Clone() as TypeReferenceExpression;
			return BuildTypeReference(LiteModelUtils.CreateTypeReferenceExpression(type, false, false), useFullName);
		}
		/// <summary>
		/// The full-model reference for a reference of either model: an array, pointer, reference or
		/// nullable type over its element type; a named type with its type arguments (nullable where it is marked so) and, where
		/// useFullName is set, the qualifiers it is reached through.
		/// </summary>
		static TypeReferenceExpression BuildTypeReference(ITypeReferenceExpression type, bool useFullName)
		{
			if (type == null)
				return null;
			if (type.IsArrayType && type.BaseType != null)
				return new TypeReferenceExpression(BuildTypeReference(type.BaseType, useFullName), type.Rank);
			if ((type.IsPointerType || type.IsReferenceType) && type.BaseType != null)
				return new TypeReferenceExpression(BuildTypeReference(type.BaseType, useFullName), type.TypeReferenceType);
			if (type.IsNullable && type.BaseType != null)
				return new TypeReferenceExpression(BuildTypeReference(type.BaseType, useFullName), true);
			TypeReferenceExpression result = new TypeReferenceExpression(type.Name);
			IWithSource withSource = type as IWithSource;
			ITypeReferenceExpression qualifier = withSource == null ? null : withSource.Source as ITypeReferenceExpression;
			if (useFullName && qualifier != null)
				result.SetQualifier(BuildTypeReference(qualifier, true));
			if (type.IsGeneric && type.TypeArguments != null)
				foreach (ITypeReferenceExpression argument in type.TypeArguments)
					result.AddTypeArgument(BuildTypeReference(argument, useFullName));
			return type.IsNullable ? new TypeReferenceExpression(result, true) : result;
		}
		public static TypeReferenceExpression CreateTypeReference(ITypeElement type)
		{
			return CreateTypeReferenceExpression(type);
		}
		/// <summary>A reference to type qualified up to ns (left out): the name as written inside that namespace.</summary>
		public static TypeReferenceExpression CreateTypeReference(ITypeElement type, INamespaceElement ns)
		{
			if (type == null)
				return null;
			return BuildTypeReference(LiteModelUtils.CreateTypeReference(type, ns), true);
		}
		/// <summary>A by-reference type (ref T, T^%, T&amp;) over type.</summary>
		public static TypeReferenceExpression CreateReferenceType(TypeReferenceExpression type)
		{
			if (type == null)
				return null;
			return new TypeReferenceExpression(type, TypeReferenceType.Reference);
		}
		/// <summary>The element type of an array, pointer, reference or nullable type; the type itself for any other.</summary>
		public static ITypeReferenceExpression GetInnerType(TypeReferenceExpression type)
		{
			if (type == null)
				return null;
			TypeReferenceExpression result = type;
			while (result.BaseType != null)
				result = result.BaseType;
			return result;
		}
		/// <summary>
		/// typeRef written as short as fileNode's using directives allow: a namespace that the file
		/// imports is left out of the name, in the type arguments too, and a built-in type is
		/// written with the language's keyword. Works on a clone.
		/// </summary>
		public static TypeReferenceExpression SimplifyTypeReference(SourceFile fileNode, TypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return null;
			TypeReferenceExpression result = typeRef.Clone() as TypeReferenceExpression;
			if (result == null || fileNode == null)
				return result;
			List<string> imported = new List<string>();
			foreach (LanguageElement element in new ElementEnumerable(fileNode, typeof(NamespaceReference), true))
			{
				NamespaceReference reference = element as NamespaceReference;
				if (reference != null && !reference.IsAlias)
					imported.Add(reference.Name);
			}
			for (LanguageElement parent = typeRef.Parent; parent != null; parent = parent.Parent)
				if (parent is Namespace)
					imported.Add(((Namespace)parent).FullName);
			SimplifyName(result, imported, ParserServices.HasLanguageService ? ParserServices.LanguageService.GetLanguageID(fileNode) : null, (IElement)typeRef.Parent ?? fileNode);
			return result;
		}
		static void SimplifyName(TypeReferenceExpression typeRef, List<string> imported, string language, IElement scope)
		{
			if (typeRef == null)
				return;
			// A built-in type is written with the file's language's keyword for it (int for System.Int32).
			string fullName = typeRef.BaseType == null && typeRef.TypeArguments.Count == 0 ? typeRef.FullSignature : null;
			if (language != null && ParserServices.IsBuiltInType(fullName, language))
			{
				typeRef.Name = ParserServices.GetSimpleTypeName(fullName, language);
				typeRef.SetQualifier(null);
				return;
			}
			ReferenceExpressionBase qualifier = typeRef.Qualifier as ReferenceExpressionBase;
			if (qualifier != null && imported.Contains(qualifier.FullSignature))
				typeRef.SetQualifier(null);
			else
			{
				string name = typeRef.Name;
				int idx = string.IsNullOrEmpty(name) ? -1 : name.LastIndexOf('.');
				if (qualifier == null && idx > 0 && imported.Contains(name.Substring(0, idx)))
					typeRef.Name = name.Substring(idx + 1);
				// Only an outer type is shortened in turn: a namespace imported doesn't bring those nested in it into scope.
				if (qualifier != null && ParserServices.HasSourceTreeResolver && ParserServices.SourceTreeResolver.ResolveType(scope, qualifier.FullSignature) is ITypeElement)
					SimplifyName(typeRef.Qualifier as TypeReferenceExpression, imported, language, scope);
			}
			SimplifyName(typeRef.BaseType, imported, language, scope);
			foreach (TypeReferenceExpression argument in typeRef.TypeArguments)
				SimplifyName(argument, imported, language, scope);
		}
		#endregion

		#region Expressions
		static string GetExpressionName(IElement expression)
		{
			return expression == null ? null : expression.Name;
		}
		/// <summary>One of C#'s undocumented keywords used as an expression: __arglist, __makeref, __reftype or __refvalue.</summary>
		public static bool IsCSharpUndokumentedKeywordExpression(IElement expression)
		{
			return IsArglistExpression(expression) || IsMakerefExpression(expression) || IsReftypeExpression(expression) || IsRefvalueExpression(expression);
		}
		/// <summary>
		/// The outermost expression below (or being) element whose range is range; null when no
		/// expression covers exactly that range.
		/// </summary>
		public static Expression GetExpressionInRange(LanguageElement element, SourceRange range)
		{
			if (element == null)
				return null;
			Expression expression = element as Expression;
			if (expression != null && expression.Range == range)
				return expression;
			if (!element.Range.IsEmpty && !element.Range.Contains(range))
				return null;
			Expression found = GetExpressionInRange(element.DetailNodeCount > 0 ? element.DetailNodes : null, range);
			return found ?? GetExpressionInRange(element.NodeCount > 0 ? element.Nodes : null, range);
		}
		static Expression GetExpressionInRange(NodeList nodes, SourceRange range)
		{
			if (nodes == null)
				return null;
			for (int i = 0; i < nodes.Count; i++)
			{
				Expression found = GetExpressionInRange(nodes[i] as LanguageElement, range);
				if (found != null)
					return found;
			}
			return null;
		}
		/// <summary>C#'s __arglist (the variable argument list).</summary>
		public static bool IsArglistExpression(IElement expression)
		{
			return GetExpressionName(expression) == "__arglist";
		}
		public static bool IsMakerefExpression(IElement expression)
		{
			return GetExpressionName(expression) == "__makeref";
		}
		public static bool IsReftypeExpression(IElement expression)
		{
			return GetExpressionName(expression) == "__reftype";
		}
		public static bool IsRefvalueExpression(IElement expression)
		{
			return GetExpressionName(expression) == "__refvalue";
		}
		/// <summary>The global root of a qualified name: global (C# global::), Global (VB).</summary>
		public static bool IsGlobalReferenceExpression(IReferenceExpression expression)
		{
			if (expression == null)
				return false;
			return string.Equals(expression.Name, "global", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// True where two operators stand on one level of precedence, so that a chain of them is
		/// worked out from left to right: a - b + c, a * b / c; the same operator always is.
		/// </summary>
		public static bool IsCompatibleBinaryOperator(BinaryOperatorType first, BinaryOperatorType second)
		{
			if (first == second)
				return true;
			int level = GetPrecedenceLevel(first);
			return level > 0 && level == GetPrecedenceLevel(second);
		}
		static int GetPrecedenceLevel(BinaryOperatorType type)
		{
			switch (type)
			{
				case BinaryOperatorType.Multiply:
				case BinaryOperatorType.Divide:
				case BinaryOperatorType.Modulus:
					return 1;
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Subtract:
					return 2;
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
				case BinaryOperatorType.UnsignedShiftRight:
					return 3;
				case BinaryOperatorType.LessThan:
				case BinaryOperatorType.LessThanOrEqual:
				case BinaryOperatorType.GreaterThan:
				case BinaryOperatorType.GreaterThanOrEqual:
					return 4;
				case BinaryOperatorType.ValueEquality:
				case BinaryOperatorType.ValueInequality:
				case BinaryOperatorType.IdentityEquality:
				case BinaryOperatorType.IdentityInequality:
				case BinaryOperatorType.StrictEquality:
				case BinaryOperatorType.StrictInequality:
					return 5;
			}
			return 0;
		}
		#endregion

		#region Members
		internal static bool HasAttribute(IHasAttributes element, string name)
		{
			if (element == null || element.Attributes == null)
				return false;
			foreach (IElement attribute in element.Attributes)
			{
				string attributeName = attribute == null ? null : attribute.Name;
				if (string.IsNullOrEmpty(attributeName))
					continue;
				int idx = attributeName.LastIndexOf('.');
				if (idx >= 0)
					attributeName = attributeName.Substring(idx + 1);
				if (attributeName == name || attributeName == name + "Attribute")
					return true;
			}
			return false;
		}
		static string GetParameterTypeName(IParameterElement parameter)
		{
			if (parameter == null || parameter.Type == null)
				return string.Empty;
			string name = parameter.Type.Name ?? string.Empty;
			int idx = name.LastIndexOf('.');
			return idx >= 0 ? name.Substring(idx + 1) : name;
		}
		/// <summary>The constructor that deserialization calls: (SerializationInfo info, StreamingContext context).</summary>
		public static bool IsSerializationConstructor(IMethodElement method)
		{
			if (method == null || !method.IsConstructor || method.Parameters == null || method.Parameters.Count != 2)
				return false;
			return GetParameterTypeName(method.Parameters[0] as IParameterElement) == "SerializationInfo"
				&& GetParameterTypeName(method.Parameters[1] as IParameterElement) == "StreamingContext";
		}
		public static bool IsWebMethod(IMethodElement method)
		{
			return HasAttribute(method, "WebMethod");
		}
		public static bool HasDllImportAttribute(IMethodElement method)
		{
			return HasAttribute(method, "DllImport");
		}
		/// <summary>An instance constructor without parameters.</summary>
		public static bool IsDefaultConstructor(IElement member)
		{
			IMethodElement method = member as IMethodElement;
			return method != null && method.IsConstructor && !method.IsStatic
				&& (method.Parameters == null || method.Parameters.Count == 0);
		}
		/// <summary>The constructors that type declares; only its instance constructors where instanceOnly is set.</summary>
		public static IElementCollection GetConstructors(ITypeElement type, bool instanceOnly)
		{
			IElementCollection result = new IElementCollection();
			if (type == null || type.Members == null)
				return result;
			foreach (IElement member in type.Members)
			{
				IMethodElement method = member as IMethodElement;
				if (method == null || !method.IsConstructor)
					continue;
				if (instanceOnly && method.IsStatic)
					continue;
				result.Add(method);
			}
			return result;
		}
		public static bool IsEventHandler(IMethodElement method)
		{
			return method != null && LiteModelUtils.IsEventHandler(method);
		}
		public static bool IsInitializeComponent(IMethodElement method)
		{
			return LiteModelUtils.IsInitializeComponent(method);
		}
		public static bool IsInterfaceImplementedMember(IMemberElement member)
		{
			return LiteModelUtils.IsInterfaceImplementedMember(member);
		}
		public static bool IsInterfaceImplementedMember(IMemberElement member, out IMemberElement interfaceMember)
		{
			return LiteModelUtils.IsInterfaceImplementedMember(member, out interfaceMember);
		}
		public static IAssemblyModel GetAssemblyModel(LanguageElement element)
		{
			return LiteModelUtils.GetAssemblyModel(element);
		}
		/// <summary>The member that overrides or implements member in currentType (see MemberImplementationHelper).</summary>
		public static Member ImplementMember(TypeDeclaration currentType, IMemberElement member, bool isInterfaceMember, bool isExplicitImplementation)
		{
			return Helpers.MemberImplementationHelper.ImplementMember(new MemberImplementationArgs(currentType, member, isInterfaceMember, isExplicitImplementation));
		}
		/// <summary>
		/// The code of an override of member: its body calls the base member where callBase is set
		/// (and the member is not abstract), else is empty; codeBefore and codeAfter open and close
		/// each body. Empty without a language service to write the code.
		/// </summary>
		public static string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter)
		{
			if (member == null || !ParserServices.HasLanguageService)
				return string.Empty;
			Member overrideMember = ImplementMember(null, member, false, false);
			if (overrideMember == null)
				return string.Empty;
			if (overrideMember is Property)
			{
				for (int i = 0; i < overrideMember.NodeCount; i++)
				{
					LanguageElement accessor = overrideMember.Nodes[i] as LanguageElement;
					if (accessor is Get || accessor is Set)
						FillOverrideBody(accessor, callBase, codeBefore, codeAfter);
				}
			}
			else if (overrideMember is Method)
				FillOverrideBody(overrideMember, callBase, codeBefore, codeAfter);
			return ParserServices.LanguageService.GenerateElement(overrideMember);
		}
		static void FillOverrideBody(LanguageElement body, bool callBase, string codeBefore, string codeAfter)
		{
			if (!callBase)
				body.Nodes.Clear();
			if (!string.IsNullOrEmpty(codeBefore))
				body.InsertNode(0, new SnippetCodeElement(codeBefore));
			if (!string.IsNullOrEmpty(codeAfter))
				body.AddNode(new SnippetCodeElement(codeAfter));
		}
		/// <summary>
		/// The local variables and constants declared anywhere in target, with the parameters of
		/// target and of the members, accessors and lambdas in it (each is local to its member).
		/// </summary>
		public static ArrayList CollectLocalDeclarations(LanguageElement target)
		{
			ArrayList result = new ArrayList();
			foreach (IElement element in GetAllChildrenEnumerator(target, null))
			{
				BaseVariable variable = element as BaseVariable;
				if (variable != null && (variable.IsLocal || variable.IsParameter))
					result.Add(variable);
			}
			return result;
		}
		/// <summary>
		/// The assignments (statements) to a local variable or parameter, in the order they stand in
		/// its method: those whose left side is the variable's name, unqualified. The element may be
		/// the declaration or a reference to it; an empty list when no declaration is found.
		/// </summary>
		public static ArrayList CollectAssignments(LanguageElement local)
		{
			List<Assignment> result = new List<Assignment>();
			BaseVariable declaration = local as BaseVariable ?? FindLocalDeclaration(local) as BaseVariable;
			if (declaration == null)
				return new ArrayList();
			LanguageElement scope = declaration.ParentMethodOrAccessor as LanguageElement ?? declaration.GetParentCodeBlock() ?? declaration.Parent;
			if (scope == null)
				return new ArrayList();
			foreach (IElement element in GetAllChildrenEnumerator(scope, null))
			{
				Assignment assignment = element as Assignment;
				if (assignment == null || !(assignment.LeftSide is ElementReferenceExpression))
					continue;
				ElementReferenceExpression target = (ElementReferenceExpression)assignment.LeftSide;
				if (target.Qualifier == null && target.Name == declaration.Name && !result.Contains(assignment))
					result.Add(assignment);
			}
			result.Sort((a, b) => a.Range.Start.CompareTo(b.Range.Start));
			return new ArrayList(result);
		}
		/// <summary>The variables of allVariables that nothing refers to.</summary>
		public static LanguageElementCollection GetUnusedDeclarations(IEnumerable allVariables)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (allVariables == null)
				return result;
			StructuralParserServices services = new StructuralParserServices();
			foreach (object item in allVariables)
			{
				BaseVariable variable = item as BaseVariable;
				if (variable == null)
					continue;
				bool used = false;
				foreach (object reference in services.FindAllReferencesForBaseVariable(variable))
					if (reference != null && reference != variable)
					{
						used = true;
						break;
					}
				if (!used)
					result.Add(variable);
			}
			return result;
		}
		#endregion

		#region Selections
		static LanguageElement[] ToLanguageElements(IElement[] elements)
		{
			List<LanguageElement> result = new List<LanguageElement>();
			foreach (IElement element in elements)
			{
				LanguageElement languageElement = element as LanguageElement;
				if (languageElement != null)
					result.Add(languageElement);
			}
			return result.ToArray();
		}
		/// <summary>The nodes below element that range touches.</summary>
		public static LanguageElement[] GetNodesAffectedByRange(LanguageElement element, SourceRange range)
		{
			return ToLanguageElements(LiteModelUtils.GetNodesAffectedByRange(element, range));
		}
		/// <summary>Of nodes, those range holds, each replaced by its outermost parent that range still holds.</summary>
		public static LanguageElement[] GetRootNodesInsideRange(LanguageElement[] nodes, SourceRange range)
		{
			return ToLanguageElements(LiteModelUtils.GetRootNodesInsideRange(nodes, range));
		}
		/// <summary>The outermost nodes below scope that range holds whole.</summary>
		public static LanguageElement[] GetRootNodesInsideRange(LanguageElement scope, SourceRange range)
		{
			return GetRootNodesInsideRange(GetNodesAffectedByRange(scope, range), range);
		}
		/// <summary>Every node below scope that range holds whole.</summary>
		public static LanguageElementCollection GetSelectedNodes(LanguageElement scope, SourceRange range)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement node in GetNodesAffectedByRange(scope, range))
				if (range.Contains(node.Range))
					result.Add(node);
			return result;
		}
		#endregion

		#region Files and projects
		/// <summary>A new cache for the results of one resolving pass.</summary>
		public static IResolvingCache CreateResolvingCache()
		{
			return new ResolvingCache();
		}
		/// <summary>
		/// The disk file (the proxy that the project's file manager holds) for the file element lies in;
		/// null where the element has no file or its project holds no such disk file.
		/// </summary>
		public static SourceFile GetSourceFileProxy(IElement element)
		{
			if (element == null)
				return null;
			ISourceFile file = element as ISourceFile ?? element.FirstFile;
			ProjectElement project = (file == null ? element.Project : file.Project) as ProjectElement;
			if (file == null || project == null || string.IsNullOrEmpty(file.FilePath))
				return null;
			return project.FindDiskFile(file.FilePath);
		}
		/// <summary>
		/// The node of target that was cloned from sourceFile, a node of source (target being a clone
		/// of source): the node at the same place, else the one with the same path; null for none.
		/// </summary>
		public static LanguageElement GetCloneFromNodes(ProjectElement target, ProjectElement source, SourceFile sourceFile)
		{
			if (target == null || source == null || sourceFile == null)
				return null;
			int index = source.Nodes.IndexOf(sourceFile);
			if (index >= 0 && index < target.NodeCount)
			{
				SourceFile clone = target.Nodes[index] as SourceFile;
				if (clone != null && clone.FilePath == sourceFile.FilePath)
					return clone;
			}
			for (int i = 0; i < target.NodeCount; i++)
			{
				SourceFile clone = target.Nodes[i] as SourceFile;
				if (clone != null && clone != sourceFile && clone.FilePath == sourceFile.FilePath)
					return clone;
			}
			return null;
		}
		#endregion

		#region Model kinds
		/// <summary>The element in the lite model: a LanguageElement converted, a lite element as it is.</summary>
		public static IElement ReduceToCommonType(IElement element)
		{
			return LiteModelUtils.ReduceToCommonType(element);
		}
		public static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element)
		{
			return GetTypesOrNamespaces(element, false);
		}
		/// <summary>The types or namespaces under the element: its own level, or the whole subtree when <paramref name="findRecursive"/>.</summary>
		public static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element, bool findRecursive)
		{
			return element == null ? new LanguageElementCollection() : ToLanguageElements(LiteModelUtils.GetTypesOrNamespaces(element, findRecursive));
		}
		public static LanguageElementCollection GetNamespaces(LanguageElement element, bool findRecursive)
		{
			return element == null ? new LanguageElementCollection() : ToLanguageElements(LiteModelUtils.GetNamespaces(element, findRecursive));
		}
		public static LanguageElementCollection GetTypes(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, ElementFilters.Type);
		}
		public static LanguageElementCollection GetMembers(LanguageElement element, bool findRecursive)
		{
			return Collect(element, findRecursive, ElementFilters.Member);
		}
		public static LanguageElement FindLocalDeclaration(LanguageElement element)
		{
			return LiteModelUtils.FindLocalDeclaration(element) as LanguageElement;
		}
		public static LanguageElement FindLocalDeclaration(LanguageElement start, string name)
		{
			return LiteModelUtils.FindLocalDeclaration(start, name) as LanguageElement;
		}
		public static LanguageElement FindFieldDeclaration(LanguageElement element)
		{
			return LiteModelUtils.FindFieldDeclaration(element) as LanguageElement;
		}
		/// <summary>The member of the type named so; null when the element is no type or has none.</summary>
		public static LanguageElement FindMember(LanguageElement element, string name)
		{
			ITypeElement type = element as ITypeElement;
			return type == null ? null : LiteModelUtils.FindMember(type, name) as LanguageElement;
		}
		public static LanguageElementCollection FindMembers(LanguageElement element, string name)
		{
			ITypeElement type = element as ITypeElement;
			IMemberElementCollection members = type == null ? null : LiteModelUtils.FindMembers(type, name, ElementFilters.Member);
			return members == null ? new LanguageElementCollection() : ToLanguageElements(members);
		}
		public static LanguageElement FindTypeOrNamespace(LanguageElement element, string name)
		{
			return LiteModelUtils.FindTypeOrNamespace(element, name) as LanguageElement;
		}
		public static LanguageElement FindTypeOrNamespace(LanguageElement element, string name, bool recursive, bool caseSensitive)
		{
			return LiteModelUtils.FindTypeOrNamespace(element, name, recursive, caseSensitive) as LanguageElement;
		}
		/// <summary>The comments among the nodes and among their child nodes, in tree order.</summary>
		public static CommentCollection GetCommentsFromNodes(NodeList nodes)
		{
			CommentCollection result = new CommentCollection();
			GetCommentsFromNodes(result, nodes);
			return result;
		}
		public static void GetCommentsFromNodes(CommentCollection comments, NodeList nodes)
		{
			if (comments == null || nodes == null)
				return;
			for (int i = 0; i < nodes.Count; i++)
			{
				Comment comment = nodes[i] as Comment;
				if (comment != null)
					comments.Add(comment);
				LanguageElement element = nodes[i] as LanguageElement;
				if (element != null && element.NodeCount > 0)
					GetCommentsFromNodes(comments, element.Nodes);
			}
		}
		public static CommentCollection GetComments(SourceFile file)
		{
			return file == null ? new CommentCollection() : GetCommentsFromNodes(file.Nodes);
		}
		public static CommentCollection GetComments(CodeElement element)
		{
			return element == null ? new CommentCollection() : GetCommentsFromNodes(element.Nodes);
		}
		public static void GetComments(CommentCollection comments, CodeElement element)
		{
			if (element != null)
				GetCommentsFromNodes(comments, element.Nodes);
		}
		static LanguageElementCollection Collect(LanguageElement element, bool findRecursive, IElementFilter filter)
		{
			if (element == null)
				return new LanguageElementCollection();
			IElementCollection list = new IElementCollection();
			LiteModelUtils.CollectElements(list, element, findRecursive, filter);
			return ToLanguageElements(list);
		}
		static LanguageElementCollection ToLanguageElements(IEnumerable items)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (IElement item in items)
			{
				LanguageElement languageElement = item as LanguageElement;
				if (languageElement != null)
					result.Add(languageElement);
			}
			return result;
		}
		#endregion
	}
}
