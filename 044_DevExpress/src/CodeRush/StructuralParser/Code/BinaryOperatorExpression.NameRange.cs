namespace DevExpress.CodeRush.StructuralParser
{
	public partial class BinaryOperatorExpression
	{
		/// <summary>
		/// An operation has no name: its name range is the whole operation (as the lite model's conversion gives it),
		/// unless a parser set one.
		/// </summary>
		public override SourceRange NameRange
		{
			get
			{
				SourceRange range = base.NameRange;
				return range.IsEmpty ? Range : range;
			}
			set { base.NameRange = value; }
		}
	}
}
