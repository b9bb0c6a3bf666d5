using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Keeps elements of the given kinds, or elements that are instances of the given types.</summary>
	public class ElementTypeFilter : ElementFilterBase
	{
		readonly LanguageElementType[] _ElementTypes;
		readonly Type[] _Types;

		public ElementTypeFilter(params LanguageElementType[] elementTypes)
		{
			_ElementTypes = elementTypes ?? new LanguageElementType[0];
			_Types = new Type[0];
		}
		public ElementTypeFilter(params Type[] types)
		{
			_ElementTypes = new LanguageElementType[0];
			_Types = types ?? new Type[0];
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			LanguageElementType elementType = element.ElementType;
			for (int i = 0; i < _ElementTypes.Length; i++)
				if (_ElementTypes[i] == elementType)
					return true;
			for (int i = 0; i < _Types.Length; i++)
				if (_Types[i] != null && _Types[i].IsInstanceOfType(element))
					return true;
			return false;
		}
	}
}
