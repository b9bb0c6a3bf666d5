namespace DevExpress.CodeRush.StructuralParser
{
	public partial class RegionDirective
	{
		/// <summary>The length of the opening directive's keyword (#region).</summary>
		public int StartTokenLength { get { return "#region".Length; } }
	}
}
