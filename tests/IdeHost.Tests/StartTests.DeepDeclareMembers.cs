using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's Declare Class, Struct and Interface: the members the new type is used with, declared after it.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Class, Struct and Interface on a parameter's type declare the member called on the parameter (placed
		/// through the target picker): the deep declare looked for the reference's variable among parameters by the lite
		/// model's element type, which the parameter of the element model doesn't report, so it took none of its uses.
		/// </summary>
		[Fact]
		public void DeclareClassStructInterface_DeclareTheMemberCalledOnAParameterOfTheNewType()
		{
			foreach (string kind in new[] { "Class", "Struct", "Interface" })
			{
				if (Directory.Exists(_Home))
					Directory.Delete(_Home, true);
				string type = kind == "Interface" ? "IBox" : "Box";
				string solution = WriteOneFileSolution("U.cs", "using System;\nclass C\n{\n    public void Use(" + type + " b)\n    {\n        b.Open(1);\n    }\n}\n");
				WriteShortcuts(new[] { "SmartTagExecute", "Declare " + kind, "81", "True" }, new[] { "Target Picker Accept", "", "13", "False" });

				string declared = TextOf(Run(solution, "Keys", "A/U.cs:4:21", "Ctrl+Shift+Q, Enter"), type + ".cs");

				Assert.True(declared.Contains(kind == "Interface" ? "    void Open(int param1);\n" : "    public void Open(int param1)\n    {\n"), declared + _Log);
			}
		}
	}
}
