namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Helpers of the extractions (extract method and property, introduce local): whether a point
	/// lies in an unsafe block, type declarations, signature names and name comparison.
	/// </summary>
	public static partial class SourceModelUtils
	{
		/// <summary>True when the element at the point, searched from the scope, is inside an unsafe block (unsafe { }).</summary>
		public static bool IsInsideUnsafe(LanguageElement scope, SourcePoint point)
		{
			if (scope == null)
				return false;
			for (LanguageElement element = scope.GetNodeAt(point); element != null; element = element.Parent)
				if (element is UnsafeStatement)
					return true;
			return false;
		}
		/// <summary>As CheckCanBeStatic(resolveResult, member, range), each reference resolved on its own.</summary>
		public static bool CheckCanBeStatic(IElement member, SourceRange range)
		{
			return CheckCanBeStatic(null, member, range);
		}
		/// <summary>True for a class, struct, interface, module, enum or delegate.</summary>
		public static bool IsTypeDeclaration(IElement element)
		{
			return LiteModelUtils.IsTypeDeclaration(element);
		}
		/// <summary>The element's name as a signature writes it (with its type arguments).</summary>
		public static string GetSignaturePart(IElement element)
		{
			return element == null ? string.Empty : LiteModelUtils.GetSignaturePart(element);
		}
		/// <summary>Whether two elements have the same name, with or without case as their language compares them.</summary>
		public static bool NamesMatch(IElement first, IElement second)
		{
			return LiteModelUtils.NamesMatch(first, second);
		}
	}
}
