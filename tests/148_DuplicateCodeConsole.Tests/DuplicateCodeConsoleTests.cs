using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DuplicateCodeApp.Tests {
	public class DuplicateCodeConsoleTests {
		/// <summary>
		/// A copy of 099's sample solution (two files sharing one method body) in a new folder,
		/// compiling the given sample files only.
		/// </summary>
		internal static string SampleSolution(params string[] files) {
			DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!Directory.Exists(Path.Combine(directory.FullName, "099_DuplicateCodeApp")))
				directory = directory.Parent;
			string sample = Path.Combine(directory.FullName, "099_DuplicateCodeApp", "sample");
			string folder = Path.Combine(Path.GetTempPath(), "dcc" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			foreach (string file in files)
				File.Copy(Path.Combine(sample, file), Path.Combine(folder, file));
			File.Copy(Path.Combine(sample, "Sample.sln"), Path.Combine(folder, "Sample.sln"));
			File.WriteAllText(Path.Combine(folder, "Sample.csproj"), "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
				+ string.Concat(files.Select(f => "<Compile Include=\"" + f + "\" />")) + "</ItemGroup></Project>");
			return Path.Combine(folder, "Sample.sln");
		}

		static XElement Report(string solution) {
			string output = Path.Combine(Path.GetDirectoryName(solution), "out.xml");
			new DuplicateCodeConsole().Run(new[] { solution, output });
			return XDocument.Load(output).Root;
		}

		[Fact]
		public void ReportsTheSharedMethodBodyWithTheRangeInEachFile() {
			XElement clusters = Report(SampleSolution("InvoicePrinter.cs", "ReceiptPrinter.cs"));

			XElement cluster = Assert.Single(clusters.Elements("Cluster"));
			Assert.Equal(new[] { "InvoicePrinter.cs|6,5;17,6", "ReceiptPrinter.cs|6,5;17,6" },
				cluster.Elements("Duplicate").Select(d => Path.GetFileName((string)d.Attribute("FilePath")) + "|" + (string)d.Attribute("Range")).OrderBy(s => s));
		}

		[Fact]
		public void ASolutionWithoutSharedCodeReportsNoDuplicates() {
			XElement clusters = Report(SampleSolution("ReceiptPrinter.cs"));

			Assert.Equal("Clusters", clusters.Name.LocalName);
			Assert.Empty(clusters.Elements());
		}

		[Fact]
		public void AMissingSolutionWritesNoReport() {
			string folder = Path.GetDirectoryName(SampleSolution());
			string output = Path.Combine(folder, "out.xml");
			new DuplicateCodeConsole().Run(new[] { Path.Combine(folder, "none.sln"), output });
			Assert.False(File.Exists(output));
		}
	}
}
