/*
 * Filters and resolves parser elements for the metric classes. GetElementsListByElementsTypes
 * walks an enumeration and keeps the IElement items whose ElementType appears in a type list, with
 * ContatinElementType doing the lookup. GetAllBaseTypes resolves a type's base types through
 * SourceTreeResolver and converts each one to a LanguageElement.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.StructuralParser;


namespace MivoVo.Metrics
{
    public static class MetricHelper
    {
        public static ArrayList GetAllBaseTypes(TypeDeclaration type)
        {
            // Returns null only when the resolver returns null; an empty resolved array gives an
            // empty ArrayList. The result is a fresh copy of the filled list.
            SourceTreeResolver resolver = new SourceTreeResolver();
            ITypeElement[] baseTypes = resolver.ResolveAllBaseTypes(type);
            if (null == baseTypes)
                return null;

            int count = baseTypes.Length;
            ArrayList resultList = new ArrayList();
            for (int i = 0; i < count; i++)
            {
                LanguageElement el = ((IElement)baseTypes[i]).ToLanguageElement();
                resultList.Add(el);
            }

            return new ArrayList(resultList);
        }

        /// <summary>
        /// Passes the params array as an IList to the general overload.
        /// </summary>
        public static ArrayList GetElementsListByElementsTypes(IEnumerable elementsList, params LanguageElementType[] typesList)
        {
            return GetElementsListByElementsTypes(elementsList, (IList)typesList);
        }

        public static ArrayList GetElementsListByElementsTypes(IEnumerable elementsList, IList typesList)
        {
            // A null input or an empty type list gives null, while no matches give an empty list,
            // so callers must handle both.
            if (null == elementsList || null == typesList || 0 == typesList.Count)
                return null;

            ArrayList list = new ArrayList();
            IEnumerator enumerator = elementsList.GetEnumerator();
            if (null == enumerator)
                return null;

            while (enumerator.MoveNext())
            {
                IElement element = enumerator.Current as IElement;
                if (null != element)
                {
                    LanguageElementType elType = element.ElementType;
                    if (ContatinElementType(elType, typesList))
                        list.Add(element);
                }
            }


            return list;
        }

        private static bool ContatinElementType(LanguageElementType elementType, IList typesList)
        {
            if (null == typesList || 0 == typesList.Count)
                return false;

            // A type-list entry that is not a LanguageElementType makes the cast throw; the catch
            // returns false, so later entries are not checked either.
            try
            {
                for (int i = 0; i < typesList.Count; i++)
                {
                    LanguageElementType el = (LanguageElementType)typesList[i];
                    if (el == elementType)
                        return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
