namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AccessSpecifiers
	{
		/// <summary>A read-only member (Visual Basic's ReadOnly property or field, C#'s readonly field): property to method clears it on the getter method it makes.</summary>
		public bool IsReadOnly { get { return Has(AccessSpecifiedElement.Modifiers.ReadOnly); } set { Set(AccessSpecifiedElement.Modifiers.ReadOnly, value); } }
	}
}
