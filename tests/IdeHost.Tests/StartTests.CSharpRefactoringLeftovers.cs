using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's C# refactorings of Refactor_All to Refactor_Loops, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Make Explicit and Introduce Local on the creation of a generic type write the type with its type arguments (029's
		/// type name of the expression was the generic declaration's name alone, <c>List</c>).
		/// </summary>
		[Fact]
		public void MakeExplicitAndIntroduceLocal_OnAGenericCreation_KeepTheTypeArguments()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Gen.cs");
			File.WriteAllText(file, "using System.Collections.Generic;\nclass C\n{\n    int F()\n    {\n        var list = new List<int>();\n        return new List<string>().Count + list.Count;\n    }\n}\n");

			Assert.Contains("\n        List<int> list = new List<int>();\n", Run(file, "SmartTagExecute", "6:10", "Make Explicit").Replace("\r\n", "\n"));
			Assert.Contains("\n        List<string> newList = new List<string>();\n        return newList.Count + list.Count;\n",
				Run(file, "SmartTagExecute", "7:16-7:34", "Introduce Local").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// Add Block Delimiters with the caret at the start of a keyword statement (<c>return</c>) under an <c>if</c> puts the
		/// braces around it (the statement at the caret was skipped for its parent, so nothing was offered).
		/// </summary>
		[Fact]
		public void AddBlockDelimiters_OnAReturnUnderAnIf_PutsItInBraces()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Block.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int a)\n    {\n        if (a > 0)\n            return 1;\n        return 0;\n    }\n}\n");

			Assert.Contains("\n        if (a > 0)\n        {\n            return 1;\n        }\n        return 0;\n",
				Run(file, "SmartTagExecute", "6:13", "Add Block Delimiters").Replace("\r\n", "\n"));
		}
	}
}
