namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The innermost region (#region ... #endregion) of the file that holds the element, or null.</summary>
		public RegionDirective ParentRegion
		{
			get
			{
				SourceFile file = FileNode;
				if (file == null)
					return null;
				RegionDirective result = null;
				foreach (RegionDirective region in file.Regions)
					if (region.Range.Contains(Range) && (result == null || result.Range.Contains(region.Range)))
						result = region;
				return result;
			}
		}
		/// <summary>Whether the element stands among this one's nodes, at any depth below them (the counterpart of HasInDetails).</summary>
		public bool HasInNodes(LanguageElement element)
		{
			for (; element != null; element = element.Parent)
				if (element.Parent == this)
					return !element.IsDetailNode;
			return false;
		}
	}
}
