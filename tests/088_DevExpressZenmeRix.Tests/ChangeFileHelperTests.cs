using System;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;

namespace DevExpressZenmeRix.Tests {
	[Collection("StandAlone")]
	public class ChangeFileHelperTests : IDisposable {
		readonly string _Path = Path.Combine(Path.GetTempPath(), "Cart" + Guid.NewGuid().ToString("N") + ".cs");

		public ChangeFileHelperTests() {
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
		}

		public void Dispose() {
			ParserServicesManager.Instance.UnRegister();
			File.Delete(_Path);
		}

		[Fact]
		public void FileChangedOnDisk_IsSavedInTheEncodingOfItsByteOrderMark() {
			File.WriteAllText(_Path, "int total;\r\n", Encoding.Unicode);

			ChangeFileHelper.ChangeFileOnDisk(_Path, new[] { new SourceRange(1, 5, 1, 10) }, "sum");

			byte[] expected = Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("int sum;\r\n")).ToArray();
			Assert.Equal(expected, File.ReadAllBytes(_Path));
		}
	}
}
