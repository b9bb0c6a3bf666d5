/*
 * Pluggable parts for a recursive search over related code elements. Equality comparers decide
 * when two elements count as duplicates, collection containers choose which related elements to
 * descend into (base types or children), and validation containers decide which visited elements
 * enter the result. RecurentSearcher combines one of each. SearchForElements walks depth first and
 * gathers every valid element that is not a duplicate, while CanFindFirstElement walks the same
 * way but stops at the first valid one. When isPrimaryStart is true, the start element itself is
 * never reported.
 */
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// Treats two elements as duplicates when their FullName strings are equal.
    /// </summary>
    public class FullNameEqualityCamparer<T> : EqualityComparer<T> where T : IElement
    {
        public override bool Equals(T x, T y)
        {
            return (x.FullName == y.FullName);
        }

        public override int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Compares Name only, so same-named members of different types, or overloads, count as
    /// duplicates.
    /// </summary>
    public class NameEqualityCamparer<T> : EqualityComparer<T> where T : IElement
    {
        public override bool Equals(T x, T y)
        {
            return x.Name == y.Name ? true : false;
        }

        public override int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }

    /// <summary>
    /// Reads the first range of each element, so both elements need at least one range. Elements in
    /// different files that start on the same line count as equal.
    /// </summary>
    public class RangeStartLineEqualityCamparer<T>:EqualityComparer<T> where T:IElement
    {
        public override bool Equals(T x, T y)
        {
            return x.Ranges[0].Start.Line == y.Ranges[0].Start.Line ? true : false;
        }

        public override int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }


    //--------------------- START -------- CollectionContainers

    public class CollectionContainer<T> where T : IElement
    {
        /// <summary>
        /// The base returns null, but the searcher reads Count on the returned collection directly,
        /// so a container passed to it must return a non-null collection.
        /// </summary>
        public virtual ICollection GetTargetCollection(T startElement)
        {
            return null;
        }
    }

    public class BaseTypesCollectionContainer<T>:CollectionContainer<T> where T : ITypeElement
    {
        public override ICollection GetTargetCollection(T startElement)
        {
            return startElement.GetBaseTypes();
        }
    }

    public class ChildrenCollectonContainer<T> : CollectionContainer<T> where T : IElement
    {
        public override ICollection GetTargetCollection(T startElement)
        {
            return startElement.Children;
        }
    }

    //--------------------- END -------- CollectionContainers

    //--------------------- START -------- ElementValidationContainers

    public class ElementValidationContainer<T> where T : IElement
    {
        /// <summary>
        /// Accepts every element and ignores the parameter.
        /// </summary>
        public virtual bool IsValidElement(T element, object parametr)
        {
            return true;
        }
    }

    /// <summary>
    /// Accepts an element exactly when it is a T, whatever the parameter.
    /// </summary>
    public class ElementTypeValidationContainer<T> : ElementValidationContainer<IElement> where T : IElement
    {
        public override bool IsValidElement(IElement element, object parametr)
        {
            return ((element is T) ? true : false);
        }
    }

    /// <summary>
    /// Accepts override members whose name equals the parameter string. A null, empty or non-string
    /// parameter rejects every element.
    /// </summary>
    public class MemberOverrideValidationContainer : ElementValidationContainer<IMemberElement>
    {
        public override bool IsValidElement(IMemberElement memberElement, object parametr)
        {
            string name = parametr as string;

            if (string.IsNullOrEmpty(name))
                return false;

            if (memberElement.IsOverride && memberElement.Name == name)
            {
                return true;
            }
            return false;
        }
    }

    //--------------------- END -------- ElementValidationContainers

    //---------------------START -------- Searcher
    internal class RecurentSearcher<START_ELEMENT_TYPE> where START_ELEMENT_TYPE : IElement
    {
        /// <summary>
        /// Scans the list linearly. The cast assumes every element already in the list is a
        /// START_ELEMENT_TYPE, and any other element makes it throw.
        /// </summary>
        private static bool CollectionAlreadyContainsElement(START_ELEMENT_TYPE startElement, List<IElement> collection, EqualityComparer<START_ELEMENT_TYPE> comparer)
        {
            foreach (IElement element in collection)
            {
                START_ELEMENT_TYPE castedElement = (START_ELEMENT_TYPE)(IElement)element;

                if (comparer.Equals(startElement, castedElement))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the start element in twice so that the recursion keeps the original root for its
        /// generic checks while the current element moves down the tree.
        /// </summary>
        public static void SearchForElements(START_ELEMENT_TYPE startElement, object startParametr, List<IElement> result, ElementValidationContainer<IElement> elementValidationContainer, CollectionContainer<START_ELEMENT_TYPE> collectionContainer, EqualityComparer<START_ELEMENT_TYPE> comparer, bool isPrimaryStart)
        {
            SearchForElements(startElement, startElement, startParametr, result, elementValidationContainer, collectionContainer, comparer, isPrimaryStart);
        }

        private static void SearchForElements(START_ELEMENT_TYPE start, START_ELEMENT_TYPE startElement, object startParametr, List<IElement> result, ElementValidationContainer<IElement> elementValidationContainer, CollectionContainer<START_ELEMENT_TYPE> collectionContainer, EqualityComparer<START_ELEMENT_TYPE> comparer, bool isPrimaryStart)
        {
            if (startElement == null || result == null || comparer == null || collectionContainer == null)
                return;

            

            // The validator is consulted only for elements after the primary start, and an element
            // goes in only when the comparer finds no equal entry already present.
            if (!isPrimaryStart && elementValidationContainer.IsValidElement(startElement, startParametr) && !CollectionAlreadyContainsElement(startElement, result, comparer))
                result.Add(startElement);

            if (collectionContainer.GetTargetCollection(startElement).Count > 0)
            {
                foreach (START_ELEMENT_TYPE element in collectionContainer.GetTargetCollection(startElement))
                {
                    ITypeElement type = element as ITypeElement;
                    ITypeElement startType = start as ITypeElement;

                    // A non-type element always descends. A type element descends unless it is the
                    // root type or a generic built from the root's template.
                    if (type == null || startType == null || (type != startType && type.GenericTemplate != startType)) // check genericity
                    {
                        // An element already in the result is not entered again. Elements rejected
                        // by the validator never enter the result, so they can be walked again
                        // through another path.
                        if (!CollectionAlreadyContainsElement(element, result, comparer))
                        {
                            // Check on cycling for element generic inheritance
                            SearchForElements(start, element, startParametr, result, elementValidationContainer, collectionContainer, comparer, false);
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Same depth-first order as SearchForElements, but it keeps no visited list and makes no
        /// generic-template check. It returns true at the first valid element that is not the
        /// primary start.
        /// </summary>
        public static bool CanFindFirstElement(START_ELEMENT_TYPE startElement, object startParametr, CollectionContainer<START_ELEMENT_TYPE> collectionContainer, ElementValidationContainer<IElement> elementValidationContainer, bool isPrimaryStart)
        {
            if (startElement == null || collectionContainer == null) return false;



            // The validator runs even for the primary start, whose result is then ignored.
            if (elementValidationContainer.IsValidElement(startElement, startParametr) && !isPrimaryStart)
            {
                return true;
            }
            if (collectionContainer.GetTargetCollection(startElement).Count > 0)
            {
                foreach (START_ELEMENT_TYPE element in collectionContainer.GetTargetCollection(startElement))
                {
                    if (CanFindFirstElement(element, startParametr, collectionContainer, elementValidationContainer, false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    //---------------------END -------- Searcher
}
