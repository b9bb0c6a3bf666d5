namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>True when the element ends before the other one starts.</summary>
		public bool EndsBefore(LanguageElement element)
		{
			return element != null && EndsBefore(element.Range.Start);
		}
		/// <summary>The range of the element's (first) name: its name range.</summary>
		public SourceRange FirstNameRange
		{
			get { return NameRange; }
		}
	}
}
