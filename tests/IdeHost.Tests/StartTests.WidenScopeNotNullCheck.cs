using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Widen Scope on a local initialized from a value that the enclosing if checks is not null moves the
		/// declaration before the if and leaves the initialization inside it.
		/// </summary>
		[Fact]
		public void WidenScope_LeavesTheInitializationInsideANotNullCheck()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Guarded.cs");
			File.WriteAllText(file, "class C\n{\n    int F(string s)\n    {\n        if (s != null)\n        {\n            int n = s.Length;\n            return n;\n        }\n        return 0;\n    }\n}");

			string output = Run(file, "SmartTagExecute", "7:17", "Widen Scope").Replace("\r\n", "\n");

			Assert.Contains("        {\n            n = s.Length;\n", output);
		}
	}
}
