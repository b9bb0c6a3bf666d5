/*
 * Caches duplicate-code analysis data per source file in two tiers: a lock-guarded dictionary in
 * memory and a cache file system on disk. Both tiers are keyed by the name GetCacheFileName
 * derives from the file's path. UpdateCache reuses a disk entry when its stored file and settings
 * signatures still match. Otherwise it builds fresh data inside a builder operation, writes it to
 * disk when the file has no unsaved edits, and raises CacheItemUpdated. GetInfo reads memory first
 * and falls back to loading from disk, which also fills memory. Access times drive
 * ReleaseUnusedData, and Close shuts the file system and nulls both tiers.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
	public class ProjectDuplicateCodeDataCache
	{
		/// <summary>
		/// Supplies the disk tier at construction and the current signature of a source file, which
		/// is written with disk entries and compared against them.
		/// </summary>
		private IDuplicateCodeCacheFileService _FileService;
		/// <summary>
		/// Disk tier; it becomes null after Close, which the disk checks test for.
		/// </summary>
		private CacheFileSystem _CacheFileSystem;
		/// <summary>
		/// Memory tier keyed by GetCacheFileName(file name), the same key the disk entry uses; the
		/// dictionary itself is the lock object for access to it.
		/// </summary>
		private Dictionary<string, FileDuplicateCodeCache> _InMemoryData;
		/// <summary>
		/// Sixty seconds is the idle age past which ReleaseUnusedData() frees an entry's blocks;
		/// that overload passes the same value as a literal.
		/// </summary>
		private const double DefaultTimeFrameSec = 60d;
		/// <summary>
		/// Raised after built data for a file has been stored, carrying that file's entry; loading
		/// an entry from disk does not raise it.
		/// </summary>
		public event EventHandler<FileCacheUpdatedEventArgs> CacheItemUpdated;
		public ProjectDuplicateCodeDataCache(IDuplicateCodeCacheFileService fileService) : this(fileService, string.Empty)
		{
		}
		public ProjectDuplicateCodeDataCache(IDuplicateCodeCacheFileService fileService, string baseStoragePath)
		{
			this._FileService = fileService;
			this._CacheFileSystem = fileService.CreateCacheFileSystem(baseStoragePath);
			this._InMemoryData = new Dictionary<string, FileDuplicateCodeCache>();
		}
		/// <summary>
		/// The SourceFile overloads derive the key from file.Name and treat a null file as absent;
		/// the string overloads take an already derived key.
		/// </summary>
		private bool CheckDataExistsOnDisk(SourceFile file)
		{
			if (file == null)
			{
				return false;
			}
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(file.Name);
			return this.CheckDataExistsOnDisk(cacheFileName);
		}
		private bool CheckDataExistsOnDisk(string key)
		{
			return this._CacheFileSystem != null && this._CacheFileSystem.FileExists(key);
		}
		private bool CheckDataExistsInMemory(SourceFile file)
		{
			if (file == null)
			{
				return false;
			}
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(file.Name);
			return this.CheckDataExistsInMemory(cacheFileName);
		}
		private bool CheckDataExistsInMemory(string key)
		{
			if (this._InMemoryData == null)
			{
				return false;
			}
			bool result;
			lock (this._InMemoryData)
			{
				result = this._InMemoryData.ContainsKey(key);
			}
			return result;
		}
		/// <summary>
		/// A hit refreshes the entry's access time, so ReleaseUnusedData treats it as recently
		/// used.
		/// </summary>
		private FileDuplicateCodeCache GetDataFromMemory(SourceFile file)
		{
			if (file == null)
			{
				return null;
			}
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(file.Name);
			lock (this._InMemoryData)
			{
				FileDuplicateCodeCache fileDuplicateCodeCache;
				if (this._InMemoryData.TryGetValue(cacheFileName, out fileDuplicateCodeCache))
				{
					fileDuplicateCodeCache.UpdateAccessTime();
					return fileDuplicateCodeCache;
				}
			}
			return null;
		}
		/// <summary>
		/// Replaces any entry under the same key, adopts the new one by setting its Parent, and
		/// stamps its access time so a newly stored entry is not released at once.
		/// </summary>
		private void PutDataInMemoryCache(string key, FileDuplicateCodeCache data)
		{
			if (key == null || data == null || this._InMemoryData == null)
			{
				return;
			}
			lock (this._InMemoryData)
			{
				this._InMemoryData[key] = data;
				data.Parent = this;
				data.UpdateAccessTime();
			}
		}
		private void RemoveDataFromMemoryCache(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return;
			}
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(fileNode.Name);
			this.RemoveDataFromMemoryCache(cacheFileName);
		}
		/// <summary>
		/// Clears Parent and File before dropping the entry, so the removed entry keeps no link
		/// back to this cache or its source file.
		/// </summary>
		private void RemoveDataFromMemoryCache(string key)
		{
			if (this._InMemoryData == null)
			{
				return;
			}
			lock (this._InMemoryData)
			{
				FileDuplicateCodeCache fileDuplicateCodeCache;
				if (!this._InMemoryData.TryGetValue(key, out fileDuplicateCodeCache))
				{
					return;
				}
				fileDuplicateCodeCache.Parent = null;
				fileDuplicateCodeCache.File = null;
				this._InMemoryData.Remove(key);
			}
		}
		private void RemoveDataFromDiskCache(SourceFile fileNode)
		{
			string key = ProjectDuplicateCodeDataCache.GetCacheFileName(fileNode);
			this.RemoveDataFromDiskCache(key);
		}
		private void RemoveDataFromDiskCache(string key)
		{
			if (!this.CheckDataExistsOnDisk(key))
			{
				return;
			}
			this._CacheFileSystem.Remove(key);
		}
		/// <summary>
		/// Moves the entry from the old path's key to the new path's key and sets its FileName to
		/// fileNode.Name; nothing happens without an entry under the old key, and Dictionary.Add
		/// throws if the new key is already taken.
		/// </summary>
		private void RenameDataInMemoryCache(SourceFile fileNode, string oldPath, string newPath)
		{
			if (this._InMemoryData == null)
			{
				return;
			}
			lock (this._InMemoryData)
			{
				string key = ProjectDuplicateCodeDataCache.GetCacheFileName(oldPath);
				FileDuplicateCodeCache fileDuplicateCodeCache;
				if (!this._InMemoryData.TryGetValue(key, out fileDuplicateCodeCache))
				{
					return;
				}
				fileDuplicateCodeCache.FileName = fileNode.Name;
				this._InMemoryData.Remove(key);
				string key2 = ProjectDuplicateCodeDataCache.GetCacheFileName(newPath);
				this._InMemoryData.Add(key2, fileDuplicateCodeCache);
			}
		}
		/// <summary>
		/// Renames the disk entry only when one exists under the old key.
		/// </summary>
		private void RenameDataInDiskCache(string oldPath, string newPath)
		{
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(oldPath);
			string cacheFileName2 = ProjectDuplicateCodeDataCache.GetCacheFileName(newPath);
			if (!this.CheckDataExistsOnDisk(cacheFileName))
			{
				return;
			}
			this._CacheFileSystem.RenameFile(cacheFileName, cacheFileName2);
		}
		/// <summary>
		/// Builds an entry bound to the file's proxy, fills it from the disk tier and stores it in
		/// memory so later lookups hit memory. It returns null without touching disk when
		/// file.Project is not a ProjectElement. No signature comparison happens here; UpdateCache
		/// makes it through CanLoadFromDiskCache first.
		/// </summary>
		private FileDuplicateCodeCache LoadDataFromDisk(SourceFile file)
		{
			if (file == null)
			{
				return null;
			}
			ProjectElement projectElement = file.Project as ProjectElement;
			if (projectElement == null)
			{
				return null;
			}
			FileDuplicateCodeCache fileDuplicateCodeCache = new FileDuplicateCodeCache();
			fileDuplicateCodeCache.File = file.GetSourceFileProxy();
			fileDuplicateCodeCache.FileName = file.Name;
			fileDuplicateCodeCache.ReadFromDisk(this._CacheFileSystem);
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(file.Name);
			this.PutDataInMemoryCache(cacheFileName, fileDuplicateCodeCache);
			return fileDuplicateCodeCache;
		}
		/// <summary>
		/// Decides whether the disk entry still fits the file. The stream must start with a file
		/// signature followed by a settings signature, read in that order.
		/// </summary>
		private bool CanLoadFromDiskCache(SourceFile parsedFile, out BinaryReader reader)
		{
			reader = null;
			try
			{
				if (parsedFile == null || string.IsNullOrEmpty(parsedFile.Name))
				{
					bool result = false;
					return result;
				}
				// A file with unsaved edits differs from what its disk entry describes, so the
				// entry can't be used.
				if (SourceCacheManager.HasChangesInMemory(parsedFile))
				{
					bool result = false;
					return result;
				}
				string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(parsedFile);
				if (string.IsNullOrEmpty(cacheFileName))
				{
					bool result = false;
					return result;
				}
				// Only a non-empty MemoryStream counts as a cached entry; any other stream type
				// yields false.
				MemoryStream memoryStream = this._CacheFileSystem.Read(cacheFileName) as MemoryStream;
				if (memoryStream == null || memoryStream.Length == 0L)
				{
					bool result = false;
					return result;
				}
				reader = new BinaryReader(memoryStream);
				// The stored file signature is compared with the one the file service reports now,
				// then the stored settings signature with one built from the current
				// duplicate-code settings, so a change to either rejects the entry.
				FileSignature signature = this._FileService.GetSignature(parsedFile.Name);
				FileSignature fileSignature = FileSignature.Read(reader);
				if (!signature.Match(fileSignature))
				{
					reader.Close();
					bool result = false;
					return result;
				}
				IDuplicateCodeSettingsProvider settingsProvider = DuplicateCodeEngine.GetSettingsProvider();
				FileDuplicateCodeSettingsSignature fileDuplicateCodeSettingsSignature = FileDuplicateCodeSettingsSignature.CreateFrom(settingsProvider);
				FileDuplicateCodeSettingsSignature fileDuplicateCodeSettingsSignature2 = FileDuplicateCodeSettingsSignature.Read(reader);
				if (!fileDuplicateCodeSettingsSignature.Match(fileDuplicateCodeSettingsSignature2))
				{
					reader.Close();
					bool result = false;
					return result;
				}
			}
			catch (Exception)
			{
				// Any failure while reading or comparing counts as not loadable.
				bool result = false;
				return result;
			}
			// On success the reader stays open, positioned just after both signatures.
			return true;
		}
		/// <summary>
		/// Used when only the yes/no answer is needed; it closes the reader on success.
		/// </summary>
		private bool CanLoadFromDiskCache(SourceFile parsedFile)
		{
			BinaryReader binaryReader = null;
			bool flag = this.CanLoadFromDiskCache(parsedFile, out binaryReader);
			if (flag && binaryReader != null)
			{
				binaryReader.Close();
			}
			return flag;
		}
		/// <summary>
		/// Allows disk writes only for a named file with no unsaved edits, the same conditions the
		/// load check applies.
		/// </summary>
		private bool CanSaveToDiskCache(SourceFile file)
		{
			return file != null && !string.IsNullOrEmpty(file.Name) && !SourceCacheManager.HasChangesInMemory(file);
		}
		/// <summary>
		/// Example: for an edited but unsaved file, CanSaveToDiskCache is false, so the data goes
		/// only to memory. For a saved file, the data is written to disk with current signatures,
		/// and memory is refreshed only if it already holds the key. An entry not already in memory
		/// therefore stays disk-only until GetInfo loads it. CacheItemUpdated fires in both cases.
		/// </summary>
		private void UpdateCache(SourceFile file, FileDuplicateCodeCache data)
		{
			if (file == null || data == null)
			{
				return;
			}
			// The key comes from data.FileName, not from file.Name.
			string fileName = data.FileName;
			string cacheFileName = ProjectDuplicateCodeDataCache.GetCacheFileName(fileName);
			if (this.CanSaveToDiskCache(file))
			{
				FileSignature signature = this._FileService.GetSignature(fileName);
				IDuplicateCodeSettingsProvider settingsProvider = DuplicateCodeEngine.GetSettingsProvider();
				FileDuplicateCodeSettingsSignature settings = FileDuplicateCodeSettingsSignature.CreateFrom(settingsProvider);
				data.WriteToDisk(this._CacheFileSystem, signature, settings);
				if (this.CheckDataExistsInMemory(cacheFileName))
				{
					this.PutDataInMemoryCache(cacheFileName, data);
				}
			}
			else
			{
				this.PutDataInMemoryCache(cacheFileName, data);
			}
			this.OnCacheItemUpdated(data);
		}
		private FileDuplicateCodeCache BuildDuplicateCodeData(DuplicateCodeCacheDataBuilderState state, SourceFile file)
		{
			DuplicateCodeCacheDataBuilder duplicateCodeCacheDataBuilder = new DuplicateCodeCacheDataBuilder();
			return duplicateCodeCacheDataBuilder.BuildData(state, file);
		}
		/// <summary>
		/// Frees the blocks and fingerprint nodes of the listed entries but keeps them in the
		/// dictionary. It takes no lock itself and runs inside ReleaseUnusedData's lock, and it
		/// skips keys that are not present.
		/// </summary>
		private void ReleaseDataFromMemory(IEnumerable<string> keys)
		{
			if (keys == null)
			{
				return;
			}
			foreach (string current in keys)
			{
				FileDuplicateCodeCache fileDuplicateCodeCache;
				if (this._InMemoryData.TryGetValue(current, out fileDuplicateCodeCache))
				{
					fileDuplicateCodeCache.ReleaseBlocksAndFingerPrintNodes();
				}
			}
		}
		protected virtual void OnCacheItemUpdated(FileDuplicateCodeCache item)
		{
			if (this.CacheItemUpdated != null)
			{
				this.CacheItemUpdated(this, new FileCacheUpdatedEventArgs(item));
			}
		}
		internal CacheFileSystem GetCacheFileSystem()
		{
			return this._CacheFileSystem;
		}
		/// <summary>
		/// Deletes the streams of the disk tier; the memory tier is left as is.
		/// </summary>
		internal void RemoveDataFromDiskCache()
		{
			if (this._CacheFileSystem != null)
			{
				this._CacheFileSystem.DeleteStreams();
			}
		}
		/// <summary>
		/// Clears the file from both tiers, memory first.
		/// </summary>
		internal void RemoveDataForFile(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return;
			}
			this.RemoveDataFromMemoryCache(fileNode);
			this.RemoveDataFromDiskCache(fileNode);
		}
		internal void RenameDataForFile(SourceFile fileNode, string oldPath, string newPath)
		{
			this.RenameDataInMemoryCache(fileNode, oldPath, newPath);
			this.RenameDataInDiskCache(oldPath, newPath);
		}
		/// <summary>
		/// Null or empty names map to an empty key; otherwise CacheUtils.GetHashedFileName produces
		/// the key that memory and disk share.
		/// </summary>
		internal static string GetCacheFileName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return string.Empty;
			}
			return CacheUtils.GetHashedFileName(fileName);
		}
		internal static string GetCacheFileName(SourceFile proxy)
		{
			if (proxy == null)
			{
				return string.Empty;
			}
			return ProjectDuplicateCodeDataCache.GetCacheFileName(proxy.Name);
		}
		/// <summary>
		/// The single-file overloads wrap the file in a list and go through the batch paths.
		/// </summary>
		public void UpdateCache(SourceFile file)
		{
			if (file == null)
			{
				return;
			}
			List<SourceFile> list = new List<SourceFile>();
			list.Add(file);
			this.UpdateCache(list);
		}
		public void UpdateCache(DuplicateCodeCacheDataBuilderState state, SourceFile file)
		{
			if (file == null)
			{
				return;
			}
			List<SourceFile> list = new List<SourceFile>();
			list.Add(file);
			this.UpdateCache(state, list);
		}
		/// <summary>
		/// Brackets the batch in a builder operation started with the current settings;
		/// EndCacheUpdateOperation runs in finally, so the operation ends even if building throws.
		/// </summary>
		public void UpdateCache(IEnumerable<SourceFile> files)
		{
			IDuplicateCodeSettingsProvider settingsProvider = DuplicateCodeEngine.GetSettingsProvider();
			DuplicateCodeCacheDataBuilderState state = DuplicateCodeCacheDataBuilder.BeginCacheUpdateOperation(settingsProvider);
			try
			{
				this.UpdateCache(state, files);
			}
			finally
			{
				DuplicateCodeCacheDataBuilder.EndCacheUpdateOperation(state);
			}
		}
		/// <summary>
		/// Callers that pass state own its Begin and End calls. For each file, a matching disk
		/// entry is loaded into memory. Otherwise data is built and stored through the private
		/// UpdateCache, and a null build result is skipped.
		/// </summary>
		public void UpdateCache(DuplicateCodeCacheDataBuilderState state, IEnumerable<SourceFile> files)
		{
			if (files == null)
			{
				return;
			}
			foreach (SourceFile current in files)
			{
				if (this.CanLoadFromDiskCache(current))
				{
					this.LoadDataFromDisk(current);
				}
				else
				{
					FileDuplicateCodeCache fileDuplicateCodeCache = this.BuildDuplicateCodeData(state, current);
					if (fileDuplicateCodeCache != null)
					{
						this.UpdateCache(current, fileDuplicateCodeCache);
					}
				}
			}
		}
		/// <summary>
		/// Memory wins. Otherwise the mere existence of a disk entry decides whether to load it,
		/// without a signature comparison. It returns null when neither tier has the key.
		/// </summary>
		public FileDuplicateCodeCache GetInfo(SourceFile file)
		{
			if (this.CheckDataExistsInMemory(file))
			{
				return this.GetDataFromMemory(file);
			}
			if (!this.CheckDataExistsOnDisk(file))
			{
				return null;
			}
			return this.LoadDataFromDisk(file);
		}
		/// <summary>
		/// True if either tier has an entry under the file's key; it loads nothing.
		/// </summary>
		public bool CheckDataExists(SourceFile file)
		{
			return this.CheckDataExistsInMemory(file) || this.CheckDataExistsOnDisk(file);
		}
		public void ReleaseUnusedData()
		{
			TimeSpan timeframe = TimeSpan.FromSeconds(60d);
			this.ReleaseUnusedData(timeframe);
		}
		/// <summary>
		/// Example: with a 60-second timeframe, an entry last accessed 90 seconds before now is
		/// released and one accessed 30 seconds before is kept. Released entries keep their keys,
		/// so CheckDataExists still reports them.
		/// </summary>
		public void ReleaseUnusedData(TimeSpan timeframe)
		{
			if (this._InMemoryData == null)
			{
				return;
			}
			lock (this._InMemoryData)
			{
				List<string> list = new List<string>();
				// The loop works on a copy of the keys.
				List<string> list2 = new List<string>(this._InMemoryData.Keys);
				// One timestamp serves the whole pass, so every entry is measured against the same
				// instant.
				DateTime now = DateTime.Now;
				foreach (string current in list2)
				{
					FileDuplicateCodeCache fileDuplicateCodeCache;
					if (this._InMemoryData.TryGetValue(current, out fileDuplicateCodeCache))
					{
						TimeSpan timeSpan = now - fileDuplicateCodeCache.AccessTime;
						if (timeSpan > timeframe)
						{
							list.Add(current);
						}
					}
				}
				this.ReleaseDataFromMemory(list);
			}
		}
		/// <summary>
		/// Closes the disk tier and empties the memory tier, nulling both fields; the null checks
		/// in the Check methods then report no data.
		/// </summary>
		public void Close()
		{
			if (this._CacheFileSystem != null)
			{
				this._CacheFileSystem.Close();
				this._CacheFileSystem = null;
			}
			if (this._InMemoryData != null)
			{
				this._InMemoryData.Clear();
				this._InMemoryData = null;
			}
		}
	}
}
