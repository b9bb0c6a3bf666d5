using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.ParsedFileCache
{
	/// <summary>
	/// The solution's cache of the C++ files its compile units read (ParsedFile): kept in the
	/// solution's storage folder between sessions, with each file's elements and macro uses
	/// stored apart, released when memory runs short and read back on demand.
	/// </summary>
	public class FilesCache : FilesCacheBase
	{
		const string StorageFileName = "CppFilesStorage.dat";
		const string IndexFileName = "CppFilesIndex.dat";
		readonly List<ParsedFile> _Cache = new List<ParsedFile>();
		readonly SolutionElement _Solution;
		CacheFileSystem _FileSystem;

		public FilesCache(SolutionElement solution)
		{
			_Solution = solution;
		}

		public List<ParsedFile> Cache { get { return _Cache; } }

		/// <summary>Adds the file, replacing the one of the same path.</summary>
		public void AddParsedFile(ParsedFile file)
		{
			if (file == null)
				return;
			int index = IndexOf(file.Path);
			if (index >= 0)
				_Cache[index] = file;
			else
				_Cache.Add(file);
		}
		/// <summary>The file of the path (case ignored), its content read from storage when it was released.</summary>
		public ParsedFile GetParsedFile(string path)
		{
			int index = IndexOf(path);
			if (index < 0)
				return null;
			ParsedFile file = _Cache[index];
			if ((!file.RootElementsLoaded || !file.MacroRangesLoaded) && FileSystem != null)
				CacheSerializingHelper.DeserializeFileContent(FileSystem, file);
			return file;
		}
		int IndexOf(string path)
		{
			if (string.IsNullOrEmpty(path))
				return -1;
			return _Cache.FindIndex(file => string.Equals(file.Path, path, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The solution's storage, or null without a solution saved to disk.</summary>
		CacheFileSystem FileSystem
		{
			get
			{
				if (_FileSystem != null || _Solution == null)
					return _FileSystem;
				string folder = _Solution.GetStorageBasePath();
				if (string.IsNullOrEmpty(folder))
					return null;
				Directory.CreateDirectory(folder);
				_FileSystem = new CacheFileSystem(Path.Combine(folder, StorageFileName), Path.Combine(folder, IndexFileName));
				return _FileSystem;
			}
		}

		public override void SerializeCache()
		{
			if (FileSystem == null)
				return;
			CacheSerializingHelper.SerializeFilesCache(FileSystem, this);
			// Writing turned the include lists into indexes; they are files again.
			foreach (ParsedFile file in _Cache)
				for (int i = 0; i < file.IncludeFileList.Count; i++)
					if (file.IncludeFileList[i] is int)
					{
						int index = (int)file.IncludeFileList[i];
						file.IncludeFileList[i] = index >= 0 && index < _Cache.Count ? _Cache[index] : null;
					}
		}
		public override void DeserializeCache()
		{
			if (FileSystem != null)
				CacheSerializingHelper.DeserializeFilesCache(FileSystem, this);
		}
		/// <summary>The content of each file the criteria let go is stored and dropped from memory.</summary>
		public override void ReleaseData(MembersReleaseCriteria releaseLogic)
		{
			if (releaseLogic == null)
				return;
			long now = DateTime.UtcNow.Ticks;
			foreach (ParsedFile file in _Cache)
			{
				if (!file.HasData || !releaseLogic(file.Priority, now))
					continue;
				if (FileSystem != null)
					CacheSerializingHelper.SerializeFileContent(FileSystem, file);
				file.ReleaseContent();
			}
		}
		public override int FileCount { get { return _Cache.Count; } }
		public override int FileWithDataCount { get { return _Cache.FindAll(file => file.HasData).Count; } }
	}
}
