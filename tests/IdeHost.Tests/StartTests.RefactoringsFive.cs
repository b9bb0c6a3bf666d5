using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Add to Interface on an auto-implemented property, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Add to Interface on an auto-implemented property with a private setter adds its getter to the interface and
		/// writes the class's property again on one line (082's formatter broke the line before the setter's modifier,
		/// and before the keyword of an accessor with a modifier in a property laid out on lines).
		/// </summary>
		[Fact]
		public void AddToInterface_KeepsAnAutoImplementedPropertyOnOneLine()
		{
			string text = "interface IC\n{\n    void F();\n}\nclass C : IC\n{\n    public void F()\n    {\n    }\n    public int Y { get; private set; }\n}\n";
			string solution = WriteOneFileSolution("Ati.cs", text);

			string output = Run(solution, "SmartTagExecute", "A/Ati.cs:10:16", "Add to Interface").Replace("\r\n", "\n");

			Assert.Contains("interface IC\n{\n    int Y { get; }\n    void F();\n}\n", output);
			Assert.Contains("    }\n    public int Y { get; private set; }\n}\n", output);
		}
	}
}
