namespace DevExpress.CodeRush.VisualizePlugins.Regions {
	/// <summary>How regions are painted: the classic painter (a line over the region with its name and a collapsed
	/// marker), or the Roslyn drawing (a marker at the region's start and one at its end).</summary>
	public enum RegionPaintingType { Classic, Roslyn }
}
