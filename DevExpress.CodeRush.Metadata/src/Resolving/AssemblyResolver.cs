using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>
	/// Resolves assemblies among those in its scope, then as &lt;name&gt;.dll/.exe in the initial
	/// directory, then among the runtime's assemblies (and their facades). When none fits and the
	/// request allows it, CantResolve offers the files of that name it found, and a handler may pick one.
	/// </summary>
	public class AssemblyResolver : IAssemblyResolver, IMetadataOptionProvider {
		static readonly string[] extensions = { ".dll", ".exe", ".winmd" };
		readonly List<IAssemblyItem> scope = new List<IAssemblyItem>();

		public event AssemblyResolvedEventHandler Resolved;
		public event AssemblyResolvedEventHandler AddedToScope;
		public event CantResolveEventHandler CantResolve;
		public event RequestRemoveFromScopeEventHandler RequestRemoveFromScope;

		public bool UseMemoryStreams { get; set; }
		public IReadOnlyList<IAssemblyItem> ScopeItems {
			get { lock (scope) return scope.ToArray(); }
		}

		public void AddToScope(IAssemblyItem item) {
			if (item == null || !item.HasMetadata)
				return;
			lock (scope) {
				if (scope.Contains(item) || scope.Any(s => string.Equals(s.FilePath, item.FilePath, StringComparison.OrdinalIgnoreCase)))
					return;
				scope.Add(item);
			}
			AddedToScope?.Invoke(item);
		}
		public void AddToScope(IAssemblyInfo info) {
			AddToScope(info?.Assembly);
		}
		/// <summary>Takes the assembly out of the scope unless a RequestRemoveFromScope handler keeps it.</summary>
		public void RemoveFromScope(IAssemblyItem item) {
			if (item == null)
				return;
			bool canRemove = true;
			RequestRemoveFromScope?.Invoke(item, out canRemove);
			if (!canRemove)
				return;
			lock (scope)
				scope.Remove(item);
		}
		public void ClearScope() {
			foreach (IAssemblyItem item in ScopeItems)
				RemoveFromScope(item);
		}

		public virtual IAssemblyInfo CreateAssemblyInfo(IAssemblyItem assembly) {
			return new AssemblyInfo(assembly) { Resolver = this };
		}
		public virtual IAssemblyInfo CreateAssemblyInfo(AssemblyReference reference, MetadataReader reader) {
			return new AssemblyInfo(reference, reader) { Resolver = this };
		}
		public virtual IAssemblyInfo CreateAssemblyInfo(PEStream stream) {
			return new AssemblyInfo(stream) { Resolver = this };
		}
		public virtual IAssemblyInfo CreateAssemblyInfo(PEStream stream, IAssemblyInfo info) {
			return new AssemblyInfo(stream, info) { Resolver = this };
		}
		public virtual IAssemblyInfo CreateAssemblyInfo(string assembly, string version, string culture, string publicKeyToken) {
			return new AssemblyInfo(assembly, version, culture, publicKeyToken) { Resolver = this };
		}
		/// <summary>The identity a full name ("Name, Version=..., Culture=..., PublicKeyToken=...") or a plain name gives.</summary>
		public IAssemblyInfo CreateAssemblyInfo(string assemblyFullName) {
			AssemblyName name;
			try {
				name = new AssemblyName(assemblyFullName);
			} catch (Exception) {
				return CreateAssemblyInfo(assemblyFullName, null, null, null);
			}
			return CreateAssemblyInfo(name.Name, name.Version?.ToString(), name.CultureName, name.GetPublicKeyToken().AsString());
		}

		public IAssemblyItem Resolve(string initialDirectory, string nameOrPath) {
			if (string.IsNullOrEmpty(nameOrPath))
				return null;
			if (File.Exists(nameOrPath))
				return Resolve(initialDirectory, CreateAssemblyInfo(new PEStream(nameOrPath, MetadataExt.OpenStream, this, 1000)));
			return Resolve(initialDirectory, CreateAssemblyInfo(nameOrPath));
		}
		public IAssemblyItem Resolve(string initialDirectory, IAssemblyInfo info) {
			return Resolve(new AssemblyResolvingArgs(initialDirectory, info));
		}
		public IAssemblyItem Resolve(AssemblyResolvingArgs args) {
			IAssemblyInfo info = args?.Info;
			if (info == null || string.IsNullOrEmpty(info.Name))
				return null;
			IAssemblyItem item = ScopeItems.FirstOrDefault(s => info.Like(CreateAssemblyInfo(s)));
			if (item != null)
				return item;
			List<IAssemblyInfo> candidates = new List<IAssemblyInfo>();
			if (!string.IsNullOrEmpty(info.Path) && File.Exists(info.Path))
				item = TryLoad(info.Path, info, candidates);
			foreach (string directory in GetSearchDirectories(args.InitialDirectory)) {
				if (item != null)
					break;
				foreach (string extension in extensions) {
					item = TryLoad(Path.Combine(directory, info.Name + extension), info, candidates);
					if (item != null)
						break;
				}
			}
			if (item == null && args.AllowCandidatesResolving && CantResolve != null) {
				CantResolveEventArgs ea = new CantResolveEventArgs(info, candidates);
				CantResolve(ea);
				if (ea.ResolvedInfo?.Path != null)
					item = TryLoad(ea.ResolvedInfo.Path, null, null);
			}
			if (item == null)
				return null;
			AddToScope(item);
			Resolved?.Invoke(item);
			return item;
		}
		/// <summary>Finds a type by its full name in the assembly, then in the assemblies it references; null when none has it.</summary>
		public TypeDefinition? Resolve(IAssemblyItem initialAssembly, string typeFullName, out IAssemblyItem result) {
			result = null;
			if (initialAssembly == null || !initialAssembly.HasMetadata || string.IsNullOrEmpty(typeFullName))
				return null;
			TypeDefinition? definition = FindType(initialAssembly, typeFullName);
			if (definition != null) {
				result = initialAssembly;
				return definition;
			}
			MetadataReader reader = initialAssembly.Reader;
			foreach (AssemblyReferenceHandle handle in reader.AssemblyReferences) {
				IAssemblyItem referenced = Resolve(initialAssembly.GetDirectory(), CreateAssemblyInfo(reader.GetAssemblyReference(handle), reader));
				definition = referenced == null ? null : FindType(referenced, typeFullName);
				if (definition != null) {
					result = referenced;
					return definition;
				}
			}
			return null;
		}
		public PEStream GetStream(IAssemblyItem assembly) {
			if (assembly?.FilePath == null || !File.Exists(assembly.FilePath))
				return null;
			return new PEStream(assembly.FilePath, MetadataExt.OpenStream, this, 1000);
		}
		public PEStream GetStream(AssemblyReference reference, IAssemblyItem assembly) {
			if (assembly == null || !assembly.HasMetadata)
				return null;
			return GetStream(Resolve(assembly.GetDirectory(), CreateAssemblyInfo(reference, assembly.Reader)));
		}

		static TypeDefinition? FindType(IAssemblyItem assembly, string typeFullName) {
			MetadataReader reader = assembly.Reader;
			foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
				if (reader.GetTypeFullName(handle) == typeFullName)
					return reader.GetTypeDefinition(handle);
			return null;
		}
		IAssemblyItem TryLoad(string path, IAssemblyInfo wanted, List<IAssemblyInfo> candidates) {
			if (!File.Exists(path))
				return null;
			IAssemblyInfo found = CreateAssemblyInfo(new PEStream(path, MetadataExt.OpenStream, this, 1000));
			if (wanted != null && !wanted.Like(found) && !found.Like(wanted)) {
				candidates?.Add(found);
				return null;
			}
			IAssemblyItem item = found.Assembly;
			return item != null && item.HasMetadata ? item : null;
		}
		/// <summary>The initial directory, then the runtime's directory and its facades.</summary>
		protected virtual IEnumerable<string> GetSearchDirectories(string initialDirectory) {
			if (!string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory))
				yield return initialDirectory;
			string runtime = RuntimeEnvironment.GetRuntimeDirectory();
			if (Directory.Exists(runtime)) {
				yield return runtime;
				string facades = Path.Combine(runtime, "Facades");
				if (Directory.Exists(facades))
					yield return facades;
			}
		}
	}
}
