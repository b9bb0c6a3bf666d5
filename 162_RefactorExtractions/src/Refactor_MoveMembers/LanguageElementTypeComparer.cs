/*
 * Orders language elements by kind: types first, then fields, methods, properties, events and
 * everything else. Within one kind, abstract members come before non-abstract ones, and names
 * break any remaining tie.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
namespace Refactor_MoveMembers
{
	public class LanguageElementTypeComparer : IComparer
    {
		#region IComparer Members
		
		/// <summary>
		/// Sorts the higher weight first: a Method (3) against a Property (2) gives -1, so the
		/// method comes first. If either argument is not a LanguageElement, the two compare equal.
		/// Equal weights fall back to abstract-first, then to string.Compare on the names, which is
		/// culture-sensitive.
		/// </summary>
		public int Compare(object x, object y)
        {
            LanguageElement xElement = x as LanguageElement;
            LanguageElement yElement = y as LanguageElement;
            if (xElement == null || yElement == null)
                return 0;
            int xWeight = GetElementWeight(xElement);
            int yWeight = GetElementWeight(yElement);
            if (xWeight == yWeight)
            {
                bool xIsAbstract = IsAbstract(xElement);
                bool yIsAbstract = IsAbstract(yElement);
                if (xIsAbstract == yIsAbstract)
                    return string.Compare(xElement.Name, yElement.Name);
                return xIsAbstract ? -1 : 1;
            }
            return xWeight > yWeight ? -1 : (xWeight < yWeight ? 1 : 0);
        }
		#endregion
		/// <summary>
		/// Only AccessSpecifiedElement instances can be abstract here; any other element counts as
		/// non-abstract.
		/// </summary>
		bool IsAbstract(LanguageElement xElement)
        {
            AccessSpecifiedElement accessSpecifiedElement = xElement as AccessSpecifiedElement;
            return accessSpecifiedElement != null && accessSpecifiedElement.IsAbstract;
        }
        /// <summary>
        /// Any element that is none of these kinds gets weight 0 and sorts after all of them.
        /// </summary>
        int GetElementWeight(LanguageElement xElement)
        {
            if (xElement is TypeDeclaration)
                return 5;
            if (xElement is BaseVariable)
                return 4;
            if (xElement is Method)
                return 3;
            if (xElement is Property)
                return 2;
            if (xElement is Event)
                return 1;
            return 0;
        }
	}
}
