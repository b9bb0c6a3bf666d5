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

		/// <summary>
		/// 162's Split With Statement (Refactor_SplitWithStatement) on `With q.P`, q a parameter: the qualifier q refers to
		/// a parameter, not to a type, so the With splits into `With q` around `With .P`, whose body is the block's own
		/// statements (the Visual Basic builder gives a With's body code from its first statement to the end of its last,
		/// and the generator writes the leading dot's member access as nothing).
		/// </summary>
		[Fact]
		public void SplitWithStatement_SplitsTheQualifierOfAParameterIntoAnOuterWith()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "W.vb");
			File.WriteAllText(file, "Class R\n    Public Name As String\nEnd Class\nClass Q\n    Public Property P As R\nEnd Class\nModule M\n    Sub S(q As Q)\n        With q.P\n            .Name = \"a\"\n        End With\n    End Sub\nEnd Module\n");

			string output = Run(file, "SmartTagExecute", "9:14", "Split With Statement").Replace("\r\n", "\n");

			Assert.Contains("    Sub S(q As Q)\n        With q\n            With .P\n                .Name = \"a\"\n            End With\n        End With\n    End Sub\n", output);
		}
	}
}
