/*
 * Resolves a name to elements of the source model by searching several places: script files, the
 * base type of an ASP.NET page or XAML file, the project root namespace and enclosing namespaces,
 * imported namespaces and aliases, this/base references, generic type parameters and the members
 * of a type. Namespace lookups build full names from parts and hand them to FindElementByFullName
 * or FindElementByFullNameInsideUsedAssemblies. Imports are walked from last to first, so later
 * imports win in the first-match variants. Member lookup runs in a fixed order: name matching
 * (turning some C# properties into accessor methods), filtering by type-argument count, generic
 * activation, and then filtering by arguments and call context. No fields are declared here, so
 * these helpers share only the resolver's other members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		#region FindMembersInAnyFile
		/// <summary>
		/// Collects the lite elements matching name from every script file path that the project
		/// maps to a disk file with cached reference tables. Paths with no file node or no cache
		/// entry are skipped silently. Returns null for a null or empty path list, but an empty
		/// collection when paths exist and nothing matches.
		/// </summary>
		IElementCollection FindElementInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, StringCollection scriptFiles, string name) {
			if(scriptFiles == null || scriptFiles.Count == 0)
				return null;
			IElementCollection result = new IElementCollection();
			for(int i = 0; i < scriptFiles.Count; i++) {
				ISourceFile fileNode = project.FindDiskFile(scriptFiles[i]);
				if(fileNode != null) {
					// The as cast yields null when the cache holds another kind of object for the
					// file, and that is treated the same as a missing entry.
					FileReferencesCache tables = cache.FileTables[fileNode] as FileReferencesCache;
					if(tables != null) {
						IElementCollection members = FindMembers(tables.LiteElements, name);
						if(members != null)
							result.AddRange(members);
					}
				}
			}
			return result;
		}
		#endregion
		#region FindMembersInAspxPageBaseType
		/// <summary>
		/// Resolves the page's base type name relative to start, then looks for name among that
		/// type's own members. Only when none match does it search the whole inheritance hierarchy,
		/// so members declared on the base type itself take precedence over inherited ones of the
		/// same name.
		/// </summary>
		IElementCollection FindMembersInAspxPageBaseType(IElement start, ISourceFile fileNode, string name) {
			if(fileNode == null)
				return null;
			string baseType = fileNode.AspPageBaseType;
			IElement type = ResolveType(start, baseType);
			if(type == null)
				return null;
			IElementCollection members = FindMembers(type, start as IExpression, null, name, true);
			if(members != null && members.Count > 0)
				return members;
			return FindMembersInHierarchy(type, start as IExpression, null, name, true, true);
		}
		#endregion
		#region FindMembersInXamlBaseType
		/// <summary>
		/// Unlike the ASPX variant, it searches only the resolved type's declared members, not its
		/// hierarchy. It passes filterByArguments false, so members are kept even when they cannot
		/// be matched to arguments. An empty base type name returns null before any type resolution
		/// runs.
		/// </summary>
		IElementCollection FindMembersInXamlBaseType(IElement start, ISourceFile fileNode, string name) {
			if(fileNode == null)
				return null;
			string baseType = GetXamlBaseTypeName(fileNode);
			if(string.IsNullOrEmpty(baseType))
				return null;
			IElement type = ResolveType(start, baseType);
			if(type == null)
				return null;
			return FindMembers(type, start as IExpression, null, name, false, false);
		}
		/// <summary>
		/// Yields string.Empty, never null, for non-XAML files, for files that don't convert to a
		/// SourceFile, or for files with no x:Class qualified name. Otherwise it scans the tag
		/// attributes and returns the value of the first one whose name equals that qualified name
		/// under ordinal, case-sensitive string equality.
		/// </summary>
		string GetXamlBaseTypeName(ISourceFile fileNode) {
			if(!SourceModelUtils.IsXamlFile(fileNode))
				return string.Empty;
			SourceFile clone = fileNode.ToLanguageElement() as SourceFile;
			if(clone == null)
				return string.Empty;
			string xClassQualifiedName = SourceModelUtils.GetXamlClassQualifiedName(clone);
			if(string.IsNullOrEmpty(xClassQualifiedName))
				return string.Empty;
			ElementEnumerable attributes = new ElementEnumerable(clone, LanguageElementType.TagAttribute, true);
			foreach(HtmlAttribute attribute in attributes) {
				if(attribute.Name == xClassQualifiedName)
					return attribute.Value;
			}
			return string.Empty;
		}
		#endregion
		#region FindExtensionMethodsInReferencedNamespaces
		/// <summary>
		/// True only for a non-empty collection in which every element passes
		/// ElementFilters.IsMethod; a single non-method sharing the name, such as a field, means
		/// the collection is not a method group.
		/// </summary>
		bool IsMethodGroup(IElementCollection elements) {
			if(elements == null || elements.Count == 0)
				return false;
			foreach(IElement element in elements)
				if(!ElementFilters.IsMethod(element))
					return false;
			return true;
		}
		/// <summary>
		/// Joins the first partsCount namespace parts and then name, one pair at a time, through
		/// the array overload of GetFullName. For parts {"A","B","C"}, partsCount 2 and name "T",
		/// it starts with "A", joins it with "B", then joins that with "T". partsCount must be
		/// between 1 and the array length, or the indexing throws.
		/// </summary>
		string GetFullName(int partsCount, string[] rootNamespaceParts, string name) {
			string result = rootNamespaceParts[0];
			for(int i = 1; i < partsCount; i++) {
				result = GetFullName(new string[] { result, rootNamespaceParts[i] });
			}
			result = GetFullName(new string[] { result, name });
			return result;
		}
		/// <summary>
		/// Tries the name under the full project root namespace, then under each shorter prefix of
		/// it, longest first, and returns the first element found by full name. For root "A.B" and
		/// name "T" it tries T under A.B, then T under A; the bare name with no prefix is never
		/// tried here. Case sensitivity follows the language of start.
		/// </summary>
		IElement FindInRootParentNamespaces(IElement start, string name) {
			if(start == null || name == null || name == string.Empty) return null;
			IProjectElement project = GetProject(start);
			if(project == null) return null;
			string rootNamespace = project.RootNamespace;
			if(rootNamespace == null) return null;
			bool caseSensitive = IsLanguageCaseSensitive(start);
			string[] rootNamespaceParts = rootNamespace.Split('.');
			int partsCount = rootNamespaceParts.Length;
			for(int i = partsCount; i >= 1; i--) {
				string namespaceFullName = GetFullName(i, rootNamespaceParts, name);
				IElement type = FindElementByFullName(project, namespaceFullName, caseSensitive);
				if(type != null)
					return type;
			}
			return null;
		}
		/// <summary>
		/// Without an enclosing namespace declaration, it falls back to the root-namespace prefix
		/// search. With an enclosing namespace but no project, it searches that namespace and then
		/// its parents through LiteModelUtils. With a project, it defers to the project's
		/// FindElementInsideParentNamespace lookup.
		/// </summary>
		IElement FindInParentNamespaces(IElement start, string name) {
			if(start == null || name == null || name == string.Empty) return null;
			INamespaceElement currentNameSpace = GetParentNamespace(start);
			if(currentNameSpace == null) {
				return FindInRootParentNamespaces(start, name);
			}
			IProjectElement project = GetProject(start);
			if(project == null) {
				bool caseSensitive = IsLanguageCaseSensitive(start);
				IElement type = LiteModelUtils.FindTypeOrNamespace(currentNameSpace, name, true, caseSensitive);
				if(type != null) return type;
				type = LiteModelUtils.FindTypeOrNamespaceInParents(currentNameSpace, name, caseSensitive);
				if(type != null) return type;
				return null;
			}
			return FindInParentNamespacesAndNestedUsings(project, start, name);
		}
		/// <summary>
		/// A null start, an empty name or a missing project yields null before the project lookup
		/// runs.
		/// </summary>
		IElement FindInParentNamespacesAndNestedUsings(IProjectElement project, IElement start, string name) {
			if(start == null || string.IsNullOrEmpty(name))
				return null;
			if(project == null)
				return null;
			return project.FindElementInsideParentNamespace(start, name);
		}
		/// <summary>
		/// Returns types only: a namespace or other non-type result is discarded. HTML attributes
		/// and namespace declarations are excluded up front. The project's default-namespace lookup
		/// is tried first; if it gives no type, each file of start is searched in order, and the
		/// first type found wins.
		/// </summary>
		IElement FindInDefaultNamespace(IElement start, string name) {
			if(start == null || string.IsNullOrEmpty(name) || start is HtmlAttribute || start is INamespaceElement) return null;
			IProjectElement project = GetProject(start);
			IElement type = null;
			bool caseSensitive = IsLanguageCaseSensitive(start);
			if(project != null)
				type = FindInDefaultNamespace(project, name, caseSensitive);
			if(type != null && ElementFilters.IsType(type))
				return type;
			// A null file list ends the search after the project lookup; an empty list falls
			// through to null.
			if(start.Files == null) return null;
			foreach(ISourceFile file in start.Files) {
				type = LiteModelUtils.FindTypeOrNamespace(file, name, false, caseSensitive);
				if(type != null && ElementFilters.IsType(type))
					return type;
			}
			return null;
		}
		/// <summary>
		/// Combines each enclosing namespace, innermost first, with the import and the name, so an
		/// import written relative to an outer namespace still resolves. With Outer.Inner around
		/// start, import X and name T, it tries Outer.Inner + X + T, then Outer + X + T. The walk
		/// stops at the first parent that is not a namespace.
		/// </summary>
		IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive) {
			INamespaceElement currentNameSpace = GetParentNamespace(start);
			while(currentNameSpace != null) {
				string typeName = GetFullName(new string[] { currentNameSpace.FullName, import, name });
				IElement type = FindElementByFullName(project, typeName, isCaseSensitive);
				if(type != null)
					return type;
				currentNameSpace = currentNameSpace.Parent as INamespaceElement;
			}
			return null;
		}
		/// <summary>
		/// Runs the collection search with breakOnFirstFound true and returns its first element, or
		/// null. When checkTypesFirst holds namespaces back, a namespace is returned only if no
		/// import produced a type.
		/// </summary>
		IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace, bool checkTypesFirst) {
			IElementCollection results = FindInReferencedNamespaces(project, start, imports, name, isCaseSensitive, skipNamespace, checkTypesFirst, true);
			if(results != null && results.Count > 0)
				return results[0];
			return null;
		}
		/// <summary>
		/// For each import, it first tries the name qualified by the import, then the
		/// import-relative forms under the enclosing namespaces. Namespaces are dropped when
		/// skipNamespace is set. Elements not visible from imports are skipped, and so is every hit
		/// when start doesn't support nested search. With checkTypesFirst, namespace hits are held
		/// back and appended after all types.
		/// </summary>
		IElementCollection FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace, bool checkTypesFirst, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			List<IElement> nameSpaces = new List<IElement>();
			IElement type = null;
			// Walking in reverse means a later import's match is returned first when
			// breakOnFirstFound is set.
			for(int i = imports.Count - 1; i >= 0; i--) {
				string import = imports[i];
				string namerefFull = GetFullName(new string[] { import, name });
				type = FindElementByFullName(project, namerefFull, isCaseSensitive);
				if(type == null)
					type = FindInParentReferencedNamespaces(project, start, import, name, isCaseSensitive);
				if(type == null) {
					IElement nameSpace = FindElementByFullName(project, import, isCaseSensitive);
					if(nameSpace == null) continue;
				}
				if(type == null || (type is INamespaceElement && skipNamespace) || !IsVisibleFromImports(project, type) || !SupportsNestedSearch(start))
					continue;
				// Completion runs only on elements that are kept or held, not on skipped
				// candidates.
				CompleteElementIfNeeded(type);
				if(type is INamespaceElement && checkTypesFirst)
					nameSpaces.Add(type);
				else {
					result.Add(type);
					if(breakOnFirstFound)
						return result;
				}
			}
			if(checkTypesFirst && nameSpaces.Count > 0)
				result.AddRange(nameSpaces);
			return result;
		}
		IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name) {
			IElementCollection results = FindInReferencedNamespaces(project, file, imports, name, true);
			if(results != null && results.Count > 0)
				return results[0];
			return null;
		}
		/// <summary>
		/// The assembly-side counterpart of the project search: each import, last first, is joined
		/// with the name and looked up in the assemblies the file uses. Only visible hits are kept,
		/// and there is no parent-namespace or namespace-deferral handling.
		/// </summary>
		IElementCollection FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			IElement type = null;
			for(int i = imports.Count - 1; i >= 0; i--) {
				string import = imports[i];
				type = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(new string[] { import, name }));
				if(type != null && IsVisibleFromImports(project, type)) {
					CompleteElementIfNeeded(type);
					result.Add(type);
					if(breakOnFirstFound) {
						return result;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Appends every string of collection to target, keeping order and duplicates; a null
		/// target or a null or empty source does nothing.
		/// </summary>
		void AddStrings(StringCollection target, StringCollection collection) {
			if(target == null || collection == null || collection.Count == 0)
				return;
			foreach(string name in collection)
				target.Add(name);
		}
		/// <summary>
		/// Merges the file's imported namespaces with config-level imports when the project allows
		/// ASP imported namespaces. For web site projects only, it then adds Microsoft.VisualBasic
		/// to files whose extension is .vb, unless it is already listed. A null project yields
		/// null; otherwise a newly built collection is returned, so the caller's RemoveAt calls
		/// never alter the project's own lists.
		/// </summary>
		StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode) {
			if(project == null) return null;
			StringCollection result = new StringCollection();
			StringCollection names = project.GetFileImportedNamespaces(fileNode);
			AddStrings(result, names);
			if(project.CanUseAspImportedNamespaces) {
				StringCollection configNames = ((ProjectElement)project).ImportedConfigNamespaces;
				AddStrings(result, configNames);
			}
			string mnVisualBasic = "Microsoft.VisualBasic";
			if(!result.Contains(mnVisualBasic) && project is ProjectElement && ((ProjectElement)project).IsWebSite) {
				string fileName = fileNode.Name;
				string extension = Path.GetExtension(fileName);
				// string.Compare with ignoreCase true lets .VB or .Vb match as well.
				if(!string.IsNullOrEmpty(extension) && (string.Compare(extension, ".vb", true) == 0))
					result.Add(mnVisualBasic);
			}
			return result;
		}
		/// <summary>
		/// Treats each import that contains '=' as an alias: the text before the first '=' is the
		/// alias and the text after it is the target, both trimmed. For "Col = System.Collections"
		/// and name "Col", the alias matches and the element with full name "System.Collections" is
		/// looked up. Imports without '=' are ignored. Case sensitivity comes from the project
		/// rather than from a start element.
		/// </summary>
		IElementCollection FindAliasInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			for(int i = imports.Count - 1; i >= 0; i--) {
				string import = imports[i];
				if(string.IsNullOrEmpty(import)) continue;
				int equalChar = import.IndexOf("=");
				if(equalChar >= 0) {
					string alias = import.Substring(0, equalChar);
					if(string.IsNullOrEmpty(alias)) continue;
					alias = alias.Trim();
					if(!LiteModelUtils.NamesMatch(alias, name, project.IsCaseSensitiveLanguage)) continue;
					string target = import.Substring(equalChar + 1);
					if(string.IsNullOrEmpty(target)) continue;
					target = target.Trim();
					IElement type = FindElementByFullName(project, target, project.IsCaseSensitiveLanguage);
					if(type != null && IsVisibleFromImports(project, type)) {
						CompleteElementIfNeeded(type);
						result.Add(type);
						if(breakOnFirstFound) {
							return result;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Searches the namespaces available to the first file of start in stages. First, the
		/// file's using list is searched in used assemblies and then in the project. Second, the
		/// project's other imported namespaces are searched through aliases, assemblies and then
		/// the project, skipping any already in the using list. With breakOnFirstFound it returns
		/// after the first stage that yields anything; otherwise all results are concatenated. Bad
		/// input gives an empty collection, never null.
		/// </summary>
		IElementCollection FindInReferencedNamespaces(IElement start, string name, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			if(start == null || string.IsNullOrEmpty(name))
				return result;
			if(start.Files == null || start.Files.Count == 0)
				return result;
			ISourceFile file = start.Files[0];
			IProjectElement project = GetProject(start);
			if(project == null)
				return result;
			bool skipNamespace = CheckSkipNamespaces(start);
			bool caseSensitive = IsLanguageCaseSensitive(start);
			// Types always rank ahead of namespaces here, unlike FindInGlobalNamespaces, which
			// asks CheckTypesFirst.
			bool checkTypesFirst = true;
			SourceFile srcFile = file as SourceFile;
			StringCollection imports = new StringCollection();
			StringCollection namespaces;
			if(srcFile != null) {
				SortedList sortedlist = srcFile.UsingList;
				if(sortedlist != null) {
					// The sorted list's values come out in key order, and that order sets the
					// reverse-order priority of the searches below.
					for(int i = 0; i < sortedlist.Count; i++)
						imports.Add((string)sortedlist.GetByIndex(i));
				}
				if(imports != null && imports.Count > 0) {
					result.AddRange(FindInReferencedNamespaces(project, file, imports, name, breakOnFirstFound));
					if(breakOnFirstFound && result.Count > 0)
						return result;
					result.AddRange(FindInReferencedNamespaces(project, start, imports, name, caseSensitive, skipNamespace, checkTypesFirst, breakOnFirstFound));
					if(breakOnFirstFound && result.Count > 0)
						return result;
				}
			}
			namespaces = GetFileImportedNamespaces(project, file);
			if(namespaces != null && namespaces.Count > 0) {
				// Removing in reverse keeps the remaining indexes valid while deleting. It drops
				// namespaces that were already searched through the using list.
				for(int i = namespaces.Count - 1; i >= 0; i--) {
					string fileNamespace = namespaces[i];
					if(imports.Contains(fileNamespace))
						namespaces.RemoveAt(i);
				}
				if(namespaces.Count == 0)
					return result;
				// Alias and assembly results are both added before the check, so even with
				// breakOnFirstFound the result may hold hits from both.
				result.AddRange(FindAliasInReferencedNamespaces(project, file, namespaces, name, breakOnFirstFound));
				result.AddRange(FindInReferencedNamespaces(project, file, namespaces, name, breakOnFirstFound));
				if(breakOnFirstFound && result.Count > 0)
					return result;
				result.AddRange(FindInReferencedNamespaces(project, start, namespaces, name, caseSensitive, skipNamespace, checkTypesFirst, breakOnFirstFound));
				if(breakOnFirstFound && result.Count > 0)
					return result;
			}
			return result;
		}
		/// <summary>
		/// Rewrites each using of the first file into its global-namespace form through
		/// LiteModelUtils and drops any that yield an empty name. It searches those names in used
		/// assemblies first, then in the project with the language's checkTypesFirst and
		/// skipNamespace settings. Returns the first hit or null; a file without usings returns
		/// null at once.
		/// </summary>
		IElement FindInGlobalNamespaces(IElement start, string name) {
			if(start == null || string.IsNullOrEmpty(name))
				return null;
			IProjectElement project = GetProject(start);
			ISourceFile file = start.FirstFile;
			if(project == null || file == null)
				return null;
			IElement result = null;
			SortedList sortedlist = file.UsingList;
			if(sortedlist == null || sortedlist.Count == 0)
				return null;
			StringCollection imports = new StringCollection();
			for(int i = 0; i < sortedlist.Count; i++) {
				string import = sortedlist.GetByIndex(i) as string;
				if(string.IsNullOrEmpty(import))
					continue;
				string globalNamespaceName = LiteModelUtils.GetGlobalNamespaceName(import, file);
				if(!string.IsNullOrEmpty(globalNamespaceName))
					imports.Add(globalNamespaceName);
			}
			if(imports == null || imports.Count == 0)
				return null;
			result = FindInReferencedNamespaces(project, file, imports, name);
			if(result != null)
				return result;
			bool caseSensitive = IsLanguageCaseSensitive(start);
			bool checkTypesFirst = CheckTypesFirst(start);
			bool skipNamespace = CheckSkipNamespaces(start);
			return FindInReferencedNamespaces(project, start, imports, name, caseSensitive, skipNamespace, checkTypesFirst);
		}
		#endregion
		#region FindThisOrBaseReference
		IElement FindThisType(IElement element) {
			if(element == null)
				return null;
			return GetParentType(element);
		}
		/// <summary>
		/// Resolves the ancestor of the enclosing type through ResolveTypeAncestor; an element
		/// outside any type gives null.
		/// </summary>
		IElement FindBaseType(IElement element) {
			if(element == null)
				return null;
			ITypeElement container = GetParentType(element);
			if(container == null)
				return null;
			return ResolveTypeAncestor(container);
		}
		/// <summary>
		/// This references resolve to the enclosing type and base references to its ancestor. Any
		/// other element, including null, resolves to null.
		/// </summary>
		IElement FindThisOrBaseReference(IElement element) {
			IThisReferenceExpression thisReference = element as IThisReferenceExpression;
			if(thisReference != null)
				return FindThisType(thisReference);
			IBaseReferenceExpression baseReference = element as IBaseReferenceExpression;
			if(baseReference != null)
				return FindBaseType(baseReference);
			return null;
		}
		#endregion
		#region FindGenericElements
		/// <summary>
		/// Picks an element that carries access modifiers in a fixed priority, not by nesting
		/// distance: start itself if it is a member, else its parent method, property or event, and
		/// finally its parent type.
		/// </summary>
		IMemberElement GetAccessSpecifiedElement(IElement start) {
			if(start == null)
				return null;
			if(start is IMemberElement)
				return (IMemberElement)start;
			IMethodElement method = start.ParentMethod;
			if(method != null)
				return method;
			IPropertyElement property = start.ParentProperty;
			if(property != null)
				return property;
			IEventElement evnt = start.ParentEvent;
			if(evnt != null)
				return evnt;
			ITypeElement container = GetParentType(start);
			if(container != null)
				return container;
			return null;
		}
		/// <summary>
		/// Climbs from start through access-specified elements, continuing each time from the
		/// member's parent, until one is generic. A generic method inside a generic type is
		/// therefore found before the type. The loop ends with null when no member remains.
		/// </summary>
		IGenericElement GetClosestGenericElement(IElement start) {
			if(start == null)
				return null;
			IElement current = start;
			for(IMemberElement member = GetAccessSpecifiedElement(current); member != null; member = GetAccessSpecifiedElement(current)) {
				IGenericElement genericElement = member as IGenericElement;
				if(genericElement != null) return genericElement;
				current = member.Parent;
			}
			return null;
		}
		/// <summary>
		/// Matches by name using the case rule of the first parameter's language. The first match
		/// in declaration order wins, and null or empty inputs return null.
		/// </summary>
		ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name) {
			if(parameters == null || name == null || name.Length == 0)
				return null;
			int count = parameters.Count;
			if(count == 0)
				return null;
			bool caseSensitive = IsLanguageCaseSensitive(parameters[0]);
			for(int x = 0; x < count; x++) {
				ITypeParameter parameter = parameters[x];
				if(LiteModelUtils.NamesMatch(parameter.Name, name, caseSensitive))
					return parameter;
			}
			return null;
		}
		/// <summary>
		/// Searches type parameters outward, starting with the closest generic element and then
		/// moving to the next generic element beyond its parent. For T on a class and U on its
		/// generic method, U used inside the method matches the method's parameter, while T is
		/// found on the class in the next round. A generic element whose TypeParameters is null
		/// ends the search rather than moving on to outer elements.
		/// </summary>
		IElement FindTypeParameter(IElement start, string name) {
			if(start == null || name == null || name.Length == 0)
				return null;
			for(IElement current = start; current != null; current = current.Parent) {
				ITypeParameter parameter = null;
				IGenericElement genericElement = GetClosestGenericElement(current);
				if(genericElement == null) break;
				// Assigning the generic element to current makes the loop's Parent step move past
				// it, so the same element is not visited again.
				current = genericElement;
				ITypeParameterCollection parameters = genericElement.TypeParameters;
				if(parameters == null) break;
				parameter = FindTypeParameter(parameters, name);
				if(parameter != null) return parameter;
			}
			return null;
		}
		#endregion
		#region FindMembers
		/// <summary>
		/// Collects the get and set accessors of indexed properties whose own names match name;
		/// non-indexed properties and other members add nothing. Every item must be an
		/// IMemberElement, because the foreach casts each one.
		/// </summary>
		IElementCollection FindGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments) {
			if(members == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach(IMemberElement member in members) {
				IPropertyElement property = member as IPropertyElement;
				if(property != null && property.IsIndexed) {
					IMethodElement getMethod = property.GetMethod;
					if(getMethod != null && LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
						result.Add(getMethod);
					IMethodElement setMethod = property.SetMethod;
					if(setMethod != null && LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
						result.Add(setMethod);
				}
			}
			return result;
		}
		/// <summary>
		/// True when any parameter has a direction other than In; a missing method or parameter
		/// list counts as false.
		/// </summary>
		bool MethodHasNotInParameters(IMethodElement method) {
			if(method == null || method.Parameters == null)
				return false;
			foreach(IParameterElement parameter in method.Parameters) {
				if(parameter != null && parameter.Direction != ArgumentDirection.In)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Indexed properties always use accessors; other properties do only when their getter or
		/// setter has a parameter whose direction is not In.
		/// </summary>
		bool NeedUsePropertyAccessor(IPropertyElement property) {
			if(property == null)
				return false;
			if(property.IsIndexed) {
				return true;
			}
			return MethodHasNotInParameters(property.GetMethod) || MethodHasNotInParameters(property.SetMethod);
		}
		/// <summary>
		/// Builds a clone of the accessor whose parameter list starts with copies of the property's
		/// parameters, in order. A copy of the accessor's implicit variable follows when that
		/// variable is a parameter element. The clone is given the original's parent. Returns null
		/// if cloning fails, but returns the original method when the clone can't be modified or
		/// the property has no parameter list.
		/// </summary>
		IMethodElement AddPropertyParametersToAccessor(IMethodElement method, IPropertyElement property) {
			if(method == null || property == null)
				return null;
			IMethodElement newMethod = method.Clone() as IMethodElement;
			if(newMethod == null)
				return null;
			IMethodElementModifier modifyMethod = newMethod as IMethodElementModifier;
			if(modifyMethod == null)
				return method;
			IParameterElementCollection parameters = property.Parameters;
			if(parameters == null)
				return method;
			int index = 0;
			foreach(IParameterElement parameter in parameters) {
				if(parameter != null) {
					IParameterElement newParameter = parameter.Clone() as IParameterElement;
					if(newParameter != null) {
						// index advances only for parameters that were actually inserted, so null
						// or uncloneable parameters leave no gaps.
						modifyMethod.InsertParameter(index, newParameter);
						index++;
					}
				}
			}
			IParameterElement implicitParameter = method.ImplicitVariable as IParameterElement;
			if(implicitParameter != null) {
				IParameterElement newImplicitParameter = implicitParameter.Clone() as IParameterElement;
				if(newImplicitParameter != null) {
					modifyMethod.InsertParameter(index, newImplicitParameter);
				}
			}
			modifyMethod.SetParent(method.Parent);
			return newMethod;
		}
		/// <summary>
		/// Matches members by name. In C#, properties that need accessor treatment contribute their
		/// matching get and set methods instead of themselves. For indexed properties from source
		/// rather than referenced assemblies, those accessors are cloned with the property
		/// parameters prepended. Other members are added when their name matches. An event whose
		/// own name doesn't match is added once for each of its implicit elements whose name
		/// matches, so it can appear more than once.
		/// </summary>
		IElementCollection FindMembersOrGetSetMethods(IElement start, System.Collections.ICollection members, string name, bool caseSensitive, bool useTypeArguments) {
			if(members == null || string.IsNullOrEmpty(name))
				return null;
			IElementCollection result = new IElementCollection();
			bool isCSharp = ParserServices.IsInCSharp(start);
			foreach(IMemberElement member in members) {
				IPropertyElement property = member as IPropertyElement;
				if(property != null && isCSharp && NeedUsePropertyAccessor(property)) {
					IMethodElement getMethod = property.GetMethod;
					if(getMethod != null && LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments)) {
						// Accessors of properties from referenced assemblies are kept as they are,
						// without added parameters.
						if(property.IsIndexed && !property.InReferencedAssembly)
							getMethod = AddPropertyParametersToAccessor(getMethod, property);
						result.Add(getMethod);
					}
					IMethodElement setMethod = property.SetMethod;
					if(setMethod != null && LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments)) {
						if(property.IsIndexed && !property.InReferencedAssembly)
							setMethod = AddPropertyParametersToAccessor(setMethod, property);
						result.Add(setMethod);
					}
				} else if(LiteModelUtils.NamesMatch(member, name, caseSensitive, useTypeArguments)) {
					result.Add(member);
					continue;
				}
				IEventElement eventDef = member as IEventElement;
				if(eventDef != null && eventDef.ImplicitElements != null) {
					foreach(IElement implicitMember in eventDef.ImplicitElements) {
						if(LiteModelUtils.NamesMatch(implicitMember, name, caseSensitive, useTypeArguments))
							result.Add(eventDef);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// This overload always filters by arguments.
		/// </summary>
		IElementCollection FindMembers(IElement element, IExpression expr, IExpressionCollection arguments, string name, bool resolveMethodGroup) {
			return FindMembers(element, expr, arguments, name, true, resolveMethodGroup);
		}
		/// <summary>
		/// Searches only the members declared directly on the type and leaves hierarchy search to
		/// callers. A generic name separator in name switches matching to include type arguments,
		/// and case sensitivity follows the language of expr.
		/// </summary>
		IElementCollection FindMembers(IElement element, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup) {
			ITypeElement container = element as ITypeElement;
			if(container == null)
				return new IElementCollection();
			bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
			bool caseSensitive = IsLanguageCaseSensitive(expr);
			// A non-type element has no members, so it yields an empty collection above.
			IElementCollection members = FindMembersOrGetSetMethods(expr, container.Members, name, caseSensitive, useTypeArguments);
			return ActivateAndFilterByArguments(members, expr, arguments, filterByArguments, resolveMethodGroup);
		}
		/// <summary>
		/// The order matters: candidates are first narrowed by type-argument count, then generic
		/// members are activated, and only activated members are matched against arguments.
		/// </summary>
		IElementCollection ActivateAndFilterByArguments(IElementCollection members, IExpression expr, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup) {
			IElementCollection result = FilterGenericTypesByTypeParameterCounts(members, expr);
			result = GenericElementActivator.ActivateGenericElements(this, result, expr, arguments);
			return FilterMembersByParameters(result, expr, arguments, filterByArguments, resolveMethodGroup);
		}
		/// <summary>
		/// For a generic expression, keeps only generic members whose type parameter count equals
		/// the expression's type argument count; List&lt;int&gt; keeps a one-parameter candidate
		/// and drops a two-parameter one. For a non-generic IGenericExpression, it drops generic
		/// types but keeps other members. A null input or an expression that is not an
		/// IGenericExpression is returned unchanged.
		/// </summary>
		IElementCollection FilterGenericTypesByTypeParameterCounts(IElementCollection members, IExpression expr) {
			if(members == null || expr == null)
				return members;
			IGenericExpression genericExpr = expr as IGenericExpression;
			if(genericExpr == null)
				return members;
			bool isGeneric = genericExpr.IsGeneric;
			int count = genericExpr.TypeArguments == null ? 0 : genericExpr.TypeArguments.Count;
			IElementCollection result = new IElementCollection();
			foreach(IElement member in members) {
				if(isGeneric) {
					IGenericElement genericMember = member as IGenericElement;
					if(genericMember == null || !genericMember.IsGeneric)
						continue;
					int memberCount = genericMember.TypeParameters == null ? 0 : genericMember.TypeParameters.Count;
					if(count != memberCount)
						continue;
				}
				else {
					ITypeElement type = member as ITypeElement;
					if(type != null && type.IsGeneric)
						continue;
				}
				result.Add(member);
			}
			return result;
		}
		/// <summary>
		/// Members without parameters, events and parameterless properties can be invoked through a
		/// delegate-typed value. Other parameterized members, such as indexed properties, cannot.
		/// </summary>
		bool CanUseMemberAsDelegateCall(IElement member) {
			if(member == null)
				return false;
			if(member is IWithParameters) {
				if(member is IEventElement)
					return true;
				IPropertyElement property = member as IPropertyElement;
				if(property != null)
					if(property.Parameters == null || property.Parameters.Count == 0)
						return true;
				return false;
			}
			return true;
		}
		/// <summary>
		/// True for events, for members without parameters, for a single params array, and for a
		/// single-parameter extension method when the expression can be an extension call.
		/// Otherwise it is true only when every parameter is optional.
		/// </summary>
		bool CanUseMemberLessParameters(IExpression expression, IElement member) {
			if(expression == null || member == null)
				return false;
			IEventElement eventMember = member as IEventElement;
			if(eventMember != null)
				return true;
			IWithParameters paramMember = member as IWithParameters;
			if(paramMember == null)
				return true;
			IParameterElementCollection parameters = paramMember.Parameters;
			if(parameters == null || parameters.Count == 0)
				return true;
			if(parameters.Count == 1) {
				IParameterElement parameter = parameters[0];
				if(parameter.IsParamArray)
					return true;
				IMethodElement method = member as IMethodElement;
				// For an extension method, the single parameter is the receiver, which the
				// expression itself supplies.
				if(method != null && method.IsExtensionMethod(this) && ArgumentsHelper.CanBeExtensionMethodCall(this, expression))
					return true;
			}
			foreach(IParameterElement parameter in parameters) {
				if(parameter != null && !parameter.IsOptional)
					return false;
			}
			return true;
		}
		IElementCollection FilterMembersWhichCanUseLessParameters(IExpression expression, IElementCollection members) {
			if(members == null || members.Count == 0 || expression == null) return members;
			IElementCollection result = new IElementCollection();
			foreach(IElement member in members) {
				if(CanUseMemberLessParameters(expression, member))
					result.Add(member);
			}
			return result;
		}
		/// <summary>
		/// Outside a call through a method reference, object creation or short initializer,
		/// explicit-implementation and Handles expressions only filter declarations. In that case,
		/// a non-method-group reference keeps the members usable with fewer arguments, and a method
		/// group may be resolved by context. All remaining cases go through the argument filter,
		/// where delegate- and dynamic-typed members can count as callable.
		/// </summary>
		IElementCollection FilterMembersByParameters(IElementCollection members, IExpression expr, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup) {
			if(members == null || members.Count == 0 || expr == null)
				return members;
			bool inMethodCall = (expr.Parent is IWithArguments || expr is IWithArguments);
			bool isApplicableExpression = (expr is IMethodReferenceExpression || expr is IObjectCreationExpression || expr is IShortInitializeExpression);
			if(!(isApplicableExpression && inMethodCall)) {
				if(LiteModelUtils.IsExplicitImplementer(expr) || LiteModelUtils.IsHandlesExpression(expr))
					return FilterDeclarationsIfNeeded(members, expr);
				IExpression expression = LiteModelUtils.GetMethodGroupReference(expr);
				if(expression == null) {
					if(filterByArguments)
						members = FilterMembersWhichCanUseLessParameters(expr, members);
					// In a language that allows calls without parentheses, methods stay, and only
					// generics that are not yet activated are dropped.
					if(ParserServices.SupportsParenslessCalls(expr)) {
						IElementCollection paramlessCallResult = new IElementCollection();
						for(int i = 0; i < members.Count; i++) {
							IElement member = members[i];
							IGenericElement gemeric = member as IGenericElement;
							if (gemeric == null || !gemeric.IsGeneric || gemeric.IsActivatedGeneric)
								paramlessCallResult.Add(member);
						}
						return paramlessCallResult;
					}
					// Otherwise every method is removed from the candidates.
					return new InversionFilter(new MethodFilter()).Apply(members);
				}
				// A mix of methods and other members is returned unfiltered.
				if(!IsMethodGroup(members))
					return members;
				if(resolveMethodGroup) {
					if(arguments == null || (arguments.Count == 1 && ArgumentsHelper.CanBeExtensionMethodCall(this, expr))) {
						// Null: no delegate in the context to filter by, so the group stays whole.
						return MemberWithParametersSearcher.FilterByContext(this, expr, members) ?? members;
					}
				}
				// With no arguments to filter by, a strict search yields null and a lenient one
				// returns the group unchanged.
				if(arguments == null)
					return filterByArguments ? null : members;
			}
			IElementCollection result = new IElementCollection();
			MemberWithParametersFilter filter = new MemberWithParametersFilter(this, arguments, expr, true);
			// A lenient search lets arguments that can't be resolved still match.
			filter.ArgumentCanBeUnresolved = !filterByArguments;
			IElementCollection filteringElements = new IElementCollection();
			foreach(IElement member in members) {
				if(member == null)
					continue;
				IGenericElement gemeric = member as IGenericElement;
				// Generics that are not activated are dropped entirely instead of being passed to
				// the filter.
				if(gemeric != null && gemeric.IsGeneric && !gemeric.IsActivatedGeneric)
					continue;
				IHasType memberHavingType = member as IHasType;
				if(memberHavingType == null || memberHavingType.Type == null) {
					filteringElements.Add(member);
					continue;
				}
				// A member whose type is dynamic counts as callable when it can be used as a
				// delegate call. A member of delegate type also needs the delegate's signature to
				// fit the arguments. All other members go to the regular parameter filter.
				IElement type = ResolveType(memberHavingType.Type);
				if(type is IDynamicTypeElement) {
					if(CanUseMemberAsDelegateCall(member)) {
						result.Add(member);
					} else
						filteringElements.Add(member);
				} else if(type is IDelegateElement) {
					if(CanUseMemberAsDelegateCall(member) && filter.Apply(type))
						result.Add(member);
					else
						filteringElements.Add(member);
				} else
					filteringElements.Add(member);
			}
			IElementCollection resolvedMembers = filter.Apply(filteringElements);
			if(resolvedMembers != null && resolvedMembers.Count > 0) {
				// When more than one overload fits and an argument is dynamic, overload choice
				// waits until run time, so the single dynamic type element stands for the result.
				if(resolvedMembers.Count > 1 && ArgumentsHelper.ArgumentsContainDynamicExpression(this, arguments))
					result.Add(DynamicTypeElement);
				else
					result.AddRange(resolvedMembers);
			}
			// In Visual Basic, members matched through an indexer type are appended after the
			// other results.
			if(IsInVisualBasic(expr)) {
				IElementCollection indexedPropertyMembers = FilterMembersWithIndexersType(expr, members, arguments);
				if(indexedPropertyMembers != null && indexedPropertyMembers.Count > 0)
					result.AddRange(indexedPropertyMembers);
			}
			return result;
		}
		#endregion
	}
}
