using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// Create Overload in a native C++ project (no CLR support) gives the dropped parameter of a struct type a value
		/// made in place, P(), not a managed gcnew P().
		/// </summary>
		[Fact]
		public void CreateOverload_InNativeCpp_CreatesAStructInPlace()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "App"));
			File.WriteAllText(Path.Combine(_Home, "App", "O.cpp"), "struct P\n{\n\tint x;\n};\nclass C\n{\npublic:\n\tint F(P p)\n\t{\n\t\treturn 0;\n\t}\n};\n");
			File.WriteAllText(Path.Combine(_Home, "App", "App.vcxproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><ProjectConfiguration Include=\"Debug|Win32\"><Configuration>Debug</Configuration><Platform>Win32</Platform></ProjectConfiguration></ItemGroup>"
				+ "<PropertyGroup><CLRSupport>false</CLRSupport></PropertyGroup><ItemGroup><ClCompile Include=\"O.cpp\" /></ItemGroup></Project>");
			string solution = Path.Combine(_Home, "Native.sln");
			File.WriteAllText(solution, "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"App\", \"App\\App.vcxproj\", \"{33333333-3333-3333-3333-333333333333}\"\nEndProject\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "App/O.cpp:8:6", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    int F()\n    {\n        P p = P();\n        return F(p);\n    }\n", output);
		}
	}
}
