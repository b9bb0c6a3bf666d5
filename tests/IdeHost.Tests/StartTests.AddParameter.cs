using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Add Parameter (Refactor_Parameters) from its key, with the caret on the method's name: the new parameter
		/// goes first, Enter accepts its type and name fields (138's FieldAccept), and the call gets the argument before
		/// its literal (044's LanguageElementRestorer finds the parsed literal of the lite one).
		/// </summary>
		[Fact]
		public void AddParameter_AtTheFirstPosition_AddsTheArgumentBeforeTheCallsLiteral()
		{
			string solution = WriteOneFileSolution("P.cs", "class C\n{\n  int F(int a)\n  {\n    return a * 2;\n  }\n  int G()\n  {\n    return F(1);\n  }\n}\n");
			WriteShortcuts(new[] { "SmartTagExecute", "Add Parameter", "81", "True" }, new[] { "FieldAccept", "", "13", "False" });

			string output = Run(solution, "Keys", "A/P.cs:3:7", "Ctrl+Shift+Q, Enter, Enter");

			Assert.Contains(":\nclass C\n{\n  int F(object name, int a)\n  {\n    return a * 2;\n  }\n  int G()\n  {\n    return F(null, 1);\n  }\n}", output.Replace("\r\n", "\n"));
		}
	}
}
