using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Out Parameters contract (Refactor_CreateMethodContract) and Move Declaration Near Reference (Refactor_Declarations), from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Out Parameters at a method's first statement assigns each out parameter the method never assigns its type's
		/// default value (the plug-in binds its refactoring to the provider).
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

		/// <summary>
		/// Move Declaration Near Reference moves a local's declaration down above its first use (its references restore
		/// into the open document's tree, the one its declaration is in, so their scopes match).
		/// </summary>
		[Fact]
		public void MoveDeclarationNearReference_MovesTheDeclarationAboveItsFirstUse()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Near.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int c)\n    {\n        int b;\n        c = c + 1;\n        c = c * 2;\n        c = c - 3;\n        b = c;\n        return b;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "5:13", "Move Declaration Near Reference").Replace("\r\n", "\n");

			Assert.Contains("    {\n        c = c + 1;\n        c = c * 2;\n        c = c - 3;\n        int b;\n        b = c;\n", output);
		}
	}
}
