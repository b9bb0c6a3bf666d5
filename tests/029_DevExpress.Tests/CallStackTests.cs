using System.Linq;
using DevExpress.CodeRush.Core.CallStack;
using Xunit;

namespace CoreTests {
	/// <summary>
	/// The call-stack navigation's parser (which the debugger visualizer's stack frames and exception
	/// window rest on): a stack trace's lines give each frame's type, member, parameters and place.
	/// </summary>
	public class CallStackTests {
		[Fact]
		public void ReadsTheFramesOfAStackTrace() {
			CallStackInfo stack = CallStackParser.ParseStackTrace(
				"   at MyApp.Calc.Add(Int32 a, Int32& total) in C:\\src\\Calc.cs:line 12\r\n" +
				"   at MyApp.Program.Main(String[] args) in C:\\src\\Program.cs:line 5");

			Assert.Equal(2, stack.Count);
			StackLineInfo add = stack[0];
			Assert.Equal("MyApp", add.Type.Namespace);
			Assert.Equal("Calc", add.Type.Name);
			Assert.Equal("Add", add.MemberName);
			Assert.Equal(new[] { "a", "total" }, add.Parameters.Select(p => p.Name));
			// A parameter passed by reference (Int32&) is a ref parameter.
			Assert.False(add.Parameters[0].IsRef);
			Assert.True(add.Parameters[1].IsRef);
			Assert.Equal(12, add.LineNumber);
			Assert.Equal("C:\\src\\Calc.cs", add.FileName);
			Assert.Equal("Main", stack[1].MemberName);
		}

		[Fact]
		public void ReadsAValueInBracesWhole() {
			// The debugger's call stack window shows a structure's value in braces, commas included.
			StackLineInfo move = CallStackParser.ParseCallStackLine(
				"MyApp.exe!MyApp.Board.Move(MyApp.Cell from = {Row=1, Column=2}, int steps = 3) Line 12 C#");

			Assert.Equal(new[] { "from", "steps" }, move.Parameters.Select(p => p.Name));
			Assert.Equal("{Row=1, Column=2}", move.Parameters[0].Value);
			Assert.Equal("3", move.Parameters[1].Value);
		}

		[Fact]
		public void PrintsAndMergesFrames() {
			CallStackInfo stack = CallStackParser.ParseStackTrace(
				"   at MyApp.Calc.Add(Int32 a, Int32 b) in C:\\src\\Calc.cs:line 12");
			Assert.Equal("MyApp.Calc.Add(Int32 a, Int32 b) in C:\\src\\Calc.cs line 12", stack[0].ToString());

			// Lines that only carry text have no type and still merge with each other.
			StackLineInfo end = CallStackParser.ParseCallStackLine("--- End of inner exception stack trace ---");
			Assert.True(end.CanMerge(CallStackParser.ParseCallStackLine("--- End of inner exception stack trace ---")));
		}
	}
}
