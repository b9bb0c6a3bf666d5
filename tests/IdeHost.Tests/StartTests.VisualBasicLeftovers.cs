using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Introduce ForEach Action and Decompose Parameter in Visual Basic, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Introduce ForEach Action on a Visual Basic loop whose body is one call of a Sub taking the loop variable passes
		/// the Sub itself (AddressOf), the only form the provider is offered for in Visual Basic: it took a Function's
		/// signature for the delegate's and read the call's target from its child nodes, where the call has none, so
		/// nothing was written.
		/// </summary>
		[Fact]
		public void IntroduceForEachAction_InVisualBasic_PassesTheSubCalled()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Each.vb");
			File.WriteAllText(file, "Imports System.Collections.Generic\nClass C\n    Sub Show(x As Integer)\n    End Sub\n    Sub M(items As List(Of Integer))\n        For Each item As Integer In items\n            Show(item)\n        Next\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "6:9", "Introduce ForEach Action").Replace("\r\n", "\n");

			Assert.Contains("    Sub M(items As List(Of Integer))\n        items.ForEach(AddressOf Show)\n    End Sub\n", text);
		}

		/// <summary>
		/// Decompose Parameter on a Visual Basic parameter named as its type (p As P) passes the fields the method reads: the
		/// reference search took the type's name for a reference to the parameter (names ignore case), which no field read
		/// could stand for, so nothing was offered.
		/// </summary>
		[Fact]
		public void DecomposeParameter_InVisualBasic_OnAParameterNamedAsItsType()
		{
			Directory.CreateDirectory(Path.Combine(_Home, "A"));
			File.WriteAllText(Path.Combine(_Home, "A", "A.vbproj"), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
			File.WriteAllText(Path.Combine(_Home, "A", "D.vb"), "Class P\n    Public X As Integer\n    Public Y As Integer\nEnd Class\nClass C\n    Function F(p As P) As Integer\n        Return p.X + p.Y\n    End Function\n    Function G() As Integer\n        Dim q As New P()\n        Return F(q)\n    End Function\nEnd Class\n");
			string solution = Path.Combine(_Home, "One.sln");
			File.WriteAllText(solution, "Project(\"{F184B08F-C81C-45F6-A57F-5ABD9991F28F}\") = \"A\", \"A\\A.vbproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");

			string text = TextOf(Run(solution, "SmartTagExecute", "A/D.vb:6:16", "Decompose Parameter"), "D.vb");

			Assert.Contains("    Function F(ByVal x As Integer, ByVal y As Integer) As Integer\n        Return x + y\n", text);
			Assert.Contains("        Return F(q.X, q.Y)\n", text);
		}
	}
}
