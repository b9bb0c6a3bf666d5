/*
 * Finds the namespace references in a source file that can be removed, and the namespaces the file
 * actually needs. For ordinary files, GetUnusedReferences gathers the file's references and calls
 * GetOptimalReferences. That method resolves the file, turns each used declaration into candidate
 * namespace names, and hands the result to CollectUnUsed, which compares each reference's names
 * with that set. CollectDuplicates then reports redundant repeats of the same name by comparing
 * how their scopes nest. XAML files take a separate path: repeated names, aliases with no
 * references outside their own element, and namespace definitions that a declaration filter
 * reports as unused. No state is kept between calls; each call passes its working tables and
 * collections as arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_OptimizeUsings
{
	#region NamespaceReferencesHelper
	/// <summary>
	/// Every member is static and the constructor is private, so the class cannot be instantiated
	/// from outside and serves only as a holder of helper methods.
	/// </summary>
	public class NamespaceReferencesHelper
	{
		private NamespaceReferencesHelper()
		{
		}

		#region GetFullName
		/// <summary>
		/// Gives an empty string for null so callers can test with IsNullOrEmpty. When a current
		/// language is available, its own full-name format is used; otherwise the element's
		/// FullName is used.
		/// </summary>
		static string GetFullName(IElement element)
		{
			if (element == null)
				return string.Empty;

			if (CodeRush.Language != null)
			{
				return CodeRush.Language.GetElementFullName(element);
			}
			return element.FullName;
		}
		#endregion

		#region ElementIsValidExtensionMethod
		/// <summary>
		/// True only for method elements that report themselves as extension methods; any other
		/// element kind gives false.
		/// </summary>
		private static bool ElementIsValidExtensionMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsExtensionMethod();
		}
		#endregion

		#region GetParentTypeOrNamespaceLocation
		/// <summary>
		/// Gives the full name of the element's immediate parent, but only when that parent is a
		/// type or a namespace. For an element from a referenced assembly, the first assembly alias
		/// that is non-empty and not "global" is put in front; for example, alias "Lib" and parent
		/// "Foo.Bar" give "Lib.Foo.Bar". A missing assembly model, assembly reference or alias list
		/// falls back to the plain parent name.
		/// </summary>
		static string GetParentTypeOrNamespaceLocation(IElement element)
		{
			if (element == null)
				return string.Empty;

			IElement parent = element.Parent;
			if (!(parent is ITypeElement) && !(parent is INamespaceElement))
				return string.Empty;

			string location = GetFullName(parent);
			if (string.IsNullOrEmpty(location))
				return string.Empty;

			if (element.InReferencedAssembly)
			{
				IAssemblyModel assemblyModel = element.AssemblyModel;
				if (assemblyModel == null)
					return location;

				AssemblyReference assembly = assemblyModel.Assembly as AssemblyReference;
				if (assembly == null)
					return location;

				IEnumerable<string> aliases = assembly.Aliases;
				if (aliases == null)
					return location;

				foreach (string alias in aliases)
				{
					// "global" is the default alias for C# extern aliases, so it adds nothing and
					// is passed over in favour of a real alias.
					if (!string.IsNullOrEmpty(alias) && alias != "global")
						return string.Format("{0}.{1}", alias, location);
				}
			}
			return location;
		}
		#endregion

		#region GetParentNamespaceLocationForExtensionMethod
		/// <summary>
		/// Extension methods come into scope by importing the namespace that contains their static
		/// class, not the class itself, so the enclosing namespace is a second candidate location.
		/// </summary>
		static string GetParentNamespaceLocationForExtensionMethod(IElement element)
		{
			if (element == null)
				return string.Empty;

			if (ElementIsValidExtensionMethod(element))
			{
				return GetFullName(element.ParentNamespace);
			}
			return string.Empty;
		}
		#endregion

		#region GetTypeLocation
		/// <summary>
		/// Covers references that name the declaration itself. Types, fields and methods give their
		/// own full name, and any other element kind gives an empty string.
		/// </summary>
		static string GetTypeLocation(IElement element)
		{
			if (element == null)
				return string.Empty;
			if (element is ITypeElement || element is IFieldElement || element is IMethodElement)
				return GetFullName(element);
			return string.Empty;
		}
		#endregion

		#region AddCurrentNamespaceToLocationIfNeeded
		/// <summary>
		/// Only for Basic-family languages, where a project's root namespace is an implicit prefix.
		/// For a declaration in the current project, the root namespace is prefixed unless it is
		/// already there. With root "MyApp": "Data" becomes "MyApp.Data", "MyApp.Data" stays as it
		/// is, and an empty location becomes "MyApp". Other languages, other projects, or an empty
		/// root namespace return the location unchanged, which may be null.
		/// </summary>
		static string AddCurrentNamespaceToLocationIfNeeded(string location, IProjectElement curProject, IProjectElement project)
		{
			#region check applicability
			if (CodeRush.Language == null || !CodeRush.Language.IsBasic)
				// Optimize using for C# is natural and not required
				return location;
			if (location == null || location.Length == 0)
				location = string.Empty;

			if (project == null || project != curProject || curProject.RootNamespace == null || curProject.RootNamespace.Length == 0)
				return location;

			#endregion

			#region Add current project root namespace to invalid location
			string rootNamespace = curProject.RootNamespace;
			if (location.Length == 0)
				return rootNamespace;
			// The trailing dot in the test matters: "MyAppX.Data" does not count as being under
			// "MyApp", so it is still prefixed to "MyApp.MyAppX.Data".
			if (location.StartsWith(rootNamespace + '.'))
				return location;

			return rootNamespace + '.' + location;
			#endregion
		}
		#endregion

		#region GetUnicNames
		/// <summary>
		/// Removes repeated names but keeps the order of first appearance, using a Hashtable for
		/// lookups; a null input returns null. Keys are compared exactly, so names that differ only
		/// in case are both kept.
		/// </summary>
		static StringCollection GetUnicNames(StringCollection names)
		{
			if (names == null)
				return null;

			StringCollection result = new StringCollection();
			Hashtable unicNames = new Hashtable();
			for (int i = 0, n = names.Count; i < n; i++)
			{
				string name = names[i];
				if (!unicNames.ContainsKey(name))
				{
					unicNames.Add(name, name);
					result.Add(name);
				}
			}
			return result;
		}
		#endregion

		#region GetNamespaceReferenceName
		/// <summary>
		/// Convenience overload for callers that need only the grouping name and can drop the
		/// qualified forms.
		/// </summary>
		static string GetNamespaceReferenceName(IElement reference)
		{
			string[] qualifiedNames;
			return GetNamespaceReferenceName(reference, out qualifiedNames);
		}
		/// <summary>
		/// The returned name is the alias for an alias reference and the reference's own name
		/// otherwise. qualifiedNames always starts with that name. For a non-alias reference it
		/// also holds the full name of the namespace the expression resolves to; for example, a
		/// reference named "Generic" that resolves to System.Collections.Generic gives both
		/// strings. A non-namespace-reference element gives an empty name and leaves qualifiedNames
		/// null.
		/// </summary>
		public static string GetNamespaceReferenceName(IElement reference, out string[] qualifiedNames)
		{
			string result = string.Empty;
			qualifiedNames = null;
			ArrayList qualifiedNamesList = new ArrayList();
			INamespaceReference namespaceReference = reference as INamespaceReference;
			if (namespaceReference == null)
				return result;

			if (namespaceReference.IsAlias && namespaceReference.NameExpression != null)
			{
				result = (namespaceReference.NameExpression as IElement).Name;
			}
			else
			{
				result = (namespaceReference as IElement).Name;
			}
			qualifiedNamesList.Add(result);

			if (!namespaceReference.IsAlias)
			{
				IExpression expression = namespaceReference.Expression;
				// GetDeclaration may give an unresolved element or one that is not a namespace;
				// the cast then yields null, GetFullName returns empty, and only the short name is
				// kept.
				string fullName = GetFullName((expression != null ? (expression as IElement).GetDeclaration() : null) as INamespaceElement);
				if (!string.IsNullOrEmpty(fullName))
					qualifiedNamesList.Add(fullName);
			}

			qualifiedNames = qualifiedNamesList.ToArray(typeof(string)) as string[];
			return result;
		}
		#endregion

		#region GetElementScope
		/// <summary>
		/// Picks the narrowest container for a reference: its member, else its type, else its
		/// namespace, else its file. Duplicate detection compares these scopes by nesting. The
		/// element must be non-null.
		/// </summary>
		static IElement GetElementScope(IElement element)
		{
			IElement scope = element.ParentMember;
			if (scope != null)
				return scope;

			scope = element.ParentType;
			if (scope != null)
				return scope;

			scope = element.ParentNamespace;
			if (scope != null)
				return scope;

			return element.FirstFile;
		}
		#endregion

		#region GetParentNamespaces
		/// <summary>
		/// Walks outward through every enclosing namespace, innermost first, and records each full
		/// name. When the project has a root namespace, that root and the language's type access
		/// operator are put in front. CollectUnUsed uses the list to report a reference that names
		/// a namespace the reference itself sits in.
		/// </summary>
		static StringCollection GetParentNamespaces(IElement element)
		{
			StringCollection namespaces = new StringCollection();
			IProjectElement project = element.Project;
			IElement curElement = element;
			while (curElement != null)
			{
				curElement = curElement.ParentNamespace;
				if (curElement != null)
				{
					string nameSpace = curElement.FullName;
					if (project != null && project.RootNamespace != null && project.RootNamespace.Length > 0)
						nameSpace = project.RootNamespace + ParserServices.LanguageService.TypeAccessOperator + nameSpace;
					namespaces.Add(nameSpace);
				}
			}
			return namespaces;
		}
		#endregion

		#region Contains
		/// <summary>
		/// Linear search; String.Compare is given ignoreCase as the opposite of isCaseSensitive. A
		/// null collection, or a null or empty name, gives false.
		/// </summary>
		public static bool Contains(StringCollection names, string name, bool isCaseSensitive)
		{
			if (names == null || string.IsNullOrEmpty(name))
				return false;
			for (int i = 0, n = names.Count; i < n; i++)
			{
				if (String.Compare(names[i], name, !isCaseSensitive) == 0)
					return true;
			}
			return false;
		}
		/// <summary>
		/// True as soon as any one of the qualified names is found; a null collection or a null
		/// sequence gives false. Lazy sequences such as the XAML mapping are only enumerated here.
		/// </summary>
		public static bool Contains(StringCollection names, IEnumerable<string> qualifiedNames, bool isCaseSensitive)
		{
			if (names == null || qualifiedNames == null)
				return false;
			foreach (string qualifiedName in qualifiedNames)
			{
				if (Contains(names, qualifiedName, isCaseSensitive))
					return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Order matters here: CollectUnUsed fills processedReferences, grouping every reference by
		/// name, and CollectDuplicates then reads those groups to add redundant repeats. An absent
		/// or empty reference list gives null, not an empty collection.
		/// </summary>
		static IElementCollection GetUnusedReferences(ISourceFile file, IElementCollection allReferences, StringCollection usedNamespaces)
		{
			if (allReferences == null || allReferences.Count == 0)
				return null;

			Hashtable processedReferences = new Hashtable();
			IElementCollection result = CollectUnUsed(file, allReferences, usedNamespaces, processedReferences);
			CollectDuplicates(processedReferences, result);		
			return result;
		}

		#region CollectDuplicates
		/// <summary>
		/// Only groups with two or more references can hold duplicates. A duplicate is added only
		/// if CollectUnUsed has not already reported it. GetUnUsedDuplicates removes items from
		/// each group's collection, so the table's groups are used up by this pass.
		/// </summary>
		private static void CollectDuplicates(Hashtable processedReferences, IElementCollection result)
		{
			if (processedReferences == null || result == null)
				return;
			IDictionaryEnumerator enumerator = processedReferences.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElementCollection references = enumerator.Value as IElementCollection;
				if (references != null && references.Count > 1)
				{
					IElementCollection duplicates = GetUnUsedDuplicates(references);
					if (duplicates != null)
					{
						foreach (IElement element in duplicates)
						{
							if (!result.Contains(element))
								result.Add(element);
						}
					}
				}
			}
		}
		#endregion

		#region IsAspxCodeBehind
		/// <summary>
		/// Matches code-behind names such as "Default.aspx.cs" by looking for ".aspx." anywhere in
		/// the file name.
		/// </summary>
		private static bool IsAspxCodeBehind(SourceFile file)
		{
			if (file == null)
				return false;
			string name = file.Name;
			return name != null && name.Contains(".aspx.");
		}
		#endregion

		#region GetImportedNamespaces
		/// <summary>
		/// Returns the project's imported namespaces, except for C# code-behind of .aspx pages in
		/// web applications or web sites. For those files it returns null, so no reference counts
		/// as already imported by the project.
		/// </summary>
		private static StringCollection GetImportedNamespaces(ProjectElement project, SourceFile file)
		{
			if (project == null)
				return null;
			StringCollection result = project.ImportedNamespaces;
			
			string fileLang = ParserServices.LanguageService.GetFileLanguageID(file);
			if (project.IsWebApplication || project.IsWebSite)
			{
				if (IsAspxCodeBehind(file) && ParserServices.LanguageService.IsCSharpLanguage(fileLang))
				{
					result = null;
				}
			}
			return result;
		}
		#endregion

		#region GetMeppedNamespaces
		/// <summary>
		/// Lazily yields the namespace names mapped to the given XML namespace name. It yields
		/// nothing when the name is empty, when the table is null, or when the name has no entry.
		/// </summary>
		public static IEnumerable<string> GetMeppedNamespaces(IDictionary<string, IList<NamespaceInfo>> xamlReferencedNamespaces, string xmlNamespaceName)
		{
			if (string.IsNullOrEmpty(xmlNamespaceName) || xamlReferencedNamespaces == null || !xamlReferencedNamespaces.ContainsKey(xmlNamespaceName))				
				yield break;
			IList<NamespaceInfo> namespaces = xamlReferencedNamespaces[xmlNamespaceName];
			foreach (var info in namespaces)
				yield return info.NamespaceName;
		}
		#endregion

		#region GetXamlReferencedNamespaces
		/// <summary>
		/// Gives the XAML namespace mapping of the file's project only for XAML files, and null for
		/// everything else.
		/// </summary>
		internal static IDictionary<string, IList<NamespaceInfo>> GetXamlReferencedNamespaces(ISourceFile file)
		{
			if (file == null || !SourceModelUtils.IsXamlFile(file))
				return null;
			return XamlNamespaceHelper.GetReferencedNamespaces(file.Project as ProjectElement);
		}
		#endregion

		#region CollectUnUsed
		/// <summary>
		/// A reference is kept only when all of these hold: one of its qualified names or mapped
		/// XAML namespaces is among the used namespaces, none of its names is already a project
		/// import, and its name is not one of its own enclosing namespaces. Every other reference
		/// is reported as unused. A null argument gives an empty result rather than null.
		/// </summary>
		private static IElementCollection CollectUnUsed(ISourceFile file, IElementCollection allReferences,
			StringCollection usedNamespaces, Hashtable processedReferences)
		{
			IElementCollection result = new IElementCollection();

			if (allReferences == null || usedNamespaces == null || processedReferences == null)
				return result;

			// Project imports are taken from the active project, not from the file's own project.
			StringCollection importedNamespaces = GetImportedNamespaces(ParserServices.SourceModelService.ActiveProject, file as SourceFile);
			IDictionary<string, IList<NamespaceInfo>> xamlReferencedNamespaces = GetXamlReferencedNamespaces(file as SourceFile);

			foreach (IElement element in allReferences)
			{
				if (element == null)
					continue;

				// Each non-null reference, XML namespace attributes included, is registered for
				// duplicate detection before the skip below. XML namespace attributes can
				// therefore still be reported later as duplicates, but never by the usage test.
				AddReference(processedReferences, element);
				if (element.ElementType == LanguageElementType.XmlNsAttribute)
					continue;

				string[] qualifiedNames;
				string namespaceReferenceName = GetNamespaceReferenceName(element, out qualifiedNames);
				StringCollection parentNamespaces = GetParentNamespaces(element);
				bool isCaseSensitive = ParserServices.LanguageService != null && ParserServices.LanguageService.IsCaseSensitive;
				IEnumerable<string> xamlNamespaces = GetMeppedNamespaces(xamlReferencedNamespaces, namespaceReferenceName);
				if ((Contains(usedNamespaces, qualifiedNames, isCaseSensitive) ||
					Contains(usedNamespaces, xamlNamespaces, isCaseSensitive)) &&
					!Contains(importedNamespaces, qualifiedNames, isCaseSensitive) &&
					!parentNamespaces.Contains(namespaceReferenceName))
					continue;
				result.Add(element);
			}
			return result;
		}
		#endregion

		#region GetUnUsedDuplicates
		/// <summary>
		/// Maps each reference to its scope before the recursive pass. AddReference never puts the
		/// same element into a group twice, so Hashtable.Add never meets a repeated key.
		/// </summary>
		private static IElementCollection GetUnUsedDuplicates(IElementCollection references)
		{
			Hashtable scopes = new Hashtable();

			foreach (IElement element in references)
			{
				IElement scope = GetElementScope(element);
				if (scope != null)
					scopes.Add(element, scope);
			}
			return GetUnUsedDuplicates(scopes, references);
		}
		/// <summary>
		/// Keeps the reference with the widest scope and reports every reference whose scope lies
		/// inside it. It removes both from the group and repeats on what is left until at most one
		/// remains. Each pass removes at least the widest reference, so the recursion ends. For
		/// example, with one reference at file level and others inside namespaces, the file-level
		/// one stays and all the others are reported.
		/// </summary>
		private static IElementCollection GetUnUsedDuplicates(Hashtable scopes, IElementCollection references)
		{
			if (references == null || references.Count <= 1)
				return null;

			IElement largestScopeReference = GetLargestScopeReference(scopes, references);
			if (largestScopeReference == null)
				return null;

			IElementCollection innerReferences = GetInnerReferences(largestScopeReference, scopes, references);
			references.Remove(largestScopeReference);

			IElementCollection result = new IElementCollection();
			if (innerReferences != null)
			{
				foreach (IElement element in innerReferences)
				{
					result.Add(element);
					references.Remove(element);
				}
			}

			if (references.Count <= 1)
				return result;

			IElementCollection otherResult = GetUnUsedDuplicates(scopes, references);

			if (otherResult != null)
				foreach (IElement element in otherResult)
					result.Add(element);
			return result;
		}
		/// <summary>
		/// Collects the other references whose scope lies inside the widest reference's scope; the
		/// widest reference itself is skipped.
		/// </summary>
		private static IElementCollection GetInnerReferences(IElement largestScopeReference, Hashtable scopes, IElementCollection references)
		{
			IElementCollection result = new IElementCollection();
			if (largestScopeReference == null || scopes == null || references == null)
				return result;

			IElement largestScope = scopes[largestScopeReference] as IElement;
			foreach (IElement element in references)
			{
				if (element == largestScopeReference)
					continue;
				IElement elementScope = scopes[element] as IElement;
				if (IsInnerScope(largestScope, elementScope))
					result.Add(element);
			}
			return result;
		}
		/// <summary>
		/// Scans in order and moves to a reference whenever the current widest scope lies inside
		/// that reference's scope. Because IsInnerScope treats a file as enclosing any scope, two
		/// file-level references [A, B] end with B chosen. GetInnerReferences then reports A, so
		/// the last file-level duplicate is the one kept.
		/// </summary>
		private static IElement GetLargestScopeReference(Hashtable scopes, IElementCollection references)
		{
			IElement largestScope = null;
			int indexOfLargestScopeReference = -1;
			for (int i = 0; i < references.Count; i++)
			{
				IElement scope = scopes[references[i]] as IElement;
				if (largestScope == null || IsInnerScope(scope, largestScope))
				{
					largestScope = scope;
					indexOfLargestScopeReference = i;
				}
			}
			if (indexOfLargestScopeReference >= 0)
				return references[indexOfLargestScopeReference];
			else
				return null;
		}
		#endregion
		#region AddReference
		/// <summary>
		/// Groups references by the name GetNamespaceReferenceName gives them, creating a group the
		/// first time a name is seen and ignoring an element already in its group.
		/// </summary>
		private static void AddReference(Hashtable processedReferences, IElement reference)
		{
			string namespaceReferenceName = GetNamespaceReferenceName(reference);
			IElementCollection references = processedReferences[namespaceReferenceName] as IElementCollection;
			if (references == null)
			{
				references = new IElementCollection();
				processedReferences.Add(namespaceReferenceName, references);
			}
			if (!references.Contains(reference))
				references.Add(reference);
		}
		#endregion
		#region IsInnerScope
		/// <summary>
		/// True when scope2 sits under scope1, and always true when scope1 is a source file, even
		/// when both are the same file. A null scope gives false.
		/// </summary>
		private static bool IsInnerScope(IElement scope1, IElement scope2)
		{
			if (scope1 == null || scope2 == null)
				return false;

			if (scope2.IsParentedBy(scope1))
				return true;
			return scope1 is ISourceFile;
		}
		#endregion

		#region Namespace References Helpers
		#region Collect Namespace References
		/// <summary>
		/// Passes each child node to CollectNamespaceReferences with the same scope; a null or
		/// empty list adds nothing.
		/// </summary>
		static void CollectNamespaceReferencesFromNodes(LanguageElement scope, NodeList nodes,
			Dictionary<LanguageElement, NamespaceReferenceGroup> groups)
		{
			if (nodes == null || nodes.Count == 0)
				return;
			for (int i = 0, n = nodes.Count; i < n; i++)
				CollectNamespaceReferences(scope, nodes[i] as LanguageElement, groups);
		}
		/// <summary>
		/// Skips comments and XML doc comments. A namespace reference joins the group of the
		/// current scope, which is created on first use. A container that qualifies for searching
		/// becomes the scope for its own children, so references inside a namespace group apart
		/// from those at file level.
		/// </summary>
		static void CollectNamespaceReferences(LanguageElement scope, LanguageElement element,
			Dictionary<LanguageElement, NamespaceReferenceGroup> groups)
		{
			if (element == null || element is Comment || element is XmlDocComment)
				return;

			NamespaceReference namespaceReference = element as NamespaceReference;
			if (namespaceReference != null)
			{
				NamespaceReferenceGroup referenceGroup;
				if (!groups.TryGetValue(scope, out referenceGroup))
				{
					referenceGroup = new NamespaceReferenceGroup();
					groups.Add(scope, referenceGroup);					
				}
				referenceGroup.AddReference(namespaceReference);
			}
			else if (NeedsRecuriveReferenceSearching(element))
			{
				CollectNamespaceReferencesFromNodes(element, element.DetailNodes, groups);
				CollectNamespaceReferencesFromNodes(element, element.Nodes, groups);
			}
		}
		/// <summary>
		/// Flat variant: it adds namespace references and HTML attributes that resolve to a XAML
		/// namespace reference. It descends into children only when recursiveSearch is set and the
		/// element qualifies as a container.
		/// </summary>
		static void CollectNamespaceReferences(LanguageElement scope, LanguageElementCollection collection, bool recursiveSearch)
		{
			if (scope == null)
				return;
			if (scope is NamespaceReference)
				collection.Add(scope);
			else if (GetXamlNamespaceReference(scope as HtmlAttribute) != null)
				collection.Add(scope);

			if (recursiveSearch && NeedsRecuriveReferenceSearching(scope))
			{
				CollectNamespaceReferencesFromNodes(scope.DetailNodes, collection, recursiveSearch);
				CollectNamespaceReferencesFromNodes(scope.Nodes, collection, recursiveSearch);
			}
		}
		static void CollectNamespaceReferencesFromNodes(NodeList nodes, LanguageElementCollection collection, bool recursiveSearch)
		{
			if (nodes == null || nodes.Count == 0)
				return;
			for (int i = 0, n = nodes.Count; i < n; i++)
				CollectNamespaceReferences(nodes[i] as LanguageElement, collection, recursiveSearch);
		}
		/// <summary>
		/// Decides which elements may hold namespace references. Files and namespaces always may.
		/// In XAML only HTML elements may, and when the language service reports C++, members may;
		/// everything else is not searched.
		/// </summary>
		static bool NeedsRecuriveReferenceSearching(IElement scope)
		{
			if (scope == null)
				return false;

			if (scope is ISourceFile || scope is INamespaceElement)
				return true;

			if (ParserServices.LanguageService == null)
				return false;

			string langID = ParserServices.LanguageService.GetLanguageID(scope);
			if (ParserServices.LanguageService.IsXAMLLanguage(langID))
				return scope is HtmlElement;
			if (ParserServices.LanguageService.IsCPlusPlus)
				return MemberFilter.IsMember(scope);
			return false;
		}
		/// <summary>
		/// Finds the XAML element at the start of the attribute's value and returns it if it is a
		/// namespace reference. Otherwise it returns its nearest ancestor of that kind, or null.
		/// </summary>
		public static INamespaceReference GetXamlNamespaceReference(HtmlAttribute attribute)
		{
			if (attribute == null)
				return null;

			IElement xamlElement = XamlResolvingHelper.FindXamlElement(attribute, attribute.ValueRange.Start);
			if (xamlElement == null)
				return null;
			if (xamlElement is INamespaceReference)
				return xamlElement as INamespaceReference;
			return xamlElement.GetParent(LanguageElementType.NamespaceReference) as INamespaceReference;

		}
		#endregion
		#endregion

		#region Collect Parent Locations
		/// <summary>
		/// Builds the candidate namespace strings under which a declaration could be imported: its
		/// parent type or namespace, the namespace of an extension method, and its own full name.
		/// For a declaration in a module, the module's own parent location is added as well. Empty
		/// strings are dropped but repeats are not. The declaration must be non-null because its
		/// Parent is read directly.
		/// </summary>
		public static List<string> CollectionParentLocations(IElement declaration)
		{
			List<string> result = new List<string>();
			string location = GetParentTypeOrNamespaceLocation(declaration);
			if (!string.IsNullOrEmpty(location))
				result.Add(location);
			location = GetParentNamespaceLocationForExtensionMethod(declaration);
			if (!string.IsNullOrEmpty(location))
				result.Add(location);
			location = GetTypeLocation(declaration);
			if (!string.IsNullOrEmpty(location))
				result.Add(location);
			if (declaration.Parent is IModuleElement)
			{
				location = GetParentTypeOrNamespaceLocation(declaration.Parent);
				if (!string.IsNullOrEmpty(location))
					result.Add(location);
			}
			return result;

		}
		/// <summary>
		/// Applies the Basic root-namespace adjustment to each candidate and appends only non-empty
		/// names not already in the result; that check is exact and case-sensitive.
		/// </summary>
		public static void CollectParentLocations(StringCollection result,
			IProjectElement curProject, IElement declaration, IProjectElement project)
		{
			foreach (string location in CollectionParentLocations(declaration))
			{
				string fixedLocation = AddCurrentNamespaceToLocationIfNeeded(location, curProject, project);
				if (!string.IsNullOrEmpty(fixedLocation) && !result.Contains(fixedLocation))
					result.Add(fixedLocation);
			}
		}
		#endregion

		#region GetCRefDeclarationsFromFile
		/// <summary>
		/// Resolves the value of each cref attribute in XML doc comments, so that declarations
		/// named only in documentation still count as used. Unresolved or empty values are skipped.
		/// </summary>
		private static ArrayList GetCRefDeclarationsFromFile(ISourceTreeResolver resolver, SourceFile file)
		{
			ArrayList declarations = new ArrayList();
			if (resolver == null || file == null)
				return declarations;

			IElementFilter filter = new CRefAttributeFilter();

			foreach (IElement element in new ElementEnumerable(file, filter, true))
			{
				XmlAttribute attribute = element as XmlAttribute;
				if (attribute == null)
					continue;
				string name = attribute.Value;
				if (string.IsNullOrEmpty(name))
					continue;
				IElement decl = resolver.ResolveFirst(attribute, name);
				if (decl != null)
					declarations.Add(decl);
			}

			return declarations;
		}
		class CRefAttributeFilter : IElementFilter
		{
			#region IElementFilter Members

			/// <summary>
			/// Matches only cref attributes; SkipChildren returning false makes the enumeration
			/// visit the whole tree.
			/// </summary>
			public bool Apply(IElement element)
			{
				return element != null && element.ElementType == LanguageElementType.CRefNodeAttribute;
			}

			public bool SkipChildren(IElement element)
			{
				return false;
			}

			#endregion
		}
		#endregion
		#region DeclarationIsInParentNamespace
		/// <summary>
		/// True when the declaration is a direct child of any namespace that encloses the
		/// reference, checked from the innermost namespace outward; such a declaration needs no
		/// import at that reference.
		/// </summary>
		private static bool DeclarationIsInParentNamespace(IElement declaration, IElement reference)
		{
			if (reference == null)
				return false;

			for (INamespaceElement parent = reference.ParentNamespace; parent != null; parent = parent.ParentNamespace)
			{
				if (parent.Children != null && parent.Children.Contains(declaration))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True only when every recorded reference to the declaration lies in such an enclosing
		/// namespace. A missing mapping or an empty reference list gives false, so the declaration
		/// still counts as needing an import.
		/// </summary>
		private static bool DeclarationIsInParentNamespace(IElement declaration, ScopeResolveResult scopeResult)
		{
			if (scopeResult == null || declaration == null)
				return false;
			DeclarationReferencesMapping mapping = scopeResult.GetDeclarationReferencesMapping();
			if (mapping == null)
				return false;
			IElementCollection references = mapping[declaration];
			if (references == null || references.Count == 0)
				return false;
			foreach (IElement reference in references)
			{
				if (!DeclarationIsInParentNamespace(declaration, reference))
					return false;
			}
			return true;
		}
		#endregion
		#region GetNamespaceReferencesFromFile
		/// <summary>
		/// Enumerates every element of the file that is an INamespaceReference.
		/// </summary>
		public static IElementCollection GetNamespaceReferencesFromFile(ISourceFile file)
		{
			IElementCollection result = new IElementCollection();
			ElementTypeFilter filter = new ElementTypeFilter(typeof(INamespaceReference));
			foreach (IElement element in SourceModelUtils.GetElementEnumerator(file, filter))
				result.Add(element);
			return result;
		}
		/// <summary>
		/// Starts at the file's top-level nodes; with recursiveSearch false only those nodes
		/// themselves are tested.
		/// </summary>
		public static LanguageElementCollection GetNamespaceReferencesFromFile(SourceFile file, bool recursiveSearch)
		{
			if (file == null)
				return null;

			LanguageElementCollection references = new LanguageElementCollection();
			CollectNamespaceReferencesFromNodes(file.Nodes, references, recursiveSearch);
			return references;
		}
		/// <summary>
		/// Files are handed to the file overload. For any other node, its children are searched
		/// whenever the node qualifies, whatever recursiveSearch is; the flag only governs deeper
		/// levels.
		/// </summary>
		public static LanguageElementCollection GetNamespaceReferencesFromNode(LanguageElement scope, bool recursiveSearch)
		{
			if (scope == null)
				return null;
			if(scope is SourceFile)
				return GetNamespaceReferencesFromFile((SourceFile)scope, recursiveSearch);

			LanguageElementCollection references = new LanguageElementCollection();
			if (scope is NamespaceReference)
				references.Add(scope);

			if (NeedsRecuriveReferenceSearching(scope))
			{
				CollectNamespaceReferencesFromNodes(scope.DetailNodes, references, recursiveSearch);
				CollectNamespaceReferencesFromNodes(scope.Nodes, references, recursiveSearch);
			}
			return references;
		}
		/// <summary>
		/// Returns one group per scope that holds references, in the dictionary's enumeration
		/// order; a null file gives null.
		/// </summary>
		public static NamespaceReferenceGroup[] GetNamespaceReferenceGroupsFromFile(SourceFile file)
		{
			if (file == null)
				return null;
			Dictionary<LanguageElement, NamespaceReferenceGroup> groups = new Dictionary<LanguageElement, NamespaceReferenceGroup>();
			CollectNamespaceReferencesFromNodes(file, file.Nodes, groups);

			return groups.Values.ToArray();
		}
		#endregion
		#region GetOptimalReferences
		public static StringCollection GetOptimalReferences(ISourceFile file, IElementCollection presentNamespaceReferences)
		{
			return GetOptimalReferences(null, file, presentNamespaceReferences);
		}
		/// <summary>
		/// Order matters: the filter needs its Resolver set before Resolve runs. The filter reports
		/// query expressions, which add "System.Linq" because query syntax needs it, and it reports
		/// the aliases in use. Declarations come from the resolve result, plus cref targets for
		/// opened files. Each declaration not already visible through an enclosing namespace is
		/// turned into candidate locations.
		/// </summary>
		public static StringCollection GetOptimalReferences(ScopeResolveResult cache, ISourceFile file, IElementCollection presentNamespaceReferences)
		{
			StringCollection result = new StringCollection();
			
			OptimizeReferencesFilter filter = new OptimizeReferencesFilter(file, presentNamespaceReferences);
			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
			resolver.ResolvedResultCache = cache;
			filter.Resolver = resolver;
			ScopeResolveResult resolveResult = resolver.Resolve(file, true);

			if (filter.HasQueries)
				result.Add("System.Linq");
			string[] usedAliases = filter.UsedAliases;
			if (usedAliases != null && usedAliases.Length > 0)
				result.AddRange(usedAliases);

			ArrayList declarations = new ArrayList();
			if (resolveResult.Declarations != null)
			{
				declarations.AddRange(resolveResult.Declarations);
			}
			SourceFile sourceFile = file as SourceFile;
			if (sourceFile != null && sourceFile.IsOpened)
			{
				ArrayList cRefDeclarations = GetCRefDeclarationsFromFile(resolver.Resolver, file as SourceFile);
				if (cRefDeclarations != null)
					declarations.AddRange(cRefDeclarations);
			}
			if (declarations == null || declarations.Count == 0)
			{
				return result;
			}
			IProjectElement curProject = file.Project;
			for (int i = 0, n = declarations.Count; i < n; i++)
			{
				IElement declaration = declarations[i] as IElement;
				if (declaration == null || DeclarationIsInParentNamespace(declaration, resolveResult))
					continue;
				IProjectElement project = declaration.Project;
				CollectParentLocations(result, curProject, declaration, project);
			}
			return result;
		}
		#endregion

		#region GetUnusedReferences
		/// <summary>
		/// Same as the overload below, with no cached resolve result.
		/// </summary>
		public static IEnumerable<IElement> GetUnusedReferences(ISourceFile file, OptimizeReferencesOptions options)
		{
			return GetUnusedReferences(null, file, options);
		}
		/// <summary>
		/// Returns null when the file has no namespace references. When KeepReferencesList is set,
		/// each name in ReferencesToLeaveList is added to the used set, so references with those
		/// names are never reported by the usage test.
		/// </summary>
		public static IEnumerable<IElement> GetUnusedReferences(ScopeResolveResult resolveResult, ISourceFile file, OptimizeReferencesOptions options)
		{
			if (SourceModelUtils.IsXamlFile(file))
				return GetUnusedReferencesForXAML(resolveResult, file, options);

			IElementCollection presentNamespaceReferences = GetNamespaceReferencesFromFile(file);
			if (presentNamespaceReferences == null || presentNamespaceReferences.Count == 0)
				return null;

			StringCollection usedNamespaces = GetOptimalReferences(resolveResult, file, presentNamespaceReferences);

			if (usedNamespaces == null)
				return null;

			if (options != null && options.KeepReferencesList)
			{
				foreach (string nameSpace in options.ReferencesToLeaveList)
				{
					if (!usedNamespaces.Contains(nameSpace))
						usedNamespaces.Add(nameSpace);
				}
			}

			return GetUnusedReferences(file, presentNamespaceReferences, usedNamespaces);
		}
		#endregion

		/// <summary>
		/// Works in three passes. First come repeated names: with A1, A2 and A3 sharing a name, A1
		/// reports A2, A2 is skipped, and A3 reports A1, so A3 survives. Second, alias references
		/// whose parent element has no references outside its own range are reported. Third, unused
		/// non-alias namespace definitions come from the declaration filter.
		/// </summary>
		public static IEnumerable<IElement> GetUnusedReferencesForXAML(ScopeResolveResult resolveResult,
			ISourceFile file, OptimizeReferencesOptions options)
		{
			IEnumerable<IElement> presentNamespaceReferences = GetNamespaceReferencesFromFile(file);
			if (presentNamespaceReferences == null)
				return null;
			List<IElement> result = new List<IElement>();
			
			foreach (var element in presentNamespaceReferences)
			{ 
				if (result.Contains(element))
					continue;
				IElement reference = presentNamespaceReferences.FirstOrDefault(x => x != element && !result.Contains(x) && x.Name == element.Name);
				if(reference != null)
					result.Add(reference);
			}
			ISourceTreeResolver sourceResolver = resolveResult != null ? resolveResult.Resolver : 
				new SourceTreeResolver();
			ReferenceSearcher searcher = new ReferenceSearcher(sourceResolver);
			foreach (var item in presentNamespaceReferences)
			{ 
				INamespaceReference reference = item as INamespaceReference;
				if (reference != null &&
					reference.IsAlias && 
					reference.NameExpression != null && 
					!string.IsNullOrEmpty(reference.NameExpression.Name) &&
					!result.Contains(item))
				{ 
					IEnumerable<IElement> links = searcher.FindLiteReferences(file, reference.Parent, 2);
					if (!FilterByRange(reference.Parent, links).Any())
						result.Add(item);
				}
			}
			var notAlias = presentNamespaceReferences.Where(x => x is INamespaceReference).Cast<INamespaceReference>().Where(x => !x.IsAlias);
			IEnumerable<IElement> definitions = GetUnusedNamespaceDefinitions(file, notAlias, resolveResult);
			result.AddRange(definitions);
			return result;
		}

		/// <summary>
		/// Resolves the file with a declaration filter that records unused namespace definitions.
		/// If resolving ends with ScopeResolveAbortException, the exception is swallowed and
		/// whatever the filter has gathered is still returned.
		/// </summary>
		private static IEnumerable<IElement> GetUnusedNamespaceDefinitions(ISourceFile file, IEnumerable<INamespaceReference> notAlias, ScopeResolveResult cache)
		{
			OptimizeReferencesFilter filter = new OptimizeReferencesFilter(file, notAlias);
			ScopeReferencesResolver referenceResolver = new ScopeReferencesResolver(filter);
			referenceResolver.ResolvedResultCache = cache;
			filter.Resolver = referenceResolver;

			XAMLDeclarationFilter declFilter = new XAMLDeclarationFilter(notAlias, file);
			try
			{
				referenceResolver.Resolve(file, true, false, null, declFilter);
			}
			catch (XAMLDeclarationFilter.ScopeResolveAbortException)
			{ }
			return declFilter.UnusedNamespaceDefinitions;
		}
		/// <summary>
		/// Lazily yields only those references that do not fall within the element or any of its
		/// descendants.
		/// </summary>
		private static IEnumerable<IElement> FilterByRange(IElement element, IEnumerable<IElement> references)
		{
			foreach (var item in references)
			{ 
				if(!IsChild(element, item))
					yield return item;
			}
		}

		/// <summary>
		/// A reference counts as inside when the first name range of the element, or of any
		/// descendant found through recursion, contains the reference's first name range.
		/// </summary>
		private static bool IsChild(IElement element, IElement item)
		{
			if (element == null || item == null) return false;
			if (element.FirstNameRange.Contains(item.FirstNameRange))
				return true;

			if (element.Children == null || element.Children.Count == 0)
				return false;

			foreach (IElement child in element.Children)
			{ 
				if(IsChild(child, item))
					return true;
			}
			return false;
		}
	}
	#endregion
}
