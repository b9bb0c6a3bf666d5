using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's refactorings of Refactor_All to Refactor_Loops on Visual Basic code, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// ForEach to For on a Visual Basic For Each over an array writes a For loop whose counter is declared As Integer:
		/// the loop ElementBuilder.BuildFor makes declares its counter among the initializers, typed int, which the Visual
		/// Basic generator wrote as a declaration statement ("For Dim i As int = 0").
		/// </summary>
		[Fact]
		public void ForEachToFor_InVisualBasic_DeclaresTheCounterAsInteger()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Loop.vb");
			File.WriteAllText(file, "Class C\n    Sub M(items As Integer())\n        For Each item As Integer In items\n            Console.WriteLine(item)\n        Next\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "3:9", "ForEach to For").Replace("\r\n", "\n");

			Assert.Contains("        For i As Integer = 0 To items.Length - 1\n            Console.WriteLine(items(i))\n        Next\n", text);
		}

		/// <summary>
		/// Introduce Using Statement is offered on a Visual Basic local of a disposable type named through the file's
		/// Imports: the Visual Basic parser listed no Imports in the file's imported namespaces, so the type resolved to
		/// nothing and the local was not taken as disposable.
		/// </summary>
		[Fact]
		public void IntroduceUsing_InVisualBasic_ResolvesATypeImportedByTheFile()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Reader.vb");
			File.WriteAllText(file, "Imports System.IO\nClass C\n    Sub M()\n        Dim r As New StringReader(\"a\")\n        Console.WriteLine(r.ReadLine())\n    End Sub\nEnd Class\n");

			string text = Run(file, "SmartTagExecute", "4:13", "Introduce Using Statement").Replace("\r\n", "\n");

			Assert.Contains("        Using r As StringReader = New StringReader(\"a\")\n            Console.WriteLine(r.ReadLine())\n        End Using\n", text);
		}
	}
}
