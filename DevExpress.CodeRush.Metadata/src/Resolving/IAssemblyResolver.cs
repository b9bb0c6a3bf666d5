using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Metadata.Resolving {
	public delegate void AssemblyResolvedEventHandler(IAssemblyItem item);
	public delegate void CantResolveEventHandler(CantResolveEventArgs ea);
	public delegate void RequestRemoveFromScopeEventHandler(IAssemblyItem item, out bool canRemove);

	/// <summary>
	/// Finds assemblies by identity: first among the assemblies in its scope (those loaded), then in
	/// the directory given, then among the runtime's assemblies; what it loads joins its scope.
	/// </summary>
	public interface IAssemblyResolver {
		event AssemblyResolvedEventHandler Resolved;
		event AssemblyResolvedEventHandler AddedToScope;
		event CantResolveEventHandler CantResolve;
		event RequestRemoveFromScopeEventHandler RequestRemoveFromScope;
		bool UseMemoryStreams { get; set; }
		void AddToScope(IAssemblyItem item);
		void AddToScope(IAssemblyInfo info);
		void RemoveFromScope(IAssemblyItem item);
		void ClearScope();
		IAssemblyInfo CreateAssemblyInfo(IAssemblyItem assembly);
		IAssemblyInfo CreateAssemblyInfo(AssemblyReference reference, MetadataReader reader);
		IAssemblyInfo CreateAssemblyInfo(PEStream stream);
		IAssemblyInfo CreateAssemblyInfo(PEStream stream, IAssemblyInfo info);
		IAssemblyInfo CreateAssemblyInfo(string assembly, string version, string culture, string publicKeyToken);
		IAssemblyInfo CreateAssemblyInfo(string assemblyFullName);
		IAssemblyItem Resolve(AssemblyResolvingArgs args);
		IAssemblyItem Resolve(string initialDirectory, IAssemblyInfo info);
		IAssemblyItem Resolve(string initialDirectory, string nameOrPath);
		TypeDefinition? Resolve(IAssemblyItem initialAssembly, string typeFullName, out IAssemblyItem result);
		PEStream GetStream(IAssemblyItem assembly);
		PEStream GetStream(AssemblyReference reference, IAssemblyItem assembly);
	}
}
