using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>The number of lines the parsed file spans (the project painter sizes a file by it).</summary>
		public int LinesCount { get { return Range.LineCount; } }

		/// <summary>Removes the file's regions (with the regions nested in them) that start on the line or after it: 0 removes all.</summary>
		public void RemoveRegionDirectivesFrom(int offset)
		{
			if (RegionRootNode == null)
				return;
			foreach (RegionDirective region in Regions)
				if (region.Range.Start.Line >= offset && region.Parent != null)
					region.Parent.RemoveNode(region);
		}

		// The Organize Members rule's member.
		/// <summary>The start of the chain of the file's directive blocks (#region/#endregion, #if/#endif), read from its directives.</summary>
		public FullDirective FullDirectiveRootNode
		{
			get
			{
				List<LanguageElement> directives = new List<LanguageElement>();
				foreach (LanguageElement directive in CompilerDirectives)
					directives.Add(directive);
				List<LanguageElement> regions = new List<LanguageElement>();
				foreach (LanguageElement region in Regions)
					regions.Add(region);
				return FullDirective.BuildRoot(directives, regions);
			}
		}
	}
}
