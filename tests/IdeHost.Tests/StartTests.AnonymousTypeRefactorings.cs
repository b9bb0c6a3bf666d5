using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings of Refactor_AnonymousTypes, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// In a one-project solution the anonymous type becomes a nested class that the creation names: the class has its
		/// debugger display attribute and its IEquatable interface (both were added to copies of the element's lists and
		/// lost), a constructor (it was a void method named as the class), one blank line between its member groups
		/// (a separator snippet wrote three), and the method after it starts a line of its own.
		/// </summary>
		[Fact]
		public void NameAnonymousType_DeclaresACompilingClassAndCreatesIt()
		{
			string solution = WriteOneFileSolution("Anon.cs", "class C\n{\n    int F()\n    {\n        var p = new { X = 1, Y = 2 };\n        return p.X;\n    }\n}\n");

			string output = Run(solution, "SmartTagExecute", "A/Anon.cs:5:19", "Name Anonymous Type").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "Anon.cs")));
			Assert.Contains("    [DebuggerDisplay(\"\\\\{ X = {X}, Y = {Y} \\\\}\")]\n    public sealed class AnonymousType : IEquatable<AnonymousType>\n", text);
			Assert.Contains("        private readonly int y;\n\n        public AnonymousType(int x, int y)\n", text);
			Assert.Contains("            return String.Format(\"{{ X = {0}, Y = {1} }}\", x, y);\n        }\n\n        public int X\n", text);
			Assert.Contains("    }\n    int F()\n", text);
			Assert.Contains("var p = new AnonymousType(1, 2);", text);
		}

		/// <summary>A member's value naming a local keeps the local, though another member has the local's name.</summary>
		[Fact]
		public void NameAnonymousType_PassesTheLocalAMemberIsSetTo()
		{
			string solution = WriteOneFileSolution("Local.cs", "class C\n{\n    int F(int X)\n    {\n        var p = new { X = 1, Y = X };\n        return p.Y;\n    }\n}\n");

			Assert.Contains("var p = new AnonymousType(1, X);", Run(solution, "SmartTagExecute", "A/Local.cs:5:19", "Name Anonymous Type"));
		}

		/// <summary>
		/// Make Implicit is offered on an initialized local's type and writes var (the content engine's check asked for an
		/// element kind that no declaration has).
		/// </summary>
		[Fact]
		public void MakeImplicit_WritesVarForAnInitializedLocal()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Implicit.cs");
			File.WriteAllText(file, "class C\n{\n    int F()\n    {\n        int y = 7;\n        return y;\n    }\n}\n");

			string text = Run(file, "SmartTagExecute", "5:9", "Make Implicit").Replace("\r\n", "\n");

			Assert.Contains("\n        var y = 7;\n", text);
		}

		/// <summary>In Visual Basic, Make Implicit is offered with Option Infer on, and not with it off, where the variable would become an Object.</summary>
		[Fact]
		public void MakeImplicit_InVisualBasic_FollowsOptionInfer()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Implicit.vb");
			foreach (string infer in new[] { "On", "Off" })
			{
				File.WriteAllText(file, "Option Infer " + infer + "\nModule M\n    Function F() As Integer\n        Dim y As Integer = 7\n        Return y\n    End Function\nEnd Module\n");

				Assert.Contains(infer == "On" ? "\n        Dim y = 7\n" : "\n        Dim y As Integer = 7\n", Run(file, "SmartTagExecute", "4:18", "Make Implicit").Replace("\r\n", "\n"));
			}
		}
	}
}
