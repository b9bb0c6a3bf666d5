/*
 * Writes the binary cache counterpart of LiteDataReader. Every string written becomes an Int32
 * index into a string table, which grows as new strings appear. WriteTable must be called after
 * all data is written so that the table stream holds each registered string.
 */
using System;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser {
	internal class CacheDataWriter : BinaryWriter {
		ElementStorageOptions _Options;
		public CacheDataWriter(Stream output, ElementStorageOptions options) : base(output) {
			_Options = options;
		}
		public ElementStorageOptions Options { get { return _Options; } }
	}
	internal class LiteDataWriter : CacheDataWriter {
		LiteStringTable _Strings;
		BinaryWriter _Table;
		ProjectElement _Project;
		public LiteDataWriter(Stream output, BinaryWriter table, ElementStorageOptions options) : this(output, table, null, options) { }
		public LiteDataWriter(Stream output, BinaryWriter table, ProjectElement project, ElementStorageOptions options) : base(output, options) {
			_Strings = new LiteStringTable();
			_Table = table;
			_Project = project;
		}
		protected override void Dispose(bool disposing) {
			_Table.Close();
			base.Dispose(disposing);
		}
		public void WriteTable() {
			int count = _Strings.Count;
			_Table.Write(count);
			for (int i = 0; i < count; i++) {
				string value = _Strings.GetString(i);
				_Table.Write(value);
			}
		}
		/// <summary>
		/// Overrides BinaryWriter.Write(string). A repeated string reuses its index, and null is
		/// written as -1.
		/// </summary>
		public override void Write(string value) {
			int index = _Strings.IndexOf(value);
			Write(index);
		}
		public void WriteFile(ISourceFile file) {
			if (file == null) {
				// -1 is the same marker a null string produces, so the reader's ReadString returns
				// null and ReadFile returns null.
				int value = -1;
				Write(value);
			}
			else {
				string fileName = file.Name;
				Write(fileName);
			}
		}
		public ProjectElement Project { get { return _Project; } }
	}
}
