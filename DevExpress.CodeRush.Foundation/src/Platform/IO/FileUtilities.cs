using System;
using System.IO;

namespace DevExpress.CodeRush.Platform.IO {
	public static class FileUtilities {
		static readonly string[] wpfGeneratedEndings = { ".g.cs", ".g.i.cs", ".g.vb", ".g.i.vb" };

		/// <summary>Whether a file is one that the WPF build generates from markup (Name.g.cs, Name.g.i.cs and the same in Visual Basic).</summary>
		public static bool IsWPFGeneratedFile(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return false;
			string fileName = Path.GetFileName(filePath);
			foreach (string ending in wpfGeneratedEndings)
				if (fileName.EndsWith(ending, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}
}
