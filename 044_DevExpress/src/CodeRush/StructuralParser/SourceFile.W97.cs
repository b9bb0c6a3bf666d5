using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The Organize Members rule's member (w97).</summary>
	public partial class SourceFile
	{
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
