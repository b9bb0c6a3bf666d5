using System;
using System.Collections;
using System.IO;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.VCProjectInfo;
using IdeHost;
using Xunit;

namespace DevExpress.CodeRush.VSCore10.Tests
{
	/// <summary>
	/// 057's and 058's project information of a C++ project, read through the VC project model
	/// that the IDE serves for a .vcxproj of the open solution.
	/// </summary>
	public class VCProjectInfoTests : IDisposable
	{
		readonly string _Folder = Path.Combine(Path.GetTempPath(), "vcproject-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_Folder))
				Directory.Delete(_Folder, true);
		}

		EnvDTE.Project OpenProject()
		{
			Directory.CreateDirectory(Path.Combine(_Folder, "App"));
			File.WriteAllText(Path.Combine(_Folder, "Native.sln"), "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"App\", \"App\\App.vcxproj\", \"{33333333-3333-3333-3333-333333333333}\"\nEndProject\n");
			File.WriteAllText(Path.Combine(_Folder, "App", "main.cpp"), "int main() { return 0; }");
			File.WriteAllText(Path.Combine(_Folder, "App", "old.cpp"), "int old() { return 1; }");
			File.WriteAllText(Path.Combine(_Folder, "App", "App.vcxproj"), @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project DefaultTargets=""Build"" xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">
  <ItemGroup Label=""ProjectConfigurations"">
    <ProjectConfiguration Include=""Debug|x64""><Configuration>Debug</Configuration><Platform>x64</Platform></ProjectConfiguration>
    <ProjectConfiguration Include=""Release|x64""><Configuration>Release</Configuration><Platform>x64</Platform></ProjectConfiguration>
  </ItemGroup>
  <PropertyGroup Condition=""'$(Configuration)|$(Platform)'=='Debug|x64'"" Label=""Configuration"">
    <ConfigurationType>Application</ConfigurationType>
    <CLRSupport>Pure</CLRSupport>
  </PropertyGroup>
  <ItemDefinitionGroup Condition=""'$(Configuration)|$(Platform)'=='Debug|x64'"">
    <ClCompile>
      <PreprocessorDefinitions>_DEBUG;_CONSOLE;%(PreprocessorDefinitions)</PreprocessorDefinitions>
      <AdditionalIncludeDirectories>$(ProjectDir)include;""$(SolutionDir)shared""</AdditionalIncludeDirectories>
    </ClCompile>
    <Link><TargetMachine>MachineX64</TargetMachine></Link>
  </ItemDefinitionGroup>
  <ItemDefinitionGroup Condition=""'$(Configuration)|$(Platform)'=='Release|x64'"">
    <ClCompile><PreprocessorDefinitions>NDEBUG</PreprocessorDefinitions></ClCompile>
  </ItemDefinitionGroup>
  <ItemGroup>
    <ClCompile Include=""main.cpp"" />
    <ClCompile Include=""old.cpp""><ExcludedFromBuild Condition=""'$(Configuration)|$(Platform)'=='Debug|x64'"">true</ExcludedFromBuild></ClCompile>
  </ItemGroup>
</Project>");
			Dte dte = new Dte(string.Empty, null);
			dte.SolutionObject.Open(Path.Combine(_Folder, "Native.sln"));
			return dte.SolutionObject.Item(1);
		}

		[Fact]
		public void ReadsTheActiveConfigurationsSettingsAndFiles()
		{
			EnvDTE.Project project = OpenProject();
			string projectDir = Path.Combine(_Folder, "App") + Path.DirectorySeparatorChar;

			Assert.True(new VCProjectManager10().IsVCProject(project));
			VCProjectInfo info = new VCProjectManager10().CreateProjectInfo(project);
			Assert.Equal(new[] { "_DEBUG", "_CONSOLE" }, info.PreprocessorDefinitions);
			Assert.Equal(new[] { projectDir + "include", _Folder + Path.DirectorySeparatorChar + "shared" }, info.AdditionalIncludeDirectories);
			Assert.Equal(CLRSupportType.PureCLR, info.CLRSupport);
			Assert.False(info.CompileAsNative);
			Assert.Equal(Path.Combine(_Folder, "Debug", "App.exe"), info.OutputFilePath);
			Hashtable macros = info.PredefinedMacros;
			Assert.True(macros.ContainsKey("_WIN32") && macros.ContainsKey("__cplusplus") && macros.ContainsKey("_M_X64"));
			// The file excluded from the active configuration's build is left out.
			VCFileInfo file = Assert.Single(info.Files);
			Assert.Equal(projectDir + "main.cpp", file.FullPath);
			Assert.Equal(new[] { "_DEBUG", "_CONSOLE" }, file.PreprocessorDefinitions);
		}

		[Fact]
		public void TheVersion12InfoReportsTheClrSupportKindOfTheCompilerSetting()
		{
			VCProjectInfo info = new VCProjectManager12().CreateProjectInfo(OpenProject());
			Assert.Equal(CLRSupportType.PureCLR, info.CLRSupport);
			Assert.False(info.CompileAsOldSyntax);
		}
	}
}
