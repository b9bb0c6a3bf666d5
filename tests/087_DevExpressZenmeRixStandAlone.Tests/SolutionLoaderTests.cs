using System;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;

namespace DevExpressZenmeRixStandAlone.Tests {
	public class SolutionLoaderTests : IDisposable {
		readonly string _Dir = Path.Combine(Path.GetTempPath(), "sln" + Guid.NewGuid().ToString("N"));

		public SolutionLoaderTests() {
			Directory.CreateDirectory(_Dir);
		}

		public void Dispose() {
			Directory.Delete(_Dir, true);
		}

		string Write(string relative, string text) {
			string path = Path.Combine(_Dir, relative.Replace('\\', Path.DirectorySeparatorChar));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		string Solution(string format, string projectPath) {
			return Write("Test.sln", "\r\nMicrosoft Visual Studio Solution File, Format Version " + format + "\r\n" +
				"Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"docs\", \"docs\", \"{00000000-0000-0000-0000-000000000001}\"\r\nEndProject\r\n" +
				"Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"" + projectPath + "\", \"{00000000-0000-0000-0000-000000000002}\"\r\nEndProject\r\n");
		}

		// A project's files join it through the language service (part 029, not in the build yet),
		// so the files a project file names are read here the way the loaders read them.
		class Files2005 : Vs2005SolutionLoader {
			public string[] Of(string projectPath) {
				return Names(ReadSourceFiles(Load(projectPath), Path.GetDirectoryName(projectPath)));
			}
		}

		class Files2003 : Vs2003SolutionLoader {
			public string[] Of(string projectPath) {
				return Names(ReadSourceFiles(Load(projectPath), Path.GetDirectoryName(projectPath)));
			}
		}

		static System.Xml.XmlElement Load(string projectPath) {
			System.Xml.XmlDocument document = new System.Xml.XmlDocument();
			document.Load(projectPath);
			return document.DocumentElement;
		}

		static string[] Names(System.Collections.Generic.IEnumerable<string> files) {
			return files.Select(Path.GetFileName).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void SdkProjectCompilesItsFolderButRemovedFilesAndBuildOutput() {
			Write(@"App\A.cs", "class A {}");
			Write(@"App\Sub\B.cs", "class B {}");
			Write(@"App\Old\C.cs", "class C {}");
			Write(@"App\obj\D.cs", "class D {}");
			string csproj = Write(@"App\App.csproj", "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><DefineConstants>TRACE;EXTRA</DefineConstants></PropertyGroup>" +
				"<ItemGroup><Compile Remove=\"Old/**\" /><Reference Include=\"System.Xml, Version=4.0.0.0\" /></ItemGroup></Project>");
			SolutionElement solution = new Vs2005SolutionLoader().LoadFrom(Solution("12.00", @"App\App.csproj"));

			ProjectElement project = (ProjectElement)solution.ProjectElements.Cast<object>().Single();
			Assert.Equal("App", project.Name);
			Assert.Equal("CSharp", project.Language);
			Assert.Equal(new[] { "A.cs", "B.cs" }, new Files2005().Of(csproj));
			Assert.Equal(new[] { "EXTRA", "TRACE" }, project.Defines.OrderBy(d => d).ToArray());
		}

		[Fact]
		public void ConfigurationPicksItsDefinesAndExplicitItemsWithoutSdk() {
			Write(@"App\A.cs", "class A {}");
			Write(@"App\B.cs", "class B {}");
			string csproj = Write(@"App\App.csproj", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">" +
				"<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' \"><DefineConstants>DEBUG;TRACE</DefineConstants></PropertyGroup>" +
				"<PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == 'Release|AnyCPU' \"><DefineConstants>TRACE</DefineConstants></PropertyGroup>" +
				"<ItemGroup><Compile Include=\"B.cs\" /></ItemGroup></Project>");
			string sln = Solution("12.00", @"App\App.csproj");

			ProjectElement release = (ProjectElement)new Vs2005SolutionLoader().LoadFrom(sln, "Release", "AnyCPU", null).ProjectElements[0];
			Assert.Equal(new[] { "B.cs" }, new Files2005().Of(csproj));
			Assert.Equal(new[] { "TRACE" }, release.Defines);
			ProjectElement first = (ProjectElement)new Vs2005SolutionLoader().LoadFrom(sln).ProjectElements[0];
			Assert.Equal(new[] { "DEBUG", "TRACE" }, first.Defines);
		}

		[Fact]
		public void Vs2003ProjectListsCompiledFilesOnly() {
			Write(@"App\A.cs", "class A {}");
			Write(@"App\Icon.ico", "");
			string csproj = Write(@"App\App.csproj", "<VisualStudioProject><CSHARP><Build><Settings><Config Name=\"Debug\" DefineConstants=\"DEBUG;TRACE\" /></Settings></Build>" +
				"<Files><Include><File RelPath=\"A.cs\" BuildAction=\"Compile\" /><File RelPath=\"Icon.ico\" BuildAction=\"Content\" /></Include></Files></CSHARP></VisualStudioProject>");
			ProjectElement project = (ProjectElement)new Vs2003SolutionLoader().LoadFrom(Solution("8.00", @"App\App.csproj")).ProjectElements[0];

			Assert.Equal(new[] { "A.cs" }, new Files2003().Of(csproj));
			Assert.Equal(new[] { "DEBUG", "TRACE" }, project.Defines);
		}

		[Fact]
		public void FileWithoutSolutionHeaderOpensNoSolution() {
			string path = Write("NotASolution.sln", "just text");
			Assert.Null(new TestSolutionInfo(path, true).Solution);
		}
	}
}
