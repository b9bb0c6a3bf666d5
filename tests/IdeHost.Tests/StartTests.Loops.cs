using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's For to ForEach (Refactor_Loops) on a for loop over an array's length: the array (the length's qualifier) is
		/// iterated, its element indexed by the loop variable becomes the foreach variable, and the index still used keeps a
		/// counter declared on a line of its own.
		/// </summary>
		[Fact]
		public void ForToForEach_IteratesTheArray_AndKeepsTheUsedIndex()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Loop.cs");
			File.WriteAllText(file, "class C\n{\n    void F(int[] arr)\n    {\n        for (int i = 0; i < arr.Length; i++)\n        {\n            System.Console.WriteLine(arr[i]);\n            System.Console.WriteLine(i);\n        }\n    }\n}\n");

			Assert.Contains("Text of " + file + ":\nclass C\n{\n    void F(int[] arr)\n    {\n        int i = 0;\n        foreach (int arrItem in arr)\n        {\n            System.Console.WriteLine(arrItem);\n            System.Console.WriteLine(i);\n            i = i + 1;\n        }\n    }\n}\n",
				Run(file, "SmartTagExecute", "5:10", "For to ForEach").Replace("\r\n", "\n"));
		}

		/// <summary>
		/// For to ForEach in a one-project solution, where the reference search runs over the solution's parsed model:
		/// the index still used in the body keeps its counter declaration and increment.
		/// </summary>
		[Fact]
		public void ForToForEach_InASolution_KeepsTheUsedIndex()
		{
			string solution = WriteOneFileSolution("Loop.cs", "class C\n{\n    void F(int[] arr)\n    {\n        for (int i = 0; i < arr.Length; i++)\n        {\n            System.Console.WriteLine(arr[i]);\n            System.Console.WriteLine(i);\n        }\n    }\n}\n");

			Assert.Contains("Text of " + Path.Combine(_Home, "A", "Loop.cs") + ":\nclass C\n{\n    void F(int[] arr)\n    {\n        int i = 0;\n        foreach (int arrItem in arr)\n        {\n            System.Console.WriteLine(arrItem);\n            System.Console.WriteLine(i);\n            i = i + 1;\n        }\n    }\n}\n",
				Run(solution, "SmartTagExecute", "A/Loop.cs:5:10", "For to ForEach").Replace("\r\n", "\n"));
		}
	}
}
