namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Questions asked of any method, parsed or loaded from metadata.</summary>
	public static class MethodElementExtensions
	{
		/// <summary>
		/// True for a program's entry point: a method named Main in any case, or _tmain in C++. A
		/// method without a name is none.
		/// </summary>
		public static bool IsMainProcedure(this IMethodElement method)
		{
			if (method == null || string.IsNullOrEmpty(method.Name))
				return false;
			if (ParserServices.LanguageService != null && ParserServices.LanguageService.IsCPlusPlus)
				if (method.Name == "_tmain") // Managed C++
					return true;
			return method.Name.ToLower() == "main";
		}
	}
}
