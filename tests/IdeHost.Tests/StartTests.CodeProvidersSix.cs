using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's code providers from the start: Use Equality Operator under a "!", a type's name written under a using directive, Declare Controller.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Use Equality Operator with the caret on the name of an Equals call under a "!" writes "!=" in place of the whole
		/// inversion: with no selection its check read the inversion as the call, and its apply replaced the call alone,
		/// leaving the "!" before the "!=".
		/// </summary>
		[Fact]
		public void UseEqualityOperator_UnderANot_WritesTheInequality()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "N.cs");
			File.WriteAllText(file, "class C\n{\n    bool F(string s)\n    {\n        if (!s.Equals(\"a\"))\n            return true;\n        return false;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "5:16", "Use Equality Operator").Replace("\r\n", "\n");

			Assert.Contains("        if (s != \"a\")\n            return true;\n", output);
		}

		/// <summary>
		/// A type of a namespace nested in one the file imports keeps its namespace: 044's SourceModelUtils shortened
		/// System.Text.StringBuilder to Text.StringBuilder under "using System;", which C# doesn't resolve (Add Missing
		/// Constructors writes the base constructor's parameter types so).
		/// </summary>
		[Fact]
		public void AddMissingConstructors_KeepsTheNamespaceOfATypeNotImported()
		{
			string source = "using System;\nclass Shape\n{\n    public Shape(System.Text.StringBuilder b)\n    {\n    }\n}\nclass Square : Shape\n{\n}\n";
			string solution = WriteOneFileSolution("S.cs", source);

			string output = TextOf(Run(solution, "SmartTagExecute", "A/S.cs:8:7", "Add Missing Constructors"), "S.cs");

			Assert.Contains("class Square : Shape\n{\n    public Square(System.Text.StringBuilder b) : base(b)\n", output);
		}

		/// <summary>
		/// Writes a one-project MVC solution (project Web, referencing System.Web.Mvc by HintPath) with one file, listed in
		/// the project as the item given.
		/// </summary>
		string WriteMvcSolution(string item, string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_Home, "Web", path)));
			File.WriteAllText(Path.Combine(_Home, "Web", "Web.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <PropertyGroup>\n    <RootNamespace>Web</RootNamespace>\n  </PropertyGroup>\n"
				+ "  <ItemGroup>\n    <Reference Include=\"System.Web.Mvc\">\n      <HintPath>" + typeof(object).Assembly.Location.Replace("mscorlib.dll", "System.Web.Mvc.dll") + "</HintPath>\n    </Reference>\n  </ItemGroup>\n"
				+ "  <ItemGroup>\n    <" + item + " Include=\"" + path.Replace('/', '\\') + "\" />\n  </ItemGroup>\n</Project>\n");
			File.WriteAllText(Path.Combine(_Home, "Web", path), text);
			string solution = Path.Combine(_Home, "Mvc.sln");
			File.WriteAllText(solution, "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Web\", \"Web\\Web.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
			return solution;
		}

		/// <summary>
		/// Declare Controller, on the controller's name in an MVC call of a page's server code, creates the controller
		/// class named Name + "Controller" in the project's Controllers folder: 044 gave the plug-in the name without its
		/// suffix, so it wrote a class and file "Account".
		/// </summary>
		[Fact]
		public void DeclareController_NamesTheClassAndFileWithTheControllerSuffix()
		{
			string solution = WriteMvcSolution("Content", "Views/Home/Index.aspx", "<%@ Page Language=\"C#\" Inherits=\"System.Web.Mvc.ViewPage\" %>\n<html>\n<body>\n<% Html.RenderAction(\"Index\", \"Account\"); %>\n</body>\n</html>\n");
			Directory.CreateDirectory(Path.Combine(_Home, "Web", "Controllers"));

			string output = Run(solution, "SmartTagExecute", "Web/Views/Home/Index.aspx:4:34", "Declare Controller").Replace("\r\n", "\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "Web", "Controllers", "AccountController.cs") + ":\n", output);
			Assert.Contains("namespace Web.Controllers\n{\n    public class AccountController : Controller\n    {\n        public ActionResult Index()\n", output);
		}

		/// <summary>
		/// Declare Action on an action's name that a controller's own code names (RedirectToAction("About")) declares the
		/// action in that controller: 044 took the controller's name from the file's folder, as for a view, and found no
		/// controller "Controllers", so the provider was not offered.
		/// </summary>
		[Fact]
		public void DeclareAction_InAControllersCode_DeclaresTheActionInThatController()
		{
			string solution = WriteMvcSolution("Compile", "Controllers/HomeController.cs", "using System.Web.Mvc;\n\nnamespace Web.Controllers\n{\n    public class HomeController : Controller\n    {\n"
				+ "        public ActionResult Index()\n        {\n            return RedirectToAction(\"About\");\n        }\n    }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Declare Action", "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

			string output = Run(solution, "Keys", "Web/Controllers/HomeController.cs:9:38", "Ctrl+Shift+Q, Enter").Replace("\r\n", "\n");

			Assert.Contains("    public class HomeController : Controller\n    {\n        public ActionResult About()\n        {\n            return View();\n        }\n", output);
		}
	}
}
