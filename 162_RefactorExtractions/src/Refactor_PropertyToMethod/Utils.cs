/*
 * Maps a parsed element to property, getter or setter, finds the enclosing property, and builds
 * linked-text tags for generated names.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using Locator = DevExpress.CodeRush.StructuralParser.ParserServices;

namespace Refactor_PropertyToMethod
{
	public class Utils
	{
		public static DevExpress.CodeRush.StructuralParser.Property GetActiveProperty(DevExpress.CodeRush.StructuralParser.LanguageElement active)
		{
			ActiveElementType elementType = Utils.GetElementType(active);
			if (elementType == ActiveElementType.Invalid)
				return null;
			return GetActiveProperty(active, elementType);
		}
		/// <summary>
		/// A Property element is returned as is. Otherwise the method walks up to the nearest
		/// Property parent, which gives null when none exists.
		/// </summary>
		public static DevExpress.CodeRush.StructuralParser.Property GetActiveProperty(DevExpress.CodeRush.StructuralParser.LanguageElement active, ActiveElementType elementType)
		{
			if (active == null)
				return null;
			if (elementType == ActiveElementType.Property)
				return active as DevExpress.CodeRush.StructuralParser.Property;

			return active.GetParent(LanguageElementType.Property) as DevExpress.CodeRush.StructuralParser.Property;
		}
		/// <summary>
		/// Any element kind other than the three listed maps to Invalid.
		/// </summary>
		public static ActiveElementType GetElementType(DevExpress.CodeRush.StructuralParser.LanguageElement element)
		{
			if (element == null)
				return ActiveElementType.Invalid;

			ActiveElementType elementType = ActiveElementType.Invalid;
			switch (element.ElementType)
			{
				case LanguageElementType.Property:
					elementType = ActiveElementType.Property;
					break;
				case LanguageElementType.PropertySetter:
					elementType = ActiveElementType.Setter;
					break;
				case LanguageElementType.PropertyGetter:
					elementType = ActiveElementType.Getter;
					break;
			}

			return elementType;
		}

		/// <summary>
		/// Null or empty values give an empty string. Otherwise the group is prefix "+" value, so
		/// prefix "grp" with value "Name" yields group "grp+Name". That group is passed together
		/// with the propagation name.
		/// </summary>
		public static string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroupPrefix)
		{
			string result = String.Empty;
			if (String.IsNullOrEmpty(value))
				return result;

			propagationGroupPrefix = String.Format("{0}+{1}",propagationGroupPrefix,value);
			return CodeRush.StrUtil.AddMultiLinkTagsToText(value, new string[] { propagation.ToString(), propagationGroupPrefix });
		}
	}
}
