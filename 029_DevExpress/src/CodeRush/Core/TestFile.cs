/*
 * Names a test source file by a location and a file name. SetUp has TestUtils prepare it from an
 * assembly, and TearDown deletes it. FilePath always points into the system temp folder and uses
 * only FileName, never Location.
 */
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TestFile {
		/// <summary>
		/// These defaults are always replaced, because the only constructor assigns both fields.
		/// </summary>
		public string Location = "TestFiles";
		public string FileName = "TestFile.cs";
		public TestFile(string location, string fileName) {
			Location = location;
			FileName = fileName;
		}
		/// <summary>
		/// A null attribute yields null rather than a TestFile holding the defaults.
		/// </summary>
		public static TestFile FromAttribute(TestFileAttribute attribute) {
			if (attribute == null)
				return null;
			return new TestFile(attribute.Location, attribute.FileName);
		}
		public string FilePath { get { return Path.Combine(Path.GetTempPath(), FileName); } }
		public bool Exists { get { return File.Exists(FilePath); } }
		public void SetUp(Assembly assembly) {
			TestUtils.PrepareTestFile(assembly, Location, FileName);
		}
		public void TearDown() {
			TestUtils.DeleteTestFile(FileName);
		}
	}
}
