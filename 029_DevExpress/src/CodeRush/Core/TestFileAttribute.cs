/*
 * Marks a method with a test file's location and name; TestFile.FromAttribute copies both fields.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method)]
	public class TestFileAttribute : Attribute {
		public string Location;
		public string FileName;
		public TestFileAttribute(string location, string fileName) {
			Location = location;
			FileName = fileName;
		}
	}
}
