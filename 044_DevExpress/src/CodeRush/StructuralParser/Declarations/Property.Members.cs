namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Property
	{
		/// <summary>
		/// Takes the parentheses of a parameter list from another property's ParensRange (its
		/// first and last characters); an empty range leaves the property without parentheses.
		/// </summary>
		public void SetParensRange(SourceRange range)
		{
			if (range.IsEmpty)
			{
				ParamOpenRange = SourceRange.Empty;
				ParamCloseRange = SourceRange.Empty;
				return;
			}
			ParamOpenRange = new SourceRange(range.Start, range.Start.OffsetPoint(0, 1));
			ParamCloseRange = new SourceRange(range.End.OffsetPoint(0, -1), range.End);
		}

		/// <summary>Visual Basic: the property is written with parentheses after its name though it has no parameters (Property P() As Integer).</summary>
		public bool GenerateParens { get; set; }
		/// <summary>The property has a modifier written besides its visibility (static, abstract, extern, ...).</summary>
		public bool HasAccessSpecifiers { get { return AccessSpecifiers.Flags != 0; } }

		/// <summary>An indexer's opening bracket: its parameter list's opening delimiter.</summary>
		public SourceRange IndexOpenRange { get { return ParamOpenRange; } }
		/// <summary>An indexer's closing bracket: its parameter list's closing delimiter.</summary>
		public SourceRange IndexCloseRange { get { return ParamCloseRange; } }
	}
}
