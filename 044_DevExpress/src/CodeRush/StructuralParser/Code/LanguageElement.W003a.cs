namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>The property accessor (get or set) this element is in, or null; as GetParentEventAccessor.</summary>
		public PropertyAccessor GetParentPropertyAccessor() { return Parent == null ? null : Parent.GetPropertyAccessor(); }
	}
}
