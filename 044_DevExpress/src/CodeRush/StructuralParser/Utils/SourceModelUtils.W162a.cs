namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>Whether the element's name (as a signature writes it) is the name given, with or without case as its language compares names.</summary>
		public static bool NamesMatch(IElement element, string name)
		{
			return LiteModelUtils.NamesMatch(element, name);
		}
	}
}
