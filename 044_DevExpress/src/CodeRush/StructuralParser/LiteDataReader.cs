/*
 * Reads a binary cache in which every string is stored as an index into a string table held in a
 * separate stream. ReadTable must run before any ReadString call, because it fills the table that
 * ReadString resolves indexes against. File references are read as path strings and resolved to
 * source files: a single supplied file is matched directly, and any other path is looked up
 * through the project and cached.
 */
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser {
	public class CacheDataReader : BinaryReader {
		ElementStorageOptions _Options;
		public CacheDataReader(Stream input, ElementStorageOptions options) : base(input) {
			_Options = options;
		}
		public ElementStorageOptions Options { get { return _Options; } }
	}

	internal class LiteDataReader : CacheDataReader {
		LiteStringTable _Strings;
		BinaryReader _Table;
		ProjectElement _Project;
		Dictionary<string, ISourceFile> _FileTable;
		ISourceFile _FirstFile;
		public LiteDataReader(Stream input, BinaryReader table, ElementStorageOptions options) : this(input, table, null, null, options) { }
		public LiteDataReader(Stream input, BinaryReader table, ProjectElement project, ElementStorageOptions options) : this(input, table, project, null, options) { }
		public LiteDataReader(Stream input, BinaryReader table, ProjectElement project, ISourceFileCollection files, ElementStorageOptions options) : base(input, options) {
			_Strings = new LiteStringTable();
			_Table = table;
			_Project = project;
			_FileTable = new Dictionary<string, ISourceFile>();
			AddFiles(files);
		}
		/// <summary>
		/// With exactly one file, only _FirstFile is set and the dictionary stays empty. With
		/// several files, each non-null one is stored under its Name.
		/// </summary>
		void AddFiles(ISourceFileCollection files) {
			if (files == null || files.Count == 0)
				return;
			if (files.Count == 1) {
				_FirstFile = files[0];
				return;
			}
			for (int i = 0; i < files.Count; i++) {
				ISourceFile file = files[i];
				if (file != null)
					AddFile(file, file.Name);
			}
		}
		ISourceFile GetSourceFileByFileName(string path) {
			ISourceFile result = null;
			// _FirstFile is set only when one file is passed, and then the table starts empty, so
			// this shortcut matches that file by name.
			if (_FirstFile != null && _FirstFile.Name == path)
				return _FirstFile;
			if (_FileTable.ContainsKey(path))
				return _FileTable[path];
			// A path seen for the first time is resolved through the project, and whatever comes
			// back is cached, so later reads of that path skip the project search.
			result = _Project.FindDiskFile(path);
			AddFile(result, path);
			return result;
		}
		void AddFile(ISourceFile result, string path) {
			_FileTable[path] = result;
		}

		protected override void Dispose(bool disposing) {
			_Table.Close();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The count and the strings come from the plain table reader as ordinary length-prefixed
		/// strings. Registering them in order gives each one the same index 0, 1, 2 … that the
		/// writer assigned.
		/// </summary>
		public void ReadTable() {
			var stringCount = _Table.ReadInt32();
			for (int i = 0; i < stringCount; i++) {
				string value = _Table.ReadString();
				_Strings.RegisterString(value);
			}
		}

		/// <summary>
		/// Overrides BinaryReader.ReadString, so every string read through this reader is an Int32
		/// index; an index of -1 returns null.
		/// </summary>
		public override string ReadString() {
			int value = ReadInt32();
			return _Strings.GetString(value);
		}

		public ISourceFile ReadFile() {
			string path = ReadString();
			if (string.IsNullOrEmpty(path))
				return null;
			if (_Project == null)
				return null;
			return GetSourceFileByFileName(path);
		}

		public ProjectElement Project { get { return _Project; } }
	}
}
