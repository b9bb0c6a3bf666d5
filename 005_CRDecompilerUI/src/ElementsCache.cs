using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
	/// <summary>
	/// Maps the elements of a decompiled node's code back to the metadata they were built from,
	/// so that a selection in the code finds its declaration. An element with no entry, or null,
	/// is not added; a second entry for an element keeps the first.
	/// </summary>
	public class ElementsCache : Dictionary<LanguageElement, IMetaDataInfo> {
		public new void Add(LanguageElement element, IMetaDataInfo info) {
			if (element == null || ContainsKey(element))
				return;
			base.Add(element, info);
		}
	}
}
