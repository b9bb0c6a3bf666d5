using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Refactor_All to Refactor_Declarations providers in Visual Basic, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// ForEach to Linq on a Visual Basic loop that adds the matching items to a new list writes the list from a query of
		/// From, Where and Select clauses (the generator wrote each clause's name, which is empty, for the clause).
		/// </summary>
		[Fact]
		public void ForEachToLinq_InVisualBasic_WritesTheQuerysClauses()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "L.vb"), "Imports System.Collections.Generic\nClass C\n    Sub F(ByVal xs As List(Of Integer))\n        Dim r = New List(Of Integer)()\n        For Each x As Integer In xs\n            If x > 0 Then\n                r.Add(x)\n            End If\n        Next\n    End Sub\nEnd Class\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string output = Run(solution, "SmartTagExecute", "A/L.vb:5:9", "ForEach to Linq").Replace("\r\n", "\n");

			Assert.Contains("        Dim r = New List(Of Integer)()\n        r = (From x In xs Where x > 0 Select x).ToList()\n    End Sub\n", output);
		}
	}
}
