using System;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace DuplicateCodeApp.Tests {
	public class DuplicateCodeConsoleTests {
		static string NewFolder() {
			string folder = Path.Combine(Path.GetTempPath(), "dcc" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		[Fact]
		public void SearchesASolutionAndWritesTheClusterReport() {
			string folder = NewFolder();
			string method = "  int M(int[] v) {\n    int total = 0;\n    for (int i = 0; i < v.Length; i++) { if (v[i] > 0) total += v[i] * 2; else total -= v[i]; }\n    return total;\n  }\n";
			File.WriteAllText(Path.Combine(folder, "A.cs"), "class A {\n" + method + "}\n");
			File.WriteAllText(Path.Combine(folder, "B.cs"), "class B {\n" + method + "}\n");
			File.WriteAllText(Path.Combine(folder, "P.csproj"), "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Compile Include=\"A.cs\" /><Compile Include=\"B.cs\" /></ItemGroup></Project>");
			File.WriteAllText(Path.Combine(folder, "S.sln"), "Microsoft Visual Studio Solution File, Format Version 12.00\nProject(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"P\", \"P.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			string output = Path.Combine(folder, "out.xml");

			new DuplicateCodeConsole().Run(new[] { Path.Combine(folder, "S.sln"), output });

			Assert.Equal("Clusters", XDocument.Load(output).Root.Name.LocalName);
		}

		[Fact]
		public void AMissingSolutionWritesNoReport() {
			string folder = NewFolder();
			string output = Path.Combine(folder, "out.xml");
			new DuplicateCodeConsole().Run(new[] { Path.Combine(folder, "none.sln"), output });
			Assert.False(File.Exists(output));
		}
	}
}
