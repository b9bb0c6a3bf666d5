using System.Linq;
using System.Reflection;
using CR_Regions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>Region painting, through the regions plug-in, on a document of its own in the editor stand-in.</summary>
	public class RegionPaintingTests
	{
		static RegionsPlugIn _RegionsPlugIn;

		/// <summary>What the plug-in adds when the adornment service asks for a language element's decorations.</summary>
		static AdornmentSet Decorate(TextDocument document, LanguageElement element)
		{
			DecorateLanguageElementEventArgs ea = new DecorateLanguageElementEventArgs(document, null, null, element);
			typeof(EventNexus).GetMethod("OnDecorateLanguageElement", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { null, ea });
			return ea.Adornments;
		}

		[Fact]
		public void RegionPainting_PaintsANamedRegion_UntilToggledOff()
		{
			CodeProviderTests.Start();
			EditorDocument editor = Editor.Open("Regions.cs", "class P\n{\n  #region Fields\n  int a;\n  #endregion\n}\n");
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			document.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			document.FullParse();
			editor.SetCaret(6, 1);
			// Made, it is initialized as the loader's plug-ins are.
			if (_RegionsPlugIn == null)
				_RegionsPlugIn = new RegionsPlugIn();
			RegionDirective region = ((SourceFile)document.FileNode).Regions.Cast<RegionDirective>().Single();
			Assert.Equal("Fields", region.Name);
			var toggle = CodeRush.Actions.Get("ToggleRegionPainting");
			RegionOptions stored = RegionOptions.Load(OptRegionPainting.Storage);
			if (!stored.Enabled)
				toggle.DoExecute();

			AdornmentSet painted = Decorate(document, region);
			string holder = painted.Holders.Single(name => name != ZenmeRixAdornmentLayers.Outlining);
			Assert.Equal(new[] { "RegionStartLineDocAdornment", "RegionEndLineDocAdornment" }, painted[holder].Cast<object>().Select(a => a.GetType().Name));
			// The label shown when the region is collapsed.
			Assert.IsType<CollapsedDocAdornment>(painted[ZenmeRixAdornmentLayers.Outlining].Cast<object>().Single());

			toggle.DoExecute();
			Assert.False(RegionOptions.Load(OptRegionPainting.Storage).Enabled);
			Assert.Empty(Decorate(document, region).Holders);
			toggle.DoExecute();
			Assert.True(RegionOptions.Load(OptRegionPainting.Storage).Enabled);
		}
	}
}
