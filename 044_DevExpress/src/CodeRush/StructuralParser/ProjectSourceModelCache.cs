/*
 * Keeps one project's symbol table of types and namespaces, built from each source file either by
 * parsing it or by loading the file's entry from a disk cache, and answers lookups by full name,
 * by position and by file. A build of one file clears what that file added, converts its top-level
 * symbols to lite elements, merges them into a shared tree and a name-keyed table, and records
 * per-file data: a references cache, macro calls, xmlns and friend-assembly attributes and ASPX
 * tag prefixes. Changed files are queued as invalidated and rebuilt by SyncProjectSymbols, which
 * most queries call first. Almost all mutation runs under a lock on the instance.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Acts as a source file itself, so default project symbols can name it as their parent and
	/// file. The tree in RootElements and the ProjectSymbols table must stay consistent: every
	/// element reachable in the tree is registered under its full name, and each element's Files
	/// and Ranges lists hold one entry per file that declares it.
	/// </summary>
	public class ProjectSourceModelCache : SourceFile, IRemovableDataHolder, IProjectSourceModelCache, ICanRestoreFromGeneratedSymbols
	{
		/// <summary>
		/// Joins the parts of a qualified name; a name holding it or the role separator is treated
		/// as complex and gets per-segment locations.
		/// </summary>
		private const string STR_NameSeparator = ".";
		/// <summary>
		/// Appended with a role to a full name, so "Foo!Prototype" and "Foo" are separate keys in
		/// the symbol table.
		/// </summary>
		private const string STR_RoleSeparator = "!";
		private const string STR_Prototype = "Prototype";
		private const string STR_InternalVisibleTo = "InternalsVisibleTo";
		private const string STR_XmlnsDefinition = "XmlnsDefinition";
		private const string STR_XmlnsPrefix = "XmlnsPrefix";
		internal const string STR_FakeAspTypePrefix = "ASP.";
		/// <summary>
		/// Created on first use by the Converter property; its caches are cleaned before and after
		/// each file build.
		/// </summary>
		private LiteConverter _Converter;
		/// <summary>
		/// Full symbol name (with any role suffix) mapped to its LiteElement; lookups ignore case
		/// unless the project language is case-sensitive.
		/// </summary>
		private HybridObjectStorage _ProjectSymbols;
		/// <summary>
		/// Maps a file proxy to its FileReferencesCache; each rebuild replaces the entry, and
		/// ClearFileTables clears and drops the whole table.
		/// </summary>
		private Hashtable _FileTables;
		/// <summary>
		/// Proxy-to-proxy table of files whose symbols are stale and wait for SyncProjectSymbols.
		/// </summary>
		private Hashtable _InvalidatedFiles;
		/// <summary>
		/// These three tables hold one entry per file; the matching merged caches below are rebuilt
		/// from them on demand and set to null whenever an entry changes.
		/// </summary>
		private Hashtable _FriendAssemblyNamesList;
		private string[] _FriendAssemblyNamesCache;
		private Hashtable _XmlNamespacesList;
		private Hashtable _XmlPrefixesList;
		private XmlNamespaces _XmlNamespacesCache;
		private XmlPrefixes _XmlPrefixesCache;
		private CssStyleCollection _CssStylesCache;
		private StringCollection _OutSideStyleSheets;
		/// <summary>
		/// Records, per macro name, the files whose code calls it.
		/// </summary>
		private DefinesNames _MacroCallsFilePaths;
		/// <summary>
		/// Top-level elements that have no stored namespace above them; each is parented to the
		/// project.
		/// </summary>
		private LiteElementCollection _RootElements;
		private AssemblyReferenceCollection _Assemblies;
		private bool _IsCaseSensitive;
		private bool _ProjectSymbolsBuilt;
		private ExtensionMethodsCache _ExtensionsCache;
		/// <summary>
		/// While true, removals skip the disk cache manager; ClearProjectSymbols(proxy) sets it
		/// from whether the file's cached entry is still loadable and leaves it true on exit.
		/// </summary>
		private bool _FileVersionIsActual;
		private TypeMembersManager _MembersManager;
		private ScriptDataManager _ScriptManager;
		private SourceCacheManager _CacheManager;
		private WebConfigInfo _WebConfigInfo;
		private Hashtable _TagPrefixHash;
		private AssemblyReference _CoreAssembly;
		private FileSymbolsBuilder _SymbolsBuilder;
		/// <summary>
		/// Nesting count of DisableSymbolsSync calls; SyncProjectSymbols does nothing while it is
		/// above zero.
		/// </summary>
		private int _InvalidationIsDisabledCounter;
		/// <summary>
		/// Static, so every instance shares it; TryLoadFileSymbols sets it while loading from cache
		/// and the parse path of BuildProjectSymbols clears it.
		/// </summary>
		private static bool _LoadMembersOnDemand;

		private bool _KeepMethods = true;

		/// <summary>
		/// Yielded first by GetAspxNamespaces for any tag prefix.
		/// </summary>
		private NamespaceInfo _AspxDefaultNamespace
			= new NamespaceInfo("System.Web.UI.WebControls", "System.Web");

		/// <summary>
		/// Guards only the disable counter, so it can be read and changed without taking the
		/// instance lock.
		/// </summary>
		private object _InvalidationIsDisabledLockObj = new object();

		/// <summary>
		/// Takes case sensitivity from the project's language.
		/// </summary>
		public ProjectSourceModelCache(ProjectElement project)
			: this(project, project.IsCaseSensitiveLanguage)
		{
		}

		/// <summary>
		/// The table fields here are created eagerly because several code paths index them without
		/// null checks; the other caches are created lazily by their properties.
		/// </summary>
		public ProjectSourceModelCache(ProjectElement project, bool caseSensitive)
		{
			base.AssignProject(project);
			_IsCaseSensitive = caseSensitive;
			_ExtensionsCache = new ExtensionMethodsCache();
			_XmlNamespacesList = DictionaryFactory.CreateAdaptiveHash();
			_XmlPrefixesList = DictionaryFactory.CreateAdaptiveHash();
			_FriendAssemblyNamesList = DictionaryFactory.CreateAdaptiveHash();
			_TagPrefixHash = DictionaryFactory.CreateAdaptiveHash();
			_SymbolsBuilder = new FileSymbolsBuilder(this);
		}

		/// <summary>
		/// Writes one line describing an element being added to the "MyLog1" disk log and flushes
		/// it; addNew picks "new" or "existing" for the text.
		/// </summary>
		private void LogSymbolAdding(IElement element, bool addNew)
		{
			SourceFile fileNode = element.FirstFile as SourceFile;
			string str = string.Empty;
			string action = "new";
			if (!addNew)
				action = "existing";
			str = string.Format("Adding {0} element - Name = {1}, ElementType = {2}, ChildrenCount = {3}",
				action,
				element.Name,
				element.ElementType.ToString(),
				element.Children.Count.ToString());
			DiskLogManager.SendLine("MyLog1", str);
			DiskLogManager.Flush("MyLog1");
		}

		/// <summary>
		/// Logs an element's name and the number of files it is declared in.
		/// </summary>
		private void LogLocationCount(IElement element)
		{
			SourceFile fileNode = element.FirstFile as SourceFile;
			string str = string.Empty;
			str = string.Format("element - Name = {0}, FileCount = {1}",
				element.Name,
				element.Files.Count.ToString());
			DiskLogManager.SendLine("MyLog1", str);
			DiskLogManager.Flush("MyLog1");
		}

		private void LogFileProcessing(ISourceFile file, string action)
		{
			DiskLogManager.SendLine("MyLog1", string.Format("Processing {0}, {1}", file.Name, action));
			DiskLogManager.Flush("MyLog1");
		}

		#region Project level symbols

		/// <summary>
		/// Default symbols come from the project element; they are parented to this cache before
		/// being added, so their first file is the cache itself, which AddExistingSymbol later
		/// checks when releasing members.
		/// </summary>
		private void EmitDefaultProjectSymbols()
		{
			ProjectElement projectElement = Project as ProjectElement;
			if (projectElement == null) return;

			LanguageElementCollection defaultSymbols = projectElement.GetDefaultProjectSymbols();
			if (defaultSymbols != null)
			{
				SetSourceModelParent(defaultSymbols);
				IElementCollection convertedDefaultSymbols = new IElementCollection();
				convertedDefaultSymbols.AddRange(defaultSymbols);

				AddToProjectSymbols(convertedDefaultSymbols);
			}
		}

		/// <summary>
		/// Reparents each element of the collection; a null or empty collection is left as is.
		/// </summary>
		private void SetParent(LanguageElementCollection symbols, LanguageElement parent)
		{
			if (symbols == null || symbols.Count == 0) return;
			foreach (LanguageElement e in symbols)
				e.SetParent(parent);
		}

		private void SetSourceModelParent(LanguageElementCollection symbols)
		{
			SetParent(symbols, this);
		}

		/// <summary>
		/// Case-insensitive lookup unless the project is case-sensitive.
		/// </summary>
		private object GetSymbol(string fullName)
		{
			return ProjectSymbols.Get(fullName, !_IsCaseSensitive);
		}

		/// <summary>
		/// Namespaces go through RequestNamespace so that one lite namespace can be shared, while
		/// everything else is converted element by element.
		/// </summary>
		private LiteElement ConvertToLiteElement(LanguageElement element)
		{
			if (element == null) return null;
			if (ElementFilters.IsNamespace(element))
				return Converter.RequestNamespace(element as Namespace) as LiteElement;
			return Converter.ConvertElement(element) as LiteElement;
		}

		/// <summary>
		/// Walks down a newly converted chain by first children while each level's full name is
		/// already in the symbol table, adding a location to every stored namespace passed. Returns
		/// the deepest stored match and sets child to the first level not yet stored, detached from
		/// its parent. Example: new A → A.B → class C with A and A.B stored gives the stored A.B
		/// and child C. An element with no children stops at once and returns null, which sends it
		/// to the root.
		/// </summary>
		private LiteElement FindCommonParent(LiteElement element, bool addRootNamespace, out LiteElement child)
		{
			child = element;
			if (element == null) return null;

			LiteElement lastNamespace = null;
			LiteElement curElement = element;

			while (true)
			{
				IElementCollection children = curElement.Children;
				if (children == null || children.Count == 0) break;

				string fullName = GetSymbolFullName(curElement, addRootNamespace);
				if (fullName == null) break;
				object oldElement = GetSymbol(fullName);
				if (oldElement == null) break;
				lastNamespace = oldElement as LiteElement;
				if (LiteModelUtils.IsNamespace(curElement))
					AddLocation(lastNamespace, curElement);

				// Only the first child is followed, so the chain is matched as a single path.
				curElement = children[0] as LiteElement;
			}

			child = curElement;
			child.SetParent(null);

			return lastNamespace;
		}

		/// <summary>
		/// Attaching is skipped when any argument is null; element only serves as that check.
		/// </summary>
		private void AddElement(IElement element, LiteElement target, LiteElement parent)
		{
			if (element == null || target == null || parent == null) return;
			parent.AddChild(target);
		}

		/// <summary>
		/// Adds the target's first range and name range to each ancestor of the target, not to
		/// parent, which is only checked for null.
		/// </summary>
		private void AddLocations(LiteElement parent, LiteElement target)
		{
			if (parent == null || target == null) return;
			TextRange range = TextRange.Empty;
			if (target.Ranges != null && target.Ranges.Count > 0)
				range = target.FirstRange;
			SourceFile sourceFile = target.FirstFile as SourceFile;
			TextRange nameRange = target.FirstNameRange;

			AddLocationToParents(target, sourceFile, range, nameRange);
		}

		/// <summary>
		/// Adds the target's first location to parent itself, unlike AddLocations.
		/// </summary>
		private void AddLocation(LiteElement parent, LiteElement target)
		{
			if (parent == null || target == null) return;
			TextRange range = TextRange.Empty;
			if (target.Ranges != null && target.Ranges.Count > 0)
				range = target.FirstRange;
			SourceFile sourceFile = target.FirstFile as SourceFile;
			TextRange nameRange = target.FirstNameRange;

			parent.AddLocation(sourceFile, range, nameRange);
		}

		/// <summary>
		/// Attaches an element under the stored root namespace symbol and gives every ancestor an
		/// empty location for the element's file, so the namespace chain records that the file
		/// contributes to it.
		/// </summary>
		private void AddToRootNamespace(LiteElement element)
		{
			if (element == null) return;
			string rootNamespaceName = SourceModelUtils.GetRootNamespaceName(Project as IElement);
			if (rootNamespaceName == null || rootNamespaceName.Length == 0) return;

			LiteElement namespaceElement = GetSymbol(rootNamespaceName) as LiteElement;
			if (namespaceElement != null)
			{
				namespaceElement.AddChild(element);
				SourceFile sourceFile = element.FirstFile as SourceFile;
				if (sourceFile != null)
					AddLocationToParents(element, sourceFile, SourceRange.Empty, SourceRange.Empty);
			}
		}

		/// <summary>
		/// Elements whose full name starts with "Global." are outside the root namespace; otherwise
		/// they go into it whenever the project has a root namespace name.
		/// </summary>
		private bool NeedAddToRootNamespace(IElement element)
		{
			if (element == null) return false;
			if (InGlobalNamespace(element.FullName))
				return false;
			string rootNamespaceName =
				SourceModelUtils.GetRootNamespaceName(Project as IElement);
			return !string.IsNullOrEmpty(rootNamespaceName);
		}

		/// <summary>
		/// Applies only to projects that support a root namespace; the prefix test ignores case, so
		/// "global.X" also matches.
		/// </summary>
		private bool InGlobalNamespace(string fullName)
		{
			return Project.SupportsRootNamespace &&
				!string.IsNullOrEmpty(fullName) &&
				fullName.StartsWith("Global" + ".", StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Places a converted top-level element: below the deepest already stored namespace when
		/// FindCommonParent finds one, else under the root namespace when that applies, else as a
		/// root element parented to the project.
		/// </summary>
		private void AddToRootElements(LiteElement element, bool addRootNamespace)
		{
			if (element == null) return;
			addRootNamespace = addRootNamespace && NeedAddToRootNamespace(element);
			LiteElement child;
			LiteElement commonParent = FindCommonParent(element, addRootNamespace, out child);

			if (commonParent == null || child == null)
			{
				if (addRootNamespace)
					AddToRootNamespace(element);
				else
				{
					element.SetParent(Project as ProjectElement);
					RootElements.Add(element);
				}
				return;
			}

			AddElement(element, child, commonParent);
		}

		private void RemoveFromRootElements(LiteElement element)
		{
			if (element == null) return;
			element.SetParent(null);
			RootElements.Remove(element);
		}

		/// <summary>
		/// A template modifier is judged by its first node, the declaration it wraps, when the
		/// element itself does not satisfy the predicate.
		/// </summary>
		private bool CheckSymbol(IElement element, Predicate<IElement> predicate)
		{
			if (predicate(element))
				return true;

			TemplateModifier template = element as TemplateModifier;
			if (template != null && template.NodeCount > 0)
			{
				IElement templateType = template.Nodes[0] as IElement;
				return predicate(templateType);
			}
			return false;
		}

		private bool IsTypeOrNamespaceSymbol(IElement element)
		{
			return CheckSymbol(element, ElementFilters.IsTypeOrNamespace);
		}

		private bool IsTypeSymbol(IElement element)
		{
			return CheckSymbol(element, ElementFilters.IsType);
		}

		private bool IsMemberSymbol(IElement element)
		{
			return CheckSymbol(element, ElementFilters.IsMember);
		}

		/// <summary>
		/// Only types and namespaces, including templated ones, become table entries; members stay
		/// inside their types.
		/// </summary>
		private bool IsProjectSymbol(IElement element)
		{
			if (IsTypeOrNamespaceSymbol(element))
				return true;
			return false;
		}

		/// <summary>
		/// Registers an element and, recursively, every type or namespace below it; a name already
		/// present keeps its first element, and a non-symbol element stops the recursion for its
		/// whole subtree.
		/// </summary>
		private void AddSymbolToHashtable(LiteElement element, bool addRootNamespace)
		{
			if (element == null) return;

			if (!IsProjectSymbol(element)) return;
			string fullName = GetSymbolFullName(element, addRootNamespace);

			if (fullName == null) return;

			if (!ProjectSymbols.Contains(fullName))
				ProjectSymbols.Add(fullName, element);

			IElementCollection children = element.Children;
			for (int i = 0; i < children.Count; i++)
			{
				LiteElement child = children[i] as LiteElement;
				if (child != null)
					AddSymbolToHashtable(child, addRootNamespace);
			}
		}

		/// <summary>
		/// True when the name holds a dot or the role separator, as in a namespace declared as
		/// "A.B".
		/// </summary>
		private bool ElementHasComplexName(IElement element)
		{
			return element != null &&
				element.Name != null &&
				(element.Name.IndexOf(STR_NameSeparator) >= 0 ||
				element.Name.IndexOf(STR_RoleSeparator) >= 0);
		}

		#endregion Project level symbols

		#region Element merging
		private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange)
		{
			AddLocationToParents(element, file, range, nameRange, false);
		}

		/// <summary>
		/// With unique set, an ancestor gets the location only if none of its files has the same
		/// name, ignoring case, so repeated builds do not pile up entries.
		/// </summary>
		private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange, bool unique)
		{
			if (element == null) return;
			for (LiteElement parent = element.Parent as LiteElement; parent != null; parent = parent.Parent as LiteElement)
			{
				if (!unique)
					parent.AddLocation(file, range, nameRange);
				else
					if (!FilesAreContain(parent.Files, file.Name))
					parent.AddLocation(file, range, nameRange);
			}
		}

		/// <summary>
		/// Merges duplicates at each child level; together with MergeChildren this recursion covers
		/// the whole subtree.
		/// </summary>
		private void MergeElementChildren(LiteElement element, bool addRootNamespace)
		{
			IElementCollection children = element.Children;
			for (int childIndex = 0, childCount = children.Count; childIndex < childCount; childIndex++)
				MergeChildren(children[childIndex] as LiteElement, addRootNamespace);
		}

		/// <summary>
		/// Merges children of one element that share a full name: the later duplicate's children
		/// move to the first, the duplicate is removed, and its first location and abstract or
		/// sealed flags are added to the first. Example: two "partial class C" children leave one C
		/// with both sets of members and two locations. The first occurrence of each name is
		/// registered with the members manager. Non-symbol children are not merged.
		/// </summary>
		private void MergeChildren(LiteElement element, bool addRootNamespace)
		{
			if (element == null || !IsTypeOrNamespaceSymbol(element)) return;

			Hashtable hash = new Hashtable();

			IElementCollection children = element.Children;
			for (int childIndex = 0, childCount = children.Count; childIndex < childCount; childIndex++)
			{
				LiteElement child = children[childIndex] as LiteElement;
				if (IsTypeOrNamespaceSymbol(child))
				{
					string childName = GetSymbolFullName(child, addRootNamespace);
					LiteElement entry = hash[childName] as LiteElement;
					if (entry != null)
					{
						IElementCollection grandChildren = child.Children;
						for (int grandChildIndex = 0, grandChildCount = grandChildren.Count; grandChildIndex < grandChildCount; grandChildIndex++)
							entry.AddChild(grandChildren[grandChildIndex] as LiteElement);

						element.ReplaceChild(child, null);
						TextRange range = TextRange.Empty;
						if (child.Ranges != null && child.Ranges.Count > 0)
							range = child.FirstRange;
						SourceFile sourceFile = child.FirstFile as SourceFile;
						TextRange nameRange = child.FirstNameRange;
						entry.AddLocation(sourceFile, range, nameRange);
						AddTypeModifiers(entry as LiteTypeElement, child as ITypeElement);
					}
					else
					{
						hash.Add(childName, child);
						RegisterInTypeManagerIfNeeded(child);
					}
				}
			}
			MergeElementChildren(element, addRootNamespace);
		}
		#endregion Element merging

		#region Adding symbols to hashtable

		/// <summary>
		/// Misc projects, non-cached types and types that already have a manager are skipped; new
		/// entries get the current UTC tick count as their access priority.
		/// </summary>
		private void RegisterInTypeManagerIfNeeded(IElement type)
		{
			ProjectElement projectElement = Project as ProjectElement;
			if (projectElement == null || projectElement.IsMiscProject) return;

			ICachedMemberType cachedType = type as ICachedMemberType;
			if (cachedType == null || cachedType.MembersManager != null) return;

			MembersManager.Add(cachedType, new MembersAccessPriority(DateTime.UtcNow.Ticks));

			LiteTypeElement lite = type as LiteTypeElement;
			if (lite != null)
				lite.RegisterManager(MembersManager);
		}

		/// <summary>
		/// Non-fake partial types are cloned, so each file's part is a separate object from the
		/// lite element it came from; other elements are used as they are.
		/// </summary>
		private LiteElement ConvertLiteElementIfNeeded(LiteElement liteElement)
		{
			ITypeElement type = liteElement as ITypeElement;
			if (type == null)
				return liteElement;

			if (type.IsFakeNode || !type.IsPartial)
				return liteElement;

			RegisterInTypeManagerIfNeeded(liteElement);
			return liteElement.Clone();
		}

		/// <summary>
		/// Adds a symbol whose name is not yet stored: converts it, merges duplicate children,
		/// places it in the tree and registers its subtree in the table. The table keys are
		/// computed without the root namespace prefix.
		/// </summary>
		private void AddNewSymbol(LiteElement parent, IElement element, bool addRootNamespace)
		{
			LiteElement liteElement = element as LiteElement;
			if (liteElement == null)
				liteElement = ConvertToLiteElement(element as LanguageElement);
			else
				liteElement = ConvertLiteElementIfNeeded(liteElement);
			if (liteElement == null) return;
			RegisterInTypeManagerIfNeeded(liteElement);

			MergeChildren(liteElement, addRootNamespace);
			if (parent == null)
				AddToRootElements(liteElement, addRootNamespace);
			else
				AddElement(element, liteElement, parent);
			AddSymbolToHashtable(liteElement, false);
		}

		/// <summary>
		/// Copies member children of a parsed element onto a lite element; for a lite type or
		/// namespace nested types are skipped, since AddExistingSymbol adds those as symbols of
		/// their own.
		/// </summary>
		private void AddSymbolMembers(LiteElement liteElement, LanguageElement element)
		{
			if (liteElement == null || element == null) return;
			int count = element.NodeCount;
			for (int langIndex = 0; langIndex < count; langIndex++)
			{
				object param = element.Nodes[langIndex];
				if (IsMemberSymbol(param as IElement))
				{
					if (!IsTypeOrNamespaceSymbol(liteElement) || !IsTypeSymbol(param as IElement))
					{
						LiteElement child = ConvertToLiteElement(param as LanguageElement);
						if (child != null)
							liteElement.AddChild(child);
					}
				}
			}
		}
		/// <summary>
		/// Same member copy as above, reading members of a type; members that are already lite are
		/// added without conversion.
		/// </summary>
		private void AddSymbolMembers(LiteElement liteElement, ITypeElement type)
		{
			if (liteElement == null || type == null) return;
			int count = type.Members.Count;
			for (int n = 0; n < count; n++)
			{
				IElement param = type.Members[n];
				if (IsMemberSymbol(param))
				{
					if (!IsTypeOrNamespaceSymbol(liteElement) || !IsTypeSymbol(param))
					{
						LiteElement child = param as LiteElement;
						if (child == null)
							child = ConvertToLiteElement(param as LanguageElement);
						if (child != null)
							liteElement.AddChild(child);
					}
				}
			}
		}

		/// <summary>
		/// Same member copy for the children of a namespace.
		/// </summary>
		private void AddSymbolMembers(LiteElement liteElement, INamespaceElement namespaceElement)
		{
			if (liteElement == null || namespaceElement == null) return;
			int count = namespaceElement.Children.Count;
			for (int n = 0; n < count; n++)
			{
				IElement param = namespaceElement.Children[n];
				if (IsMemberSymbol(param))
				{
					if (!IsTypeOrNamespaceSymbol(liteElement) || !IsTypeSymbol(param))
					{
						LiteElement child = param as LiteElement;
						if (child == null)
							child = ConvertToLiteElement(param as LanguageElement);
						if (child != null)
							liteElement.AddChild(child);
					}
				}
			}
		}

		/// <summary>
		/// Adds each namespace reference found among a namespace's children to the lite namespace's
		/// globals, converting it when needed.
		/// </summary>
		private void AddNamespaceReferences(LiteNamespaceElement liteElement, INamespaceElement element)
		{
			if (liteElement == null || element == null) return;
			int count = element.Children.Count;
			for (int n = 0; n < count; n++)
			{
				INamespaceReference globalRef = element.Children[n] as INamespaceReference;
				if (globalRef != null)
				{
					LiteElement child = globalRef as LiteElement;
					if (child == null)
						child = ConvertToLiteElement(globalRef as LanguageElement);
					if (child != null)
						liteElement.AddGlobal(child);
				}
			}
		}

		/// <summary>
		/// Adds every type or namespace node of a parsed element as a symbol below the stored lite
		/// element, so nested declarations are merged level by level.
		/// </summary>
		private void AddLanguageElementChildrenSymbols(LiteElement liteElement, LanguageElement element, bool addToRootNamespace)
		{
			int count = element.NodeCount;
			for (int langIndex = 0; langIndex < count; langIndex++)
			{
				Object param = element.Nodes[langIndex];
				if (param is LanguageElement && IsProjectSymbol(param as IElement))
				{
					LanguageElement childElement = param as LanguageElement;
					AddSymbol(liteElement, childElement, addToRootNamespace);
				}
			}
		}

		/// <summary>
		/// Same as above for elements that are not language elements, reading all of their
		/// children.
		/// </summary>
		private void AddElementChildrenSymbols(LiteElement liteElement, IElement element, bool addToRootNamespace)
		{
			foreach (IElement child in element.AllChildren)
				if (IsProjectSymbol(child))
					AddSymbol(liteElement, child, addToRootNamespace);
		}

		/// <summary>
		/// Solid lite elements skip locations that come from a fake file node; others get the
		/// element's first range and name range in its file proxy.
		/// </summary>
		private void AddLocation(LiteElement lite, IElement element)
		{
			if (lite == null || element == null)
				return;

			SourceFile fileElement = SourceModelUtils.GetSourceFileProxy(element) as SourceFile;

			if ((lite as LiteSolidElement) != null &&
				fileElement != null &&
				fileElement.IsFakeNode)
				return;

			lite.AddLocation(fileElement, element.FirstRange, element.FirstNameRange);
		}

		/// <summary>
		/// Compares names by the language service's case sensitivity, not the project's flag.
		/// </summary>
		private bool ShortNamesAreEqual(LiteElement lite, LanguageElement element)
		{
			if (lite == null || element == null)
				return false;
			return string.Compare(lite.Name, element.Name, !ParserServices.LanguageService.IsCaseSensitive) == 0;
		}

		/// <summary>
		/// Compares full names without the root namespace prefix.
		/// </summary>
		private bool NamesAreEqual(IElement lite, IElement element)
		{
			if (lite == null || element == null)
				return false;
			return string.Compare(GetSymbolFullName(lite, false), GetSymbolFullName(element, false),
				!ParserServices.LanguageService.IsCaseSensitive) == 0;
		}

		/// <summary>
		/// Finds a stored secondary ancestor with the same full name, so that a repeated ancestor
		/// gets a location instead of a second entry.
		/// </summary>
		private bool ContainsSecondaryAncestor(LiteTypeElement liteType, ITypeReferenceExpression ancestor, out LiteTypeReferenceExpression secondaryAncestor)
		{
			secondaryAncestor = null;
			if (liteType == null || ancestor == null)
				return false;
			int count = liteType.SecondaryAncestors != null ? liteType.SecondaryAncestors.Count : 0;
			for (int n = 0; n < count; n++)
			{
				LiteTypeReferenceExpression liteAncestor = liteType.SecondaryAncestors[n] as LiteTypeReferenceExpression;
				if (liteAncestor != null && NamesAreEqual(liteAncestor, ancestor))
				{
					secondaryAncestor = liteAncestor;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Flags are only ever turned on, so one abstract or sealed part marks the merged type.
		/// </summary>
		private void AddTypeModifiers(LiteTypeElement liteType, ITypeElement type)
		{
			if (liteType == null || type == null)
				return;

			if (type.IsAbstract)
				liteType.IsAbstract = true;
			if (type.IsSealed)
				liteType.IsSealed = true;
		}

		/// <summary>
		/// Type parameters are matched by position and only when both lists have the same length;
		/// each gets the new part's location and constraints.
		/// </summary>
		private void AddTypeParameters(LiteTypeElement liteType, ITypeElement type)
		{
			if (liteType == null || type == null)
				return;

			int typeCount = type.TypeParameters != null ? type.TypeParameters.Count : 0;
			int liteCount = liteType.TypeParameters != null ? liteType.TypeParameters.Count : 0;

			if (typeCount != liteCount) return;
			for (int n = 0; n < typeCount; n++)
			{
				ITypeParameter param = type.TypeParameters[n];
				LiteTypeParameterElement lite = liteType.TypeParameters[n] as LiteTypeParameterElement;
				AddLocation(lite, param);
				liteType.AddParameterConstraints(param);
			}
		}

		/// <summary>
		/// The first primary ancestor seen becomes the stored one; a different part's primary
		/// ancestor is kept as a secondary ancestor, where a duplicate only adds a location.
		/// </summary>
		private void AddPrimaryTypeAncestor(LiteTypeElement liteType, ITypeElement type)
		{
			if (liteType == null || type == null)
				return;
			if (type.PrimaryAncestor == null)
				return;
			LiteTypeReferenceExpression liteAncestor = type.PrimaryAncestor as LiteTypeReferenceExpression;
			if (liteAncestor == null)
				liteAncestor = ConvertToLiteElement(type.PrimaryAncestor as LanguageElement) as LiteTypeReferenceExpression;
			if (liteAncestor != null &&
				liteType.PrimaryAncestor == null)
			{
				liteType.SetPrimaryAncestor(liteAncestor);
				return;
			}
			AddSecondaryAncestor(liteAncestor, liteType);
		}

		private void AddSecondaryAncestor(ITypeReferenceExpression ancestorElement, LiteTypeElement liteType)
		{
			LiteTypeReferenceExpression secondaryAncestor = null;
			if (ContainsSecondaryAncestor(liteType, ancestorElement, out secondaryAncestor))
			{
				AddLocation(secondaryAncestor, ancestorElement);
				return;
			}
			secondaryAncestor = ancestorElement as LiteTypeReferenceExpression;
			if (secondaryAncestor == null)
				secondaryAncestor = ConvertToLiteElement(ancestorElement as LanguageElement) as LiteTypeReferenceExpression;
			if (secondaryAncestor != null)
				liteType.AddSecondaryAncestor(secondaryAncestor);
		}

		/// <summary>
		/// Adds each non-null secondary ancestor through AddSecondaryAncestor, which deduplicates
		/// by full name.
		/// </summary>
		private void AddSecondaryTypeAncestors(LiteTypeElement liteType, ITypeElement type)
		{
			if (liteType == null || type == null)
				return;
			if (type.SecondaryAncestors == null)
				return;
			int count = type.SecondaryAncestors != null ? type.SecondaryAncestors.Count : 0;
			if (count == 0) return;
			for (int n = 0; n < count; n++)
			{
				ITypeReferenceExpression secondaryAncestor = type.SecondaryAncestors[n];
				if (secondaryAncestor != null)
					AddSecondaryAncestor(secondaryAncestor, liteType);
			}
		}

		private void AddTypeAncestors(LiteTypeElement liteType, ITypeElement type)
		{
			if (liteType == null || type == null)
				return;

			AddPrimaryTypeAncestor(liteType, type);
			AddSecondaryTypeAncestors(liteType, type);
		}

		/// <summary>
		/// Matches attributes by full name; the out value is the stored attribute to which a
		/// location is added.
		/// </summary>
		private bool ContainsAttribute(LiteMemberElement member, IAttributeElement attr, out LiteAttributeElement liteAttr)
		{
			liteAttr = null;
			if (member == null || member.Attributes == null)
				return false;

			IAttributeElementCollection attributes = member.Attributes;
			int count = attributes.Count;
			for (int n = 0; n < count; n++)
			{
				LiteAttributeElement liteType = attributes[n] as LiteAttributeElement;
				if (liteType != null && NamesAreEqual(liteType, attr))
				{
					liteAttr = liteType;
					return true;
				}
			}
			return false;
		}

		private void AddAttribute(LiteMemberElement member, IAttributeElement attr)
		{
			if (member == null || attr == null)
				return;
			LiteAttributeElement liteAttr;
			if (ContainsAttribute(member, attr, out liteAttr))
			{
				AddLocation(liteAttr, attr);
				return;
			}
			liteAttr = attr as LiteAttributeElement;
			if (liteAttr == null)
				liteAttr = ConvertToLiteElement(attr as LanguageElement) as LiteAttributeElement;
			if (liteAttr != null)
				member.AddAttribute(liteAttr);
		}

		private void AddAttributes(LiteElement liteElement, ITypeElement type)
		{
			LiteMemberElement member = liteElement as LiteMemberElement;

			if (member == null ||
				type == null ||
				type.Attributes.Count == 0)
				return;

			int count = type.Attributes.Count;
			for (int n = 0; n < count; n++)
				AddAttribute(member, type.Attributes[n]);
		}

		/// <summary>
		/// Ranks visibility so two parts of one type can be compared; Default ranks with Private
		/// and Unknown gets -1.
		/// </summary>
		private int GetVisibilityWeight(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Unknown:
					return -1;
				case MemberVisibility.Private:
				case MemberVisibility.Default:
					return 0;
				case MemberVisibility.Friend:
					return 1;
				case MemberVisibility.Protected:
					return 2;
				case MemberVisibility.Internal:
					return 3;
				case MemberVisibility.ProtectedInternal:
					return 4;
				case MemberVisibility.ProtectedFriend:
					return 5;
				case MemberVisibility.Public:
					return 6;
			}
			return -1;
		}

		/// <summary>
		/// Reverses GetVisibilityWeight; weight 0 always gives Private, so Default does not come
		/// back from a conversion.
		/// </summary>
		private MemberVisibility GetVisibilityFromWeight(int weight)
		{
			switch (weight)
			{
				case -1:
					return MemberVisibility.Unknown;
				case 0:
					return MemberVisibility.Private;
				case 1:
					return MemberVisibility.Friend;
				case 2:
					return MemberVisibility.Protected;
				case 3:
					return MemberVisibility.Internal;
				case 4:
					return MemberVisibility.ProtectedInternal;
				case 5:
					return MemberVisibility.ProtectedFriend;
				case 6:
					return MemberVisibility.Public;
			}
			return MemberVisibility.Unknown;
		}

		/// <summary>
		/// Equal weights return the first argument unchanged, so Default against Private stays
		/// Default; otherwise the wider one wins, e.g. Private against Public gives Public.
		/// </summary>
		private MemberVisibility GetMaxVisibility(MemberVisibility first, MemberVisibility second)
		{
			int firstWeight = GetVisibilityWeight(first);
			int secondWeight = GetVisibilityWeight(second);
			if (firstWeight == secondWeight)
				return first;
			int maxWeight = Math.Max(firstWeight, secondWeight);
			return GetVisibilityFromWeight(maxWeight);
		}

		/// <summary>
		/// Widens the stored type's visibility to the widest seen over its parts.
		/// </summary>
		private void CorrectVisibilityIfNeeded(LiteElement liteElement, ITypeElement type)
		{
			LiteTypeElement liteType = liteElement as LiteTypeElement;
			if (liteType == null || type == null)
				return;
			if (liteType.Visibility == type.Visibility)
				return;
			liteType.Visibility = GetMaxVisibility(liteType.Visibility, type.Visibility);
		}

		/// <summary>
		/// Gives each segment of a dotted namespace name a location covering only that segment.
		/// Each pass takes the text after the last dot, ending at curEnd, then moves curEnd onto
		/// the dot before it. Example: "A.B.C" starting at offset 5 with its name range ending at
		/// 10 yields C at 9–10, B at 7–8 and A at 5–6. It stops at the first prefix not in the
		/// table.
		/// </summary>
		private void AddQualifiedNamespaceLocations(IElement element, bool addRootNamespace, SourceFile lFile)
		{
			string name = GetSymbolFullName(element, addRootNamespace);
			name = SourceModelUtils.ReplaceAccessOperators(name);
			SourceRange range = (SourceRange)element.FirstNameRange;
			SourcePoint curEnd = range.End;
			SourcePoint curStart = SourcePoint.Empty;

			while (name != null)
			{
				LiteNamespaceElement child = GetSymbol(name) as LiteNamespaceElement;
				if (child == null) break;

				int index = name.LastIndexOf('.');
				if (index < 0)
					curStart = new SourcePoint(curEnd.Line, curEnd.Offset - name.Length);
				else
					curStart = new SourcePoint(curEnd.Line, curEnd.Offset - (name.Length - index) + 1);
				range = new SourceRange(curStart, curEnd);
				child.AddLocation(lFile, element.FirstRange, range);

				if (index < 0) break;

				name = name.Substring(0, index);
				curEnd = new SourcePoint(curStart.Line, curStart.Offset - 1);
			}
		}

		/// <summary>
		/// Same per-segment walk for a type with a dotted name; the first segment, which is the
		/// type itself, is skipped because the caller adds the full name range to the type.
		/// </summary>
		private void AddQualifiedTypeLocations(IElement element, bool addRootNamespace, SourceFile fileNode)
		{
			string name = GetSymbolFullName(element, addRootNamespace);
			name = SourceModelUtils.ReplaceAccessOperators(name);
			SourceRange range = (SourceRange)element.FirstNameRange;
			SourcePoint curEnd = range.End;
			SourcePoint curStart = SourcePoint.Empty;

			bool skipFirstLocation = true;
			while (name != null)
			{
				LiteElement child = GetSymbol(name) as LiteElement;
				if (child == null) break;

				int index = name.LastIndexOf('.');
				if (index < 0)
					curStart = new SourcePoint(curEnd.Line, curEnd.Offset - name.Length);
				else
					curStart = new SourcePoint(curEnd.Line, curEnd.Offset - (name.Length - index) + 1);
				range = new SourceRange(curStart, curEnd);

				bool skipLocation = skipFirstLocation && IsTypeSymbol(child);
				if (!skipLocation)
					child.AddLocation(fileNode, element.FirstRange, range);

				if (index < 0) break;

				name = name.Substring(0, index);
				curEnd = new SourcePoint(curStart.Line, curStart.Offset - 1);
				skipFirstLocation = false;
			}
		}

		/// <summary>
		/// Merges another declaration of an already stored symbol. Unless the locations match it
		/// adds the new location (per segment for dotted names) and, for types, attributes,
		/// ancestors, type parameters, modifiers, members and visibility; for namespaces it adds
		/// references and members. In every case nested types and namespaces are then added through
		/// AddSymbol, so deeper levels merge the same way.
		/// </summary>
		private void AddExistingSymbol(LiteElement liteElement, IElement element, bool addRootNamespace)
		{
			if (!LiteModelUtils.LocationsAreEqual(liteElement, element))
			{
				SourceFile fileNode = SourceModelUtils.GetSourceFileProxy(element);
				if (ElementFilters.IsNamespace(element) && ElementHasComplexName(element))
					AddQualifiedNamespaceLocations(element, addRootNamespace, fileNode);
				else if (IsTypeSymbol(element) && ElementHasComplexName(element))
				{
					AddQualifiedTypeLocations(element, addRootNamespace, fileNode);
					liteElement.AddLocation(fileNode, element.FirstRange, element.FirstNameRange);
				}
				else
					liteElement.AddLocation(fileNode, element.FirstRange, element.FirstNameRange);

				if (IsTypeSymbol(element))
				{
					ITypeElement type = element as ITypeElement;
					ICachedMemberType lite = liteElement as ICachedMemberType;
					LiteTypeElement liteType = liteElement as LiteTypeElement;
					AddAttributes(liteElement, type);
					this.AddTypeAncestors(liteType, type);
					this.AddTypeParameters(liteType, type);
					this.AddTypeModifiers(liteType, type);

					// Members are copied only when loading is not on demand and the stored type
					// still holds its members; with on-demand loading, a type whose first file is
					// this cache releases its members instead.
					if (LoadMembersOnDemand == false &&
						(lite == null ||
						lite.MembersAreReleased == false))
						AddSymbolMembers(liteElement, type);
					else if (liteElement.FirstFile == this && lite != null)
						lite.ReleaseMembers();
					CorrectVisibilityIfNeeded(liteElement, type);
				}

				if (ElementFilters.IsNamespace(element))
				{
					INamespaceElement namespaceElement = element as INamespaceElement;
					AddNamespaceReferences(liteElement as LiteNamespaceElement, namespaceElement);
					AddSymbolMembers(liteElement, namespaceElement);
				}
			}

			if (element == null) return;
			LanguageElement langElement = element as LanguageElement;
			if (langElement != null)
				AddLanguageElementChildrenSymbols(liteElement, langElement, addRootNamespace);
			else
				AddElementChildrenSymbols(liteElement, element, addRootNamespace);
			ReleasePartialTypeMembersIfNeeded(liteElement as ICachedMemberType, element as ICachedMemberType);
		}

		/// <summary>
		/// Once any part of a partial type has released its members, the stored merged type
		/// releases its members as well.
		/// </summary>
		private void ReleasePartialTypeMembersIfNeeded(ICachedMemberType storedPartialType, ICachedMemberType newPartialTypePart)
		{
			if (storedPartialType == null || newPartialTypePart == null)
				return;

			if (storedPartialType.MembersAreReleased == false &&
				newPartialTypePart.MembersAreReleased == true)
				storedPartialType.ReleaseMembers();
		}
		#endregion Adding symbols to hashtable

		#region Building project symbols
		/// <summary>
		/// Builds a role key, e.g. "Foo" and "Prototype" give "Foo!Prototype".
		/// </summary>
		private string GetSymbolFullName(string fullName, string role)
		{
			return fullName + STR_RoleSeparator + role;
		}

		/// <summary>
		/// Prototype elements carry the Prototype role; all others have none.
		/// </summary>
		private string GetSymbolRole(IElement element)
		{
			if (element == null) return String.Empty;
			if (element.ElementType == LanguageElementType.Prototype)
				return STR_Prototype;
			return String.Empty;
		}

		private string GetSymbolFullName(IElement element, bool addRootNamespace)
		{
			bool isGlobalNamespace;
			return GetSymbolFullName(element, addRootNamespace, out isGlobalNamespace);
		}

		/// <summary>
		/// Matches the bare name "Global" ignoring case, only in projects with root namespace
		/// support.
		/// </summary>
		private bool IsGlobalNamespace(string fullName)
		{
			return Project.SupportsRootNamespace && String.Compare("Global", fullName, true) == 0;
		}

		/// <summary>
		/// Builds the table key for an element. A "Global." prefix is cut (7 characters, so
		/// "Global.X.Y" becomes "X.Y"); for lite elements with addRootNamespace the root namespace
		/// is then prefixed, except for the bare global namespace, which only sets the out flag. A
		/// role suffix comes last. Null or empty names give null.
		/// </summary>
		private string GetSymbolFullName(IElement element, bool addRootNamespace, out bool isGlobalNamespace)
		{
			isGlobalNamespace = false;
			if (element == null) return null;
			string fullName = element.FullName;
			if (fullName == null || fullName.Length == 0) return null;
			if (InGlobalNamespace(fullName))
				fullName = fullName.Substring(7);

			if (addRootNamespace && element is LiteElement)
			{
				if (IsGlobalNamespace(fullName))
					isGlobalNamespace = true;
				else
					fullName = AddRootNamespace(fullName);
			}

			string role = GetSymbolRole(element);
			if (role != null && role.Length > 0)
				return GetSymbolFullName(fullName, role);
			return fullName;
		}

		/// <summary>
		/// With root namespace "App", "Models.Item" becomes the name combined by GetFullName; with
		/// no root namespace the name is returned unchanged, and a null or empty name gives an
		/// empty string.
		/// </summary>
		public string AddRootNamespace(string name)
		{
			if (string.IsNullOrEmpty(name))
				return string.Empty;
			string rootNamespaceName =
				SourceModelUtils.GetRootNamespaceName(Project as IElement);
			if (rootNamespaceName == null || rootNamespaceName.Length == 0)
				return name;
			return SourceModelUtils.GetFullName(rootNamespaceName, name);
		}

		private void AddSymbol(LiteElement parent, IElement element)
		{
			AddSymbol(parent, element, true);
		}

		/// <summary>
		/// Central entry for adding one declaration. The global namespace is not stored: its symbol
		/// children are added directly, without the root namespace. Other symbols are added new or
		/// merged into the stored element, and the root namespace then gets a location for the
		/// file.
		/// </summary>
		private void AddSymbol(LiteElement parent, IElement element, bool addRootNamespace)
		{
			bool isGlobalNameSpace = false;
			string fullName = GetSymbolFullName(element, addRootNamespace, out isGlobalNameSpace);
			if (isGlobalNameSpace)
			{
				IElementCollection elementChildren = element.Children;
				if (elementChildren != null)
				{
					foreach (IElement child in elementChildren)
					{
						if (IsProjectSymbol(child))
							AddSymbol(parent, child, false);
					}

				}

				return;
			}

			if (string.IsNullOrEmpty(fullName))
				return;

			object oldElement = GetSymbol(fullName);
			if (oldElement == null)
				AddNewSymbol(parent, element, addRootNamespace);
			else
				AddExistingSymbol(oldElement as LiteElement, element, addRootNamespace);

			if (addRootNamespace)
				AddLocationToRootNamespace(element);
		}

		/// <summary>
		/// Gives the root namespace and its ancestors one empty location per file; the name checks
		/// keep repeated builds from duplicating it.
		/// </summary>
		private void AddLocationToRootNamespace(IElement element)
		{
			if (element == null) return;
			string rootNamespaceName = SourceModelUtils.GetRootNamespaceName(Project as IElement);
			if (rootNamespaceName == null || rootNamespaceName.Length == 0)
				return;
			LiteElement rootNamespaceElement = GetSymbol(rootNamespaceName) as LiteElement;
			if (rootNamespaceElement == null)
				return;
			SourceFile sourceFile = element.FirstFile as SourceFile;
			sourceFile = SourceModelUtils.GetSourceFileProxy(sourceFile) as SourceFile;

			if (sourceFile == null)
				return;

			if (!FilesAreContain(rootNamespaceElement.Files, sourceFile.Name))
				rootNamespaceElement.AddLocation(sourceFile, SourceRange.Empty, SourceRange.Empty);

			AddLocationToParents(rootNamespaceElement, sourceFile, SourceRange.Empty, SourceRange.Empty, true);
		}

		private void AddToProjectSymbols(IElementCollection symbols)
		{
			AddToProjectSymbols(symbols, true);
		}

		/// <summary>
		/// Adds each type or namespace that belongs to a project and collects CSS rules; elements
		/// with no project are not added as symbols.
		/// </summary>
		private void AddToProjectSymbols(IElementCollection symbols, bool addRootNamespace)
		{
			if (symbols == null) return;
			int count = symbols.Count;
			for (int n = 0; n < count; n++)
			{
				IElement element = symbols[n];
				if (element != null)
				{
					if (element.Project != null && IsTypeOrNamespaceSymbol(element))
						AddSymbol(null, element, addRootNamespace);

					if (element is ICssStyleRule)
						CssStyles.Add((ICssStyleRule)element);
				}
			}
		}
		#endregion Building project symbols

		#region File references cache handling
		/// <summary>
		/// Clears and drops the file's references cache; a missing entry is ignored.
		/// </summary>
		private void RemoveFromFileReferencesCache(SourceFile proxy)
		{
			if (proxy == null)
				return;

			if (!FileTables.ContainsKey(proxy))
				return;

			object o = FileTables[proxy];
			if (o != null)
			{
				FileReferencesCache cache = o as FileReferencesCache;
				if (cache != null)
					cache.Clear();
				FileTables.Remove(proxy);
			}
		}

		/// <summary>
		/// The finally block empties and drops the table even if clearing one cache throws.
		/// </summary>
		private void ClearFileTables()
		{
			if (_FileTables == null) return;

			try
			{
				foreach (object value in _FileTables.Values)
				{
					FileReferencesCache cache = value as FileReferencesCache;
					if (cache != null)
						cache.Clear();
				}
			}
			finally
			{
				_FileTables.Clear();
				_FileTables = null;
			}
		}

		/// <summary>
		/// Replaces the file's cache; as root the symbols are passed to Create, otherwise they are
		/// set as an element hash afterwards.
		/// </summary>
		private void AddToFileReferencesCache(SourceFile proxy, SourceFile parsedFile, IElementCollection symbols, bool addAsRoot)
		{
			if (proxy == null)
				return;

			RemoveFromFileReferencesCache(proxy);
			FileReferencesCache cache = null;
			if (addAsRoot)
				cache = FileReferencesCache.Create(proxy, parsedFile, symbols, IsCaseSensitive, KeepStrings);
			else
			{
				cache = FileReferencesCache.Create(proxy, parsedFile, IsCaseSensitive, KeepStrings);
				cache.SetElementsHash(proxy, symbols);
			}
			FileTables.Add(proxy, cache);
		}

		/// <summary>
		/// Removes the proxy's location from each child, recursively through RemoveChild.
		/// </summary>
		private void RemoveChildren(LiteElement symbol, SourceFile proxy)
		{
			if (symbol == null || proxy == null)
				return;

			IElementCollection children = symbol.Children;
			if (children == null) return;
			int count = children.Count;
			for (int childIndex = 0; childIndex < count; childIndex++)
				RemoveChild(children[childIndex] as LiteElement, proxy);
		}

		/// <summary>
		/// Matches files by exact, case-sensitive name through GetFileIndex.
		/// </summary>
		private bool IsContainedIn(LiteElement symbol, SourceFile proxy)
		{
			if (symbol == null || proxy == null)
				return false;

			ISourceFileCollection files = symbol.Files;
			int index = GetFileIndex(files, proxy);
			return index >= 0;
		}

		/// <summary>
		/// Returns Empty when the symbol has no range at that index.
		/// </summary>
		private TextRange GetSymbolRange(LiteElement symbol, int index)
		{
			if (symbol == null || symbol.Ranges == null || symbol.Ranges.Count <= index)
				return TextRange.Empty;
			return symbol.Ranges[index];
		}

		private void LoadMembersIfNeeded(LiteElement symbol)
		{
			LiteTypeElement type = symbol as LiteTypeElement;
			if (type == null) return;
			IMemberElementCollection members = type.Members;
		}

		/// <summary>
		/// Removes one location of the proxy from a child symbol. Solid elements are then detached;
		/// other elements are detached only when no files remain, else their own children are
		/// processed. A partial type whose other parts have unsaved edits marks the proxy to be
		/// reparsed instead of loaded from cache.
		/// </summary>
		private void RemoveChild(LiteElement symbol, SourceFile proxy)
		{
			if (!IsContainedIn(symbol, proxy))
				return;

			ISourceFileCollection files = symbol.Files;
			int index = GetFileIndex(files, proxy);
			if (index != -1)
				LoadMembersIfNeeded(symbol);
			TextRange range = GetSymbolRange(symbol, index);
			symbol.RemoveLocationAt(index);

			if (symbol as LiteSolidElement != null)
				RemoveFromParent(symbol);
			else
			{
				if (ProxyNeedToBeReloaded(proxy, symbol as ITypeElement))
					proxy.ContainsPartialTypeAndShouldBeParsed = true;
				files = symbol.Files;
				if (files == null || files.Count == 0)
					RemoveFromParent(symbol);
				else
					RemoveChildren(symbol, proxy);
			}
			RemoveFromCacheManager(symbol, proxy, range);
		}

		/// <summary>
		/// Root elements, whose parent is the project, are removed from the root list; other
		/// parents drop the child through ReplaceChild.
		/// </summary>
		private void RemoveFromParent(LiteElement symbol)
		{
			IElement parent = symbol.Parent;
			if (parent == null)
				return;
			if (parent != Project)
			{
				IElementModifier parentModifier = parent as IElementModifier;
				if (parentModifier != null)
					parentModifier.ReplaceChild(symbol, null);
			}
			else
				RemoveFromRootElements(symbol);
			symbol.SetParent(null);
		}

		private void RemoveCssStyles(SourceFile file)
		{
			CssStyles.Remove(file);
		}

		/// <summary>
		/// Removes every location of the proxy from a stored symbol, then the proxy's locations
		/// from its children, telling the disk cache about each removed range. Returns true only
		/// when no files remain, after detaching the symbol, so the caller then drops its table
		/// key; a symbol still declared elsewhere keeps its key and returns false.
		/// </summary>
		private bool RemoveSymbol(SourceFile proxy, object key, LiteElement symbol)
		{
			if (proxy == null || key == null || symbol == null)
				return false;

			List<TextRange> symbolRanges = new List<TextRange>();
			// The symbol is locked while its location lists change.
			lock (symbol)
			{
				ISourceFileCollection files = symbol.Files;
				int index = GetFileIndex(files, proxy);
				while (index >= 0)
				{
					TextRange range = GetSymbolRange(symbol, index);
					if (range != TextRange.Empty)
						symbolRanges.Add(range);
					RemoveFromCacheManager(symbol, proxy, range);
					symbol.RemoveLocationAt(index);
					files = symbol.Files;
					index = GetFileIndex(files, proxy);
				}

				RemoveChildren(symbol, proxy);
				files = symbol.Files;
				
				if (files != null && files.Count != 0) return false;
				RemoveFromParent(symbol);
			}
			return true;
		}
		#endregion File references cache handling

		#region CacheManager handling
		/// <summary>
		/// Skipped while the cached file entry is still valid, so a rebuild that can load from the
		/// cache keeps it.
		/// </summary>
		private void RemoveFileFromDiscCache(SourceFile proxy)
		{
			if (CacheManager == null)
				return;

			if (_FileVersionIsActual)
				return;

			CacheManager.RemoveFileEntryFromCache(proxy);
		}

		private void RemoveFromCacheManager(LiteElement symbol, SourceFile proxy, TextRange range)
		{
			if (CacheManager == null)
				return;

			if (_FileVersionIsActual)
				return;

			CacheManager.RemoveSymbol(symbol, proxy, range);
		}

		private bool IsActualCacheVersion(SourceFile proxy)
		{
			if (CacheManager == null)
				return false;

			return CacheManager.CanLoadFromCache(proxy);
		}
		#endregion CacheManager handling

		#region TypeMembersManager handling
		#endregion TypeMembersManager handling

		#region Assemblies handling
		/// <summary>
		/// Turns each assembly name into a path through the shared reference manager, keeping the
		/// order of the names.
		/// </summary>
		private StringCollection GetAssemblyPaths(StringCollection names)
		{
			StringCollection result = new StringCollection();

			for (int n = 0; n < names.Count; n++)
				result.Add(AssemblyReferenceManager.Instance.GetAssemblyPath(names[n]));
			return result;
		}

		private IAssemblyModel GetAssemblyModel(IElement element)
		{
			if (element == null) return null;
			return element.AssemblyModel;
		}
		#endregion Assemblies handling

		#region Aspx handling
		/// <summary>
		/// True for files of a project that is a web site.
		/// </summary>
		private bool IsInsideWebSite(SourceFile file)
		{
			if (file == null) return false;
			ProjectElement project = file.Project as ProjectElement;
			return project != null && project.IsWebSite;
		}

		/// <summary>
		/// Reads a Register directive of the user control form; tagprefix, tagname and src must all
		/// be present, otherwise null.
		/// </summary>
		private TagPrefixInfo GetSrcTagPrefix(RegisterDirective directive)
		{
			if (directive == null) return null;
			HtmlAttribute prefixAttr = directive.Attributes["tagprefix"];
			if (prefixAttr == null) return null;

			HtmlAttribute tagNameAttr = directive.Attributes["tagname"];
			if (tagNameAttr == null || tagNameAttr.Value == null) return null;

			HtmlAttribute srcAttr = directive.Attributes["src"];
			if (srcAttr == null || srcAttr.Value == null) return null;

			TagPrefixInfo result = new TagPrefixInfo();
			result.Name = prefixAttr.Value;
			result.TagName = tagNameAttr.Value;
			result.Src = srcAttr.Value;

			return result;
		}

		/// <summary>
		/// Reads a Register directive of the namespace form; assembly is optional.
		/// </summary>
		private TagPrefixInfo GetNamespaceTagPrefix(RegisterDirective directive)
		{
			if (directive == null) return null;
			HtmlAttribute prefixAttr = directive.Attributes["tagprefix"];
			if (prefixAttr == null) return null;

			HtmlAttribute namespaceAttr = directive.Attributes["namespace"];
			if (namespaceAttr == null || namespaceAttr.Value == null) return null;

			TagPrefixInfo result = new TagPrefixInfo();
			result.Name = prefixAttr.Value;
			result.Namespace = namespaceAttr.Value;

			HtmlAttribute assemblyAttr = directive.Attributes["assembly"];
			if (assemblyAttr != null)
				result.Assembly = assemblyAttr.Value;

			return result;
		}

		/// <summary>
		/// Builds the tag prefixes of every Register directive in the file that has a tagprefix
		/// value, trying the src form before the namespace form.
		/// </summary>
		private TagPrefixInfoDictionary GetTagPrefixes(SourceFile file)
		{
			if (file == null)
				return null;
			TagPrefixInfoDictionary result = new TagPrefixInfoDictionary();
			ElementEnumerable children = new ElementEnumerable(file, LanguageElementType.RegisterDirective);
			foreach (RegisterDirective child in children)
			{
				HtmlAttribute attr = child.Attributes["tagprefix"];
				if (attr != null && attr.Value != null)
				{
					TagPrefixInfo tagPrefix = GetSrcTagPrefix(child);
					if (tagPrefix == null)
						tagPrefix = GetNamespaceTagPrefix(child);
					if (tagPrefix != null)
						result.AddTagPrefix(tagPrefix);
				}
			}

			return result;
		}
		#endregion Aspx handling

		#region Defines handling
		/// <summary>
		/// Records the macro calls of a parsed file against its name.
		/// </summary>
		private void AddMacros(SourceFile file)
		{
			if (file == null) return;
			if (_MacroCallsFilePaths == null)
				_MacroCallsFilePaths = new DefinesNames();

			List<string> calls = file.MacrosCalls;
			_MacroCallsFilePaths.AddDefineNames(calls, file.Name);
		}
		#endregion Defines handling

		#region Global attributes handling
		/// <summary>
		/// Rebuilds the xmlns, xmlns prefix and friend assembly entries for one file. The three
		/// merged caches are set to null first, so the next query rebuilds them from the per-file
		/// tables.
		/// </summary>
		private void ProcessGlobalAttributes(SourceFile file, IElementCollection liteElements)
		{
			if (file == null || liteElements == null || liteElements.Count == 0)
				return;

			lock (this)
			{
				_XmlNamespacesCache = null;
				_XmlPrefixesCache = null;
				_FriendAssemblyNamesCache = null;

				XmlNamespaces xmlns = new XmlNamespaces();
				FriendAssemblies friendAssemblies = new FriendAssemblies();

				XmlPrefixes xmlPrefixes = new XmlPrefixes();

				ProcessGlobalAttributes(liteElements, xmlns, xmlPrefixes, friendAssemblies);
				_XmlNamespacesList[file] = xmlns;
				_XmlPrefixesList[file] = xmlPrefixes;
				_FriendAssemblyNamesList[file] = friendAssemblies;
			}
		}

		/// <summary>
		/// Walks top-level elements: attributes and attribute sections are processed, and other
		/// non-type elements are searched through their children; types are not entered, so
		/// attributes on a type never count.
		/// </summary>
		private void ProcessGlobalAttributes(IList coll, XmlNamespaces xmlNamespaces, XmlPrefixes xmlPrefixes, FriendAssemblies friendAssemblies)
		{
			if (coll == null || xmlNamespaces == null || xmlPrefixes == null ||  friendAssemblies == null)
				return;
			foreach (object binder in coll)
			{
				IElement element = binder as IElement;
				if (element == null)
					continue;
				IAttributeElement attr = element as IAttributeElement;
				if (attr != null)
					ProcessGlobalAttribute(attr, xmlNamespaces, xmlPrefixes, friendAssemblies);
				else
				{
					IAttributeSectionElement attrSection = element as IAttributeSectionElement;
					if (attrSection != null)
						ProcessGlobalAttributes(attrSection, xmlNamespaces, xmlPrefixes, friendAssemblies);
					else
					{
						ITypeElement typeElement = element as ITypeElement;
						if (typeElement == null)
							ProcessGlobalAttributes(element.Children, xmlNamespaces, xmlPrefixes, friendAssemblies);
					}

				}
			}
		}

		private void ProcessGlobalAttributes(IAttributeSectionElement section, XmlNamespaces xmlNamespaces, XmlPrefixes xmlPrefixes, FriendAssemblies friendAssemblies)
		{
			if (section == null)
				return;

			IAttributeElementCollection attrCollection = section.Attributes;

			if (attrCollection == null || attrCollection.Count == 0)
				return;

			foreach (IAttributeElement attr in attrCollection)
			{
				if (attr != null)
					ProcessGlobalAttribute(attr, xmlNamespaces, xmlPrefixes, friendAssemblies);
			}
		}

		/// <summary>
		/// Each attribute is checked against all three kinds; each handler returns early when the
		/// name does not match.
		/// </summary>
		private void ProcessGlobalAttribute(IAttributeElement attr, XmlNamespaces xmlNamespaces, XmlPrefixes xmlPrefixes, FriendAssemblies friendAssemblies)
		{
			if (attr == null || xmlNamespaces == null ||  friendAssemblies == null)
				return;

			ProcessXmlnsDefinitionAttribute(attr, xmlNamespaces);
			ProcessXmlnsPrefixAttribute(attr, xmlPrefixes);
			ProcessInternalVisibleToAttribute(attr, friendAssemblies);
		}

		/// <summary>
		/// Needs exactly one argument; a non-literal one is kept unresolved and resolved later when
		/// FriendAssemblyNames is read.
		/// </summary>
		private void ProcessInternalVisibleToAttribute(IAttributeElement attr, FriendAssemblies friendAssemblies)
		{
			if (attr == null || attr.Name != STR_InternalVisibleTo ||
				attr.Arguments == null || attr.Arguments.Count != 1 || friendAssemblies == null)
				return;

			IExpression expr = attr.Arguments[0];

			string assemblyName = GetPrimitiveString(expr, false);

			if (!string.IsNullOrEmpty(assemblyName))
				friendAssemblies.Add(assemblyName);
			else
				friendAssemblies.AddUnresolved(expr);
		}

		/// <summary>
		/// Needs at least two arguments, with the third read as the assembly only when there are
		/// exactly three. Missing literal values store the expressions as unresolved for later
		/// resolving.
		/// </summary>
		private void ProcessXmlnsDefinitionAttribute(IAttributeElement attr, XmlNamespaces xmlNamespaces)
		{
			if (attr == null || attr.Name != STR_XmlnsDefinition ||
				attr.Arguments == null || attr.Arguments.Count < 2 || xmlNamespaces == null)
				return;

			int argsCount = attr.Arguments.Count;

			IExpression xmlValue = attr.Arguments[0];
			IExpression namespaceValue = attr.Arguments[1];
			IExpression assemblyValue = (argsCount == 3) ? attr.Arguments[2] : null;

			string xmlns = GetPrimitiveString(xmlValue, false);
			string namespaceName = GetPrimitiveString(namespaceValue, false);
			string assemblyName = GetPrimitiveString(assemblyValue, false);

			if (string.IsNullOrEmpty(xmlns) ||
				string.IsNullOrEmpty(namespaceName))
				xmlNamespaces.AddUnresolved(xmlValue, namespaceValue, assemblyValue);
			else
				xmlNamespaces.Add(xmlns, namespaceName, assemblyName);
		}

		/// <summary>
		/// Needs exactly two arguments, the xml namespace and the prefix; the name is matched
		/// through NamesMatch rather than by plain comparison.
		/// </summary>
		private void ProcessXmlnsPrefixAttribute(IAttributeElement attr, XmlPrefixes xmlPrefixes)
		{
			if (attr == null || xmlPrefixes == null || !LiteModelUtils.NamesMatch(attr, STR_XmlnsPrefix) ||
				attr.Arguments == null || attr.Arguments.Count != 2)
				return;

			IExpression xmlns = attr.Arguments[0];
			IExpression prefix = attr.Arguments[1];

			string xmlnsValue = GetPrimitiveString(xmlns, false);
			string prefixValue = GetPrimitiveString(prefix, false);

			if (string.IsNullOrEmpty(xmlnsValue) ||
				string.IsNullOrEmpty(prefixValue))
				xmlPrefixes.AddUnresolved(xmlns, prefix);
			else
				xmlPrefixes.Add(xmlnsValue, prefixValue);
		}

		/// <summary>
		/// Without resolve only a string literal yields a value. With resolve, a "+" expression is
		/// joined from both sides, and other expressions are looked up as declarations, where a
		/// const field's initializer is evaluated the same way. Example: a const "a" + "b" resolves
		/// to "ab". Anything else gives an empty string.
		/// </summary>
		private string GetPrimitiveString(IExpression expr, bool resolve)
		{
			if (expr == null)
				return string.Empty;
			IPrimitiveExpression primitive = expr as IPrimitiveExpression;
			if (primitive == null ||
				primitive.PrimitiveType != PrimitiveType.String)
			{
				if (!resolve)
					return string.Empty;
				IBinaryOperatorExpression binaryOperator = expr as IBinaryOperatorExpression;
				if (binaryOperator != null &&
					binaryOperator.BinaryOperator == BinaryOperatorType.Plus)
					return GetPrimitiveStringFromBinary(binaryOperator);
				IElementCollection elements = new SourceTreeResolver().FindDeclarationForExpression(expr);
				if (elements == null || elements.Count == 0)
					return string.Empty;
				IConstElement field = elements[0] as IConstElement;
				if (field == null ||
					field.IsConst == false ||
					field.Expression == null)
					return string.Empty;
				return GetPrimitiveString(field.Expression, resolve);
			}
			return primitive.Value as string;
		}

		/// <summary>
		/// Joins the two resolved sides; an unresolvable side contributes an empty string.
		/// </summary>
		private string GetPrimitiveStringFromBinary(IBinaryOperatorExpression binaryOperator)
		{
			if (binaryOperator == null ||
				binaryOperator.BinaryOperator != BinaryOperatorType.Plus)
				return string.Empty;
			string left = GetPrimitiveString(binaryOperator.LeftSide, true);
			string right = GetPrimitiveString(binaryOperator.RightSide, true);

			return left + right;
		}

		/// <summary>
		/// Runs backwards so RemoveAt does not shift entries not yet visited; entries that still do
		/// not resolve stay for a later try.
		/// </summary>
		private void ResolveUnresolvedXmlNamespaces(XmlNamespaces xmlns)
		{
			if (xmlns == null || xmlns.UnresolvedNamespaces.Count == 0)
				return;

			for (int n = xmlns.UnresolvedNamespaces.Count - 1; n >= 0; n--)
			{
				NamespaceInfoUnresolved item = xmlns.UnresolvedNamespaces[n];
				string xmlNamespace = GetPrimitiveString(item.XmlNamespace as IExpression, true);
				string namespaceName = GetPrimitiveString(item.NamespaceName as IExpression, true);
				string assemblyName = GetPrimitiveString(item.AssemblyName as IExpression, true);

				if (!string.IsNullOrEmpty(xmlNamespace) &&
					!string.IsNullOrEmpty(namespaceName))
				{
					xmlns.Add(xmlNamespace, namespaceName, assemblyName);
					xmlns.UnresolvedNamespaces.RemoveAt(n);
				}
			}
		}

		private void ResolveUnresolvedXmlPrefixes(XmlPrefixes xmlns)
		{
			if (xmlns == null || xmlns.UnresolvedPrefixes.Count == 0)
				return;

			for (int n = xmlns.UnresolvedPrefixes.Count - 1; n >= 0; n--)
			{
				XmlPrefixes.UnresolvedPrefix item = xmlns.UnresolvedPrefixes[n];
				string xmlNamespace = GetPrimitiveString(item.XmlNamespace as IExpression, true);
				string prefix = GetPrimitiveString(item.Prefix as IExpression, true);

				if (!string.IsNullOrEmpty(xmlNamespace) &&
					!string.IsNullOrEmpty(prefix))
				{
					xmlns.Add(xmlNamespace, prefix);
					xmlns.UnresolvedPrefixes.RemoveAt(n);
				}
			}
		}

		private void ResolveUnresolvedFriendAssemblies(FriendAssemblies friendAssemblies)
		{
			if (friendAssemblies == null || friendAssemblies.UnresolvedExpressions.Count == 0)
				return;

			for (int n = friendAssemblies.UnresolvedExpressions.Count - 1; n >= 0; n--)
			{
				IExpression expr = friendAssemblies.UnresolvedExpressions[n] as IExpression;
				string assemblyName = GetPrimitiveString(expr, true);

				if (!string.IsNullOrEmpty(assemblyName))
				{
					friendAssemblies.Add(assemblyName);
					friendAssemblies.UnresolvedExpressions.RemoveAt(n);
				}
			}
		}
		#endregion Global attributes handling

		#region Symbols loading/writing
		/// <summary>
		/// Lookups by position and by element return null while the parser thread is parsing.
		/// </summary>
		private bool ParserThreadIsActive()
		{
			return ParseWorkerThread.Instance.IsParsing;
		}


		private bool FilesAreContain(ISourceFileCollection files, string fileName)
		{
			int index;
			return FilesAreContain(files, fileName, out index);
		}

		/// <summary>
		/// Ignores case and reports the position of the first file with the name, or -1.
		/// </summary>
		private bool FilesAreContain(ISourceFileCollection files, string fileName, out int fileIndex)
		{
			fileIndex = -1;
			if (files == null) return false;
			for (int n = 0; n < files.Count; n++)
			{
				if (String.Compare(files[n].Name, fileName, true) == 0)
				{
					fileIndex = n;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// In Razor files, an element inside the method named "FictiveMethod" only matches a found
		/// element inside a method of the same name; every other case is accepted.
		/// </summary>
		private bool IsValidRazorReference(ISourceFile fileNode, IElement element, IElement foundElement)
		{
			if (element == null || foundElement == null)
				return true;
			if (!SourceModelUtils.IsRazorFile(fileNode))
				return true;
			if (element.ParentMethod == null ||
				element.ParentMethod.Name != "FictiveMethod")
				return true;
			return foundElement.ParentMethod != null &&
				foundElement.ParentMethod.Name == "FictiveMethod";
		}

		/// <summary>
		/// Finds the stored counterpart of a parsed element, syncing symbols first: the file's own
		/// cached elements are searched, then the shared root elements.
		/// </summary>
		private IElement FindElementInSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation)
		{
			if (fileNode == null)
				return null;

			if (ParserThreadIsActive())
				return null;

			SyncProjectSymbols();

			IElement foundElement = FindElementInFileSnapshotStructure(fileNode, element, nameLocation);
			if (foundElement != null && IsValidRazorReference(fileNode, element, foundElement))
				return foundElement;
			if (_RootElements == null || _RootElements.Count == 0)
				return null;
			return FindElementInSnapshotStructure((IElementCollection)_RootElements, fileNode.Name, element, nameLocation);
		}

		private IElement FindElementInFileSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation)
		{
			if (fileNode == null || element == null)
				return null;

			FileReferencesCache cache = FileTables[fileNode] as FileReferencesCache;
			if (cache == null)
				return null;

			IElementCollection elements = cache.LiteElements;

			return FindElementInSnapshotStructure(elements, fileNode.Name, element, nameLocation);
		}

		/// <summary>
		/// Two elements match when they have the same name and the same name range at the given
		/// file index.
		/// </summary>
		private bool CompareLocations(IElement first, IElement second, int index)
		{
			if (first == null || second == null)
				return false;
			if (first.Name != second.Name)
				return false;
			if (first.NameRanges == null || first.NameRanges.Count <= index)
				return false;
			if (second.NameRanges == null || second.NameRanges.Count <= index)
				return false;
			if (first.NameRanges[index] != second.NameRanges[index])
				return false;
			return true;
		}

		private bool ElementIsLambdaExpression(IElement element)
		{
			return element != null &&
				(element is LiteLambdaExpression || element is LambdaExpression);
		}

		private bool ElementIsInExpression(IElement element)
		{
			return element != null &&
				(element is LiteInExpression || element is InExpression);
		}

		/// <summary>
		/// Checks one stored element and its subtree for the parsed element. The file index comes
		/// from the stored element's files, and the name range at that index must start at the
		/// given location. If nothing matches directly, methods and constructors are compared by
		/// name and location, and the implicit variable of a method or for statement is returned
		/// when its owner's location matches the parsed element's parent.
		/// </summary>
		private IElement CheckElementInSnapshotStructure(IElement scope, string fileName, IElement element, TextPoint nameLocation)
		{
			IElement result = null; ;
			if (scope == null)
				return result;

			IElement lite = scope;

			ISourceFile sourceFile = lite.FirstFile;

			if (sourceFile == null)
				return result;

			int index = -1;

			if (String.Compare(sourceFile.Name, fileName, true) == 0)
				index = 0;
			else
			{
				ISourceFileCollection files = lite.Files;
				if (files == null || files.Count == 0) return null;

				if (!FilesAreContain(files, fileName, out index))
					return result;
			}

			TextRange nameRange = TextRange.Empty;
			if (index == 0)
				nameRange = lite.FirstNameRange;
			else
			{
				ITextRangeCollection nameRanges = lite.NameRanges;
				if (nameRanges != null && index < nameRanges.Count)
					nameRange = nameRanges[index];
			}

			// A match needs the same element type (a parsed Param is the snapshot's Parameter, a parsed local
			// its variable statement, a parsed For its for statement), the same fake-node state and a name range starting exactly at the location;
			// lambdas and in-expressions are matched only through the anonymous-method check with identical full ranges.
			if ((lite.ElementType == element.ElementType || lite is IParameterElement && element is IParameterElement ||
				lite is IVariableDeclarationStatement && element is IBaseVariable && ((IBaseVariable)element).IsLocal ||
				lite is IForStatement && element is IForStatement) &&
				nameRange.Start == nameLocation &&
				lite.IsFakeNode == element.IsFakeNode)
			{
				if (!ElementIsLambdaExpression(lite) &&
					!ElementIsInExpression(lite))
				{
					BaseVariable var = element as BaseVariable;
					// Implicit variables that hold a returned value are not taken from the direct
					// match.
					if (var == null || !var.IsImplicit || !var.IsReturnedValue)
						result = lite;
				}
				if (lite.FirstRange == element.FirstRange)
				{
					if (lite is IAnonymousMethodExpression && element is IAnonymousMethodExpression)
						result = lite;
				}
			}

			if (result == null)
			{
				IMethodElement methodElement = lite as IMethodElement;
				if (methodElement != null)
				{
					if (element.ElementType == LanguageElementType.Method ||
						element.ElementType == LanguageElementType.Constructor)
					{
						if (element.Name == methodElement.Name &&
							CompareLocations(element, methodElement, index))
							return methodElement;
					}
					if (methodElement.ImplicitVariable != null)
					{
						IBaseVariable implicitVariable = methodElement.ImplicitVariable;
						if (implicitVariable.Name == element.Name &&
							CompareLocations(methodElement, element.Parent, index))
							return implicitVariable;
					}
				}

				IForStatement forStatement = lite as IForStatement;
				if (forStatement != null)
				{
					IElement implicitVariable = forStatement.ImplicitVariable;
					if (implicitVariable != null &&
						String.Compare(implicitVariable.Name, element.Name, false) == 0 &&
						CompareLocations(forStatement, element.Parent, index))
						return implicitVariable;
				}
			}

			// The search goes into children unless a match of the very same element type was
			// found, so a deeper match can replace a looser one.
			bool shouldNotSearchInsideChildren = result != null &&
				lite != null && element != null && lite.ElementType == element.ElementType;

			if (!shouldNotSearchInsideChildren)
			{
				IElement tmp = FindElementInSnapshotStructure(lite.Children, fileName, element, nameLocation);
				if (tmp != null)
					result = tmp;
			}

			return result;
		}

		/// <summary>
		/// Returns the first match in collection order.
		/// </summary>
		private IElement FindElementInSnapshotStructure(IElementCollection scopes, string fileName, IElement element, TextPoint nameLocation)
		{
			int count = scopes.Count;
			for (int n = 0; n < count; n++)
			{
				IElement tmp = CheckElementInSnapshotStructure(scopes[n], fileName, element, nameLocation);
				if (tmp != null)
					return tmp;
			}

			return null;
		}

		/// <summary>
		/// Elements inside an expression are searched only when looking for an expression or when
		/// the expression is an anonymous method.
		/// </summary>
		private bool CanSearchInsideChildren(IElement scope, IElement element)
		{
			if (scope == null || element == null) return false;
			if (element is IExpression) return true;
			if (!(scope is IExpression)) return true;
			if (scope is IAnonymousMethodExpression) return true;
			return false;
		}

		/// <summary>
		/// Copies the lazily built snapshot into the given collection.
		/// </summary>
		private void CollectFileSnapshotList(IElementCollection collection, string fileName, IElementCollection elements, bool syncProjectSymbols)
		{
			IEnumerable<IElement> list = CollectFileSnapshotList(fileName, elements, syncProjectSymbols);
			if (list != null)
				foreach (IElement element in list) collection.Add(element);
		}

		private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IElementCollection elements, bool syncProjectSymbols)
		{
			if (elements == null)
				yield break;

			IEnumerable<IElement> list = CollectFileSnapshotList(fileName, elements.GetEnumerable(), syncProjectSymbols);
			if (list == null)
				yield break;

			foreach (IElement element in list)
				yield return element;
		}

		/// <summary>
		/// Yields the elements that belong to the file: one declared only in this file is yielded
		/// whole, while one spread over several files is not yielded itself and is searched through
		/// its children for the parts from this file.
		/// </summary>
		private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IEnumerable<IElement> elements, bool syncProjectSymbols)
		{
			if (elements == null || fileName == null || fileName.Length == 0)
				yield break;

			if (syncProjectSymbols)
				SyncProjectSymbols();
			
			foreach (IElement element in elements)
			{
				if (element.Files == null || element.Files.Count == 0 ||
					!FilesAreContain(element.Files, fileName))
					continue;

				if (element.Files.Count == 1)
				{
					yield return element;
					continue;
				}
				IEnumerable<IElement> list = CollectFileSnapshotList(fileName, element.AllChildren, syncProjectSymbols);
				if (list != null)
				{
					foreach (IElement subElement in list)
						yield return subElement;
				}
			}
		}

		/// <summary>
		/// Yields every element that has the file among its files and then, depth first, all of its
		/// descendants that do too.
		/// </summary>
		private IEnumerable<IElement> GetFileEnumerator(string fileName, IEnumerable<IElement> elements)
		{
			if (fileName == null || fileName.Length == 0 || elements == null)
				yield break;

			foreach (IElement element in elements)
			{
				if (element.Files == null || element.Files.Count == 0 ||
					!FilesAreContain(element.Files, fileName))
					continue;

				yield return element;

				IEnumerable<IElement> list = GetFileEnumerator(fileName, element.AllChildren);
				if (list != null)
					foreach (IElement subElement in list)
						yield return subElement;
			}
		}
		#endregion Symbols loading/writing

		#region Root elements handling
		private void CollectFileRootElements(IElementCollection collection, string fileName)
		{
			if (collection == null)
				return;
			IEnumerable<IElement> list = CollectFileRootElements(fileName);
			if (list != null)
				foreach (IElement element in list) collection.Add(element);
		}

		/// <summary>
		/// Yields the file's own cached top-level lite elements; files not found in the project or
		/// not in the table yield nothing.
		/// </summary>
		private IEnumerable<IElement> CollectFileRootElements(string fileName)
		{
			if (fileName == null || fileName.Length == 0 || _FileTables == null || _FileTables.Count == 0) yield break;
			SourceFile proxy = Project.FindDiskFile(fileName) as SourceFile;
			if (proxy == null) yield break;

			if (_FileTables.Contains(proxy))
			{
				FileReferencesCache cache = _FileTables[proxy] as FileReferencesCache;
				IElementCollection elements = cache.LiteElements;
				if (elements != null)
				{
					foreach (IElement element in elements)
						yield return element;
				}
			}
		}
		#endregion Root elements handling

		#region File general sym hando/building
		/// <summary>
		/// Walks up to the outermost namespace of a chain.
		/// </summary>
		private Namespace GetTopNamespace(Namespace nameSpace)
		{
			while (nameSpace != null && nameSpace.Parent != null)
				nameSpace = nameSpace.Parent as Namespace;
			return nameSpace;
		}

		/// <summary>
		/// Builds the namespace chain for the root namespace name, e.g. "A.B" gives A containing B,
		/// and adds it from the top without the root namespace prefix, so it is not stored under
		/// its own name twice.
		/// </summary>
		private void BuildRootNamespaceIfNeeded()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null) return;
			if (!project.SupportsRootNamespace) return;
			string rootNamespaceName = project.RootNamespace;
			if (rootNamespaceName == null || rootNamespaceName.Length == 0)
				return;

			LanguageElementCollection nameSpaces = new LanguageElementCollection();
			Namespace ns = SourceModelUtils.RequestNamespace(nameSpaces, rootNamespaceName);
			ns = GetTopNamespace(ns);
			AddSymbol(null, ns, false);
		}

		private void BuildDefaultProjectSymbols()
		{
			EmitDefaultProjectSymbols();
		}

		/// <summary>
		/// Maps a file node to its project's disk file proxy, which is the key of the per-file
		/// tables.
		/// </summary>
		private ISourceFile GetSourceFileProxy(ISourceFile fileNode)
		{
			if (fileNode == null) return null;
			IProjectElement project = fileNode.Project;
			if (project == null) return null;
			return project.FindDiskFile(fileNode);
		}

		private void OnFarCacheInSync()
		{
			if (!ParserServices.HasSourceModelService)
				return;
			ISourceModelService service = ParserServices.SourceModelService;
			service.OnFarCacheInSync();
		}
		#endregion File general sym hando/building

		#region WebConfig file
		private void BuildWebConfigInfo()
		{
			_WebConfigInfo = WebConfigInfo.Create(Project as ProjectElement);
		}
		#endregion WebConfig file

		#region Aspx files
		/// <summary>
		/// Replaces the stored tag prefixes of the file with those read from its parsed tree.
		/// </summary>
		private void AddAspxTagPrefixes(SourceFile file, SourceFile parsedFile)
		{
			TagPrefixInfoDictionary tagPrefixes = GetTagPrefixes(parsedFile);
			if (_TagPrefixHash != null)
				_TagPrefixHash[file] = tagPrefixes;
		}

		/// <summary>
		/// Returns null when the prefix is unknown, so callers can tell "no entry" from an empty
		/// list.
		/// </summary>
		private IEnumerable<NamespaceInfo> GetAspxNamespaces(TagPrefixInfoDictionary tagPrefixes, string tagPrefix)
		{
			if (tagPrefixes == null) return null;
			if (!tagPrefixes.ContainsKey(tagPrefix)) return null;

			TagPrefixInfoList list = tagPrefixes[tagPrefix];
			if (list == null) return null;
			return list.CreateNamespaceInfoList();
		}

		private IEnumerable<NamespaceInfo> GetAspxNamespacesFromFile(ISourceFile file, string tagPrefix)
		{
			if (file == null || _TagPrefixHash == null) return null;
			return GetAspxNamespaces(_TagPrefixHash[file] as TagPrefixInfoDictionary, tagPrefix);
		}

		private IEnumerable<NamespaceInfo> GetAspxNamespacesFromConfig(string tagPrefix)
		{
			WebConfigInfo configInfo = WebConfigInfo;
			if (configInfo == null) return null;
			return GetAspxNamespaces(configInfo.TagPrefixes, tagPrefix);
		}

		/// <summary>
		/// Yields the default web controls namespace first, then the namespaces registered for the
		/// prefix in the file, then those in web.config. As an iterator, it takes the lock only
		/// when enumeration starts.
		/// </summary>
		internal IEnumerable<NamespaceInfo> GetAspxNamespaces(ISourceFile file, string tagPrefix)
		{
			if (string.IsNullOrEmpty(tagPrefix))
				yield break;

			lock (this)
			{
				if (_AspxDefaultNamespace != null)
					yield return _AspxDefaultNamespace;

				ISourceFile fileProxy = GetSourceFileProxy(file);

				IEnumerable<NamespaceInfo> namespaces;
				namespaces = GetAspxNamespacesFromFile(fileProxy, tagPrefix);
				if (namespaces != null)
				{
					foreach (NamespaceInfo ns in namespaces)
						yield return ns;
				}

				namespaces = GetAspxNamespacesFromConfig(tagPrefix);
				if (namespaces != null)
				{
					foreach (NamespaceInfo ns in namespaces)
						yield return ns;
				}
			}
		}

		/// <summary>
		/// Any exception while resolving the path gives null.
		/// </summary>
		private string GetTagPrefixSrcFilePath(SourceFile file, string srcValue)
		{
			try
			{
				ProjectElement project = Project as ProjectElement;
				if (project == null)
					return null;
				return project.GetFullPath(file, srcValue);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Finds the file of a src Register entry by prefix and tag name and resolves it relative
		/// to the given file.
		/// </summary>
		private SourceFile GetTagPrefixSrcFile(TagPrefixInfoDictionary tagPrefixes, SourceFile file, string tagPrefix, string tagName)
		{
			if (tagPrefixes == null)
				return null;
			
			TagPrefixInfoList list;

			if( !tagPrefixes.TryGetValue(tagPrefix, out list ) )
				return null;

			if (list == null || list.Count == 0)
				return null;

			TagPrefixInfo item = list.FindByTagName(tagName);
			if (item == null || !item.HasSrcValue)
				return null;

			string fullPath = GetTagPrefixSrcFilePath(file, item.Src);
			if (string.IsNullOrEmpty(fullPath))
				return null;

			return Project.FindDiskFile(fullPath) as SourceFile;
		}

		/// <summary>
		/// Looks in the file's own Register directives before web.config, where the path is
		/// resolved with no file.
		/// </summary>
		internal SourceFile GetTagPrefixSrcFile(SourceFile file, string tagPrefix, string tagName)
		{
			if (string.IsNullOrEmpty(tagPrefix) || string.IsNullOrEmpty(tagName))
				return null;

			lock (this)
			{
				ISourceFile fileProxy = GetSourceFileProxy(file);
				if (fileProxy == null || _TagPrefixHash == null)
					return null;

				SourceFile srcFile;

				srcFile = GetTagPrefixSrcFile(_TagPrefixHash[fileProxy] as TagPrefixInfoDictionary, file, tagPrefix, tagName);
				if (srcFile != null)
					return srcFile;

				WebConfigInfo configInfo = WebConfigInfo;
				if (configInfo == null)
					return null;
				srcFile = GetTagPrefixSrcFile(configInfo.TagPrefixes, null, tagPrefix, tagName);
				if (srcFile != null)
					return srcFile;

				return null;
			}
		}
		#endregion Aspx files

		#region Xmlns handling
		/// <summary>
		/// The first call merges every file's xmlns definitions into the cache, resolving pending
		/// ones, and returns the matches; later calls answer from the cache until global attributes
		/// change.
		/// </summary>
		internal IEnumerable<NamespaceInfo> GetXmlNamespaces(string xmlns)
		{
			lock (this)
			{
				if (_XmlNamespacesCache != null)
					return _XmlNamespacesCache[xmlns];

				List<NamespaceInfo> nsList = new List<NamespaceInfo>();
				if (_XmlNamespacesList == null)
					return nsList;
				_XmlNamespacesCache = new XmlNamespaces();

				foreach( object list in _XmlNamespacesList.Values )
				{
					XmlNamespaces ns = list as XmlNamespaces;
					if (xmlns != null)
					{
						ResolveUnresolvedXmlNamespaces(ns);
						_XmlNamespacesCache.Add(ns);
						IList<NamespaceInfo> list2 = ns[xmlns];
						if (list2 != null)
							nsList.AddRange(list2);
					}
				}

				return nsList;
			}
		}

		/// <summary>
		/// Same merge and cache scheme as GetXmlNamespaces, for xmlns prefixes.
		/// </summary>
		internal IEnumerable<string> GetXmlPrefixes(string xmlns)
		{
			lock (this)
			{
				if (_XmlPrefixesCache != null)
					return _XmlPrefixesCache[xmlns];

				List<string> prefixList = new List<string>();
				if (_XmlPrefixesList == null)
					return prefixList;
				_XmlPrefixesCache = new XmlPrefixes();

				foreach( object list in _XmlPrefixesList.Values )
				{
					XmlPrefixes prefixes = list as XmlPrefixes;
					if (xmlns != null && prefixes != null)
					{
						ResolveUnresolvedXmlPrefixes(prefixes);
						_XmlPrefixesCache.Add(prefixes);
						IList<string> list2 = prefixes[xmlns];
						if (list2 != null)
							prefixList.AddRange(list2);
					}
				}

				return prefixList;
			}
		}

		/// <summary>
		/// Always builds a fresh merged set from every file, resolving pending entries, and does
		/// not touch the cache.
		/// </summary>
		internal XmlNamespaces GetXmlNamespaces()
		{
			lock (this)
			{
				XmlNamespaces result = new XmlNamespaces();

				if (_XmlNamespacesList == null)
					return result;

				foreach( object value in _XmlNamespacesList.Values )
				{
					XmlNamespaces ns = value as XmlNamespaces;
					if (ns != null)
					{
						ResolveUnresolvedXmlNamespaces(ns);
						result.Add(ns);
					}
				}

				return result;
			}
		}
		#endregion Xmlns handling

		#region Aspx controls handling

		/// <summary>
		/// Maps each tagprefix to the namespace of the first Register directive naming it; src-only
		/// directives are left out.
		/// </summary>
		public Hashtable GetAspxTagPrefixHash(SourceFile file)
		{
			if (file == null)
				return null;
			Hashtable result = new Hashtable();
			ElementEnumerable children = new ElementEnumerable(file, LanguageElementType.RegisterDirective);
			foreach (RegisterDirective child in children)
			{
				HtmlAttribute attr = child.Attributes["tagprefix"];
				if (attr != null && attr.Value != null)
				{
					HtmlAttribute nsAttr = child.Attributes["namespace"];
					if (nsAttr != null && nsAttr.Value != null && !( result ).Contains(attr.Value))
						result.Add(attr.Value, nsAttr.Value);
				}
			}

			return result;
		}

		private string GetHtmlControlType(string tagName, string type)
		{
			string simpleTypeName = HtmlControlHelper.GetSimpleTypeName(tagName, type);
			return SourceModelUtils.GetFullName("System.Web.UI.HtmlControls", simpleTypeName);
		}

		/// <summary>
		/// Derives a control's type name from its tag: "asp:Button" gives the WebControls Button
		/// type and "uc:Header" with uc mapped to "My.Controls" gives "My.Controls.Header". A tag
		/// with no prefix, or one starting with a colon, is treated as an HTML control using its
		/// type attribute, and an unknown prefix returns the bare name.
		/// </summary>
		public string GetAspxServerControlType(HtmlElement control, Hashtable tagPrefixHash)
		{
			if (control == null)
				return null;

			string controlName = control.Name;
			string typeValue = null;

			HtmlAttribute typeAttr = control.Attributes["type"];
			if (typeAttr != null)
				typeValue = typeAttr.Value;

			int index = controlName.IndexOf(":");
			if (index <= 0)
				return GetHtmlControlType(controlName, typeValue);

			string shortName = controlName.Substring(index + 1);
			string prefix = controlName.Substring(0, index);
			if (string.Compare(prefix, "asp", true) == 0)
				return SourceModelUtils.GetFullName("System.Web.UI.WebControls", shortName);
			if (tagPrefixHash.Contains(prefix))
			{
				string nsName = tagPrefixHash[prefix] as string;
				return nsName + STR_NameSeparator + shortName;
			}
			return shortName;
		}

		#endregion Aspx controls handling

		#region Assemblies handling
		/// <summary>
		/// Compares with IsEqual, so a reference equal in value counts as present.
		/// </summary>
		private AssemblyReference FindAssemblyReference(AssemblyReferenceCollection assemblies, AssemblyReference assembly)
		{
			lock (this)
			{
				foreach( object o in assemblies )
				{
					AssemblyReference reference = o as AssemblyReference;
					if (reference != null && reference.IsEqual(assembly))
						return reference;
				}
				return null;
			}
		}

		public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly)
		{
			return AddAssemblyReference(assembly, ScopeOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly, ScopeOptions options)
		{
			if (assembly == null)
				return null;

			AssemblyReference result = AssemblyReferenceManager.Instance.AddAssemblyReference(Project as ProjectElement, assembly, options);
			if( result == null )
				return null;
			if( FindAssemblyReference(Assemblies, assembly) != null )
				return result;
			if (Project.NotImportStdLib && 
				String.Compare(result.FilePath, AssemblyReferenceManager.Instance.GetCoreAssemblyPath(Project.TargetFramework), true) == 0)
				return result;
			Assemblies.Add(result);
			if (_CoreAssembly == null && String.Compare(result.Name, @"mscorlib", true) == 0)
				_CoreAssembly = result;
			return result;
		}

		/// <summary>
		/// A proxy is unwrapped before being removed from the shared manager, which holds the
		/// wrapped assembly.
		/// </summary>
		public virtual void RemoveAssemblyReference(AssemblyReference assembly)
		{
			if (assembly == null) return;
			Assemblies.Remove(assembly);

			if (assembly is AssemblyReferenceProxy)
				assembly = ((AssemblyReferenceProxy)assembly).Assembly;
			AssemblyReferenceManager assemblyManager = AssemblyReferenceManager.Instance;
			assemblyManager.RemoveAssemblyReference(Project as ProjectElement, assembly);
		}

		public void AddAssemblyReference(string assemblyPath)
		{
			AddAssemblyReference(assemblyPath, ScopeOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public AssemblyReference AddAssemblyReference(string assemblyPath, ScopeOptions options)
		{
			AssemblyReference assembly = new AssemblyReference(assemblyPath);
			return AddAssemblyReference(assembly, options);
		}

		public void AddAssemblyReferences(StringCollection assemblyPaths)
		{
			AddAssemblyReferences(assemblyPaths, ScopeOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddAssemblyReferences(StringCollection assemblyPaths, ScopeOptions options)
		{
			if (assemblyPaths == null || assemblyPaths.Count == 0)
				return;
			for (int n = 0; n < assemblyPaths.Count; n++)
			{
				AddAssemblyReference(assemblyPaths[n], options);
			}
		}

		public void AddAssemblyReferencesByName(StringCollection assemblyNames)
		{
			AddAssemblyReferencesByName(assemblyNames, ScopeOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddAssemblyReferencesByName(StringCollection assemblyNames, ScopeOptions options)
		{
			if (assemblyNames == null || assemblyNames.Count == 0)
				return;
			StringCollection assemblyPaths = GetAssemblyPaths(assemblyNames);
			AddAssemblyReferences(assemblyPaths, options);
		}

		public void LoadCoreAssembly()
		{
			LoadCoreAssembly(ScopeOptions.Default);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadCoreAssembly(ScopeOptions options)
		{
			if (Project == null)
				return;

			string path = AssemblyReferenceManager.Instance.GetCoreAssemblyPath(Project.TargetFramework);
			if( String.IsNullOrEmpty( path ) )
				return;
			AddAssemblyReference(path, options);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool LoadVBRuntimeAssembly(ScopeOptions options)
		{
			if (Project == null)
				return false;

			string path = AssemblyReferenceManager.Instance.GetVBRuntimeAssemblyPath(Project.TargetFramework);
			return !String.IsNullOrEmpty(path) && AddAssemblyReference(path, options) != null;
		}
		#endregion Assemblies handling

		/// <summary>
		/// Closes the disk cache, clears the solution's resolving cache and removes every assembly,
		/// iterating a copied array backwards because each removal changes the collection.
		/// </summary>
		public virtual void ClearCache()
		{
			if (CacheManager != null)
				CacheManager.Close();
			ClearResolvingCache();

			if (_Assemblies == null) return;
			AssemblyReference[] assemblies = _Assemblies.ToArray();
			int count = assemblies.Length;
			for (int n = count - 1; n >= 0; n--)
				RemoveAssemblyReference(assemblies[n]);
			_Assemblies = null;
		}

		private bool InvalidationIsDisabled 
		{
			get
			{
				lock( _InvalidationIsDisabledLockObj )
				{
					return _InvalidationIsDisabledCounter > 0;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableSymbolsSync()
		{
			lock( _InvalidationIsDisabledLockObj )
			{
				++_InvalidationIsDisabledCounter;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableSymbolsSync()
		{
			lock( _InvalidationIsDisabledLockObj )
			{
				if (_InvalidationIsDisabledCounter == 0)
					return;
				--_InvalidationIsDisabledCounter;
				if (_InvalidationIsDisabledCounter < 0)
					_InvalidationIsDisabledCounter = 0;
			}
		}

		private void ClearResolvingCache()
		{
			SolutionElement solution = ((LanguageElement)this).Solution as SolutionElement;
			if (solution != null)
				solution.ClearResolvingCache();
		}

		private void OnBeforeCacheElementUpdate(ProjectElement project, string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;
			ISourceModelService service = ParserServices.SourceModelService;
			service.OnBeforeCacheElementUpdate(project, fileName);
		}

		private void OnAfterCacheElementUpdate(ProjectElement project, string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;
			ISourceModelService service = ParserServices.SourceModelService;
			service.OnAfterCacheElementUpdate(project, fileName);
		}

		private void OnProjectItemParsed(ProjectElement project, string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;
			ISourceModelService service = ParserServices.SourceModelService;
			service.OnProjectItemParsed(project, fileName);
		}

		private void OnProjectItemLoaded(ProjectElement project, string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;
			ISourceModelService service = ParserServices.SourceModelService;
			service.OnProjectItemLoaded(project, fileName);
		}

		/// <summary>
		/// True for designer files: "Form1.Designer.cs" gives "form1.designer", which ends with
		/// ".designer", so such files bypass the disk cache when synced.
		/// </summary>
		private bool NeedToSkipCache(SourceFile file)
		{
			if (file == null || file.Name == null)
				return false;

			const string DesignerExtension = ".designer";

			string fileName = file.Name;
			string name = Path.GetFileNameWithoutExtension(fileName);
			if (name == null)
				return false;
			name = name.ToLower();
			return name.EndsWith(DesignerExtension);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols()
		{
			lock (this)
			{
				if (InvalidationIsDisabled)
					return;
				if (_InvalidatedFiles == null || _InvalidatedFiles.Count == 0)
					return;

				object[] files = new object[_InvalidatedFiles.Count];
				_InvalidatedFiles.Keys.CopyTo(files, 0);

				for (int n = 0; n < files.Length; n++)
				{
					SourceFile file = files[n] as SourceFile;
					if (file != null && !file.SymbolsInvalidating)
					{
						if (!file.SymbolsInvalidated)
						{
							RemoveFromInvalidatedFiles(file);
							continue;
						}

						file.SymbolsInvalidating = true;
						try
						{
							string fileName = file.Name;
							ProjectElement project = file.Project as ProjectElement;
							OnBeforeCacheElementUpdate(project, fileName);
							ClearProjectSymbols(file);
							bool skipCache = NeedToSkipCache(file);
							BuildProjectSymbols(file, false, skipCache);
							RemoveFromInvalidatedFiles(file);
							OnAfterCacheElementUpdate(project, file.Name);
						}
						finally
						{
							file.SymbolsInvalidating = false;
						}
					}
				}
				OnFarCacheInSync();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ForceBuildProjectSymbols(SourceFile fileNode)
		{
			if (fileNode == null) return;
			lock (this)
			{
				ClearProjectSymbols(fileNode);
				BuildProjectSymbols(fileNode, false);
				RemoveFromInvalidatedFiles(fileNode);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file)
		{
			BuildProjectSymbols(file, true);
		}

		/// <summary>
		/// Builds symbols for style sheets the file includes that are outside the project, parsing
		/// each with the CSS parser once; its lowercased path is remembered until the project
		/// symbols are cleared.
		/// </summary>
		private void AddIncludedStyleSheetsSymbols(SourceFile file)
		{
			if (file == null)
				return;

			IProjectElement project = file.Project;

			if (project == null)
				return;

			StringCollection styles = file.IncludedStyleSheetFiles;

			if (styles == null || styles.Count == 0)
				return;

			foreach (string style in styles)
			{
				if (string.IsNullOrEmpty(style))
					continue;
				ISourceFile proxy = project.FindDiskFile(style);
				if (proxy != null)
					continue;
				string lowerPath = style.ToLower();
				if (OutSideStyleSheets.Contains(lowerPath))
					continue;

				ParserBase parser = ParserServices.LanguageService.GetParserFromLanguageID("CSS");
				SourceFile outSideStyleSheet = parser.ParseFile(lowerPath) as SourceFile;
				if (outSideStyleSheet == null)
					continue;
				OutSideStyleSheets.Add(lowerPath);

				BuildProjectSymbols(outSideStyleSheet);
			}
		}

		/// <summary>
		/// Finds, in the freshly built symbols of the element's disk file, the language element at
		/// the same name range with the same element type.
		/// </summary>
		IElement ICanRestoreFromGeneratedSymbols.RestoreFromGeneratedSymbols(IElement element)
		{
			if (element == null || element.FirstFile == null)
				return null;
			IProjectElement project = Project;
			SourceFile design = project.FindDiskFile(element.FirstFile.Name) as SourceFile;
			if (design == null) return null;
			IElementCollection designElements = _SymbolsBuilder.GetSymbols(design);
			if (designElements == null) return null;
			foreach (LanguageElement element2 in designElements)
			{
				LanguageElement newElement = LanguageElementRestorer.FindElement(element2, element.FirstNameRange, element.ElementType);
				if (newElement != null)
					return newElement;
			}
			return null;
		}

		/// <summary>
		/// True when the file's document is the one the document services return.
		/// </summary>
		private bool IsActiveDocument(SourceFile fileNode)
		{
			if (fileNode == null)
				return false;

			if (!ParserServices.HasDocumentServices)
				return false;

			IDocumentServices services = ParserServices.DocumentServices;
			IDocument activeDocument = services.GetIDocumentImplementor(String.Empty);
			return fileNode.Document != null && fileNode.Document == activeDocument;
		}

		private void FileMacrosRedefined(IDocument document)
		{
			if (document == null) return;
			document.MacrosRedefined();
		}

		/// <summary>
		/// Chooses the tree to take symbols from. Files that need a reload are reparsed after their
		/// macros are redefined, as are files first parsed without a project. With skipParsing, and
		/// for the active document, the file's current tree is used; every other file is parsed.
		/// </summary>
		private SourceFile GetParsedFile(SourceFile fileNode, bool skipParsing)
		{
			if (fileNode == null)
				return null;

			if (fileNode.NeedReload && fileNode.Document != null)
			{
				FileMacrosRedefined(fileNode.Document);
				return ParseFile(fileNode);
			}

			if (skipParsing || IsActiveDocument(fileNode))
			{
				if (fileNode.WasParsedWithNullProject &&
					fileNode.Project != null)
				{
					fileNode.WasParsedWithNullProject = false;
					FileMacrosRedefined(fileNode.Document);
					return ParseFile(fileNode);
				}

				// A file not to be reparsed keeps the tree it has: an open file's is its document's file node
				// (the project's disk file is a proxy without nodes).
				if (skipParsing)
					return (fileNode.Document == null ? null : fileNode.Document.FileNode as SourceFile) ?? fileNode;
				// The active document's current tree is the parsed copy its parse handed the project
				// (SynchronizeDiskFile); before it has one, the file is parsed as any other.
				ProjectElement project = Project as ProjectElement;
				SourceFile current = project == null ? null : project.DiskFilesManager.GetAliveObject(fileNode) as SourceFile;
				return current ?? ParseFile(fileNode);
			}

			return ParseFile(fileNode);
		}

		/// <summary>
		/// Opened files are forced to parse from memory; if no parsed copy comes back, the node
		/// itself is used.
		/// </summary>
		private SourceFile ParseFile(SourceFile fileNode)
		{
			ParsingMode mode = ParsingMode.Normal;
			if (fileNode.IsOpened)
				mode = ParsingMode.ForceParseInMemoryFile;
			SourceFile parsedFile = fileNode.GetParsedFile(mode);
			if (parsedFile != null)
				return parsedFile;
			return fileNode;
		}

		/// <summary>
		/// Build actions are not checked for web site, ASPX and code-behind files, so they are
		/// always built; accessor files always are checked.
		/// </summary>
		private bool CanCheckBuildAction(SourceFile file)
		{
			if (IsInsideWebSite(file) || SourceModelUtils.IsAspxFile(file) ||
				SourceModelUtils.IsAspxCodeBehind(file))
				return false;
			if (IsAccessorFile(file))
				return true;
			return ParserServices.LanguageService.SupportsFileBuildAction(file);
		}

		private bool IsAccessorFile(SourceFile file)
		{
			return file != null && !string.IsNullOrEmpty(file.Name) && file.Name.EndsWith(@".accessor");
		}

		private bool IsDllOrExeReference(string line)
		{
			return !string.IsNullOrEmpty(line) && (line.EndsWith(".dll", StringComparison.CurrentCultureIgnoreCase)
				|| line.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase));
		}

		/// <summary>
		/// For "Lib.dll" looks for "Lib_Accessor.dll", first relative to the process's current
		/// directory and then under Obj\Debug beside the project file, and adds the first one found
		/// as a reference. Lines not ending in .dll or .exe are ignored.
		/// </summary>
		private void ProcessAccessorLine(string line)
		{
			if (!IsDllOrExeReference(line))
				return;
			string extension = Path.GetExtension(line);
			string fileName = Path.GetFileNameWithoutExtension(line);
			fileName = fileName + "_Accessor" + extension;
			if (File.Exists(fileName))
			{
				AddAssemblyReference(fileName);
				return;
			}
			fileName = @"Obj\Debug\" + fileName;
			string path = Path.GetDirectoryName(((ProjectElement)Project).FilePath);
			fileName = Path.Combine(path, fileName);
			if (!File.Exists(fileName))
				return;
			AddAssemblyReference(fileName);
		}

		/// <summary>
		/// Reads an accessor file line by line and adds the accessor assemblies it names.
		/// </summary>
		private void ProcessShadowFile(SourceFile file)
		{
			if (!IsAccessorFile(file)) return;

			string fileName = file.Name;
			if (!File.Exists(fileName)) return;
			string[] lines = File.ReadAllLines(fileName);
			if (lines == null)
				return;
			for (int n = 0; n < lines.Length; n++)
				ProcessAccessorLine(lines[n]);
		}

		private bool CanLoadFromCache(SourceFile parsedFile, out BinaryReader reader)
		{
			reader = null;
			if (CacheManager == null)
				return false;
			return CacheManager.CanLoadFromCache(parsedFile, out reader);
		}

		/// <summary>
		/// Replaces the file's references cache with one built from cached data; JavaScript files
		/// with script scopes use the scope-based cache.
		/// </summary>
		private void AddToFileReferenceCache(SourceFile proxy, IElementCollection liteElements, Hashtable hash, bool storeStrings, bool isJavaScriptFile, List<ScriptScope> scriptScopes)
		{
			if (proxy == null) return;

			RemoveFromFileReferencesCache(proxy);
			FileReferencesCache cache = null;

			if( isJavaScriptFile == false || scriptScopes == null || scriptScopes.Count == 0 )
				cache = FileReferencesCache.Create(proxy, liteElements, hash, storeStrings);
			else
				cache = FileReferencesCache.Create(proxy, hash, storeStrings, scriptScopes);
			FileTables.Add(proxy, cache);
		}

		/// <summary>
		/// Saves a file's symbols and per-file data to the disk cache, with JavaScript files also
		/// saving their lite elements and script scopes. Fake nodes and projects without a cache
		/// manager are skipped, and any exception is swallowed, so a failed save leaves only the
		/// file's in-memory symbols.
		/// </summary>
		private void WriteFileSymbolsOnDisk(SourceFile proxy, IElementCollection fileSymbols)
		{
			try
			{
				if (proxy.IsFakeNode || CacheManager == null)
					return;

				FileReferencesCache cache = FileTables[proxy] as FileReferencesCache;
				FriendAssemblies friendAssemblies = _FriendAssemblyNamesList[proxy] as FriendAssemblies;
				XmlNamespaces xmlNamespaces = _XmlNamespacesList[proxy] as XmlNamespaces;
				XmlPrefixes xmlPrefixes = _XmlPrefixesList[proxy] as XmlPrefixes;

				SourceCacheData sourceData = new SourceCacheData();
				
				sourceData.Symbols = fileSymbols;
				sourceData.FileReferenceHash = cache.Hash;
				sourceData.FriendAssemblyNames = friendAssemblies;
				sourceData.Xmlns = xmlNamespaces;
				sourceData.XmlnsPrefixes = xmlPrefixes;
				sourceData.TagPrefixes = _TagPrefixHash[proxy] as TagPrefixInfoDictionary;

				if (SourceModelUtils.IsJavaScriptFile(proxy))
				{
					sourceData.HasJavaScriptData = true;
					sourceData.ElementsHashSymbols = cache.LiteElements;					
					sourceData.ScriptScopeList = ScriptScopeModel.Instance.GetScriptScopeList(proxy.Name);
				}

				CacheManager.SaveDataToCache(proxy, sourceData, KeepStrings);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Loads a file's symbols from the disk cache in place of parsing. On success it restores
		/// the per-file tables, drops the merged caches, adds the symbols and the references cache,
		/// notifies that the item was loaded and returns true. Returns false when there is no cache
		/// manager, the file needs a reload or the cache entry cannot be used; exceptions are
		/// logged and also give false.
		/// </summary>
		private bool TryLoadFileSymbols(SourceFile proxy)
		{
			BinaryReader reader = null;
			try
			{
				LogMessage("TryLoadFileSymbols");
				if (proxy == null || proxy.IsFakeNode || CacheManager == null || proxy.NeedReload)
				{
					LogMessage("proxy == null || proxy.IsFakeNode || CacheManager == null || proxy.NeedReload");
					return false;
				}
				LoadMembersOnDemand = true;
				reader = null;
				if (!CanLoadFromCache(proxy, out reader))
				{
					LogMessage("!CanLoadFromCache");
					return false;
				}

				
				bool loadCaseSensitive;
				SourceCacheData sourceData;
				CacheManager.LoadDataFromCache(proxy, reader, out sourceData, out loadCaseSensitive);

				if( sourceData.FriendAssemblyNames != null && sourceData.FriendAssemblyNames.Count != 0 )
					_FriendAssemblyNamesList[proxy] = sourceData.FriendAssemblyNames;
				
				if (sourceData.Xmlns != null && sourceData.Xmlns.Count != 0)
					_XmlNamespacesList[proxy] = sourceData.Xmlns;

				// Prefixes are stored even when empty, unlike the other per-file tables.
				_XmlPrefixesList[proxy] = sourceData.XmlnsPrefixes;

				_FriendAssemblyNamesCache = null;
				_XmlNamespacesCache = null;
				_XmlPrefixesCache = null;

				if (sourceData.TagPrefixes != null && sourceData.TagPrefixes.Count != 0)
					_TagPrefixHash[proxy] = sourceData.TagPrefixes;

				if (sourceData.Symbols == null || sourceData.Symbols.Count == 0)
					LogMessage("No symbols loaded");
				else
					LogMessage("Loaded {0} symbols", sourceData.Symbols.Count);

				AddToProjectSymbols(sourceData.Symbols, NeedAddToRootNamespace(proxy));
				AddToFileReferenceCache(proxy, sourceData.Symbols, sourceData.FileReferenceHash, loadCaseSensitive, sourceData.HasJavaScriptData, sourceData.ScriptScopeList);
				AddMacros(proxy);

				reader.Close();

				OnProjectItemLoaded(proxy.Project as ProjectElement, proxy.Name);
				LoadMembersOnDemand = false;
				return true;
			}
			catch (Exception e)
			{
				LogMessage(e.Message);
				LogMessage(e.Source);
				LogMessage(e.StackTrace);
				LogBase<Log>.SendException(e);
				if (reader != null)
					reader.Close();
				return false;
			}
		}

		/// <summary>
		/// Saves the project's macro values through the cache manager, keyed by the project name.
		/// </summary>
		public void WriteProjectMacros()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null || CacheManager == null) return;
			CacheManager.WriteProjectMacros(project.Name, project.ValueDefines);
		}

		/// <summary>
		/// Saves the macro-to-file map.
		/// </summary>
		public void WriteMacrosCalls()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null || CacheManager == null) return;
			CacheManager.WriteMacrosCalls(project.Name, _MacroCallsFilePaths);
		}

		/// <summary>
		/// Replaces the macro-to-file map with the one read from the cache.
		/// </summary>
		public void ReadMacrosCalls()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null || CacheManager == null) return;
			_MacroCallsFilePaths = CacheManager.ReadMacrosCalls(project.Name);
		}

		public string[] ReadProjectMacros()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null || CacheManager == null) return null;
			return CacheManager.ReadProjectMacros(project.Name);
		}

		public Dictionary<string, object> ReadProjectMacrosWithValues()
		{
			ProjectElement project = Project as ProjectElement;
			if (project == null || CacheManager == null) return null;
			return CacheManager.ReadProjectMacrosDictionary(project.Name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file, bool checkIfInvalidated)
		{
			BuildProjectSymbols(file, checkIfInvalidated, false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file, bool checkIfInvalidated, bool skipCache)
		{
			BuildProjectSymbols(file, checkIfInvalidated, skipCache, false);
		}

		/// <summary>
		/// Writes only when a profiling service exists and logs to disk.
		/// </summary>
		private void LogMessage(string msg, params object[] args)
		{
			if (!ParserServices.HasProfilingService)
				return;
			IProfilingService service = ParserServices.ProfilingService;
			if (!service.LogToDisk)
				return;
			DiskLogManager.SendLine("ProjectSourceModelCacheLog", msg, args);
			DiskLogManager.Flush("ProjectSourceModelCacheLog");
		}

		/// <summary>
		/// XAML files of WinRT and UWP projects are kept out of the root namespace; all other files
		/// go into it.
		/// </summary>
		private bool NeedAddToRootNamespace(SourceFile file)
		{
			if (!SourceModelUtils.IsXamlFile(file))
				return true;
			ProjectElement project = Project as ProjectElement;
			if (project == null) return true;
			if( project.IsWinRTProject )
				return false;
			if( project.IsUWPProject )
				return false;
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file, bool checkIfInvalidated, bool skipCache, bool skipParsing)
		{
			if (file == null || (checkIfInvalidated && InvalidatedFiles.Contains(file)))
				return;

			bool symbolsWasInvalidating = false;

			// Sets the in-progress flag only if it was not already set, and only clears it in that
			// case, so an outer rebuild keeps its flag.
			if (!file.SymbolsInvalidating)
			{
				file.SymbolsInvalidating = true;
				symbolsWasInvalidating = true;
			}

			LogMessage("BuildProjectSymbols for {0}", file.Name);

			if (CanCheckBuildAction(file))
			{
				LogMessage("LoadBuildAction: {0}", file.LoadBuildAction);
				if (file.LoadBuildAction == SourceFileBuildAction.AccessorDefinition)
				{
					LogMessage("ProcessShadowFile");
					ProcessShadowFile(file);
				};
				if (file.LoadBuildAction != SourceFileBuildAction.Compile)
				{
					LogMessage("LoadBuildAction != Compile");
					if (symbolsWasInvalidating)
						file.SymbolsInvalidating = false;
					return;
				}
			}

			lock (this)
			{
				Converter.CleanCaches();
				try
				{
					// A stale file that is not open is released and resynchronized before its tree
					// is read.
					if (file.SymbolsInvalidated && !file.IsOpened)
					{
						LogMessage("file.SymbolsInvalidated && !file.IsOpened");
						Project.ReleaseDiskFile(file);
						Project.SynchronizeDiskFile(file.Name, null);
					}

					// Building web.config drops the cached web config info, which is rebuilt on
					// next use.
					if (WebConfigInfo.IsWebConfigFile(file))
					{
						LogMessage("WebConfigFile");
						_WebConfigInfo = null;
					}

					if (_ProjectSymbols == null || _ProjectSymbols.Count == 0)
					{
						LogMessage("Building Root Namespace");
						BuildRootNamespaceIfNeeded();
						BuildDefaultProjectSymbols();
					}

					bool hasDocComments;
					bool reloadedFromCache = false;
					// Cache loading is skipped when asked, or when a partial type elsewhere has
					// unsaved changes and this file must be reparsed.
					if (skipCache || file.ContainsPartialTypeAndShouldBeParsed || !TryLoadFileSymbols(file))
					{
						LogMessage("Parsing file");
						LogMessage("skipCache: {0}", skipCache);
						LoadMembersOnDemand = false;
						// Read before the reparse so the old macro calls can be removed after it.
						List<string> macrosCalls = file.MacrosCalls;
						SourceFile parsedFile = GetParsedFile(file, skipParsing);
						if (parsedFile != null)
						{
							LogMessage("parsedFile != null");
							IElementCollection compLevelElements = _SymbolsBuilder.GetSymbols(parsedFile, out hasDocComments);
							IElementCollection liteElements = ConvertToLiteElement(compLevelElements, file);
							if (liteElements == null || liteElements.Count == 0)
								LogMessage("No symbols parsed");
							else
								LogMessage("Parsed {0} symbols", liteElements.Count);
							bool addRootNamespace = NeedAddToRootNamespace(file);
							AddToProjectSymbols(liteElements, addRootNamespace);
							AddToFileReferencesCache(file, parsedFile, liteElements, hasDocComments);
							RemoveFilePathsForMacroCalls(macrosCalls, file.Name);
							AddMacros(parsedFile);
							ProcessGlobalAttributes(file, liteElements);
							AddAspxTagPrefixes(file, parsedFile);

							// Set only on the parse path, so OnProjectItemParsed fires after
							// parsing while a cache load reports through OnProjectItemLoaded.
							reloadedFromCache = true;

							if (addRootNamespace)
								SetRootNamespaceParentIfNeeded(liteElements);
							WriteFileSymbolsOnDisk(file, liteElements);
							AddIncludedStyleSheetsSymbols(file);
						}
					}
					file.SymbolsInvalidated = false;
					file.SymbolsBuilt = true;
					file.ContainsPartialTypeAndShouldBeParsed = false;
					if (reloadedFromCache)
						OnProjectItemParsed(file.Project as ProjectElement, file.Name);
				}
				catch (Exception e)
				{
					LogMessage(e.Message);
					LogMessage(e.Source);
					LogMessage(e.StackTrace);
				}
				finally
				{
					// Releases the disk file and the converter caches, including when parsing throws;
					// exceptions are only logged here. The active document's tree is no copy parsed
					// for this build: the project keeps it (GetParsedFile), else a type declared in it
					// no longer resolves from the project's other files.
					if (!IsActiveDocument(file))
						Project.ReleaseDiskFile(file);
					Converter.CleanCaches();
					if (symbolsWasInvalidating)
						file.SymbolsInvalidating = false;
				}
			}
		}

		/// <summary>
		/// Reparents each newly converted top-level element to the stored root namespace symbol.
		/// </summary>
		private void SetRootNamespaceParentIfNeeded(IElementCollection convertedLiteSymbols)
		{
			if (convertedLiteSymbols == null) return;
			string rootNamespaceName = SourceModelUtils.GetRootNamespaceName(Project as IElement);
			if (string.IsNullOrEmpty(rootNamespaceName)) return;
			IElement element = GetSymbol(rootNamespaceName) as IElement;
			if (element == null) return;

			foreach( IElement convertedElement in convertedLiteSymbols )
			{
				IElementModifier convertedElementModifier = convertedElement as IElementModifier;
				if (convertedElementModifier != null)
					convertedElementModifier.SetParent(element);
			}
		}

		/// <summary>
		/// Converts the builder's language elements and parents each result to the file; an empty
		/// input gives the shared empty collection.
		/// </summary>
		private IElementCollection ConvertToLiteElement(IElementCollection symbols, SourceFile parsedFile)
		{
			if (symbols == null || symbols.Count == 0)
				return IElementCollection.Empty;

			IElementCollection result = new IElementCollection();
			for (int n = 0; n < symbols.Count; n++)
			{
				LanguageElement compLevelSym = symbols[n] as LanguageElement;
				if (compLevelSym != null)
				{
					LiteElement liteElement = ConvertToLiteElement(compLevelSym);
					if (liteElement != null)
					{
						liteElement.SetParent(parsedFile);
						result.Add(liteElement);
					}
				}
			}

			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildProjectSymbols()
		{
			lock (this)
			{
				if (_ProjectSymbolsBuilt)
					return;

				try
				{
					ClearProjectSymbols();
					BuildRootNamespaceIfNeeded();
					BuildDefaultProjectSymbols();

					NodeList files = ((ProjectElement)Project).AllFiles;
					if (files == null) return;

					for (int n = 0; n < files.Count; n++)
						BuildProjectSymbols(files[n] as SourceFile);
				}
				finally
				{
					_ProjectSymbolsBuilt = true;
					OnFarCacheInSync();
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols()
		{
			lock (this)
			{
				if (_ProjectSymbols != null)
				{
					_ProjectSymbols.Clear();
					_ProjectSymbols = null;
				}

				ClearFileTables();

				if (_RootElements != null)
				{
					_RootElements.Clear();
					_RootElements = null;
				}

				if (_InvalidatedFiles != null)
				{
					_InvalidatedFiles.Clear();
					_InvalidatedFiles = null;
				}

				if (_CssStylesCache != null)
				{
					_CssStylesCache.Clear();
					_CssStylesCache = null;
				}

				if (_OutSideStyleSheets != null)
				{
					_OutSideStyleSheets.Clear();
					_OutSideStyleSheets = null;
				}

				_ProjectSymbolsBuilt = false;
				_ExtensionsCache.Clear();
				ClearResolvingCache();
			}
		}

		/// <summary>
		/// True when a partial type spans two or more files and another of them, by name, has
		/// unsaved in-memory edits and is not yet flagged for reparsing.
		/// </summary>
		private bool ProxyNeedToBeReloaded(SourceFile proxy, ITypeElement typeElement)
		{
			if (proxy == null || typeElement == null)
				return false;
			if (!typeElement.IsPartial || typeElement.Files == null || typeElement.Files.Count < 2)
				return false;

			for (int n = 0; n < typeElement.Files.Count; n++)
			{
				SourceFile file = typeElement.Files[n] as SourceFile;
				if (file == null || file.Document == null) continue;
				if (file.Name == proxy.Name) continue;
				if (!file.ContainsPartialTypeAndShouldBeParsed &&
					file.Document.HasChangesInMemory())
					return true;
			}

			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols(SourceFile proxy)
		{
			lock (this)
			{
				_ExtensionsCache.Clear();
				if (proxy == null) return;

				_FileVersionIsActual = IsActualCacheVersion(proxy);
				if (_TagPrefixHash.ContainsKey(proxy))
					_TagPrefixHash.Remove(proxy);
				if (_XmlNamespacesList != null && _XmlNamespacesList.Contains(proxy))
					_XmlNamespacesList.Remove(proxy);
				if (_XmlPrefixesList != null && _XmlPrefixesList.Contains(proxy))
					_XmlPrefixesList.Remove(proxy);
				if (_FriendAssemblyNamesList != null && _FriendAssemblyNamesList.Contains(proxy))
					_FriendAssemblyNamesList.Remove(proxy);

				RemoveFromFileReferencesCache(proxy);

				ICollection keys = ProjectSymbols.Keys;
				object[] elements = new object[keys.Count];
				keys.CopyTo(elements, 0);

				System.Collections.Hashtable elementsToBeRemoved = new System.Collections.Hashtable();
				for (int n = 0; n < elements.Length; n++)
				{
					object key = elements[n];
					LiteElement liteElement = ProjectSymbols[key] as LiteElement;

					if (liteElement != null && IsContainedIn(liteElement, proxy))
					{
						if (ProxyNeedToBeReloaded(proxy, liteElement as ITypeElement))
							proxy.ContainsPartialTypeAndShouldBeParsed = true;
						elementsToBeRemoved.Add(key, liteElement);
					}
				}

				foreach (DictionaryEntry entry in elementsToBeRemoved)
					if (RemoveSymbol(proxy, entry.Key, entry.Value as LiteElement))
					{
						RemoveFromMembersManagerIfNeeded(entry.Value as ICachedMemberType);
						ProjectSymbols.Remove(entry.Key);
					}

				RemoveCssStyles(proxy);
				RemoveFromInvalidatedFiles(proxy);
				RemoveFileFromDiscCache(proxy);
				ClearResolvingCache();

				_FileVersionIsActual = true;
			}
		}

		private void RemoveFromMembersManagerIfNeeded(ICachedMemberType cachedType)
		{
			if (cachedType == null)
				return;

			ProjectElement projectElement = Project as ProjectElement;
			if (projectElement == null || projectElement.IsMiscProject) return;

			MembersManager.RemoveType(cachedType);
		}

		/// <summary>
		/// Queues the file; its symbols are rebuilt by the next SyncProjectSymbols.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(SourceFile fileNode)
		{
			AddToInvalidatedFiles(fileNode);
		}

		/// <summary>
		/// Works on the disk file proxy; a file already flagged is not queued again. Custom tool
		/// output is synced at once.
		/// </summary>
		private void AddToInvalidatedFiles(SourceFile fileNode)
		{
			if (fileNode == null)
				return;
			SourceFile proxy = Project.FindDiskFile(fileNode) as SourceFile;
			if (proxy == null)
				return;
			if (proxy.SymbolsInvalidated)
				return;
			lock (this)
			{
				if (!InvalidatedFiles.Contains(proxy))
				{
					InvalidatedFiles.Add(proxy, proxy);
					proxy.SymbolsInvalidated = true;
					proxy.SymbolsBuilt = false;
				}
			}

			if (proxy.IsCustomToolOutput)
				SyncProjectSymbols();
		}

		/// <summary>
		/// Clears the invalidated flag only for files that were queued.
		/// </summary>
		private void RemoveFromInvalidatedFiles(SourceFile fileNode)
		{
			if (fileNode == null) return;
			SourceFile proxy = Project.FindDiskFile(fileNode) as SourceFile;
			if (proxy == null) return;
			lock (this)
			{
				if (_InvalidatedFiles == null) return;
				if (_InvalidatedFiles.Contains(proxy))
				{
					_InvalidatedFiles.Remove(proxy);
					proxy.SymbolsInvalidated = false;
				}
			}
		}

		/// <summary>
		/// Forwards with the cache enabled and stops at the first match.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			return FindElementByFullName(fullName, true, caseSensitive);
		}

		internal IElementCollection FindElementsByFullName(string fullName, bool caseSensitive)
		{
			return FindElementsByFullName(fullName, true, caseSensitive);
		}

		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
		{
			return FindElementByFullName(fullName, cache, caseSensitive, true);
		}

		internal IElementCollection FindElementsByFullName(string fullName, bool cache, bool caseSensitive)
		{
			return FindElementsByFullName(fullName, cache, caseSensitive, true);
		}

		/// <summary>
		/// The complete argument is passed on as the stop-at-first-match flag.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
		{
			IElementCollection elements = FindElementsByFullName(fullName, cache, caseSensitive, complete);
			if (elements == null || elements.Count == 0) return null;
			return elements[0];
		}

		/// <summary>
		/// Searches each referenced assembly in order, keeping only matches visible through the
		/// project's imports. The index is checked again because the collection can shrink during
		/// the loop. Returns null when the name is empty or no assemblies are referenced.
		/// </summary>
		internal IElementCollection FindElementsByFullName(string fullName, bool cache, bool caseSensitive, bool breakOnFirstFound)
		{
			if (string.IsNullOrEmpty(fullName)) return null;
			AssemblyReferenceCollection assemblies = Assemblies;
			if (assemblies == null || assemblies.Count == 0) return null;
			IElementCollection result = new IElementCollection();
			int count = assemblies.Count;
			for (int n = 0; n < count; n++)
			{
				if (n >= assemblies.Count) break;
				AssemblyReference assembly = assemblies[n];
				if (assembly != null)
				{
					IElement found = assembly.FindElementByFullName(fullName, cache, caseSensitive, true);
					if (found != null && SourceTreeResolver.IsVisibleFromImports((IProjectElement)Project, found))
					{
						result.Add(found);
						if (breakOnFirstFound)
							break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Delegates to the element's assembly model; elements without one are left as they are.
		/// </summary>
		public void CompleteElement(IElement element, bool full)
		{
			IAssemblyModel model = GetAssemblyModel(element);
			if (model != null)
				model.CompleteElement(element, full);
		}

		public void CompleteElementIfNeeded(IElement element)
		{
			IAssemblyModel model = GetAssemblyModel(element);
			if (model != null)
				model.CompleteElementIfNeeded(element);
		}

		/// <summary>
		/// Maps a parsed element to its stored counterpart at the same place; lite elements and
		/// elements without files are returned unchanged. For a namespace the location is the start
		/// of its last segment: "A.B.C" with name range end 10 gives offset 10 - (5 - 3) + 1 = 9.
		/// </summary>
		public IElement FindElementInSnapshotStructure(IElement element)
		{
			if (element == null) return null;
			if (element is LiteElement) return element;
			if (element.Files == null || element.Files.Count == 0) return element;

			ISourceFile fileElement = element.FirstFile;
			fileElement = GetSourceFileProxy(fileElement);

			TextRange nameRange = TextRange.Empty;
			if (element.NameRanges != null && element.NameRanges.Count > 0)
				nameRange = element.FirstNameRange;
			// An element with no name range is stored in the snapshot with its range in its place.
			if (nameRange.IsEmpty)
				nameRange = element.FirstRange;

			TextPoint point;
			if (element is Namespace)
			{
				string fullName = element.FullName;
				fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
				int lastIndex = fullName.LastIndexOf('.');
				SourcePoint p = (SourcePoint)element.FirstNameRange.End;
				point = new TextPoint(p.Line, p.Offset - (fullName.Length - lastIndex) + 1);
			}
			else
				point = nameRange.Start;

			return FindElementInSnapshotStructure(fileElement, element, (SourcePoint)point);
		}

		/// <summary>
		/// Yields the file's own cached elements first, then its parts from the shared root tree.
		/// </summary>
		private IEnumerable<IElement> GetFileSnapshot(string fileName, bool syncProjectSymbols)
		{
			if (fileName == null || fileName.Length == 0)
				yield break;

			IEnumerable<IElement> roots = CollectFileRootElements(fileName);
			if (roots != null)
			{
				foreach (IElement element in roots)
					yield return element;
			}

			if (_RootElements == null || _RootElements.Count == 0)
				yield break;

			IEnumerable<IElement> list = CollectFileSnapshotList(fileName, (IElementCollection)_RootElements, syncProjectSymbols);
			if (list == null) yield break;
			foreach (IElement element in list)
				yield return element;
		}

		/// <summary>
		/// Enumerates every element in the file, depth first, that passes the filter. Sync is
		/// disabled while enumerating so the tree does not change under the iterator; the finally
		/// block enables it again when enumeration ends or the enumerator is disposed.
		/// </summary>
		private IEnumerable<IElement> GetFileEnumerator(string fileName, bool syncProjectSymbols, IElementFilter filter)
		{
			if (fileName == null || fileName.Length == 0)
				yield break;

			if (syncProjectSymbols)
				SyncProjectSymbols();

			DisableSymbolsSync();
			try
			{
				IEnumerable<IElement> roots = CollectFileRootElements(fileName);
				if (roots != null)
				{
					roots = GetFileEnumerator(fileName, roots);
					foreach (IElement element in roots)
					{
						if (filter != null && !filter.Apply(element))
							continue;
						yield return element;
					}
				}

				if (_RootElements == null || _RootElements.Count == 0)
					yield break;

				IElementCollection rootCollection = _RootElements.ToIElementCollection();
				IEnumerable<IElement> list = GetFileEnumerator(fileName, rootCollection.GetEnumerable());
				if (list == null) yield break;
				foreach (IElement element in list)
				{
					if (filter != null && !filter.Apply(element))
						continue;
					yield return element;
				}
			}
			finally
			{
				EnableSymbolsSync();
			}
		}

		/// <summary>
		/// Collects the snapshot into a new collection.
		/// </summary>
		private IElementCollection GetFileSnapshotList(string fileName, bool syncProjectSymbols)
		{
			if (fileName == null || fileName.Length == 0)
				return null;

			IElementCollection result = new IElementCollection();
			IEnumerable<IElement> list = GetFileSnapshot(fileName, syncProjectSymbols);

			if (list != null)
				foreach (IElement element in list) result.Add(element);

			return result;
		}

		/// <summary>
		/// Uses the extension methods cache for namespaces and types; any other element gives null.
		/// </summary>
		private IElementCollection FindExtensionMethodsInElement(ISourceTreeResolver resolver, IElement element, string name, bool isCaseSensitive)
		{
			INamespaceElement ns = element as INamespaceElement;
			if (ns != null)
				return _ExtensionsCache.Get(resolver, ns, name, isCaseSensitive);

			ITypeElement type = element as ITypeElement;
			if (type != null)
				return _ExtensionsCache.Get(resolver, type, name, isCaseSensitive);

			return null;
		}

		/// <summary>
		/// Searches only non-namespace root elements.
		/// </summary>
		private IElementCollection FindExtensionMethodsInRootElements(ISourceTreeResolver resolver, string name, bool isCaseSensitive)
		{
			if (RootElements == null || RootElements.Count == 0) return null;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in RootElements)
			{
				INamespaceElement ns = element as INamespaceElement;
				if (ns == null)
				{
					IElementCollection match = FindExtensionMethodsInElement(resolver, element, name, isCaseSensitive);
					if (match != null && match.Count != 0)
						result.AddRange(match);
				}
			}
			return result;
		}

		public IElementCollection GetFileSnapshotList(string fileName)
		{
			return GetFileSnapshotList(fileName, true);
		}

		public IElementCollection GetFileSnapshotListWithoutCacheSync(string fileName)
		{
			return GetFileSnapshotList(fileName, false);
		}

		public IEnumerable<IElement> GetFileSnapshot(string fileName)
		{
			return GetFileSnapshot(fileName, true);
		}

		public IEnumerable<IElement> GetFileEnumerator(string fileName)
		{
			return GetFileEnumerator(fileName, true, null);
		}

		public IEnumerable<IElement> GetFileEnumerator(string fileName, IElementFilter filter)
		{
			return GetFileEnumerator(fileName, true, filter);
		}

		private void RemoveCacheManager(bool skipTimeCheck)
		{
			if (_CacheManager == null)
				return;
			if (skipTimeCheck || _CacheManager.CanReleaseData(DateTime.UtcNow.Ticks, null))
				_CacheManager.ReleaseUnusedData(null);
		}

		public void RemoveUnusedData()
		{
			RemoveUnusedData(false);
		}

		public void RemoveUnusedData(bool skipTimeCheck)
		{
			if (!skipTimeCheck)
				RemoveCacheManager(skipTimeCheck);
		}

		public IElementCollection FindExtensionMethodsInsideProject(string fullName, string name, bool isCaseSensitive)
		{
			return FindExtensionMethodsInsideProject(new SourceTreeResolver(), fullName, name, isCaseSensitive);
		}

		/// <summary>
		/// A null name searches root elements in projects without root namespace support and
		/// returns null otherwise; unknown names give null.
		/// </summary>
		public IElementCollection FindExtensionMethodsInsideProject(ISourceTreeResolver resolver, string fullName, string name, bool isCaseSensitive)
		{
			if (fullName == null)
			{
				if (Project != null && !Project.SupportsRootNamespace)
					return FindExtensionMethodsInRootElements(resolver, name, isCaseSensitive);
				return null;
			}

			if (!ProjectSymbols.Contains(fullName, _IsCaseSensitive))
				return null;
			IElement element = GetSymbol(fullName) as IElement;
			return FindExtensionMethodsInElement(resolver, element, name, isCaseSensitive);
		}

		public IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
		{
			return FindExtensionMethodsInsideAssemblies(new SourceTreeResolver(), nameSpace, name, isCaseSensitive);
		}

		/// <summary>
		/// Collects matches from every referenced assembly, iterating a copy of the list.
		/// </summary>
		public IElementCollection FindExtensionMethodsInsideAssemblies(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive)
		{
			IElementCollection result = new IElementCollection();
			AssemblyReference[] assemblies = Assemblies.ToArray();
			int count = assemblies.Length;
			for (int n = 0; n < count; n++)
			{
				AssemblyReference assembly = assemblies[n];
				if (assembly != null)
				{
					IElementCollection match = assembly.FindExtensionMethods(resolver, nameSpace, name, isCaseSensitive);
					if (match != null && match.Count > 0)
						result.AddRange(match);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns only types among the stored symbols; null before any symbol exists.
		/// </summary>
		public IElementCollection GetAllTypes()
		{
			if (_ProjectSymbols == null) return null;
			ICollection values = _ProjectSymbols.Values;
			if (values == null) return null;

			IElementCollection result = new IElementCollection();
			foreach( object value in values )
			{
				IElement element = value as IElement;
				if (element != null && IsTypeSymbol(element))
					result.Add(element);
			}

			return result;
		}

		/// <summary>
		/// Reads a count and then that many elements, parenting each to the file when one is given.
		/// </summary>
		private static IElementCollection ReadElements(LiteDataReader reader, SourceFile parsedFile)
		{
			IElementCollection result = new IElementCollection();
			int count = reader.ReadInt32();
			for (int n = 0; n < count; n++)
			{
				LiteElement element = LiteElement.Read(reader, parsedFile);
				if (element != null)
				{
					if (parsedFile != null)
						element.SetParent(parsedFile);
					result.Add(element);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the count and then each element; the reader expects this exact order.
		/// </summary>
		private static void WriteElements(LiteDataWriter writer, IElementCollection elements)
		{
			int count = elements != null ? elements.Count : 0;
			writer.Write(count);
			if (count == 0)
				return;
			foreach (IElement element in elements)
			{
				LiteElement lite = element as LiteElement;
				lite.Write(writer);
			}
		}

		/// <summary>
		/// Reads the table first, then the elements, using the type's files. Exceptions are logged
		/// and give null.
		/// </summary>
		internal static IElementCollection Read(Stream stream, ProjectElement project, ITypeElement type, SourceFile parsedFile, bool useSeparateMembersStorage)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					LiteDataReader dataReader = new LiteDataReader(reader.BaseStream, reader, project, type.Files, new ElementStorageOptions(useSeparateMembersStorage));
					dataReader.ReadTable();
					return ReadElements(dataReader, parsedFile);
				}
			}
			catch (Exception e)
			{
				LogBase<Log>.SendException("Exception during project cache loading ", e);
				return null;
			}
		}

		/// <summary>
		/// Compares names case-sensitively, unlike FilesAreContain, and returns -1 for null input
		/// or no match.
		/// </summary>
		internal static int GetFileIndex(ISourceFileCollection files, SourceFile proxy)
		{
			if (files == null || proxy == null)
				return -1;
			int count = files.Count;
			for (int n = 0; n < count; n++)
			{
				ISourceFile file = files[n];
				if (String.Compare(file.Name, proxy.Name, false) == 0)
					return n;
			}
			return -1;
		}

		/// <summary>
		/// Removes the file from the entries of the given macros.
		/// </summary>
		public void RemoveFilePathsForMacroCalls(List<string> macrosCalls, string fileName)
		{
			if (_MacroCallsFilePaths == null)
				return;
			_MacroCallsFilePaths.Remove(macrosCalls, fileName);
		}
		/// <summary>
		/// The table must be read before the elements because the data refers to it.
		/// </summary>
		public static IElementCollection Read(BinaryReader reader, ProjectElement project, SourceFile parsedFile, bool useSeparateMembersStorage)
		{
			LiteDataReader dataReader = new LiteDataReader(reader.BaseStream, reader, project, new ElementStorageOptions(useSeparateMembersStorage));
			dataReader.ReadTable();
			return ReadElements(dataReader, parsedFile);
		}

		/// <summary>
		/// Elements are written to a data stream while their table is filled, then the table and
		/// the data are copied to the output in that order, table first, to match Read.
		/// </summary>
		public static void Write(BinaryWriter writer, IElementCollection elements, bool useSeparateMembersStorage)
		{
			MemoryStream tableStream = new MemoryStream();
			BinaryWriter tableWriter = new BinaryWriter(tableStream);
			using (MemoryStream dataStream = new MemoryStream())
			{
				LiteDataWriter elementsWriter = new LiteDataWriter(dataStream, tableWriter, new ElementStorageOptions(useSeparateMembersStorage));
				WriteElements(elementsWriter, elements);
				elementsWriter.WriteTable();

				Stream dataWriterStream = writer.BaseStream;
				tableStream.WriteTo(dataWriterStream);
				dataStream.WriteTo(dataWriterStream);

				elementsWriter.Flush();
			}
		}

		/// <summary>
		/// Null before any macro calls are recorded.
		/// </summary>
		public List<string> GetMacroCallFiles(string name)
		{
			if (_MacroCallsFilePaths == null)
				return null;
			return _MacroCallsFilePaths[name];
		}

		/// <summary>
		/// Delegates to the cache manager; does nothing without one.
		/// </summary>
		public void WriteMembers(ITypeElement type, NodeList list, BinaryWriter writer)
		{
			if (CacheManager == null) return;
			IMemberElementCollection members = list as IMemberElementCollection;

			CacheManager.SaveMembersInSeparateStream(type, members, writer);
		}

		public NodeList ReadMembers(ITypeElement type, BinaryReader reader)
		{
			if (CacheManager == null) return null;
			return CacheManager.ReadMembersFromSeparateStream(type, reader);
		}

		public static IElementCollection Read(Stream stream, ProjectElement project, SourceFile parsedFile, bool useSeparateMembersStorage)
		{
			try
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					return Read(reader, project, parsedFile, useSeparateMembersStorage);
				}
			}
			catch (Exception e)
			{
				LogBase<Log>.SendException("Exception during project cache loading ", e);
				return null;
			}
		}

		public static void Write(Stream stream, IElementCollection elements, bool useSeparateMembersStorage)
		{
			try
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					Write(writer, elements, useSeparateMembersStorage);
				}
			}
			catch (Exception e)
			{
				LogBase<Log>.SendException("Exception during project cache saving ", e);
			}
		}

		/// <summary>
		/// The criteria accepts every entry, so all members tracked by the manager are released.
		/// </summary>
		public void ReleaseMembers()
		{
			MembersReleaseCriteria rule = delegate(IPriority priority, long ticks)
			{
				return true;
			};
			MembersManager.ReleaseUnusedMembers(rule);
		}

		/// <summary>
		/// Returns the symbol table's hashtable form for the given case sensitivity.
		/// </summary>
		public Hashtable GetProjectSymbols(bool isCaseSensitive)
		{
			if (_ProjectSymbols == null)
				return null;
			return _ProjectSymbols.GetHashTable(isCaseSensitive);
		}

		/// <summary>
		/// Without a file check only index 0 is returned, as elements of a file's own cache belong
		/// to that file; otherwise every index with a matching name, ignoring case.
		/// </summary>
		private List<int> GetFileIndexes(IElement scope, string fileName, bool checkFileName)
		{
			if (scope == null)
				return null;

			ISourceFileCollection files = scope.Files;
			if (files == null || files.Count == 0)
				return null;

			List<int> result = new List<int>();
			if (!checkFileName)
			{
				result.Add(0);
				return result;
			}

			for (int n = 0; n < files.Count; n++)
			{
				ISourceFile file = files[n];
				if (string.Compare(file.Name, fileName, true) == 0)
					result.Add(n);
			}
			return result;
		}

		/// <summary>
		/// Index 0 reads FirstRange; other indexes past the end give Empty.
		/// </summary>
		private TextRange GetElementRange(IElement element, int index)
		{
			TextRange range = TextRange.Empty;

			if (index == 0)
				range = element.FirstRange;
			else
			{
				ITextRangeCollection ranges = element.Ranges;
				if (ranges != null && index < ranges.Count)
					range = ranges[index];
			}
			return range;
		}

		private TextRange GetElementNameRange(IElement element, int index)
		{
			TextRange range = TextRange.Empty;

			if (index == 0)
				range = element.FirstNameRange;
			else
			{
				ITextRangeCollection nameRanges = element.NameRanges;
				if (nameRanges != null && index < nameRanges.Count)
					range = nameRanges[index];
			}
			return range;
		}

		/// <summary>
		/// Statements and expressions are only searched when they contain the point.
		/// </summary>
		private bool CanCheckChildren(IElement element)
		{
			return element != null && !(element is IStatement) && !(element is IExpression);
		}

		/// <summary>
		/// Uses the element's range, or its name range when that is empty, and reports whether the
		/// range starts after the point. Types nested in types never report that, so scanning their
		/// siblings continues past them.
		/// </summary>
		private bool CheckElementRange(IElement element, int index, SourcePoint point, out bool startsAfterPoint)
		{
			startsAfterPoint = false;

			if (element == null)
				return false;

			TextRange range = GetElementRange(element, index);

			if (range.IsEmpty)
				range = GetElementNameRange(element, index);

			if (range.IsEmpty)
				return false;

			if (range.Contains(point.Line, point.Offset))
				return true;

			if (element is ITypeElement && element.Parent is ITypeElement)
				return false;

			startsAfterPoint = range.Start.Line > point.Line ||
				((range.Start.Line == point.Line) && (range.Start.Offset > point.Offset));

			return false;
		}

		/// <summary>
		/// Checks each of the element's file indexes in turn; the first range that starts after the
		/// point stops the check.
		/// </summary>
		private bool CheckElement(IElement element, SourcePoint point, string fileName, bool checkFileIndexes, out bool elementStartsAfterPoint)
		{
			elementStartsAfterPoint = false;
			IEnumerable<int> fileIndexes = GetFileIndexes(element, fileName, checkFileIndexes);
			if (fileIndexes == null)
				return false;

			foreach (int index in fileIndexes)
			{
				bool localStartedAfterPoint;
				if (CheckElementRange(element, index, point, out localStartedAfterPoint))
					return true;
				if (localStartedAfterPoint)
				{
					elementStartsAfterPoint = true;
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Finds the deepest element containing the point within a scope. A scope that starts after
		/// the point is searched only when its first child is an attribute, as attributes can
		/// precede the scope's range. Scopes containing the point, and declarations, are searched
		/// in their children; the scope itself is returned last.
		/// </summary>
		private IElement GetElementAtInSnapshotStructure(IElement scope, string fileName, SourcePoint sourcePoint,
			bool checkFileIndexes, out bool elementStartsAfterPoint)
		{
			elementStartsAfterPoint = false;
			if (scope == null)
				return null;

			ISourceFile file = scope.FirstFile;
			if (file == null)
				return null;

			bool belongsToScope = CheckElement(scope, sourcePoint, fileName, checkFileIndexes, out elementStartsAfterPoint);

			if (!belongsToScope && elementStartsAfterPoint)
			{
				if( elementStartsAfterPoint )
				{
					foreach( IElement child in scope.AllChildren )
					{
						IAttributeElement attr = child as IAttributeElement;
						if (attr == null)
							break;
						IElement foundElement = GetElementAtPointInElements(scope.AllChildren, fileName, sourcePoint, checkFileIndexes);
						if (foundElement == null)
							break;
						return foundElement;
					}
				}
				return null;
			}

			bool shouldSearchInsideChildren = belongsToScope || CanCheckChildren(scope);
			if (shouldSearchInsideChildren)
			{
				IElement foundElement = GetElementAtPointInElements(scope.AllChildren, fileName, sourcePoint, checkFileIndexes);
				if (foundElement != null)
					return foundElement;
			}

			if (!belongsToScope)
				return null;

			return scope;
		}

		/// <summary>
		/// Relies on elements being in source order: the search stops at the first one that starts
		/// after the point.
		/// </summary>
		private IElement GetElementAtPointInElements(IEnumerable<IElement> elements, string fileName, SourcePoint sourcePoint, bool checkFileIndexes)
		{
			foreach (IElement child in elements)
			{
				bool elementStartsAfterPoint;
				IElement foundElement = GetElementAtInSnapshotStructure(child, fileName, sourcePoint, checkFileIndexes, out elementStartsAfterPoint);
				if (foundElement != null)
					return foundElement;
				if (elementStartsAfterPoint)
					break;
			}
			return null;
		}

		/// <summary>
		/// Searches only the file's own cached elements.
		/// </summary>
		private IElement GetElementAtPointInFile(ISourceFile fileNode, SourcePoint sourcePoint)
		{
			if (fileNode == null)
				return null;

			FileReferencesCache cache = FileTables[fileNode] as FileReferencesCache;
			if (cache == null)
				return null;

			IElementCollection elements = cache.LiteElements;

			return GetElementAtPointInElements(elements, fileNode.Name, sourcePoint, false);
		}

		/// <summary>
		/// Returns null while parsing is in progress and syncs symbols first; the file's own
		/// elements are tried before the shared root tree.
		/// </summary>
		public IElement GetElementAtPoint(ISourceFile sourceFile, SourcePoint sourcePoint)
		{
			if (sourceFile == null)
				return null;

			if (ParserThreadIsActive())
				return null;

			SyncProjectSymbols();

			IElement result = GetElementAtPointInFile(sourceFile, sourcePoint);
			if (result != null)
				return result;

			if (_RootElements != null && _RootElements.Count > 0)
				return GetElementAtPointInElements(_RootElements.ToIElementCollection(), sourceFile.Name, sourcePoint, true);

			return null;
		}

		private LiteConverter Converter
		{
			get
			{
				if (_Converter == null)
					_Converter = new LiteConverter();
				return _Converter;
			}
		}

		private Hashtable InvalidatedFiles
		{
			get
			{
				if (_InvalidatedFiles == null)
					_InvalidatedFiles = DictionaryFactory.CreateAdaptiveHash();
				return _InvalidatedFiles;
			}
		}

		private LiteElementCollection RootElements
		{
			get
			{
				if (_RootElements == null)
					_RootElements = new LiteElementCollection();
				return _RootElements;
			}
		}

		/// <summary>
		/// Built on first use and rebuilt after a web.config file has been rebuilt.
		/// </summary>
		private WebConfigInfo WebConfigInfo
		{
			get
			{
				if (_WebConfigInfo == null)
					BuildWebConfigInfo();
				return _WebConfigInfo;
			}
		}

		private StringCollection OutSideStyleSheets
		{
			get
			{
				if (_OutSideStyleSheets == null)
					_OutSideStyleSheets = new StringCollection();
				return _OutSideStyleSheets;
			}
		}

		/// <summary>
		/// Merges every file's friend assemblies into a cached array, resolving pending
		/// expressions; the cache is dropped when global attributes change.
		/// </summary>
		public override string[] FriendAssemblyNames
		{
			get
			{
				lock (this)
				{
					if (_FriendAssemblyNamesCache != null)
						return _FriendAssemblyNamesCache;

					if (_FriendAssemblyNamesList == null)
						return new string[0];

					ArrayList list = new ArrayList();
					foreach( object value in _FriendAssemblyNamesList.Values )
					{
						FriendAssemblies assemblies = value as FriendAssemblies;
						if( value != null )
						{
							ResolveUnresolvedFriendAssemblies(assemblies);
							if (assemblies.FriendAssembliesNames != null)
								list.AddRange(assemblies.FriendAssembliesNames);
						}
					}

					_FriendAssemblyNamesCache = (string[])list.ToArray(typeof(string));

					return _FriendAssemblyNamesCache;
				}
			}
		}

		public bool IsCaseSensitive
		{
			get { return _IsCaseSensitive; }
		}

		/// <summary>
		/// Created on first use with the current cache manager, which is null for misc projects.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TypeMembersManager MembersManager
		{
			get
			{
				if (_MembersManager == null)
					_MembersManager = new TypeMembersManager(CacheManager);
				return _MembersManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ScriptDataManager ScriptManager
		{
			get
			{
				if( _ScriptManager == null )
					_ScriptManager = new ScriptDataManager( Project as ProjectElement );
				return _ScriptManager;
			}
		}

		/// <summary>
		/// Null for misc projects and when the project is not a project element; otherwise created
		/// once and reused.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceCacheManager CacheManager
		{
			get
			{
				ProjectElement project = Project as ProjectElement;
				if (project == null || project.IsMiscProject)
					return null;

				if (_CacheManager == null)
					_CacheManager = new SourceCacheManager(project);
				return _CacheManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool KeepMethods
		{
			get { return _KeepMethods; }
			set { _KeepMethods = value; }
		}

		/// <summary>
		/// Shared by every instance because the field is static.
		/// </summary>
		public static bool LoadMembersOnDemand
		{
			get { return _LoadMembersOnDemand; }
			set { _LoadMembersOnDemand = value; }
		}

		/// <summary>
		/// True when the project is not case-sensitive.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool KeepStrings
		{
			get { return !IsCaseSensitive; }
		}

		public AssemblyReferenceCollection Assemblies
		{
			get
			{
				if (_Assemblies == null)
					_Assemblies = new AssemblyReferenceCollection();
				return _Assemblies;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public HybridObjectStorage ProjectSymbols
		{
			get
			{
				if (_ProjectSymbols == null)
					_ProjectSymbols = new HybridObjectStorage();
				return _ProjectSymbols;
			}
		}

		/// <summary>
		/// Returns a copy, so callers can enumerate it while the tree changes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElementCollection RootProjectSymbols
		{
			get
			{
				if (_RootElements == null)
					return IElementCollection.Empty;

				IElementCollection values = new IElementCollection();
				values.AddRange(_RootElements);

				return values;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable FileTables //key link to file
		{
			get
			{
				if (_FileTables == null)
					_FileTables = DictionaryFactory.CreateAdaptiveHash();
				return _FileTables;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public CssStyleCollection CssStyles
		{
			get
			{
				if (_CssStylesCache == null)
					_CssStylesCache = new CssStyleCollection();
				return _CssStylesCache;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public AssemblyReference CoreAssembly
		{
			get { return _CoreAssembly; }
		}
	}
}
