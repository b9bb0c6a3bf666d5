/*
 * Maps XAML namespace declarations and XAML-style names onto CLR namespaces and reference
 * expressions. An xmlns value is read as a clr-namespace string, a using: string or the
 * Xamarin.Forms schema; any other value is looked up as a URI in the xmlns tables of the project
 * source model and of its referenced assemblies. Element-facing entry points first find the
 * enclosing HtmlElement, attribute or using declaration in the XAML file and then pass its
 * declared value through those parsers. A separate path splits names like prefix:Type.Property
 * into parts, each with its own source range, and builds a chain of reference expressions from
 * them. No state is kept between calls, and the methods written with yield run only when their
 * result is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Common.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public static class XamlNamespaceHelper {
		/// <summary>
		/// Returns the element's first file as a SourceFile only when that file is XAML, so every
		/// XAML-specific lookup below can stop early for code files.
		/// </summary>
		static SourceFile GetXamlFile(IElement element) {
			if (element == null)
				return null;
			var file = element.FirstFile;
			if (!SourceModelUtils.IsXamlFile(file))
				return null;
			return file.ToLanguageElement() as SourceFile;
		}
		/// <summary>
		/// Only the first range in the collection is used, and an empty range is reported as
		/// SourcePoint.Empty, just like a missing or empty collection.
		/// </summary>
		static SourcePoint GetFirstStartPoint(ITextRangeCollection range) {
			if (range == null || range.Count == 0)
				return SourcePoint.Empty;
			var sRange = range[0].ToSourceRange();
			if (sRange.IsEmpty)
				return SourcePoint.Empty;
			return sRange.Start;
		}
		/// <summary>
		/// Prefers the start of the element's name range over the start of its full range, so the
		/// node found at that point is the one under the name.
		/// </summary>
		static SourcePoint GetElementStartPoint(IElement element) {
			if (element == null)
				return SourcePoint.Empty;
			var startPoint = GetFirstStartPoint(element.NameRanges);
			if (!startPoint.IsEmpty)
				return startPoint;
			return GetFirstStartPoint(element.Ranges);
		}
		/// <summary>
		/// Parses a value such as "clr-namespace:My.Ns;assembly=MyLib" into ("My.Ns", "MyLib").
		/// Without the assembly part the assembly name stays null. Values not starting with the
		/// clr-namespace prefix give null.
		/// </summary>
		static NamespaceInfo GetClrNamespace(string clrString) {
			if (string.IsNullOrEmpty(clrString))
				return null;
			var parts = clrString.Split(';');
			if (!parts[0].StartsWith("clr-namespace:"))
				return null;
			var namespaceName = parts[0].Split(':')[1];
			string assemblyName = null;
			if (parts.Length > 1 && parts[1].StartsWith("assembly="))
				assemblyName = parts[1].Split('=')[1];
			return new NamespaceInfo(namespaceName, assemblyName);
		}
		/// <summary>
		/// Matches the Xamarin.Forms schema URI ignoring case and maps it to a fixed namespace and
		/// assembly pair, which GetNamespaces later resolves by assembly name.
		/// </summary>
		static NamespaceInfo GetXamarinFormsNamespace(string xmlns) {
			if (string.Compare(xmlns, "http://xamarin.com/schemas/2014/forms", true) != 0)
				return null;
			return new NamespaceInfo("Xamarin.Forms", "Xamarin.Forms.Core");
		}
		/// <summary>
		/// "using:My.App" becomes ("My.App", empty). The 6 skips the "using:" prefix.
		/// </summary>
		static NamespaceInfo GetUsingNamespace(string usingString) {
			if (string.IsNullOrEmpty(usingString))
				return null;
			if (!usingString.StartsWith("using:"))
				return null;
			var userNamespace = usingString.Substring(6);
			return new NamespaceInfo(userNamespace, string.Empty);
		}
		/// <summary>
		/// Prefers the compiled assembly model's xmlns table and uses the referenced project's
		/// source model only when that table is absent. A null result means neither source was
		/// available.
		/// </summary>
		static IEnumerable<NamespaceInfo> GetNamespaceInfos(AssemblyReference assembly, string xmlns) {
			if (assembly == null)
				return null;
			var assemblyModel = assembly.AssemblyModel;
			if (assemblyModel != null && assemblyModel.XmlNamespaces != null)
				return assemblyModel.XmlNamespaces[xmlns];
			if (assembly.SourceProject != null && assembly.SourceProject.SourceModel != null)
				return assembly.SourceProject.SourceModel.GetXmlNamespaces(xmlns);
			return null;
		}
		/// <summary>
		/// Unlike the NamespaceInfo overload, this branches on IsProjectReference and resolves each
		/// mapped namespace name to a namespace element. Names that do not resolve are skipped, so
		/// fewer elements than mappings may be yielded.
		/// </summary>
		static IEnumerable<INamespaceElement> GetNamespaces(AssemblyReference assembly, string xmlns) {
			if (assembly == null)
				yield break;
			if (assembly.IsProjectReference) {
				var project = assembly.SourceProject;
				if (project == null)
					yield break;
				var sm = project.SourceModel;
				if (sm == null)
					yield break;
				var nsInfos = sm.GetXmlNamespaces(xmlns);
				if (nsInfos == null)
					yield break;
				foreach (var nsInfo in nsInfos) {
					var ns = project.FindElementByFullName(nsInfo.NamespaceName) as INamespaceElement;
					if (ns == null)
						continue;
					yield return ns;
				}
			} else {
				var assemblyModel = assembly.AssemblyModel;
				if (assemblyModel == null || assemblyModel.XmlNamespaces == null)
					yield break;
				var nsInfos = assemblyModel.XmlNamespaces[xmlns];
				if (nsInfos == null)
					yield break;
				foreach (var nsInfo in nsInfos) {
					var ns = assemblyModel.FindElementByFullName(nsInfo.NamespaceName, true) as INamespaceElement;
					if (ns == null)
						continue;
					yield return ns;
				}
			}
		}
		/// <summary>
		/// Resolution order: a clr-namespace value or a using: value returns a single entry at
		/// once. Otherwise the project's own xmlns mappings come first, followed by those of each
		/// referenced assembly. Entries are appended without the duplicate check that AddNewInfos
		/// applies.
		/// </summary>
		static IList<NamespaceInfo> GetNamespaceInfos(ISourceFile file, string xmlns) {
			var result = new List<NamespaceInfo>();
			if (file == null || string.IsNullOrEmpty(xmlns))
				return result;
			var clrNamespace = GetClrNamespace(xmlns);
			if (clrNamespace != null) {
				result.Add(clrNamespace);
				return result;
			}
			var usingNamespace = GetUsingNamespace(xmlns);
			if (usingNamespace != null) {
				result.Add(usingNamespace);
				return result;
			}
			if (file.Project == null)
				return result;
			var modelCache = file.Project.SourceModel as ProjectSourceModelCache;
			if (modelCache == null)
				return result;
			var infos = modelCache.GetXmlNamespaces(xmlns);
			if (infos != null)
				result.AddRange(infos);
			// Like the other early exits, this one returns the infos already collected.
			if (modelCache.Assemblies == null)
				return result;
			foreach (var assembly in modelCache.Assemblies) {
				var assemblyInfos = GetNamespaceInfos(assembly, xmlns);
				if (assemblyInfos != null)
					result.AddRange(assemblyInfos);
			}
			return result;
		}
		/// <summary>
		/// Two infos count as equal when they are the same object or when both assembly and
		/// namespace names match exactly.
		/// </summary>
		static bool Contains(IList<NamespaceInfo> list, NamespaceInfo info) {
			foreach (var item in list) {
				if (item == info)
					return true;
				if (item.AssemblyName == info.AssemblyName && item.NamespaceName == info.NamespaceName)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Appends only infos not already present, so merging the same assembly's table twice adds
		/// nothing.
		/// </summary>
		static void AddNewInfos(IList<NamespaceInfo> resultList, IList<NamespaceInfo> newList) {
			if (newList == null)
				return;
			foreach (var info in newList) {
				if (!Contains(resultList, info))
					resultList.Add(info);
			}
		}
		/// <summary>
		/// The alias is filled only when the namespace reference is declared as an alias. The
		/// reference text comes from the expression's full signature. The declaration counts as
		/// xmlns only if that text is non-empty and the declaration lives in a XAML file.
		/// </summary>
		static string ExtractNsAlias(IUsingDeclarationStatement usingDeclaration, out bool isXmlnsDeclaration, out string nsReference) {
			string alias = string.Empty;
			nsReference = string.Empty;
			isXmlnsDeclaration = false;
			var namespaceReference = usingDeclaration != null ? usingDeclaration.NamespaceReference : null;
			if (namespaceReference == null)
				return alias;
			if (namespaceReference.IsAlias)
				alias = namespaceReference.NameExpression != null ? namespaceReference.NameExpression.Name : string.Empty;
			var nsExpression = namespaceReference.Expression as IReferenceExpression;
			nsReference = nsExpression != null ? nsExpression.FullSignature : string.Empty;
			isXmlnsDeclaration = !string.IsNullOrEmpty(nsReference) && SourceModelUtils.IsXamlFile(usingDeclaration.FirstFile);
			return alias;
		}
		/// <summary>
		/// For "clr-namespace:My.Ns;assembly=MyLib", i ends just past the prefix and j at
		/// ";assembly=", which gives "My.Ns" and "MyLib". Without ";assembly=" the rest of the
		/// string after the prefix becomes the namespace. The prefix is searched anywhere in the
		/// string, not only at its start.
		/// </summary>
		public static void PrepareNsReference(string nsReference, out string namespaceName, out string assembly) {
			namespaceName = assembly = string.Empty;
			var i = nsReference.IndexOf("clr-namespace:");
			if (i < 0)
				return;
			i += "clr-namespace:".Length;
			var j = nsReference.IndexOf(";assembly=");
			if (j < 0) {
				namespaceName = nsReference.Substring(i);
				return;
			}
			namespaceName = nsReference.Substring(i, j - i);
			assembly = nsReference.Substring(j + ";assembly=".Length);
		}
		/// <summary>
		/// When no clr-namespace name can be parsed, the Xamarin.Forms schema maps to its fixed
		/// info, and any other non-"http:" text is taken as a namespace name with no assembly.
		/// Other "http:" URIs return null, so callers fall back to the xmlns lookup tables.
		/// </summary>
		static NamespaceInfo CreateNamespaceInfo(string nsReference) {
			string namespaceName, assembly;
			PrepareNsReference(nsReference, out namespaceName, out assembly);
			if (string.IsNullOrEmpty(namespaceName)) {
				var xamarinNamespace = GetXamarinFormsNamespace(nsReference);
				if (xamarinNamespace != null)
					return xamarinNamespace;
				if (!nsReference.StartsWith("http:"))
					return new NamespaceInfo(nsReference, string.Empty);
				return null;
			}
			return new NamespaceInfo(namespaceName,assembly);
		}
		/// <summary>
		/// Only a type reference with a resolved source that sits on the right side of a XAML
		/// property initializer qualifies. In that case the namespace is taken from its source's
		/// name, with no assembly.
		/// </summary>
		static NamespaceInfo GetNamespaceFromQualifiedReference(IWithSource element) {
			if (element == null)
				return null;
			if (!(element is ITypeReferenceExpression) || element.Source == null)
				return null;
			var propertyInitializer = ((IElement)element).GetParent(LanguageElementType.PropertyInitializerStatement);
			if (propertyInitializer == null)
				return null;
			if (XamlResolvingHelper.IsXamlPropertyInitializerRightSide(propertyInitializer, element as IReferenceExpression))
				return new NamespaceInfo(element.Source.Name, string.Empty);
			return null;
		}
		/// <summary>
		/// A qualified reference inside a property initializer yields just its own namespace.
		/// Otherwise the enclosing XAML element's prefix is matched, case-sensitively, against the
		/// prefix of every xmlns attribute in the file. Each matching attribute's value is then
		/// expanded through GetNamespaceInfos.
		/// </summary>
		public static IEnumerable<NamespaceInfo> GetNamespacesForElement(IElement element) {
			var xamlFile = GetXamlFile(element);
			if (xamlFile == null)
				yield break;
			var namespaceInfo = GetNamespaceFromQualifiedReference(element as IWithSource);
			if (namespaceInfo != null) {
				yield return namespaceInfo;
				yield break;
			}
			var xamlElement = GetHtmlElement(xamlFile, element);
			if (xamlElement == null)
				yield break;
			var qualifier = SourceModelUtils.GetXamlQualifierFromName(xamlElement);
			var enumerable = new ElementEnumerable(
				xamlFile,
				LanguageElementType.HtmlAttribute, true);
			foreach (HtmlAttribute attribute in enumerable) {
				string nsAttrQualifier;
				if (!SourceModelUtils.IsXamlXmlnsName(attribute.Name, out nsAttrQualifier))
					continue;
				if (string.Compare(qualifier, nsAttrQualifier, false) != 0)
					continue;
				var namespaceInfos = GetNamespaceInfos(xamlFile, attribute.Value);
				foreach (var info in namespaceInfos)
					yield return info;
			}
		}
		public static IEnumerable<NamespaceInfo> GetNamespacesFromContext(IElement context) {
			// Wraps the single context in a collection so both entry points share one code path.
			return GetNamespacesFromContexts(new IElementCollection() {context});
		}
		/// <summary>
		/// The out value is the declaration's namespace reference text, not its alias. References
		/// that CreateNamespaceInfo cannot parse, such as http URIs, are looked up in the table of
		/// all referenced assemblies. That table is built once, on the first such reference, and
		/// reused for the remaining contexts. Contexts that are not xmlns declarations are skipped.
		/// </summary>
		public static IEnumerable<NamespaceInfo> GetNamespacesFromContexts(IElementCollection contexts) {
			if (contexts == null)
				yield break;
			string nsAlias;
			IDictionary<string, IList<NamespaceInfo>> referencedNamespaces = null;
			foreach(IElement context in contexts) {
				if (IsXmlnsAliasDeclaration(context, out nsAlias))
				{
					if(string.IsNullOrEmpty(nsAlias))
						continue;
					var ns = CreateNamespaceInfo(nsAlias);
					if (ns != null)
					{
						yield return ns;
						continue;
					}
					if (referencedNamespaces == null)
						referencedNamespaces = GetReferencedNamespaces();
					IList<NamespaceInfo> resolvedNamespaces;
					if (referencedNamespaces == null || !referencedNamespaces.TryGetValue(nsAlias, out resolvedNamespaces) ||
						resolvedNamespaces == null)
						continue;
					foreach(var rns in resolvedNamespaces)
						yield return rns;
				}
			}
		}
		/// <summary>
		/// Elements and attributes are handled directly. Any other element is located by its start
		/// point in the file's node tree. For reference or markup-extension nodes the nearest
		/// enclosing HtmlElement is returned.
		/// </summary>
		public static HtmlElement GetHtmlElement(SourceFile file, IElement element) {
			if (element == null)
				return null;
			var elem = element as HtmlElement;
			if (elem != null)
				return elem;
			var attr = element as HtmlAttribute;
			if (attr != null)
				return attr.Parent as HtmlElement;
			var startPoint = GetElementStartPoint(element);
			if (startPoint.IsEmpty)
				return null;
			if (file == null)
				return null;
			var node = file.GetNodeAt(startPoint);
			if (node == null)
				return null;
			elem = node as HtmlElement;
			if (elem != null)
				return elem;
			attr = node as HtmlAttribute;
			if (attr != null)
				return attr.Parent as HtmlElement;
			if (node is ElementReferenceExpression || node is MarkupExtensionExpression)
				return node.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
			return null;
		}
		/// <summary>
		/// Mirrors GetHtmlElement but stops at the attribute level, returning the attribute that
		/// owns a reference or markup-extension node.
		/// </summary>
		public static HtmlAttribute GetHtmlAttribute(SourceFile file, IElement element) {
			if (element == null)
				return null;
			var attr = element as HtmlAttribute;
			if (attr != null)
				return attr;
			var startPoint = GetElementStartPoint(element);
			if (startPoint.IsEmpty)
				return null;
			if (file == null)
				return null;
			var node = file.GetNodeAt(startPoint);
			if (node == null)
				return null;
			attr = node as HtmlAttribute;
			if (attr != null)
				return attr;
			if (node is ElementReferenceExpression || node is MarkupExtensionExpression)
				return node.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			return null;
		}
		public static IDictionary<string, IList<NamespaceInfo>> GetReferencedNamespaces(ProjectElement project) {
			if (project == null || project.SourceModel == null || project.SourceModel.Assemblies == null)
				return null;
			return GetReferencedNamespaces(project.SourceModel.Assemblies.Cast<AssemblyReference>());
		}
		public static IDictionary<string, IList<NamespaceInfo>> GetReferencedNamespaces() {
			// Uses every assembly known to the global reference manager, not just one project's
			// references. The snapshot from ToArray keeps enumeration independent of later changes
			// to that collection.
			var assemblies = AssemblyReferenceManager.Instance.Assemblies.ToArray();
			return GetReferencedNamespaces(assemblies);
		}
		/// <summary>
		/// Merges the xmlns tables of all given assemblies into one map from xmlns URI to namespace
		/// infos. The first list for a key is copied as is, and later lists are merged through
		/// AddNewInfos so repeated infos are dropped. Assemblies without a model or table are
		/// skipped.
		/// </summary>
		public static IDictionary<string, IList<NamespaceInfo>> GetReferencedNamespaces(IEnumerable<AssemblyReference> assemblyReferences) {
			var result = new Dictionary<string, IList<NamespaceInfo>>();
			foreach (var assemblyReference in assemblyReferences) {
				var assemblyModel = assemblyReference.AssemblyModel;
				if (assemblyModel == null || assemblyModel.XmlNamespaces == null)
					continue;
				foreach (DictionaryEntry entry in assemblyModel.XmlNamespaces) {
					var key = entry.Key as string;
					var nsInfos = entry.Value as IList<NamespaceInfo>;
					IList<NamespaceInfo> currentList;
					if (result.TryGetValue(key, out currentList)) {
						if (currentList != null)
							AddNewInfos(currentList, nsInfos);
						else
							result[key] = new List<NamespaceInfo>(nsInfos);
					}
					else
						result.Add(key, new List<NamespaceInfo>(nsInfos));
				}
			}
			return result;
		}
		/// <summary>
		/// Walks the file's snapshot list from the project model cache and yields each xmlns using
		/// declaration together with its alias. The alias is empty when the declaration is not
		/// written as an alias.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, IUsingDeclarationStatement>> GetNamespaceAliasDeclaratilonForElement(ISourceFile file) {
			if (file == null)
				yield break;
			var modelCache = file.Project.SourceModel as ProjectSourceModelCache;
			var list = modelCache != null ? modelCache.GetFileSnapshotList(file.Name) : null;
			if (list == null)
				yield break;
			foreach (var element in list) {
				var usingDeclaration = element as IUsingDeclarationStatement;
				if (usingDeclaration == null)
					continue;
				bool isXmlnsDeclaration;
				string nsReference;
				var alias = ExtractNsAlias(usingDeclaration, out isXmlnsDeclaration, out nsReference);
				if (!isXmlnsDeclaration)
					continue;
				yield return new KeyValuePair<string, IUsingDeclarationStatement>(alias, usingDeclaration);
			}
		}
		public static bool IsXmlnsAliasDeclaration(IElement element) {
			string nsReference;
			return IsXmlnsAliasDeclaration(element, out nsReference);
		}
		/// <summary>
		/// Resolution order for the declared reference: a directly parseable reference gives one
		/// info. Otherwise the file's project and assembly mappings are tried, and then the global
		/// referenced-namespace table. The returned bool reports only whether the element is an
		/// xmlns declaration and is independent of whether namespaces were found.
		/// </summary>
		public static bool IsXmlnsAliasDeclaration(IElement element, out IEnumerable<NamespaceInfo> namespaces) {
			namespaces = null;
			string nsReference;
			var result = IsXmlnsAliasDeclaration(element, out nsReference);
			var nsInfo = CreateNamespaceInfo(nsReference);
			if (nsInfo != null)
				namespaces = new List<NamespaceInfo>() { nsInfo };
			else if (!string.IsNullOrEmpty(nsReference)) {
				var infos = GetNamespaceInfos(element.FirstFile as SourceFile, nsReference);
				if (infos != null && infos.Count > 0)
					namespaces = infos;
				else {
					var namespaceList = GetReferencedNamespaces();
					IList<NamespaceInfo> list;
					if (namespaceList != null && namespaceList.TryGetValue(nsReference, out list) && list != null)
						namespaces = list;
				}
			}
			return result;
		}
		public static bool IsXmlnsAliasDeclaration(IElement element, out string nsReference) {
			nsReference = string.Empty;
			var usingDeclaration = element as IUsingDeclarationStatement;
			if (usingDeclaration == null)
				return false;
			bool isXmlnsDeclaration;
			ExtractNsAlias(usingDeclaration, out isXmlnsDeclaration, out nsReference);
			return isXmlnsDeclaration;
		}
		/// <summary>
		/// Moves every dot-separated segment after the first into the front of PropertyNames,
		/// walking right to left so the final order matches the text. Each range is computed back
		/// from the end of the name. For "local:Grid.Row" at column 10, offset goes from 14 to 10,
		/// so "Row" spans 21 to 24, and xamlName is cut to "local:Grid".
		/// </summary>
		static void InitializePropertyNames(PrepareXamlNameArgs args, ref string xamlName, SourceRange nameRange) {
			var parts = xamlName.Split(new char[] { '.' });
			if (parts == null && parts.Length == 0)
				return;
			var start = parts != null && parts.Length > 0 ? parts.Length - 1 : -1;
			var offset = xamlName.Length;
			for (int i = start; i >= 1; i--) {
				offset -= parts[i].Length + 1;
				args.PropertyNames.Insert(0, parts[i]);
				args.PropertyNameRanges.Insert(0,
					new SourceRange(nameRange.Start.Line, nameRange.Start.Offset + offset + 1, nameRange.End.Line, nameRange.Start.Offset + offset + 1 + parts[i].Length));
			}
			xamlName = parts[0];
		}
		/// <summary>
		/// Continuing "local:Grid.Row" at column 10, the colon at index 5 gives alias "local" over
		/// 10 to 15. The text after the colon, "Grid", is inserted ahead of "Row" with range 16 to
		/// 20. PropertyNames then holds ["Grid", "Row"].
		/// </summary>
		internal static void PrepareXamlName(string xamlName, SourceRange nameRange, out PrepareXamlNameArgs args) {
			args = new PrepareXamlNameArgs();
			InitializePropertyNames(args, ref xamlName, nameRange);
			var start = xamlName.IndexOf(':');
			if (start < 0)
				start = -1;
			else {
				args.Alias = xamlName.Substring(0, start);
				args.AliasRange = new SourceRange(nameRange.Start.Line, nameRange.Start.Offset, nameRange.Start.Line, nameRange.Start.Offset + args.Alias.Length);
			}
			var end = xamlName.LastIndexOf('.');
			if (end < 0)
				end = start;
			else {
				start++;
				args.TypeName = xamlName.Substring(start, end - start);
				args.TypeNameRange = new SourceRange(nameRange.Start.Line, nameRange.Start.Offset + start, nameRange.Start.Line, nameRange.Start.Offset + start + args.TypeName.Length);
			}
			// Advances past the colon, or from -1 to 0 when there is no alias, so the remaining
			// text is the leading name.
			end++;
			var name = xamlName.Substring(end);
			args.PropertyNames.Insert(0, name);
			args.PropertyNameRanges.Insert(0,
				new SourceRange(nameRange.Start.Line, nameRange.Start.Offset + end, nameRange.End.Line, nameRange.Start.Offset + end + args.PropertyNames[0].Length));
		}
		/// <summary>
		/// The built reference is attached to the given parent, so it sits in that element's tree.
		/// </summary>
		public static ReferenceExpressionBase CreateXamlReference(string xamlName, SourceRange range, LanguageElement parent) {
			PrepareXamlNameArgs args;
			PrepareXamlName(xamlName, range, out args);
			var result = CreateXamlReference(args);
			result.SetParent(parent);
			return result;
		}
		/// <summary>
		/// Each property name wraps the previous reference in a QualifiedElementReference, giving
		/// Grid then Grid.Row over the alias for the example above. With no qualifier the first
		/// name becomes a plain element reference. Every node's range covers only its own segment,
		/// not the whole dotted text.
		/// </summary>
		static ReferenceExpressionBase CreateXamlPropertyReference(ReferenceExpressionBase qualifier, PrepareXamlNameArgs args) {
			if (args.PropertyNames.Count <= 0)
				return qualifier;
			var result = qualifier;
			for (int i = 0; i < args.PropertyNames.Count; i++) {
				var name = args.PropertyNames[i];
				SourceRange itemRange = args.PropertyNameRanges[i];
				result = result != null
					? new QualifiedElementReference(result, name, itemRange)
					: new ElementReferenceExpression(name, itemRange);
				result.SetRange(itemRange);
			}
			return result;
		}
		/// <summary>
		/// With no property names the result is a type reference qualified by the alias. Otherwise
		/// the chain is rooted at the type name, then the alias, and then nothing, whichever is
		/// present first.
		/// </summary>
		internal static ReferenceExpressionBase CreateXamlReference(PrepareXamlNameArgs args) {
			ElementReferenceExpression alias = null;
			if (!string.IsNullOrEmpty(args.Alias)) {
				alias = new ElementReferenceExpression(args.Alias);
				alias.SetRange(args.AliasRange);
				alias.NameRange = args.AliasRange;
			}
			ReferenceExpressionBase result = null;
			if (args.PropertyNames.Count == 0) {
				result = new TypeReferenceExpression(args.TypeName, args.TypeNameRange) { Qualifier = alias };
				result.AddDetailNode(alias);
			} else {
				ReferenceExpressionBase typed = null;
				if (!string.IsNullOrEmpty(args.TypeName)) {
					if (alias != null) {
						typed = new QualifiedTypeReferenceExpression(args.TypeName) { Qualifier = alias };
						typed.AddDetailNode(alias);
						typed.SetRange(args.TypeNameRange);
					} else {
						typed = new ElementReferenceExpression(args.TypeName);
						typed.SetRange(args.TypeNameRange);
					}
				}
				if (typed != null)
					result = CreateXamlPropertyReference(typed, args);
				else if (alias != null)
					result = CreateXamlPropertyReference(alias, args);
				else
					result = CreateXamlPropertyReference(null, args);
			}
			return result;
		}
		/// <summary>
		/// Decides whether a name has an alias or a dotted part worth splitting. "x:Name" and
		/// "Grid.Row" qualify. "1.5" fails on its leading digit, "a.b:c" fails because its colon
		/// follows a dot, and ".Foo" fails because neither marker is past index 0. Without an
		/// alias, only letters, digits, '_', ':' and '.' are allowed.
		/// </summary>
		public static bool NeedPrepareReferenceName(string referenceName) {
			if (string.IsNullOrEmpty(referenceName))
				return false;
			var aliasStart = referenceName.IndexOf(':');
			var dotStart = referenceName.IndexOf('.');
			if (aliasStart < 0 && dotStart < 0)
				return false;
			if (dotStart > 0 && aliasStart > dotStart)
				return false;
			if (aliasStart < 0) {
				for (int i = 0; i < referenceName.Length; i++) {
					var ch = referenceName[i];
					if (char.IsDigit(ch)) {
						if (i == 0)
							return false;
					}
					else if (!char.IsLetter(ch) && ch != ':' && ch != '.' && ch != '_')
						return false;
				}
			}
			if (dotStart > 0) {
				// A purely numeric part before the dot, as in "12.Foo", means the text is a number
				// rather than Type.Property.
				var typeName = referenceName.Substring(0, dotStart);
				int number;
				if (int.TryParse(typeName, out number))
					return false;
				// This substring skips the leading dot, so a purely numeric part after the dot is
				// rejected here.
				var propertyName = referenceName.Substring(dotStart + 1);
				if (int.TryParse(propertyName, out number))
					return false;
			}
			return aliasStart > 0 || dotStart > 0;
		}
		/// <summary>
		/// Only unresolved references with a splittable name are rebuilt. All others are returned
		/// unchanged. The new reference is parented to the file rather than to the original
		/// reference's parent.
		/// </summary>
		public static IReferenceExpression PrepareXamlReferenceIfNeed(IReferenceExpression reference) {
			if (reference == null || reference.Source != null)
				return reference;
			if (!NeedPrepareReferenceName(reference.Name))
				return reference;
			PrepareXamlNameArgs args;
			PrepareXamlName(reference.Name, reference.FirstRange, out args);
			var result = CreateXamlReference(args);
			result.SetParent(reference.FirstFile as SourceFile);
			return result;
		}
		/// <summary>
		/// With no assembly name the namespace is searched in the project itself. Otherwise only
		/// the first referenced assembly whose name matches case-sensitively is searched, through
		/// its source project for project references or through its compiled model otherwise. That
		/// first match decides the result, even when it is null.
		/// </summary>
		static INamespaceElement GetClrNamespace(IProjectElement project, NamespaceInfo clrNamespace) {
			if (clrNamespace == null)
				return null;
			if (string.IsNullOrEmpty(clrNamespace.AssemblyName))
				return project.FindElementByFullName(clrNamespace.NamespaceName) as INamespaceElement;
			var projectCache = project.SourceModel as ProjectSourceModelCache;
			if (projectCache == null)
				return null;
			if (projectCache.Assemblies == null)
				return null;
			var assemblyName = clrNamespace.AssemblyName;
			foreach (var asm in projectCache.Assemblies) {
				if (string.Compare(assemblyName, asm.Name, false) != 0)
					continue;
				if (asm.IsProjectReference) {
					var referencedProject = asm.SourceProject;
					if (referencedProject == null)
						return null;
					return referencedProject.FindElementByFullName(clrNamespace.NamespaceName) as INamespaceElement;
				}
				var assemblyModel = asm.AssemblyModel;
				if (assemblyModel == null)
					return null;
				return assemblyModel.FindElementByFullName(clrNamespace.NamespaceName, true) as INamespaceElement;
			}
			return null;
		}
		/// <summary>
		/// clr-namespace, using: and Xamarin.Forms values resolve to at most one namespace. Any
		/// other value is expanded through every referenced assembly's xmlns mappings. A missing
		/// model cache or assembly list gives null rather than an empty list, so callers must
		/// handle both.
		/// </summary>
		public static IEnumerable<INamespaceElement> GetNamespaces(IProjectElement project, string xmlns) {
			var result = new List<INamespaceElement>();
			if (project == null)
				return result;
			var clrNamespace = GetClrNamespace(xmlns);
			if (clrNamespace == null)
				clrNamespace = GetUsingNamespace(xmlns);
			if (clrNamespace != null) {
				var ns = GetClrNamespace(project, clrNamespace);
				if (ns != null)
					result.Add(ns);
				return result;
			}
			var xamarinNamespace = GetXamarinFormsNamespace(xmlns);
			if (xamarinNamespace != null) {
				var ns = GetClrNamespace(project, xamarinNamespace);
				if (ns != null)
					result.Add(ns);
				return result;
			}
			var modelCache = project.SourceModel as ProjectSourceModelCache;
			if (modelCache == null)
				return null;
			if (modelCache.Assemblies == null)
				return null;
			foreach (var assembly in modelCache.Assemblies) {
				var namespaces = GetNamespaces(assembly, xmlns);
				if (namespaces != null)
					result.AddRange(namespaces);
			}
			return result;
		}
		/// <summary>
		/// Reverse lookup: yields each xmlns URI whose mapping contains this namespace's full name,
		/// comparing case-sensitively. The table comes from the assembly model when the namespace
		/// has no project, and from the project cache otherwise. A URI is yielded once for each
		/// matching info, so it can repeat.
		/// </summary>
		public static IEnumerable<string> GetXamlNamespaces(INamespaceElement namespaceElement) {
			if (namespaceElement == null)
				yield break;
			var project = namespaceElement.Project;
			DictionaryBase xmlNamespaces = null;
			if (project == null) {
				var assembly = namespaceElement.AssemblyModel as AssemblyModelBase;
				if (assembly == null)
					yield break;
				xmlNamespaces = assembly.XmlNamespaces;
			}
			else {
				var modelCache = project.SourceModel as ProjectSourceModelCache;
				if (modelCache == null)
					yield break;
				xmlNamespaces = modelCache.GetXmlNamespaces();
			}
			if (xmlNamespaces == null)
				yield break;
			foreach (DictionaryEntry entry in xmlNamespaces) {
				var namespaces = entry.Value as IList<NamespaceInfo>;
				if (namespaces == null)
					continue;
				var fullName = namespaceElement.FullName;
				foreach (var info in namespaces) {
					if (string.Compare(info.NamespaceName, fullName, false) != 0)
						continue;
					yield return entry.Key as string;
				}
			}
		}
		/// <summary>
		/// Uses the same choice of table as GetXamlNamespaces, but returns the recorded prefixes
		/// for one xmlns URI instead of scanning entries.
		/// </summary>
		public static IEnumerable<string> GetXamlPrefixes(INamespaceElement namespaceElement, string xamlNamespace) {
			if (namespaceElement == null)
				return null;
			var project = namespaceElement.Project;
			if (project == null) {
				var assemblyModel = namespaceElement.AssemblyModel as AssemblyModelBase;
				if (assemblyModel == null)
					return null;
				return assemblyModel.XmlPrefixes[xamlNamespace];
			}
			var modelCache = project.SourceModel as ProjectSourceModelCache;
			if (modelCache == null)
				return null;
			return modelCache.GetXmlPrefixes(xamlNamespace);
		}
	}
}
