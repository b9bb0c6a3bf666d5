/*
 * Loads the type model of one referenced assembly, preferring a binary cache and falling back to
 * the assembly's metadata. Load clears the model and tries LoadFromCache, which accepts a cache
 * only while its stored file info still matches the assembly file. Otherwise it opens a metadata
 * scope, copies friend assemblies and XAML namespace data, loads root elements, records the file's
 * size and write time and saves the assembly. Either way it then builds the root element hash and
 * marks the model loaded. Invalidate queues the model when the file has changed, and Read and
 * Write move the whole model to and from a given cache file.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using System.Xml.XPath;
using System.IO;

using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
	public class MetaDataAssemblyModel : AssemblyModelBase {
		bool _IsLoaded;
		/// <summary>
		/// Path, size and last write time of the assembly file, used to decide whether cached data
		/// is stale.
		/// </summary>
		AssemblyReferenceInfo _Info;
		string[] _FriendAssemblyNames;

		/// <summary>
		/// Reset to false at the start of each Load and exposed through the IsReleased override.
		/// </summary>
		bool _IsReleased;

		XmlNamespaces _XmlNamespaces;
		XmlPrefixes _XmlPrefixes;

		public MetaDataAssemblyModel(AssemblyReference assembly)
			: base(assembly) {
			_Info = new AssemblyReferenceInfo();
		}
		/// <summary>
		/// An empty path makes the loaders, the cache path and the change check give up.
		/// </summary>
		string GetAssemblyPath() {
			return AssemblyReferenceManager.Instance.GetAssemblyPath(this.Assembly);
		}
		/// <summary>
		/// Returns null on an empty path or on any exception, which is logged; callers treat a null
		/// scope as a failed load.
		/// </summary>
		IMetaDataScope OpenMetaDataScope(ScopeOptions options) {
			try {
				string assemblyFileName = GetAssemblyPath();
				if(string.IsNullOrEmpty(assemblyFileName))
					return null;
				return ScopeManager.FromFile(assemblyFileName, options);
			} catch(Exception e) {
				Log.SendException(e);
			}
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		IMetaDataScope OpenMetaDataScopeFromBytes(byte[] bytes, ScopeOptions options) {
			try {
				return ScopeManager.FromBytes(bytes, options, null, false);
			} catch(Exception e) {
				Log.SendException(e);
			}
			return null;
		}
		void ReadRootElements(LiteDataReader reader) {
			int count = reader.ReadInt32();
			for(int i = 0; i < count; i++) {
				IElement element = LiteMetaDataElement.Read(reader);
				if(element != null)
					RootElements.Add(element);
			}
		}
		/// <summary>
		/// Accepts the cache only if CanLoadFromCache finds stored info for an unchanged assembly
		/// file. It then replaces the root elements when the cache supplies some and registers them
		/// with AddElementsToNodes. Any exception is logged and reported as false, so Load falls
		/// back to metadata.
		/// </summary>
		bool LoadFromCache() {
			SolutionElement mySolution = this.Solution as SolutionElement;
			if(mySolution == null)
				return false;
			string assemblyFileName = GetAssemblyPath();
			if(String.IsNullOrEmpty(assemblyFileName))
				return false;
			string cacheFileName = mySolution.GetAssemblyCachePath(assemblyFileName);
			try {
				BinaryReader reader = this.CacheManager.GetReader();
				AssemblyReferenceInfo info;
				if(!CanLoadFromCache(reader, this.CacheManager, assemblyFileName, out info))
					return false;
				_Info = info;
				IElementCollection elements = null;
				this.CacheManager.ReadMetaDataAssemblyContent(reader, out _FriendAssemblyNames, out _XmlNamespaces, out _XmlPrefixes, out elements);
				if(elements != null) {
					RootElements.Clear();
					RootElements.AddRange(elements);
				}
				AddElementsToNodes(RootElements);
				return true;
			} catch(Exception e) {
				Log.SendException(e);
				return false;
			}
		}
		bool LoadFromMetaData() {
			ScopeOptions options = ScopeOptions.Full;
			return LoadFromMetaDataBase(options);
		}
		void TryAddWindowsRTXamlNamespaces() {
			string[] winmdNameSpaces = new string[] { // hard-coded for performance
				"Windows.UI", 
				"Windows.UI.ApplicationSettings", 
				"Windows.UI.Core", 
				"Windows.UI.Input", 
				"Windows.UI.Notifications", 
				"Windows.UI.Popups", 
				"Windows.UI.StartScreen", 
				"Windows.UI.Text", 
				"Windows.UI.ViewManagement", 
				"Windows.UI.WebUI", 
				"Windows.UI.Xaml", 
				"Windows.UI.Xaml.Automation", 
				"Windows.UI.Xaml.Automation.Peers", 
				"Windows.UI.Xaml.Automation.Provider", 
				"Windows.UI.Xaml.Automation.Text", 
				"Windows.UI.Xaml.Controls", 
				"Windows.UI.Xaml.Controls.Primitives", 
				"Windows.UI.Xaml.Data", 
				"Windows.UI.Xaml.Documents", 
				"Windows.UI.Xaml.Hosting", 
				"Windows.UI.Xaml.Input", 
				"Windows.UI.Xaml.Interop", 
				"Windows.UI.Xaml.Markup", 
				"Windows.UI.Xaml.Media", 
				"Windows.UI.Xaml.Media.Animation", 
				"Windows.UI.Xaml.Media.Imaging", 
				"Windows.UI.Xaml.Media.Media3D", 
				"Windows.UI.Xaml.Navigation", 
				"Windows.UI.Xaml.Printing", 
				"Windows.UI.Xaml.Resources", 
				"Windows.UI.Xaml.Shapes",
			};
			TryAddWinMDXamlNamespaces("Windows.winmd", "http://schemas.microsoft.com/winfx/2006/xaml/presentation", winmdNameSpaces);
		}
		void TryAddUniversalWindowsRTXamlNamespaces() {
			string[] winmdNameSpaces = new string[] { // hard-coded for performance
				"Windows.UI", 
				"Windows.UI.ApplicationSettings", 
				"Windows.UI.Core", 
				"Windows.UI.Input", 
				"Windows.UI.Notifications", 
				"Windows.UI.Popups", 
				"Windows.UI.StartScreen", 
				"Windows.UI.Text", 
				"Windows.UI.ViewManagement", 
				"Windows.UI.WebUI", 
				"Windows.UI.Xaml", 
				"Windows.UI.Xaml.Automation", 
				"Windows.UI.Xaml.Automation.Peers", 
				"Windows.UI.Xaml.Automation.Provider", 
				"Windows.UI.Xaml.Automation.Text", 
				"Windows.UI.Xaml.Controls", 
				"Windows.UI.Xaml.Controls.Primitives", 
				"Windows.UI.Xaml.Data", 
				"Windows.UI.Xaml.Documents", 
				"Windows.UI.Xaml.Hosting", 
				"Windows.UI.Xaml.Input", 
				"Windows.UI.Xaml.Interop", 
				"Windows.UI.Xaml.Markup", 
				"Windows.UI.Xaml.Media", 
				"Windows.UI.Xaml.Media.Animation", 
				"Windows.UI.Xaml.Media.Imaging", 
				"Windows.UI.Xaml.Media.Media3D", 
				"Windows.UI.Xaml.Navigation", 
				"Windows.UI.Xaml.Printing", 
				"Windows.UI.Xaml.Resources", 
				"Windows.UI.Xaml.Shapes",
			};
			TryAddWinMDXamlNamespaces("Windows.Foundation.UniversalApiContract.winmd", "http://schemas.microsoft.com/winfx/2006/xaml/presentation", winmdNameSpaces);
		}
		/// <summary>
		/// Maps each listed CLR namespace, with this assembly's name, to the given XAML namespace,
		/// but only when the assembly file name equals assemblyWinMDName. The two callers pass
		/// different file names, so at most one of them adds entries for a given assembly. Creates
		/// the namespace set if the scope supplied none; errors are logged and ignored.
		/// </summary>
		void TryAddWinMDXamlNamespaces(string assemblyWinMDName, string xamlNamespace, string[] winmdNamespaces) {
			try {
				string assemblyFilePath = GetAssemblyPath();
				if(String.IsNullOrEmpty(assemblyFilePath))
					return;
				string fileName = Path.GetFileName(assemblyFilePath);
				// The file name is compared ignoring case.
				if(!String.Equals(fileName, assemblyWinMDName, StringComparison.OrdinalIgnoreCase))
					return;
				if(this._XmlNamespaces == null)
					this._XmlNamespaces = new XmlNamespaces();
				foreach(string winmdNamespace in winmdNamespaces) {
					NamespaceInfo xamlNamespaceInfo = new NamespaceInfo(winmdNamespace, this.Assembly.Name);
					this._XmlNamespaces.Add(xamlNamespace, xamlNamespaceInfo);
				}
			} catch(Exception e) {
				Log.SendException(e);
			}
		}
		/// <summary>
		/// Fills the model from an already opened scope; returns false for a null scope or for a
		/// failure while loading, which is logged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool LoadFromMetaDataBaseWithoutOpen(IMetaDataScope scope, ScopeOptions options) {
			if(scope == null)
				return false;
			try {
				_FriendAssemblyNames = scope.FriendAssemblyNames;
				_XmlNamespaces = scope.XmlNamespaces;
				_XmlPrefixes = scope.XmlPrefixes;
				// Runs after _XmlNamespaces is taken from the scope, so the WinMD mappings are
				// added to the scope's set instead of being replaced by it.
				TryAddWindowsRTXamlNamespaces();
				TryAddUniversalWindowsRTXamlNamespaces();
				MetaDataAssemblyContext loader = new MetaDataAssemblyContext(scope);
				// Invalid types are loaded only when both AllExtensionMethods and
				// UseDefaultDocCommentLoader are set.
				loader.LoadInvalidTypes = (options & (ScopeOptions.AllExtensionMethods | ScopeOptions.UseDefaultDocCommentLoader)) == (ScopeOptions.AllExtensionMethods | ScopeOptions.UseDefaultDocCommentLoader);
				loader.Load(RootElements);
				AddElementsToNodes(RootElements);
			}
			catch(Exception e) {
				Log.SendException(e);
				return false;
			}
			finally {
				// The scope is closed whether loading succeeded or threw.
				scope.Close(true);
			}
			return true;
		}
		public bool LoadFromMetaDataBase(ScopeOptions options) {
			IMetaDataScope scope = OpenMetaDataScope(options);
			return LoadFromMetaDataBaseWithoutOpen(scope, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool LoadFromMetaDataBase(byte[] bytes, ScopeOptions options) {
			IMetaDataScope scope = OpenMetaDataScopeFromBytes(bytes, options);
			return LoadFromMetaDataBaseWithoutOpen(scope, options);
		}
		/// <summary>
		/// Without a resolvable path the assembly counts as unchanged.
		/// </summary>
		bool AssemblyWasChanged() {
			string assemblyFileName = GetAssemblyPath();
			if(String.IsNullOrEmpty(assemblyFileName))
				return false;
			return _Info.WasChanged(assemblyFileName);
		}
		/// <summary>
		/// Replaces _Info with the file's current path, size and last write time; if reading them
		/// throws, it stores an empty path, size -1 and DateTime.MinValue instead.
		/// </summary>
		void StoreAssemblyInfo() {
			string assemblyFileName = GetAssemblyPath();
			if(String.IsNullOrEmpty(assemblyFileName))
				return;
			_Info = new AssemblyReferenceInfo();
			FileInfo fi = new FileInfo(assemblyFileName);
			try {
				_Info.Path = assemblyFileName;
				_Info.LastFileSize = fi.Length;
				_Info.LastWriteTime = fi.LastWriteTime;
			} catch { // FileInof can be invalid
				_Info.Path = string.Empty;
				_Info.LastFileSize = -1;
				_Info.LastWriteTime = DateTime.MinValue;
			}
		}
		/// <summary>
		/// Info counts as not stored while its Path is null; StoreAssemblyInfo, once past its path
		/// check, always sets Path, to an empty string on failure.
		/// </summary>
		bool IsInfoNotStored() {
			return _Info.Path == null;
		}
		/// <summary>
		/// Reads the stored info from the cache reader; the cache is usable only when that info
		/// exists and reports the file unchanged. Null arguments or any read error give false.
		/// </summary>
		bool CanLoadFromCache(BinaryReader reader, MetaDataCacheManager manager, string assemblyPath, out AssemblyReferenceInfo info) {
			info = null;
			if(reader == null || manager == null)
				return false;
			try {
				info = manager.ReadInfo(reader);
				if(info == null)
					return false;
				return !info.WasChanged(assemblyPath);
			} catch { return false; }
		}
		internal void WriteMembers(ICachedMemberType type, LiteMemberElementCollection membersList) {
			if(CacheManager == null)
				return;
			CacheManager.WriteMembers(type, membersList);
		}
		/// <summary>
		/// This model never builds elements on demand: completion always succeeds and no new
		/// element is created, so all elements come from the cache or the metadata load.
		/// </summary>
		protected override bool CompleteElement(IElement element, string fullName) {
			return true;
		}
		protected override IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive) {
			return null;
		}
		/// <summary>
		/// Empty when the solution is not a SolutionElement or the assembly path is unknown.
		/// </summary>
		protected override string GetCachePath() {
			SolutionElement mySolution = this.Solution as SolutionElement;
			if(mySolution == null)
				return string.Empty;
			string assemblyFileName = GetAssemblyPath();
			if(String.IsNullOrEmpty(assemblyFileName))
				return string.Empty;
			return mySolution.GetAssemblyCachePath(assemblyFileName);
		}
		protected override bool IsLoaded { get { return _IsLoaded; } set { _IsLoaded = value; } }
		protected internal override bool IsReleased {
			get { return _IsReleased; }
			set { _IsReleased = value; }
		}
		/// <summary>
		/// IsLoaded is checked inside the lock so concurrent callers load once; Load takes the same
		/// lock again, which the monitor allows on the same thread.
		/// </summary>
		public override void LoadIfNeeded() {
			lock(this) {
				if(this.IsLoaded)
					return;
				Load();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void LoadIfNeeded(ScopeOptions options) {
			LoadIfNeeded(null, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadIfNeeded(byte[] bytes, ScopeOptions options) {
			lock(this) {
				if(this.IsLoaded)
					return;
				Load(bytes, options);
			}
		}
		/// <summary>
		/// File info is stored and the assembly saved only when the cache missed and metadata
		/// loading succeeded. Even when both sources fail, the model ends marked loaded.
		/// </summary>
		public override void Load() {
			lock(this) {
				_IsReleased = false;
				Clear();
				bool isLoaded = LoadFromCache();
				if(!isLoaded && LoadFromMetaData()) {
					StoreAssemblyInfo();
					SolutionElement solution = Solution as SolutionElement;
					AssemblyReferenceManager.Instance.SaveAssembly(solution, Assembly);
				}
				BuildRootElementsHash();
				this.IsLoaded = true;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Load(ScopeOptions options) {
			Load(null, options);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadWithoutOpen(IMetaDataScope scope, ScopeOptions options) {
			if(scope == null)
				return;
			LoadFromMetaDataBaseWithoutOpen(scope, options);
			BuildRootElementsHash();
			this.IsLoaded = true;
		}
		/// <summary>
		/// With bytes, metadata comes from that buffer instead of the assembly file, but the
		/// file-based cache is still tried first and file info is still read from the file on disk.
		/// </summary>
		public void Load(byte[] bytes, ScopeOptions options) {
			lock(this) {
				_IsReleased = false;
				Clear();
				bool isLoaded = LoadFromCache();
				if(!isLoaded && (bytes == null ? LoadFromMetaDataBase(options) : LoadFromMetaDataBase(bytes, options))) {
					StoreAssemblyInfo();
					SolutionElement mySolution = this.Solution as SolutionElement;
					AssemblyReferenceManager.Instance.SaveAssembly(mySolution, Assembly);
				}
				BuildRootElementsHash();
				this.IsLoaded = true;
			}
		}
		/// <summary>
		/// Always records an access; only when _Info reports the assembly file changed does it
		/// clear IsLoaded and queue this model on ParseWorkerThread.
		/// </summary>
		public override void Invalidate() {
			UpdateAccessInfo(DateTime.UtcNow.Ticks);
			bool wasChanged = AssemblyWasChanged();
			if(!wasChanged)
				return;
			lock(this) {
				IsLoaded = false;
				ParseWorkerThread.Instance.AddReference(this);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseCache() {
			CacheManager.Close();
		}
		/// <summary>
		/// Points the cache manager at the given file and reads info, friend names, XAML data and
		/// elements from it; root elements are replaced only when some were read, and any exception
		/// is swallowed.
		/// </summary>
		public void Read(string file) {
			lock(this) {
				try {
					IElementCollection elements = null;
					CacheManager.UpdateStoragePath(file);
					CacheManager.ReadMetaDataAssembly(out _Info, out _FriendAssemblyNames, out _XmlNamespaces, out _XmlPrefixes, out elements);
					if(elements != null) {
						RootElements.Clear();
						RootElements.AddRange(elements);
					}
				} catch {
					return;
				}
			}
		}
		/// <summary>
		/// Captures file info first if none is stored yet, so the written cache carries the info
		/// CanLoadFromCache checks; exceptions are swallowed.
		/// </summary>
		public void Write(string file) {
			lock(this) {
				try {
					if(IsInfoNotStored())
						StoreAssemblyInfo();
					CacheManager.UpdateStoragePath(file);
					CacheManager.WriteMetaDataAssembly(_Info, _FriendAssemblyNames, _XmlNamespaces, _XmlPrefixes, RootElements);
				} catch {
					return;
				}
			}
		}
		/// <summary>
		/// The parent of the assembly reference when that parent is a SolutionElement, otherwise
		/// null.
		/// </summary>
		public override ISolutionElement Solution {
			get {
				AssemblyReference reference = Assembly;
				if(reference != null)
					return reference.Parent as SolutionElement;
				return null;
			}
		}
		/// <summary>
		/// These getters record the access time before returning the values taken at load.
		/// </summary>
		public override string[] FriendAssemblyNames {
			get {
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return _FriendAssemblyNames;
			}
		}
		public override XmlNamespaces XmlNamespaces {
			get {
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return _XmlNamespaces;
			}
		}
		public override XmlPrefixes XmlPrefixes {
			get {
				UpdateAccessInfo(DateTime.UtcNow.Ticks);
				return _XmlPrefixes;
			}
		}
	}
}
