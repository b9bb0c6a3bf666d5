using System;

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The instance constructors of the type's base class with parameters, other than its private ones, that the type
		/// declares no constructor for with the same parameter types: the constructors it can take over.
		/// With <paramref name="stopAtFirst"/> the search ends at the first one found (enough to tell that one is missing).
		/// </summary>
		public static IElementCollection GetMissingConstructors(ITypeElement type, bool stopAtFirst)
		{
			if (type == null)
				return new IElementCollection();
			IElementCollection types = new IElementCollection();
			types.Add(type);
			return GetMissingConstructors(types, stopAtFirst);
		}
		/// <summary>
		/// The base class constructors that none of the types declares (the types are parts of one class,
		/// such as the designer part holding InitializeComponent and the type itself): see above.
		/// </summary>
		public static IElementCollection GetMissingConstructors(IElementCollection types, bool stopAtFirst)
		{
			IElementCollection result = new IElementCollection();
			if (types == null)
				return result;
			ITypeElement baseType = null;
			IElementCollection declared = new IElementCollection();
			foreach (IElement element in types)
			{
				ITypeElement type = element as ITypeElement;
				if (type == null)
					continue;
				if (baseType == null)
					baseType = type.GetBaseType();
				foreach (IElement constructor in GetConstructors(type, true))
					declared.Add(constructor);
			}
			if (baseType == null)
				return result;
			foreach (IElement element in GetConstructors(baseType, true))
			{
				IMethodElement constructor = (IMethodElement)element;
				if (constructor.Visibility == MemberVisibility.Private || IsDefaultConstructor(constructor) || HasConstructorLike(declared, constructor))
					continue;
				result.Add(constructor);
				if (stopAtFirst)
					break;
			}
			return result;
		}
		static bool HasConstructorLike(IElementCollection constructors, IMethodElement constructor)
		{
			foreach (IElement element in constructors)
				if (ParameterTypesMatch(((IMethodElement)element).Parameters, constructor.Parameters))
					return true;
			return false;
		}
		static bool ParameterTypesMatch(IParameterElementCollection first, IParameterElementCollection second)
		{
			int count = first == null ? 0 : first.Count;
			if (count != (second == null ? 0 : second.Count))
				return false;
			for (int i = 0; i < count; i++)
			{
				ITypeReferenceExpression firstType = first[i].Type, secondType = second[i].Type;
				if (firstType == null || secondType == null || first[i].Direction != second[i].Direction
					|| !string.Equals(firstType.FullName, secondType.FullName, StringComparison.Ordinal))
					return false;
			}
			return true;
		}
		/// <summary>The interface member the member implements, or null.</summary>
		public static IMemberElement GetInterfaceImplementedMember(IMemberElement member)
		{
			IMemberElement interfaceMember;
			return IsInterfaceImplementedMember(member, out interfaceMember) ? interfaceMember : null;
		}
	}
}
