namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>How two names are compared when members are looked up by name.</summary>
	public enum PrimitiveComparisonTypes
	{
		/// <summary>Case-sensitive or not, as the language of the searched element is.</summary>
		LanguageCaseSensitivity
	}

	/// <summary>Accepts the elements of one element type.</summary>
	public class CRByElementType : ElementFilterBase
	{
		readonly LanguageElementType _ElementType;

		public CRByElementType(LanguageElementType elementType)
		{
			_ElementType = elementType;
		}

		public override bool Apply(IElement element)
		{
			return element != null && element.ElementType == _ElementType;
		}
	}

	/// <summary>Calls the criterion it wraps for each element and accepts what that criterion accepts.</summary>
	public class CRCallByName : ElementFilterBase
	{
		readonly IElementFilter _Criterion;

		public CRCallByName(IElementFilter criterion)
		{
			_Criterion = criterion;
		}

		public override bool Apply(IElement element)
		{
			return _Criterion != null && _Criterion.Apply(element);
		}
		public override bool SkipChildren(IElement element)
		{
			return _Criterion != null && _Criterion.SkipChildren(element);
		}
	}

	/// <summary>Member searches on type declarations.</summary>
	public static class TypeElementMembers
	{
		/// <summary>The members with this name (overloads included), compared as the comparison type says.</summary>
		public static IElementCollection FindMembersByName(this ITypeElement type, string name, PrimitiveComparisonTypes comparison)
		{
			// Metadata types (no project) compare case-sensitively.
			bool ignoreCase = type.Project != null && !type.Project.IsCaseSensitive(type);
			IElementCollection result = new IElementCollection();
			foreach (IElement member in type.GetAllMembers(false))
				if (string.Compare(member.Name, name, ignoreCase) == 0)
					result.Add(member);
			return result;
		}

		/// <summary>The members the type declares.</summary>
		public static IElementCollection GetAllMembers(this ITypeElement type, bool findRecursive)
		{
			IElementCollection result = new IElementCollection();
			if (type != null && type.Members != null)
				result.AddRange(type.Members);
			return result;
		}

		/// <summary>The elements of the collection that the criterion accepts, in their order.</summary>
		public static IElementCollection FindByCriteria(this IElementCollection elements, ElementFilterBase criterion)
		{
			return criterion.Apply(elements);
		}

		/// <summary>True when the type is, or descends from, System.Windows.Markup.MarkupExtension.</summary>
		public static bool IsXamlMarkupExtension(this ITypeElement type)
		{
			if (type == null)
				return false;
			if (type.FullName == "System.Windows.Markup.MarkupExtension")
				return true;
			foreach (ITypeElement baseType in type.GetBaseTypes())
				if (IsXamlMarkupExtension(baseType))
					return true;
			return false;
		}
	}
}
