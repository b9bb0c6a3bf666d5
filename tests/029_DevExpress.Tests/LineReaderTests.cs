using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class LineReaderTests {
		[Fact]
		public void AFileNotOpenInABufferIsReadFromDiskByLine() {
			Core.Start();
			string path = Path.Combine(Path.GetTempPath(), "h8c_lines.cs");
			File.WriteAllText(path, "class A {\r\n  int b;\r\n}");
			LineReaderBase reader = LineReaderFactory.CreateLineTextHelper(new SourceFile(path));
			Assert.IsType<FileLineReader>(reader);
			Assert.Equal("  int b;", reader.GetLineText(2));
			Assert.Equal("  int b;\r\n}", reader.GetLines(2, 3));
			// A file that is gone reads as empty text.
			Assert.Equal(string.Empty, LineReaderFactory.CreateLineTextHelper(new SourceFile(path + ".missing")).GetLineText(1));
		}
	}
}
