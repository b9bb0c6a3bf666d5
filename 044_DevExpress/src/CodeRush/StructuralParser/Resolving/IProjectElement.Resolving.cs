using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
	// What the resolver, the searchers and the source model ask of a project: its files on disk,
	// the declarations it and its referenced assemblies hold, and its language settings.
	// ProjectElement implements each of them.
	public partial interface IProjectElement
	{
		IProjectSourceModelCache SourceModel { get; }
		string AssemblyName { get; }
		string Language { get; }
		bool IsCaseSensitiveLanguage { get; }
		bool IsCaseSensitive(IElement element);
		bool SupportsRootNamespace { get; }
		bool IsWebSite { get; }
		bool NotImportStdLib { get; }
		bool HasNativeCompileOptions { get; }
		FrameworkVersion TargetFramework { get; }
		StringCollection ImportedNamespaces { get; }
		string[] FriendAssemblyNames { get; }

		ISourceFile FindDiskFile(string path);
		ISourceFile FindDiskFile(ISourceFile file);
		SourceFile SynchronizeDiskFile(string path, SourceFile file);
		void ReleaseDiskFile(SourceFile file);
		void ReleaseAllDiskFiles();
		FilteredSourceFile[] FilterDiskFiles(string name);
		FilteredSourceFile[] FilterDiskFiles(StringCollection names);
		FilteredSourceFile[] FilterDiskFile(StringCollection names, SourceFile proxy);
		StringCollection GetFileImportedNamespaces(ISourceFile file);
		/// <summary>The namespaces the file imports; without the file's using list, only its file-level imports.</summary>
		StringCollection GetFileImportedNamespaces(ISourceFile file, bool useFileUsingList);

		IElement FindElementByFullName(string fullName);
		IElement FindElementByFullName(string fullName, bool caseSensitive);
		IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache);
		IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive);
		IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache);
		IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive);
		IElementCollection FindElementsByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive);
		IElementCollection FindAllAssembliesByAlias(string alias);
		IElement FindElementInsideDefaultNamespace(string name);
		IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive);
		IElement FindElementInsideNamespace(string namespaceFullName, string name);
		IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElement FindElementInsideParentNamespace(IElement start, string name);
		IElement FindElementInsideIncludes(string filePath, string name);
		IElementCollection FindExtensionMethods(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive);
		IElementCollection FindCssStylesByClassName(ISourceFile file, string styleName, string ancestorName);
		IElementCollection FindCssStylesById(ISourceFile file, string id, string ancestorName);
		IElementCollection GetModules(string name);
		IElementCollection GetModuleMembers(string name);
		IElementFilter GetDirectlyVisibleMembersFilter();
		bool IsBuiltInType(IElement element, string name);
		string GetFullTypeName(IElement element, string name);
		IElement GetParent(LanguageElementType languageElementType);
	}
}
