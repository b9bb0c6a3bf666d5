using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The linked identifiers (115), the marker engine (117), intelligent paste (131), 011's markers, four of 162's and 163's Reorder Attributes make their plug-ins from the start.</summary>
	public partial class StartTests
	{
		[Fact]
		public void LinkedIdentifiersMarkerEngineAndIntelligentPaste_MakeTheirPlugIns()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "class Point { }");

			Run(file);

			Assert.Contains("Plug-in made: ElmeLix.LinkedIdentifiersPlugIn", _Log);
			Assert.Contains("Plug-in made: ElmeLix.MultiDocumentLidEnginePlugIn", _Log);
			Assert.Contains("Plug-in made: DX_MarkerEngine.MarkerEnginePlugIn", _Log);
			Assert.Contains("Plug-in made: NorviDor.NorviDorPlugIn", _Log);
			// 011's markers, whose designer resources were missing too.
			Assert.Contains("Plug-in made: CR_Markers.MarkersPlugIn", _Log);
			// 162's and 163's, whose designer resources were missing too.
			foreach (string plugIn in new[] { "Refactor_Parallel.ConvertToParallelPlugIn", "Refactor_Parallel.ExecuteStatementAsynchronouslyPlugIn",
				"Refactor_Parallel.ExecuteStatementsPlugIn", "Refactor_Visibilities.RenameNamespaceToMatchFolderStructurePlugIn",
				"Refactor_ReorderAttributes.ReorderAttributesPlugIn" })
				Assert.Contains("Plug-in made: " + plugIn, _Log);
		}
	}
}
