using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings in C++ from the start: visibility sections, native values and native projects.</summary>
	public partial class StartTests
	{
		/// <summary>Writes a solution of one .vcxproj (App) with the project settings given and the one source file named.</summary>
		string WriteVcxprojSolution(string settings, string name, string text)
		{
			Directory.CreateDirectory(Path.Combine(_Home, "App"));
			File.WriteAllText(Path.Combine(_Home, "App", name), text);
			File.WriteAllText(Path.Combine(_Home, "App", "App.vcxproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">" + settings + "<ItemGroup><ClCompile Include=\"" + name + "\" /></ItemGroup></Project>");
			string solution = Path.Combine(_Home, "Native.sln");
			File.WriteAllText(solution, "Project(\"{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}\") = \"App\", \"App\\App.vcxproj\", \"{33333333-3333-3333-3333-333333333333}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// Encapsulate Property on a C++ field under a private: label writes the property above that label, under a
		/// public: label of its own at the class's label indent.
		/// </summary>
		[Fact]
		public void EncapsulateProperty_InCpp_WritesThePropertyInAPublicSection()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "E.cpp");
			File.WriteAllText(file, "namespace N\n{\n    ref class D\n    {\n    public:\n        property int P\n        {\n            int get() { return 0; }\n            void set(int value) { }\n        }\n    };\n    ref class C\n    {\n    private:\n        D d;\n    };\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Encapsulate Property,P", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(file, "Keys", "15:11", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    ref class C\n    {\n    public:\n        property int PD\n        {\n            int get()\n            {\n                return d.P;\n            }\n            void set(int value)\n            {\n                d.P = value;\n            }\n        }\n    private:\n        D d;\n    };\n", output);
		}

		/// <summary>
		/// Encapsulate Field on a field of a C++ ref class (a type whose kind 044 named only as a class) writes its
		/// property in a public section, the field's private: label following it.
		/// </summary>
		[Fact]
		public void EncapsulateField_InACppRefClass_WritesThePropertyInAPublicSection()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "F.cpp");
			File.WriteAllText(file, "ref class C\n{\n    int count;\npublic:\n    int F()\n    {\n        return count;\n    }\n};\n");
			string modules = Path.Combine(_Home, ".config", "CodeRush for VS .NET", "0.0", "ProductModules");
			Directory.CreateDirectory(modules);
			File.Copy(Path.Combine(Path.GetDirectoryName(HostPath), "../../../../152_CRProductModule/bin/Debug/CRProductModule.dll"), Path.Combine(modules, "CRProductModule.dll"), true);

			string output = Run(file, "SmartTagExecute", "3:10", "Encapsulate Field (read-only)").Replace("\r\n", "\n");

			Assert.Contains("ref class C\n{\npublic:\n    property int Count\n    {\n        int get()\n        {\n            return count;\n        }\n    }\nprivate:\n    int count;\npublic:\n", output);
		}

		/// <summary>
		/// Create Overload in a native C++ project gives a dropped parameter of a class type a value made in place, P(),
		/// not a null, and a dropped pointer a null, not P*().
		/// </summary>
		[Fact]
		public void CreateOverload_InNativeCpp_CreatesAClassInPlaceAndAPointerNull()
		{
			string settings = "<ItemGroup><ProjectConfiguration Include=\"Debug|Win32\"><Configuration>Debug</Configuration><Platform>Win32</Platform></ProjectConfiguration></ItemGroup><PropertyGroup><CLRSupport>false</CLRSupport></PropertyGroup>";
			string solution = WriteVcxprojSolution(settings, "O.cpp", "class P\n{\npublic:\n\tint x;\n};\nclass C\n{\npublic:\n\tint F(P p)\n\t{\n\t\treturn 0;\n\t}\n};\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "App/O.cpp:9:6", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    int F()\n    {\n        P p = P();\n        return F(p);\n    }\n", output);

			solution = WriteVcxprojSolution(settings, "O.cpp", "struct P\n{\n\tint x;\n};\nclass C\n{\npublic:\n\tint F(P* p)\n\t{\n\t\treturn 0;\n\t}\n};\n");

			output = Run(solution, "Keys", "App/O.cpp:8:6", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    int F()\n    {\n        P *p = 0;\n        return F(p);\n    }\n", output);
		}

		/// <summary>
		/// A .vcxproj with no ProjectConfiguration item and no CLR support is native: the IDE stand-in gives it its active
		/// configuration, and Create Overload creates a class value in place.
		/// </summary>
		[Fact]
		public void CreateOverload_InAVcxprojWithNoConfiguration_IsNative()
		{
			string solution = WriteVcxprojSolution(string.Empty, "O.cpp", "class P\n{\npublic:\n\tint x;\n};\nclass C\n{\npublic:\n\tint F(P p)\n\t{\n\t\treturn 0;\n\t}\n};\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Create Overload", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "App/O.cpp:9:6", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("        P p = P();\n", output);
		}
	}
}
