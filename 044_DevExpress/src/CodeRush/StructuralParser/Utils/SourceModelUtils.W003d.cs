namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The member that overrides or implements args.Member in args.ActiveType, as the arguments say (an explicit implementation's name calculated or not).</summary>
		public static Member ImplementMember(MemberImplementationArgs args)
		{
			return Helpers.MemberImplementationHelper.ImplementMember(args);
		}
		/// <summary>
		/// The constructors of the member's type that an initialization of the member goes into: the static constructor
		/// for a static member, else the instance constructors, leaving out those that call another constructor of the
		/// type (: this(...)), where the called one initializes it. With <paramref name="stopAtFirst"/> the search ends
		/// at the first one found.
		/// </summary>
		public static LanguageElementCollection GetConstructorsForInitialization(LanguageElement member, bool isStatic, bool stopAtFirst)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			TypeDeclaration type = member == null ? null : member.Parent as TypeDeclaration;
			if (type == null)
				return result;
			for (int i = 0; i < type.NodeCount; i++)
			{
				Method constructor = type.Nodes[i] as Method;
				if (constructor == null || !constructor.IsConstructor || constructor.IsStatic != isStatic)
					continue;
				if (constructor.Initializer != null && constructor.Initializer.Target == InitializerTarget.This)
					continue;
				result.Add(constructor);
				if (stopAtFirst)
					break;
			}
			return result;
		}
		/// <summary>The whole range of the element: a parsed element's Range, else the union of the element's ranges (empty without any).</summary>
		public static SourceRange GetFullRange(IElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement != null)
				return languageElement.Range;
			SourceRange result = SourceRange.Empty;
			if (element.Ranges != null)
				foreach (TextRange textRange in element.Ranges)
				{
					SourceRange range = textRange;
					if (!range.IsEmpty)
						result = result.IsEmpty ? range : SourceRange.Union(result, range);
				}
			return result;
		}
	}
}
