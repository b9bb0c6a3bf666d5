namespace DevExpress.CodeAnalysis.Regions {
	/// <summary>
	/// What a region adornment draws: the old painter's whole region, or, with the new drawing, the marker at its
	/// start or at its end.
	/// </summary>
	public enum RegionAdornmentModelRoles { OldPainting, Start, End }
}
