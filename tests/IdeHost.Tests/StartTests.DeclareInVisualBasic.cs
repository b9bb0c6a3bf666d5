using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>003's Declare Local and Declare Field in Visual Basic, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Declare Local and Declare Field declare an undeclared name under Option Explicit On, in a lone file and in a
		/// one-project solution: the parser read no Option Explicit statement into the file, so the resolver took every
		/// file as Option Explicit Off, made up a late-bound local for the name and the providers found it declared.
		/// </summary>
		[Fact]
		public void DeclareLocalAndField_InVisualBasic_DeclareTheUndeclaredName()
		{
			string source = "Option Explicit On\nPublic Class C\n    Function Twice(a As Integer) As Integer\n        result = a * 2\n        Return result\n    End Function\nEnd Class\n";
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "L.vb"), source);
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "L.vb"), source);
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string local = Run(Path.Combine(_Home, "L.vb"), "SmartTagExecute", "4:9", "Declare Local").Replace("\r\n", "\n");
			string field = TextOf(Run(solution, "SmartTagExecute", "A/L.vb:4:9", "Declare Field"), "L.vb");

			Assert.Contains("As Integer\n        Dim result As Integer = 0\n        result = a * 2\n", local);
			Assert.Contains("Public Class C\n    Private result As Integer\n    Function Twice(", field);
		}
	}
}
