namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	public partial class CSharpCodeGen
	{
		/// <summary>The regions of the body being written (RegionsInBody), whose #region lines go around its nodes.</summary>
		internal RegionsInBody Regions { get; set; }

		/// <summary>A file's nodes, with the regions among them.</summary>
		protected override void GenerateElementList(LanguageElement element)
		{
			RegionsInBody regions = element is SourceFile ? RegionsInBody.Begin(this, element) : null;
			base.GenerateElementList(element);
			if (regions != null)
				regions.End();
		}

		/// <summary>A node of the body being written gets the region lines it needs before it.</summary>
		public override void GenerateElement(LanguageElement element)
		{
			if (Regions != null && element != null && !element.IsRemoved && element.Parent == Regions.Parent)
				Regions.Before(element);
			base.GenerateElement(element);
		}
	}
}
