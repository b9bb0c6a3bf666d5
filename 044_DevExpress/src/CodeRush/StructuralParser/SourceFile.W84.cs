namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceFile
	{
		/// <summary>Removes the file's regions (with the regions nested in them) that start on the line or after it: 0 removes all.</summary>
		public void RemoveRegionDirectivesFrom(int offset)
		{
			if (RegionRootNode == null)
				return;
			foreach (RegionDirective region in Regions)
				if (region.Range.Start.Line >= offset && region.Parent != null)
					region.Parent.RemoveNode(region);
		}
	}
}
