using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 003's Reverse For Loop in Visual Basic reverses a loop that declares its counter, which 044's model keeps as
		/// the loop's implicit variable, not among its initializers.
		/// </summary>
		[Fact]
		public void ReverseForLoop_InBasic_ReversesALoopThatDeclaresItsCounter()
		{
			string text = RunOnFile("Loop.vb", "Module M\n    Sub F()\n        For i As Integer = 0 To 9\n            System.Console.WriteLine(i)\n        Next\n    End Sub\nEnd Module\n",
				"SmartTagExecute", "3:9", "Reverse For Loop");

			Assert.Contains("        For i As Integer = 9 To 0 Step -1\n            System.Console.WriteLine(i)\n        Next\n", text);
		}
	}
}
