using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>044's project loader reads the IDE's framework number as its own version, 4.7 to 4.8 too.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Convert to Parallel (4.0 or later) is applied in a project targeting 4.0 (read as 3.5 before) and one targeting
		/// 4.8 (a number the loader did not know).
		/// </summary>
		[Theory]
		[InlineData("net40")]
		[InlineData("net48")]
		public void ConvertToParallel_IsOfferedFrom40To48(string framework)
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n  void F(int[] a)\n  {\n    for (int i = 0; i < 10; i++)\n      a[i] = i;\n  }\n}");
			File.WriteAllText(Path.Combine(_Home, "A", "A.csproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>" + framework + "</TargetFramework></PropertyGroup></Project>");

			string output = Run(solution, "SmartTagExecute", "A/P.cs:5:6", "Convert to Parallel");

			Assert.Contains("Parallel.For(0, 10, i =>", output);
		}
	}
}
