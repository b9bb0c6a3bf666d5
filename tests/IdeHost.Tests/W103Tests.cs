using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Faults in 162's jobs from the start (w103).</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add to Interface applies its changes with 029's default file change processor, which takes the MultiLink text
		/// commands out of the text (it left «MultiLink(F)» in the interface) and hands their places back to link.
		/// </summary>
		[Fact]
		public void AddToInterface_WritesTheMembersNameWithoutItsLinkCommand()
		{
			string solution = WriteOneFileSolution("I.cs", "interface I\n{\n  int G();\n}\nclass C : I\n{\n  public int G()\n  {\n    return 1;\n  }\n  public int F(int a)\n  {\n    return a * 2;\n  }\n}");

			string output = Run(solution, "SmartTagExecute", "A/I.cs:11:15", "Add to Interface").Replace("\r\n", "\n");

			string text = output.Substring(output.IndexOf("Text of " + Path.Combine(_Home, "A", "I.cs")));
			Assert.Contains("interface I\n{\n    int F(int a);\n    int G();\n}", text);
			Assert.DoesNotContain("«", text);
		}
	}
}
