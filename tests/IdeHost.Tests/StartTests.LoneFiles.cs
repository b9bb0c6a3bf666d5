using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>A file opened from the start with no solution, in the IDE's Miscellaneous Files project.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// A file opened with no solution joins the IDE's Miscellaneous Files project, which the core loads with the core
		/// library: with no project, Declare Local and Declare Field in a lone file found no System.Int32 and typed the
		/// declaration object.
		/// </summary>
		[Fact]
		public void DeclareLocalAndField_InALoneFile_TakeTheValuesType()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "L.cs");
			File.WriteAllText(file, "class C\n{\n    int Twice(int a)\n    {\n        result = a * 2;\n        return result;\n    }\n}\n");

			string local = Run(file, "SmartTagExecute", "5:9", "Declare Local").Replace("\r\n", "\n");
			string field = Run(file, "SmartTagExecute", "5:9", "Declare Field").Replace("\r\n", "\n");

			Assert.Contains("    {\n        int result = 0;\n        result = a * 2;\n", local);
			Assert.Contains("{\n    private int result;\n    int Twice(int a)\n", field);
		}
	}
}
