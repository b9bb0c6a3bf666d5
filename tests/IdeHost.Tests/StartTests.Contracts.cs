using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Out Parameters contract (Refactor_CreateMethodContract), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Out Parameters at a method's first statement assigns each out parameter the method never assigns its type's
		/// default value (the plug-in bound no refactoring to the provider).
		/// </summary>
		[Fact]
		public void OutParametersContract_AssignsTheUnassignedOutParameters()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Out.cs");
			File.WriteAllText(file, "class C\n{\n    bool F(string s, out int n, out string t)\n    {\n        return s != null;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "5:9", "Out Parameters").Replace("\r\n", "\n");

			Assert.Contains("    {\n        n = 0;\n        t = null;\n        return s != null;\n    }\n", output);
		}
	}
}
