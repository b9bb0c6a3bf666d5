using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Visual Basic refactorings (Refactor_VBSpecific) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Convert to Is Nothing is offered on the name of an IsNothing call: a call had no name range (044's call took its
		/// name from the called reference but not the name's range, and the Visual Basic builder left the reference's
		/// empty), so the caret was never on the name.
		/// </summary>
		[Fact]
		public void ConvertToIsNothing_WritesIsNothingForTheCallAtItsName()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Check.vb");
			File.WriteAllText(file, "Class C\n    Function F(o As Object) As Integer\n        If IsNothing(o) Then Return 1\n        Return 2\n    End Function\nEnd Class");

			string text = Run(file, "SmartTagExecute", "3:12", "Convert to Is Nothing").Replace("\r\n", "\n");

			Assert.Contains("        If o Is Nothing Then Return 1\n", text);
		}
	}
}
