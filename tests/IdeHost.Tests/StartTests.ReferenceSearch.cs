using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The reference search from the start: the open file's project copy is parsed, a call through a parameter resolves.</summary>
	public partial class StartTests
	{
		/// <summary>Reduce Visibility is not offered on a public method that another class calls through a parameter (c.F(1)).</summary>
		[Fact]
		public void ReduceVisibility_KeepsAMethodPublicThatAnotherClassCalls()
		{
			string text = "class C\n{\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}\nclass D\n{\n  int G(C c)\n  {\n    return c.F(1);\n  }\n}";
			string solution = WriteOneFileSolution("R.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/R.cs:3:15", "Reduce Visibility");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "R.cs") + ":\n" + text, output.Replace("\r\n", "\n"));
		}

		/// <summary>Make Member Static rewrites the method's call through this to one through its type.</summary>
		[Fact]
		public void MakeMemberStatic_RewritesACallThroughThis()
		{
			string text = "class C\n{\n  public int F(int a)\n  {\n    return a * 2;\n  }\n  int G()\n  {\n    return this.F(3);\n  }\n}";
			string solution = WriteOneFileSolution("S.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/S.cs:3:15", "Make Member Static");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "S.cs") + ":\n" + text.Replace("public int F", "public static int F").Replace("this.F(3)", "C.F(3)"), output.Replace("\r\n", "\n"));
		}

		/// <summary>Add to Interface, on a public method of a class implementing an interface, declares the method in the interface.</summary>
		[Fact]
		public void AddToInterface_DeclaresTheMethodInTheInterface()
		{
			string solution = WriteOneFileSolution("I.cs", "interface I\n{\n  int G();\n}\nclass C : I\n{\n  public int G()\n  {\n    return 1;\n  }\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/I.cs:11:15", "Add to Interface").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "I.cs")));
			string interfaceBody = text.Substring(text.IndexOf("interface I"), text.IndexOf("class C") - text.IndexOf("interface I"));
			Assert.Contains("(int a);", interfaceBody);
			Assert.Contains("int G();", interfaceBody);
		}
	}
}
