namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>Every parameter declared within this method: its own, then those of the anonymous methods and lambdas in its body, in tree order.</summary>
		public LanguageElementCollection AllParameters
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				foreach (LanguageElement element in this)
					if (element is Param)
						result.Add(element);
				return result;
			}
		}
	}
}
