namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Property
	{
		/// <summary>The range of the property's ReadOnly keyword (Visual Basic); empty when none is written, as in C#.</summary>
		public SourceRange ReadOnlyRange { get; set; }
		/// <summary>The range of the property's WriteOnly keyword (Visual Basic); empty when none is written, as in C#.</summary>
		public SourceRange WriteOnlyRange { get; set; }
	}
}
