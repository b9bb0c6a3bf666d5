using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// 162's Use Implicit Line Continuation drops the underscore after a parameter's comma and keeps the one before a
		/// line that begins with a greater-than comparison, outside any attribute.
		/// </summary>
		[Fact]
		public void UseImplicitLineContinuation_KeepsTheUnderscoreBeforeAComparison()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "L.vb");
			File.WriteAllText(file, "Module M\n    Function F(a As Integer, _\n               b As Integer) As Boolean\n        Return a _\n            > b\n    End Function\nEnd Module\n");

			string output = Run(file, "SmartTagExecute", "2:31", "Use Implicit Line Continuation").Replace("\r\n", "\n");

			Assert.Contains("    Function F(a As Integer,\n               b As Integer) As Boolean\n        Return a _\n            > b\n", output);
		}
	}
}
