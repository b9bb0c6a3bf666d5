namespace DevExpress.CodeRush.StructuralParser
{
	public partial class RegionDirective
	{
		/// <summary>The regions nested directly in this one (its region nodes).</summary>
		public RegionDirectiveCollection GetSubRegions()
		{
			RegionDirectiveCollection result = new RegionDirectiveCollection();
			foreach (object node in Nodes)
			{
				RegionDirective region = node as RegionDirective;
				if (region != null)
					result.Add(region);
			}
			return result;
		}
	}
}
