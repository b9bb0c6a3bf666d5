namespace DevExpress.CodeRush.StructuralParser
{
	public sealed partial class ParameterList
	{
		/// <summary>A parameter put in the place of another through the view takes its place among the owner's nodes too.</summary>
		protected override void SetElement(int index, LanguageElement value)
		{
			if (_Owner != null)
				_Owner.ReplaceDetailNode(this[index], value);
			base.SetElement(index, value);
		}
	}
}
