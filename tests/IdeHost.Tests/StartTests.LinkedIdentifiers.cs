using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The marker engine, intelligent paste and linked identifiers, from the start.</summary>
	public partial class StartTests
	{
		[Fact]
		public void TheMarkerEngineAndIntelligentPasteLoad()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			string output = Run(file);

			Assert.Contains("Plug-in DX_MarkerEngine.dll: loaded", output);
			Assert.Contains("Plug-in NorviDor.dll: loaded", output);
		}

		[Fact]
		public void RenameLinksALocalsDeclarationAndUses_AndTypingInOneChangesTheOthers()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Counter.cs");
			File.WriteAllText(file, "class Counter\n{\n  int Add()\n  {\n    int count = 1;\n    return count + count;\n  }\n}");

			// 162's Rename (without a product's licence it renames locals only) links the local's name at its
			// declaration and its uses (115's engine); the name typed in place of the selected one goes to the uses.
			string output = Run(file, "SmartTagExecute", "5:9-5:14", "Rename", "total");

			Assert.Contains("Text of " + file + ":\nclass Counter\n{\n  int Add()\n  {\n    int total = 1;\n    return total + total;\n  }\n}", output.Replace("\r\n", "\n"));
		}
	}
}
