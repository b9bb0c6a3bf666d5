using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Metadata;
using AssemblyItem = DevExpress.CodeRush.Decompiler.DataModel.AssemblyItem;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Platform.Extensions;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Decompiler.Loader {
	/// <summary>
	/// Implements IMetadataOptionProvider, which lets it pass itself into each PEStream it creates;
	/// the nested CustomAssemblyResolver reads LoadedAssemblies back to form its scope.
	/// </summary>
	public class AssemblyLoader : IMetadataOptionProvider, IDisposable {
		/// <summary>
		/// True only while Load(string, MetadataReference) runs; Resolver_Resolved checks it to
		/// apply FilterOutExportedMetadataReferences only to project references.
		/// </summary>
		bool loadingProjectRef = false;
		void Resolver_RequestRemoveFromScope(IAssemblyItem item, out bool canRemove) {
			// The resolver may drop an item from its scope only once the loader no longer holds it
			// by path.
			canRemove = !loadedAssemblies.ContainsKey(item.FilePath);
		}

		void Provider_StreamAvailable(AssemblyStreamAvailableEventArgs args) {
			List<IAssemblyItem> list = new List<IAssemblyItem>();
			// Paths already loaded are skipped, so picking the same file twice adds nothing.
			foreach (string path in args.Paths) {
				if (!loadedAssemblies.ContainsKey(path)) {
					PEStream stream = new PEStream(path, args.PathToStream, this, 1000);
					IAssemblyItem item = AssemblyItem.FromStream(Resolver, stream);
					// An item with metadata is kept and put in scope. Otherwise its stream item is
					// disposed and a placeholder for the path is reported, so the file still shows
					// up as loaded.
					if (item.HasMetadata) {
						list.Add(item);
						Resolver.AddToScope(item);
					}
					else {
						list.Add(new AssemblyNoMetadataItem(path));
						item.Dispose();
					}
				}
			}
			RaiseLoadAssemblies(list);
		}
		/// <summary>
		/// Sole writer of loadedAssemblies on the load side; the first item seen for a path wins,
		/// and later duplicates are ignored.
		/// </summary>
		void AssemblyLoader_LoadAssemblies(IEnumerable<IAssemblyItem> assembliesList) {
			foreach (IAssemblyItem item in assembliesList) {
				if (!loadedAssemblies.ContainsKey(item.FilePath)) {
					loadedAssemblies.Add(item.FilePath, item);
				}
			}
		}
		public IAssemblyStreamProvider Provider { get; private set; }
		public IAssemblyResolver Resolver { get; private set; }
		public AssemblyLoader() {
			// Subscribed before any other handler, so the dictionary is updated before outside
			// LoadAssemblies listeners run.
			LoadAssemblies += AssemblyLoader_LoadAssemblies;
			Resolver = new CustomAssemblyResolver(this);
			Resolver.RequestRemoveFromScope += Resolver_RequestRemoveFromScope;
			Resolver.CantResolve += Resolver_CantResolve;
			Provider = CreateDefaultStreamProvider();
			Provider.StreamAvailable += Provider_StreamAvailable;
		}

		void Resolver_CantResolve(CantResolveEventArgs ea) {
			RaiseResolveCandidates(ea);
		}

		protected virtual IAssemblyStreamProvider CreateDefaultStreamProvider() {
			return new FileOpenAssemblyStreamProvider();
		}

		public bool UseMemoryStreams {
			get { return Resolver.UseMemoryStreams; }
			set { Resolver.UseMemoryStreams = value; }
		}
		public bool FilterOutExportedMetadataReferences { get; set; }
		/// <summary>
		/// Cast throws InvalidCastException when enumerated if any loaded item does not implement
		/// ITreeListRow.
		/// </summary>
		public IEnumerable<Wpf.TreeView.DataModel.ITreeListRow> Scope {
			get { return LoadedAssemblies.Cast<Wpf.TreeView.DataModel.ITreeListRow>(); }
		}

		public event LoadAssembliesEventHandler LoadAssemblies;
		public event UnloadAssembliesEventHandler UnloadingAssemblies;
		public event UnloadAssembliesEventHandler AfterUnloadAssemblies;
		public event ResolveCandidatesEventHandler ResolveCandidates;
		/// <summary>
		/// All three Raise helpers skip empty batches, so listeners never get an empty list.
		/// </summary>
		void RaiseLoadAssemblies(IEnumerable<IAssemblyItem> list) {
			LoadAssembliesEventHandler handler = LoadAssemblies;
			if (handler != null) {
				if (list.Any())
					handler(list);
			}
		}
		protected void RaiseResolveCandidates(CantResolveEventArgs ea) {
			ResolveCandidatesEventHandler handler = ResolveCandidates;
			if (handler != null) {
				handler(ea);
			}
		}
		void RaiseUnloadingAssemblies(IEnumerable<IAssemblyItem> list) {
			UnloadAssembliesEventHandler handler = UnloadingAssemblies;
			if (handler != null) {
				if (list.Any())
					handler(list);
			}
		}
		void RaiseAfterUnloadAssemblies(IEnumerable<IAssemblyItem> list) {
			UnloadAssembliesEventHandler handler = AfterUnloadAssemblies;
			if (handler != null) {
				if (list.Any())
					handler(list);
			}
		}
		/// <summary>
		/// Shared callback for Resolved and AddedToScope. It drops items already loaded and, while
		/// a project reference is loading with filtering on, items holding only exported
		/// definitions; anything else is reported as a one-item batch.
		/// </summary>
		void Resolver_Resolved(IAssemblyItem item) {
			if (loadedAssemblies.ContainsKey(item.FilePath)) {
				return;
			}
			if (this.loadingProjectRef && FilterOutExportedMetadataReferences && item.HasOnlyExportedDefinitions()) {
				return;
			}
			RaiseLoadAssemblies(new List<IAssemblyItem>() { item });
		}

		/// <summary>
		/// Returns a copy, so callers can enumerate it while assemblies are being loaded or
		/// unloaded.
		/// </summary>
		public IEnumerable<IAssemblyItem> LoadedAssemblies { get { return new List<IAssemblyItem>(loadedAssemblies.Values); } }
		object syncObj = new object();
		Dictionary<string, IAssemblyItem> loadedAssemblies = new Dictionary<string, IAssemblyItem>();
		public void Dispose() {
		}
		public void Load() {
			lock (syncObj)
				Provider.Execute();
		}
		/// <summary>
		/// Linear scan that compares identities with Like; the first match in dictionary order is
		/// returned, and null means nothing matches.
		/// </summary>
		IAssemblyItem FindLoadedAssembly(string assemblyFullName) {
			IAssemblyInfo info = Resolver.CreateAssemblyInfo(assemblyFullName);
			foreach (var item in loadedAssemblies) {
				if (Resolver.CreateAssemblyInfo(item.Value).Like(info))
					return item.Value;
			}
			return null;
		}
		public void Load(string initialDirectory, IAssemblyInfo info, bool resolveCandidates = true) {
			lock (syncObj) {
				try {
					Resolver.Resolved += Resolver_Resolved;
					// A null result becomes an error item for the folder and identity, so a failed
					// reference is still listed.
					if (Resolver.Resolve(new AssemblyResolvingArgs(initialDirectory, info) { AllowCandidatesResolving = resolveCandidates }) == null) {
						AssemblyLoadingErrorItem errorItem = new AssemblyLoadingErrorItem(initialDirectory, info);
						RaiseLoadAssemblies(errorItem.Enumerate<IAssemblyItem>());
					}
				}
				catch (UnresolvedAssemblyException ex) {
					// The error item uses the first folder the resolver tried; if there is none,
					// the failure is not reported.
					string initialFolder = ex.Args.InitialFolders.FirstOrDefault();
					if (string.IsNullOrEmpty(initialFolder))
						return;
					AssemblyLoadingErrorItem errorItem = new AssemblyLoadingErrorItem(initialFolder, ex.Args.Info);
					RaiseLoadAssemblies(errorItem.Enumerate<IAssemblyItem>());
				}
				finally {
					Resolver.Resolved -= Resolver_Resolved;
				}
			}
		}
		public void Load(string initialDir, MetadataReference reference) {
			lock (syncObj) {
				try {
					this.loadingProjectRef = true;
					Load(initialDir, reference.Display);
				}
				finally {
					this.loadingProjectRef = false;
				}
			}
		}
		public void Load(string path) {
			lock (syncObj) {
				if (!File.Exists(path)) {
					AssemblyLoadingErrorItem errorItem = new AssemblyLoadingErrorItem(Path.GetDirectoryName(path), Resolver.CreateAssemblyInfo(Path.GetFileNameWithoutExtension(path)));
					RaiseLoadAssemblies(errorItem.Enumerate<IAssemblyItem>());
					return;
				}
				// The existence check comes first, so a missing file is reported even if that path
				// was loaded earlier.
				if (loadedAssemblies.ContainsKey(path))
					return;
				var assembly = AssemblyItem.FromStream(Resolver, path);
				Resolver.AddToScope(assembly);
				RaiseLoadAssemblies(assembly.Enumerate<IAssemblyItem>());
			}
		}
		public void Load(IEnumerable<string> paths) {
			lock (syncObj) {
				foreach (string path in paths)
					Load(path);
			}
		}
		public void Load(string initialDir, string nameOrPath) {
			lock (syncObj) {
				try {
					Resolver.AddedToScope += Resolver_Resolved;
					Resolver.Resolved += Resolver_Resolved;
					// An existing file is read for its identity. A referenced assembly goes
					// through resolution with an empty directory, and anything else is put
					// straight into scope, which raises AddedToScope and reports it.
					if (File.Exists(nameOrPath)) {
						IAssemblyInfo info = Resolver.CreateAssemblyInfo(new PEStream(nameOrPath, ResolvedAssemblyStreamProvider.OpenFile, this, 1000));
						info.UpdateFromAssemblyItem();
						if (info.IsReferencedAssembly())
							Resolver.Resolve(string.Empty, info);
						else
							Resolver.AddToScope(info);
					}
					else
						Resolver.Resolve(initialDir, nameOrPath);
				}
				catch {
				}
				finally {
					Resolver.AddedToScope -= Resolver_Resolved;
					Resolver.Resolved -= Resolver_Resolved;
				}
			}
		}
		public void Load(IAssemblyItem assembly) {
			lock (syncObj)
				Resolver_Resolved(assembly);
		}
		/// <summary>
		/// Records each item's path, folder and identity before UnloadAll drops them. Each one then
		/// reloads from its path if the file still exists; otherwise it is resolved by identity in
		/// its old folder with candidate resolving off, so no prompt is raised.
		/// </summary>
		public void ReloadAll() {
			lock (syncObj) {
				List<Tuple<string, string, IAssemblyInfo>> infos = new List<Tuple<string, string, IAssemblyInfo>>();
				foreach (var item in LoadedAssemblies) {
					var info = Resolver.CreateAssemblyInfo(item.Name, item.Version?.ToString(), item.Culture, item.PublicKeyOrToken?.AsString());
					string directory = item.GetDirectory();
					infos.Add(new Tuple<string, string, IAssemblyInfo>(item.FilePath, directory, info));
				}
				UnloadAll();
				foreach (var item in infos) {
					if (File.Exists(item.Item1))
						Load(item.Item1);
					else
						Load(item.Item2, item.Item3, false);
				}
			}
		}
		public void UnloadAll() {
			lock (syncObj) {
				// The snapshot lets both unload events get the same list after the dictionary has
				// been replaced.
				var all = loadedAssemblies.Values.ToList();
				try {
					RaiseUnloadingAssemblies(all);
					loadedAssemblies = new Dictionary<string, IAssemblyItem>();
					Resolver.ClearScope();
				}
				finally {
					// Raised in finally, so AfterUnloadAssemblies fires even when an
					// UnloadingAssemblies handler throws, though the dictionary and scope are then
					// left as they were.
					RaiseAfterUnloadAssemblies(all);
				}
			}
		}
		public void Unload(IAssemblyItem assembly) {
			lock (syncObj) {
				List<IAssemblyItem> lst = new List<IAssemblyItem>() { assembly };
				try {
					// Listeners are told before removal, so they can still read the item while it
					// is in LoadedAssemblies.
					RaiseUnloadingAssemblies(lst);
					loadedAssemblies.Remove(assembly.FilePath);
					Resolver.RemoveFromScope(assembly);
				}
				finally {

					RaiseAfterUnloadAssemblies(lst);
				}
			}
		}
		public void Unload(IEnumerable<IAssemblyItem> assemblies) {
			lock (syncObj) {
				var lst = assemblies.ToList();
				try {
					RaiseUnloadingAssemblies(lst);
					foreach (IAssemblyItem item in lst) {
						loadedAssemblies.Remove(item.FilePath);
						Resolver.RemoveFromScope(item);
					}
				}
				finally {
					RaiseAfterUnloadAssemblies(lst);
				}
			}
		}

		public IAssemblyItem Resolve(IAssemblyItem initialAssembly, AssemblyReferenceHandle handle) {
			AssemblyReference reference = initialAssembly.Reader.GetAssemblyReference(handle);
			return Resolve(initialAssembly, reference.GetDisplayName(initialAssembly));
		}
		public IAssemblyItem Resolve(IAssemblyItem initialAssembly, string assemblyFullName) {
			return Resolve(initialAssembly.GetDirectory(), assemblyFullName);
		}
		/// <summary>
		/// An already loaded match is returned without asking the resolver, so the same assembly is
		/// not loaded twice.
		/// </summary>
		public IAssemblyItem Resolve(string initialDirectory, string assemblyFullName) {
			lock (syncObj) {
				IAssemblyItem loaded = FindLoadedAssembly(assemblyFullName);
				if (loaded != null)
					return loaded;
				try {
					Resolver.Resolved += Resolver_Resolved;
					return Resolver.Resolve(initialDirectory, assemblyFullName);
				}
				finally {
					Resolver.Resolved -= Resolver_Resolved;
				}
			}
		}


		IAssemblyItem ResolveTargetAssemblyForExportedType(IAssemblyItem initialAssembly, string typeFullName) {
			lock (syncObj) {
				try {
					Resolver.Resolved += Resolver_Resolved;
					IAssemblyItem result;
					Resolver.Resolve(initialAssembly, typeFullName, out result);

					return result;
				}
				finally {
					Resolver.Resolved -= Resolver_Resolved;
				}
			}
		}
		/// <summary>
		/// Finds the assembly that really defines an exported type or namespace. A name equal to
		/// the assembly's full name maps to that assembly. A leading assembly name plus one
		/// separator character is stripped; for a 10-character assembly name the type part starts
		/// at index 11. Then the type is resolved. On FindTypeException it retries with just the
		/// type-name part; on a second failure it looks up exported namespaces. An unknown name
		/// falls back to initialAssembly.
		/// </summary>
		public IAssemblyItem ResolveTargetAssemblyForExportedMetadata(IAssemblyItem initialAssembly, string metadataFullName) {
			lock (syncObj) {
				try {
					string assemblyFullName = initialAssembly.FullName;
					
					if (assemblyFullName == metadataFullName) {
						return initialAssembly;
					}
					// Reassigned here, so the catch blocks work on the stripped name when the type
					// lookup throws.
					metadataFullName = metadataFullName.StartsWithAssemblyFullName(initialAssembly, out assemblyFullName)
						? metadataFullName.Substring(assemblyFullName.Length + 1)
						: metadataFullName;
					return ResolveTargetAssemblyForExportedType(initialAssembly, metadataFullName);
				}
				catch (FindTypeException) {
					try {
						return ResolveTargetAssemblyForExportedType(initialAssembly, metadataFullName.ExtractTypeNamePart());
					}
					catch (FindTypeException) {
						IEnumerable<AssemblyReferenceHandle> exportedNamespaceItem;
						if (!initialAssembly.ExportedNamespaces().TryGetValue(metadataFullName, out exportedNamespaceItem) || exportedNamespaceItem == null) {
							return initialAssembly;
						}
						return Resolve(initialAssembly, exportedNamespaceItem.First());
					}
				}
			}
		}
		/// <summary>
		/// Lazy iterator that yields the paths not yet loaded; a null sequence yields nothing.
		/// </summary>
		public IEnumerable<string> FilterNotLoaded(IEnumerable<string> paths) {
			if (paths != null) {
				foreach (var item in paths) {
					if (!loadedAssemblies.ContainsKey(item))
						yield return item;
				}
			}
		}
	}

	class CustomAssemblyResolver : AssemblyResolver, IMetadataScopeProvider {
		public CustomAssemblyResolver(AssemblyLoader loader) {
			Loader = loader;
			Options = new AnalyzeOptions() { BaseAndDerivedTypesOnly = true };

		}
		public AssemblyLoader Loader { get; private set; }
		public AnalyzeOptions Options { get; private set; }
		/// <summary>
		/// Only loaded items with metadata are offered as scope, so placeholders and error items
		/// are never searched.
		/// </summary>
		public IEnumerable<IAssemblyItem> Scope {
			get {
				foreach (var item in Loader.LoadedAssemblies) {
					if (item.HasMetadata)
						yield return item;
				}
			}
		}

		/// <summary>
		/// Each overload below but the last attaches this resolver to the identity it builds.
		/// </summary>
		public override IAssemblyInfo CreateAssemblyInfo(IAssemblyItem assembly) {
			return new CustomAssemblyInfo(assembly) { Resolver = this };
		}
		public override IAssemblyInfo CreateAssemblyInfo(AssemblyReference reference, MetadataReader reader) {
			return new CustomAssemblyInfo(reference, reader) { Resolver = this };
		}
		public override IAssemblyInfo CreateAssemblyInfo(PEStream stream) {
			return new CustomAssemblyInfo(stream) { Resolver = this };
		}
		public override IAssemblyInfo CreateAssemblyInfo(PEStream stream, IAssemblyInfo info) {
			return new CustomAssemblyInfo(stream, info) { Resolver = this };
		}
		public override IAssemblyInfo CreateAssemblyInfo(string assembly, string version, string culture, string publicKeyToken) {
			return new CustomAssemblyInfo(assembly, version, culture, publicKeyToken);
		}
	}
}
