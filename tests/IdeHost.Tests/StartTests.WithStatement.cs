using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Inline With Statement (Refactor_WithStatement) on a Visual Basic With block writes the block's object before
		/// each leading dot and drops the block: the Visual Basic builder reads `.Name` in a With block as a reference
		/// qualified by a member access at the dot, the With's object.
		/// </summary>
		[Fact]
		public void InlineWithStatement_WritesTheObjectBeforeEachLeadingDot()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "W.vb");
			File.WriteAllText(file, "Class P\n    Public Name As String\n    Public Age As Integer\nEnd Class\nModule M\n    Sub S(p As P)\n        With p\n            .Name = \"a\"\n            .Age = 3\n        End With\n    End Sub\nEnd Module\n");

			string output = Run(file, "SmartTagExecute", "7:9", "Inline With Statement").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nClass P\n    Public Name As String\n    Public Age As Integer\nEnd Class\nModule M\n    Sub S(p As P)\n        p.Name = \"a\"\n        p.Age = 3\n    End Sub\nEnd Module\n", output);
		}
	}
}
