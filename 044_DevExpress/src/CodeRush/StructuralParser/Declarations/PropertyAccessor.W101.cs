namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class PropertyAccessor
	{
		/// <summary>Where an override keyword written on the accessor itself stands (C++/CLI); empty when none is written (w101, safe rename takes it out).</summary>
		public SourceRange OverrideRange { get; set; }
		/// <summary>Where a virtual keyword written on the accessor itself stands (C++/CLI); empty when none is written (w101).</summary>
		public SourceRange VirtualRange { get; set; }
	}
}
