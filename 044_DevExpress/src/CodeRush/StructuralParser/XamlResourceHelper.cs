/*
 * Finds XAML resource declarations that are visible from a given element. The search goes outward
 * in a fixed order. It starts with the resource containers of the enclosing object initializers,
 * innermost first. Next come the project's application definition file and Themes\Generic.xaml.
 * Last come the merged dictionaries gathered during the search, which are resolved through their
 * Source paths. The caller's predicate runs on each child of each context, and the first match
 * wins. A source-file-keyed cache of XAML namespace aliases is kept between calls so that the
 * x:Key attribute name can be built.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	public class XamlResourceHelper{
		/// <summary>
		/// Resolves every XAML entity here; the parameterless constructor takes it from
		/// ParserServices.
		/// </summary>
		SourceTreeResolver _Resolver;
		/// <summary>
		/// Source file whose aliases are held in _NamespaceAliases; when the active element's file
		/// differs, the cache is rebuilt.
		/// </summary>
		ISourceFile _LastContext;
		IDictionary<string, string> _NamespaceAliases;

		#region Constructors...
		public XamlResourceHelper()
			: this(ParserServices.SourceTreeResolver as SourceTreeResolver) {
		}
		public XamlResourceHelper(SourceTreeResolver resolver) {
			_Resolver = resolver;
		}
		#endregion
		/// <summary>
		/// Lite elements are kept as they are; any other element is mapped to its XAML counterpart
		/// so the parent walk runs on the XAML tree.
		/// </summary>
		IElement CorrectActiveElementIfNeed(IElement activeElement) {
			if (activeElement is LiteElement)
				return activeElement;
			else
				return XamlResolvingHelper.FindXamlElement(activeElement);
		}
		
		/// <summary>
		/// Gathers the Children and MergedDictionaries initializers of a resource dictionary, in
		/// that order. The result is empty, not null, when neither is present.
		/// </summary>
		IElementCollection GetResourceContainers(XamlEntityResolvigResult resolvingResult) {
			
			IObjectCreationExpression children = resolvingResult.GetInitializerValue("Children") as IObjectCreationExpression;
			IObjectCreationExpression mergedDictionaries = resolvingResult.GetInitializerValue("MergedDictionaries") as IObjectCreationExpression;
			IElementCollection containers = new IElementCollection();
			if (children != null && children.ObjectInitializer != null)
				containers.Add(children.ObjectInitializer);
			if (mergedDictionaries != null && mergedDictionaries.ObjectInitializer != null)
				containers.Add(mergedDictionaries.ObjectInitializer);
			return containers;
		}
		/// <summary>
		/// Returns the containers to scan for one parent. A ResourceDictionary root initializer
		/// yields its own children and merged dictionaries. Otherwise the Resources property is
		/// used: an untyped value gives its initializer, a typed ResourceDictionary is resolved
		/// again and expanded, and any other type gives the Resources element's parent. Null means
		/// the parent holds nothing to scan.
		/// </summary>
		IElementCollection GetResourceContainers(IElement currentParent) {
			XamlEntityResolvigResult resolvingResult = _Resolver.ResolveXamlEntity(currentParent);
			if (resolvingResult == null)
				return null;
			if (currentParent.ElementType == LanguageElementType.ObjectInitializerExpression && resolvingResult.IsResourceDictionaryRootType())
				return GetResourceContainers(resolvingResult);

			IObjectCreationExpression resources = resolvingResult.GetInitializerValue("Resources") as IObjectCreationExpression;
			if (resources == null || resources.ObjectInitializer == null)
				return null;
			if (resources.ObjectType == null)
				return new IElementCollection {resources.ObjectInitializer };
			if (resources.ObjectType.Name == "ResourceDictionary") {
				resolvingResult = _Resolver.ResolveXamlEntity(resources);
				return GetResourceContainers(resolvingResult);
			} else
				return new IElementCollection { resources.Parent };
			
		}

		/// <summary>
		/// Walks up through the ancestors that GetParent returns for NamespaceRoot or
		/// ObjectInitializerExpression. Containers come innermost first, so a nearer resource
		/// shadows an outer one with the same key.
		/// </summary>
		IEnumerable<IElement> GetLocalSearchingContexts(IElement activeElement) {
			IElement currentParent = activeElement.GetParent(LanguageElementType.NamespaceRoot, LanguageElementType.ObjectInitializerExpression);
			while (currentParent != null) {
				IElementCollection containers = GetResourceContainers(currentParent);
				if (containers != null) {
					foreach (IElement item in containers)
						yield return item;
				}
				currentParent = currentParent.GetParent(LanguageElementType.NamespaceRoot, LanguageElementType.ObjectInitializerExpression);
			}
		}

		/// <summary>
		/// Strips the file name from the project path. For example, C:\Src\App\App.csproj becomes
		/// C:\Src\App; a path with no backslash gives an empty root.
		/// </summary>
		string GetProjectRoot(ProjectElement project) {
			if (project == null)
				return string.Empty;
			string root = project.FilePath;
			int index = root.LastIndexOf('\\');
			root = index >= 0 ? root.Substring(0, index) : string.Empty;
			return root;
		}
		/// <summary>
		/// WPF projects only; the file name follows the project language, so Basic projects use
		/// Application.xaml instead of App.xaml.
		/// </summary>
		IElementCollection GetApplicationDefinitionFileSnapshot(ProjectElement activeProject) {
			if (activeProject == null || !activeProject.IsWpfProject)
				return null;
			string projectRoot = GetProjectRoot(activeProject);
			string fileName = "App.xaml";
			if (activeProject.Language == "Basic")
				fileName = "Application.xaml";
			if (fileName != null)
				return GetFileSnapshotFromProject(activeProject, Path.Combine(projectRoot, fileName));
			return null;
		}
		/// <summary>
		/// The path is matched by plain string equality, so the stored FilePath must use the same
		/// case and separators as projectRoot\Themes\Generic.xaml.
		/// </summary>
		SourceFile GetThemesGenericXamlFile(ProjectElement activeProject) {
			if (activeProject == null || !activeProject.IsWpfProject)
				return null;
			string projectRoot = GetProjectRoot(activeProject);
			string xamlPath = Path.Combine(projectRoot, "Themes\\Generic.xaml");
			foreach (SourceFile sourceFile in activeProject.AllFiles) {
				if (sourceFile != null && sourceFile.FilePath == xamlPath)
					return sourceFile;
			}
			return null;
		}
		IEnumerable<IElement> GetContextFromAppDefinition(IElement activeElement, ProjectElement activeProject) {
			IElementCollection snapshot = GetApplicationDefinitionFileSnapshot(activeProject);
			if (snapshot == null || snapshot.Count == 0)
				yield break;
			IElement markupRoot = null;
			// A CodeReferenceStatement or an InitializeComponent call is replaced by its parent.
			// The first object initializer not named Application is taken as the markup root whose
			// resources are searched.
			foreach (IElement child in snapshot) {
				IElement scanElemnent = child;
				if (scanElemnent.ElementType == LanguageElementType.CodeReferenceStatement || (scanElemnent.ElementType == LanguageElementType.MethodCall && scanElemnent.Name == "InitializeComponent"))
					scanElemnent = scanElemnent.Parent;
				if (scanElemnent != null && scanElemnent.ElementType == LanguageElementType.ObjectInitializerExpression && scanElemnent.Name != "Application") {
					markupRoot = scanElemnent;
					break;
				}
			}
			if (markupRoot == null)
				yield break;
			IElementCollection containers = GetResourceContainers(markupRoot);
			if (containers != null) {
				foreach (IElement child in containers)
					yield return child;
			}
		}
		IEnumerable<IElement> GetContextFromThemesGeneric(IElement activeElement, ProjectElement activeProject) {
			SourceFile sourceFile = GetThemesGenericXamlFile(activeProject);
			if (sourceFile == null)
				yield break;
			// The ResourceDictionary root itself is yielded, so the predicate later runs on its
			// direct children.
			IElement markupRoot = sourceFile.FirstChild;
			if (markupRoot == null || markupRoot.Name != "ResourceDictionary")
				yield break;
			yield return markupRoot;
		}

		/// <summary>
		/// Global contexts come after the local ones and only exist when the element belongs to a
		/// ProjectElement.
		/// </summary>
		IEnumerable<IElement> GetGlobalSearchingContexts(IElement activeElement) {
			ProjectElement activeProject = activeElement != null ? activeElement.Project as ProjectElement : null;
			if (activeProject == null)
				yield break;
			foreach (IElement item in GetContextFromAppDefinition(activeElement, activeProject))
				yield return item;
			foreach (IElement item in GetContextFromThemesGeneric(activeElement, activeProject))
				yield return item;
		}
		/// <summary>
		/// The list grows while this loop runs, because FindResourceDeclarationInTheContext adds
		/// merged dictionaries as contexts are scanned lazily. Re-reading Count on each pass picks
		/// up those later entries, whereas a foreach would throw on the change.
		/// </summary>
		IEnumerable<IElement> GetContextsFromUnresolvedDictionaries(IList<IElement> unresolvedDictionaries) {
			for (int i = 0; i < unresolvedDictionaries.Count; i++) {
				IElement dictionary = unresolvedDictionaries[i];
				IElementCollection containers;
				if (TryToResolve(dictionary, out containers) && containers != null) {
					foreach (IElement element in containers)
						yield return element;
				}
			}
		}

		void PrepareSourcePath(string sourcePath, out string assembly, out string version, out string publicKey, out string resourceFile) {
			assembly = version = publicKey = resourceFile = string.Empty;
			string sourcePathInLowerCase = sourcePath.ToLower();
			int packStartIndex = 0;
			// Only the standard pack prefixes are matched, and case-sensitively on the original
			// string; any other form leaves packStartIndex at zero and the whole string is parsed.
			if (sourcePath.StartsWith("pack://application:,,,"))
				packStartIndex = "pack://application:,,,".Length;
			if (sourcePath.StartsWith("pack://siteoforigin:,,,"))
				packStartIndex = "pack://siteoforigin:,,,".Length;

			try {
				int index = sourcePathInLowerCase.IndexOf(";component", packStartIndex);
				// A path with no ;component marker is taken whole as a file path. The finally
				// block still converts its slashes, for example Styles/Dark.xaml becomes
				// Styles\Dark.xaml.
				if (index < 0) {
					resourceFile = sourcePath.Substring(packStartIndex);
					return;
				}

				if (packStartIndex > 0)
					sourcePath = sourcePath.Substring(packStartIndex);
				string[] splittedPath = sourcePath.Split(new char[] { ';' });
				if (splittedPath == null)
					return;
				int count = splittedPath.Length;
				switch (splittedPath.Length) {
					case 1:
						resourceFile = splittedPath[--count];
						break;
					case 2:
						resourceFile = splittedPath[--count];
						assembly = splittedPath[--count];
						break;
					case 3:
						resourceFile = splittedPath[--count];
						publicKey = splittedPath[--count];
						// With three parts, the middle one counts as a version when it starts with
						// v or contains a dot; otherwise it is a public key token.
						if (publicKey.StartsWith("v") || publicKey.Contains(".")) {
							version = publicKey;
							publicKey = string.Empty;
						}
						assembly = splittedPath[--count];
						break;
					case 4:
						resourceFile = splittedPath[--count];
						publicKey = splittedPath[--count];
						version = splittedPath[--count];
						assembly = splittedPath[--count];
						break;
				}
				assembly = assembly.TrimStart(new char[] { '/' });

				resourceFile = index < 0 ? resourceFile : resourceFile.Substring("component".Length);
			} finally {
				resourceFile = resourceFile.Replace('/', '\\');
			}
		}
		/// <summary>
		/// Produces the containers a merged dictionary stands for. With no Source, its inline
		/// content is used. Otherwise the Source is turned into a path, the owning project or
		/// assembly is found, and the file's snapshot is scanned.
		/// </summary>
		bool TryToResolve(IElement dictionary, out IElementCollection resourceContainers) {
			resourceContainers = null;
			XamlEntityResolvigResult resolvingResult = _Resolver.ResolveXamlEntity(dictionary);
			if (resolvingResult == null)
				return false;
			IElement source = resolvingResult.GetInitializerValue("Source");
			if (source == null) {
				resourceContainers = GetResourceContainers(resolvingResult);
				return resourceContainers != null;
			}
			string sourcePath = null;
			var sourceAsReferenceExpression = source as IReferenceExpression;
			if (sourceAsReferenceExpression != null)
				sourcePath = sourceAsReferenceExpression.Source == null ? sourceAsReferenceExpression.Name : sourceAsReferenceExpression.FullSignature;
			else {
				Uri uri = _Resolver.EvaluateMarkupExtension(source as IMarkupExtensionExpression) as Uri;
				sourcePath = uri != null ? uri.ToString() : string.Empty;
			}

			if (string.IsNullOrEmpty(sourcePath))
				return false;

			string assembly, version, publicKey, resourceFile;
			PrepareSourcePath(sourcePath, out assembly, out version, out publicKey, out resourceFile);

			if (string.IsNullOrEmpty(resourceFile))
				return false;

			AssemblyReference assemblyReference;
			// A null project means the assembly was not matched to any project in the solution, so
			// the referenced-assembly branch below is taken.
			ProjectElement project = GetProject(dictionary.Project as ProjectElement, assembly, version, publicKey, out assemblyReference);

			resourceFile = CombineSourcePath(project, dictionary, resourceFile);

			if (project != null) {
				IElementCollection fileSnapshot = GetFileSnapshotFromProject(project, resourceFile);
				if (fileSnapshot != null)
					foreach (IElement file in fileSnapshot) {
						// Takes the first top-level object initializer, or the first child of an
						// XML document, as the root whose resources are read.
						if (file.ElementType == LanguageElementType.ObjectInitializerExpression) {
							resourceContainers = GetResourceContainers(file);
							break;
						} else
							if (file.ElementType == LanguageElementType.XmlDocument && file.Children != null) {
								resourceContainers = GetResourceContainers(file.Children[0]);
								break;
							}
					}
				return resourceContainers != null;
			} else {
				resourceContainers = GetResourceContainersFromReferencedAssembly(assemblyReference);
				return resourceContainers != null;
			}
		}

		/// <summary>
		/// A path with a leading backslash is relative to the project folder. Any other path is
		/// relative to the folder of the active element's file, and GetFullPath collapses segments
		/// such as ..\ into an absolute path.
		/// </summary>
		string CombineSourcePath(ProjectElement project, IElement activeElement, string sourcePath) {
			if (project == null)
				return sourcePath;
			if (sourcePath.StartsWith("\\")) {
				string projectRoot = GetProjectRoot(project);
				sourcePath = sourcePath.TrimStart(new char[] { '\\' });
				if (string.IsNullOrEmpty(projectRoot))
					return sourcePath.TrimStart(new char[] { '\\' });
				else
					return Path.Combine(projectRoot, sourcePath);
			} else {
				ISourceFile activeFile = activeElement.FirstFile;
				if (activeFile == null)
					return sourcePath;
				string activeFolderPath = Path.GetDirectoryName(activeFile.Name);
				if (string.IsNullOrEmpty(activeFolderPath))
					return sourcePath;
				return Path.GetFullPath(Path.Combine(activeFolderPath, sourcePath));
			}
		}
		IElementCollection GetFileSnapshotFromProject(ProjectElement project, string resourceFile) {
			ProjectSourceModelCache cache = project.SourceModel;
			if (cache == null)
				return null;
			return cache.GetFileSnapshotList(resourceFile);
		}
		IElementCollection GetResourceContainersFromReferencedAssembly(AssemblyReference assemblyReference) {
			return null;
		}

		/// <summary>
		/// An empty assembly name means the current project. When the assembly is among the
		/// references, the solution's projects are searched by name or assembly name. When it is
		/// not, a self-reference or a referenced project is tried, and null is returned if neither
		/// matches.
		/// </summary>
		ProjectElement GetProject(ProjectElement currentProject, string assembly, string version, string publicKey, out AssemblyReference assemblyReference) {
			assemblyReference = null;
			if (string.IsNullOrEmpty(assembly))
				return currentProject;
			if (string.IsNullOrEmpty(publicKey))
				publicKey = null;
			if (string.IsNullOrEmpty(version))
				version = null;
			assemblyReference = currentProject.FindAssembly(assembly, publicKey, version, false);
			if (assemblyReference == null) {
				if (assembly == currentProject.Name || assembly == currentProject.AssemblyName)
					return currentProject;
				ProjectElement project = currentProject.GetReferencedProject(assembly);
				if (project != null)
					return project;
				return null;
			} else {
				foreach (IProjectElement project in currentProject.Solution.Projects) {
					if (project.Name == assembly || project.AssemblyName == assembly)
						return project as ProjectElement;
				}
				return null;
			}
		}

		/// <summary>
		/// The order matters: local contexts, then global ones, then merged dictionaries. Each
		/// search sees dictionaries collected from the contexts already scanned.
		/// </summary>
		IEnumerable<IElement> GetResourceSearchingContexts(IElement activeElement, IList<IElement> unresolvedDictionaries) {
			if (activeElement == null)
				yield break;
			foreach (IElement localContext in GetLocalSearchingContexts(activeElement))
				yield return localContext;
			foreach (IElement globalContext in GetGlobalSearchingContexts(activeElement))
				yield return globalContext;
			foreach (IElement context in GetContextsFromUnresolvedDictionaries(unresolvedDictionaries))
				yield return context;
		}

		/// <summary>
		/// Applies only when the context is the value of a MergedDictionaries property. A typed
		/// creation is returned as one dictionary; an untyped one gives each child of its
		/// initializer.
		/// </summary>
		IEnumerable<IElement> GetMergedDictionaries(IElement context) {
			IElement xamlItem = XamlResolvingHelper.GetParentXamlPropertyInitializer(context);
			IElement property = XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(xamlItem);
			if (property == null || property.Name != "MergedDictionaries")
				yield break;
			IObjectCreationExpression mergedDictionaries = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(xamlItem) as IObjectCreationExpression;
			if (mergedDictionaries == null)
				yield break;
			if (mergedDictionaries.ObjectType != null) {
				yield return mergedDictionaries;
			} else if (mergedDictionaries.ObjectInitializer != null) {
				foreach (IElement child in mergedDictionaries.ObjectInitializer.Children) {
					yield return child;
				}
			}
		}
		/// <summary>
		/// Merged dictionaries are queued before the children are tested, and duplicates are
		/// skipped so that each one is resolved once.
		/// </summary>
		IElement FindResourceDeclarationInTheContext(IElement context, Predicate<IElement> predicate, List<IElement> unresolvedDictionaries) {
			if (predicate == null)
				return null;
			//first we collect MergedDictionaries to resolve them later
			foreach (IElement mergedDictionary in GetMergedDictionaries(context))
				if (!unresolvedDictionaries.Contains(mergedDictionary))
					unresolvedDictionaries.Add(mergedDictionary);
			foreach (IElement child in context.Children) {
				if (predicate(child))
					return child;
			}
			return null;
		}
		/// <summary>
		/// Reverse lookup from namespace to alias. It returns the first key whose value matches, in
		/// dictionary enumeration order, or an empty string when there is none.
		/// </summary>
		string GetNamespaceAlias(string nsReference) {
			if (_NamespaceAliases == null || _NamespaceAliases.Count == 0)
				return string.Empty;
			foreach (var item in _NamespaceAliases) {
				if (item.Value == nsReference)
					return item.Key;
			}
			return string.Empty;
		}
		/// <summary>
		/// Maps each alias declared in the element's file to its namespace expression name; an
		/// alias without an expression maps to an empty string. Dictionary.Add throws if the helper
		/// yields the same alias twice.
		/// </summary>
		IDictionary<string, string> GetNamespaceAliases(IElement activeElement) {
			if (activeElement == null || activeElement.FirstFile == null)
				return null;
			IDictionary<string, string> result = new Dictionary<string, string>();
			foreach (var item in XamlNamespaceHelper.GetNamespaceAliasDeclaratilonForElement(activeElement.FirstFile)) {
				INamespaceReference nsReference = item.Value.NamespaceReference;
				string nsString = nsReference.Expression != null ? nsReference.Expression.Name : string.Empty;
				result.Add(item.Key, nsString);
			}
			return result;
		}
		string GetAttributeNameWithNamespaceAlias(string name, IElement activeElement) {
			// The aliases are recomputed only when the file changes, so repeated key lookups
			// within one file reuse the cache.
			if (_LastContext == null || _NamespaceAliases == null || _LastContext != activeElement.FirstFile) {
				_LastContext = activeElement.FirstFile;
				_NamespaceAliases = GetNamespaceAliases(activeElement);
			}
			string nsAlias = GetNamespaceAlias("http://schemas.microsoft.com/winfx/2006/xaml");
			if (string.IsNullOrEmpty(nsAlias))
				nsAlias = GetNamespaceAlias("http://schemas.microsoft.com/winfx/2006/xaml");
			if (string.IsNullOrEmpty(nsAlias))
				return name;
			// For example, with the XAML namespace bound to alias x, the name Key becomes x.Key;
			// with no alias, it stays Key.
			return string.Format("{0}.{1}", nsAlias, name);
		}

		public SourceTreeResolver Resolver {
			get { return _Resolver; }
		}

		/// <summary>
		/// Each call creates a new helper on the default resolver, so no alias cache is shared
		/// between calls.
		/// </summary>
		public static IElement GetXKeyValue(IElement declaration) {
			XamlResourceHelper resourceHelper = new XamlResourceHelper();
			return resourceHelper.GetXKeyRightSide(declaration);
		}
		/// <summary>
		/// Finds the x:Key initializer on the resolved declaration and returns its right-hand side,
		/// or null when there is no key.
		/// </summary>
		public IElement GetXKeyRightSide(IElement declaration) {
			XamlEntityResolvigResult resolvingResult = _Resolver.ResolveXamlEntity(declaration);
			if (resolvingResult == null)
				return null;
			string keyName = GetAttributeNameWithNamespaceAlias("Key", declaration);
			IElement key = resolvingResult.GetInitializer(keyName);
			IElement value = key != null ? XamlResolvingHelper.GetXamlPropertyInitializerRightSide(key) : null;
			return value;
		}
		/// <summary>
		/// Scans the contexts in order and returns the first child that matches. The
		/// unresolved-dictionaries list is shared by the scanning step and the context enumerator.
		/// </summary>
		public IElement FindResourceDeclaration(IElement activeElement, Predicate<IElement> predicate) {
			if (activeElement == null || predicate == null)
				return null;
			activeElement = CorrectActiveElementIfNeed(activeElement);
			List<IElement> unresolvedDictionaries = new List<IElement>();
			foreach (IElement context in GetResourceSearchingContexts(activeElement, unresolvedDictionaries)) {
				IElement foundResource = FindResourceDeclarationInTheContext(context, predicate, unresolvedDictionaries);
				if (foundResource != null)
					return foundResource;
			}
			return null;
		}
		public IElement FindResourceDeclarationByKey(IElement activeElement, string resourceKey) {
			if (activeElement == null)
				return null;
			// Matches a declaration whose x:Key value has exactly the given name; the comparison
			// is case-sensitive.
			Predicate<IElement> predicate = element => {
				IElement key = GetXKeyRightSide(element);
				return key != null && key.Name == resourceKey;
			};
			return FindResourceDeclaration(activeElement, predicate);
		}
		public IElement FindResourceDeclarationByTargetType(IElement activeElement, string targetType) {
			if (activeElement == null)
				return null;
			System.Predicate<IElement> predicate = null;
			return FindResourceDeclaration(activeElement, predicate);
		}
		public IList<IElement> FindAllAccessibleResources(IElement activeElement) {
			if (activeElement == null)
				return null;
			List<IElement> resources = new List<IElement>();
			// The predicate always returns false, so the search never stops early. Every child of
			// every reachable context is collected, including those found in merged dictionaries.
			Predicate<IElement> predicate = element => {
				resources.Add(element);
				return false;
			};
			FindResourceDeclaration(activeElement, predicate);
			return resources;
		}
		public IList<IElement> FindAllAccessibleResourceKeys(IElement activeElement) {
			if (activeElement == null)
				return null;
			return FindAllAccessibleResourceKeys(activeElement, -1);
		}
		/// <summary>
		/// A negative maxCount means no limit. With maxCount 3, the search stops once three keys
		/// are collected; elements without a key are visited but add nothing.
		/// </summary>
		public IList<IElement> FindAllAccessibleResourceKeys(IElement activeElement, int maxCount) {
			if (activeElement == null)
				return null;
			List<IElement> resourceKeys = new List<IElement>();
			Predicate<IElement> predicate = element => {
				IElement key = GetXKeyRightSide(element);
				if (key != null)
					resourceKeys.Add(key);
				if (maxCount < 0)
					return false;
				return resourceKeys.Count >= maxCount;
			};
			FindResourceDeclaration(activeElement, predicate);
			return resourceKeys;
		}
	}
}
