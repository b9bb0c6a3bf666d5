/*
 * Scores how poorly a type's methods share its common elements. The public entry points split the
 * type's members into methods and common elements by element type. GetMetricCache then turns each
 * method into the list of indices of the common elements it references by name. The two private
 * scorers compare every pair of cached lists with HasCommonElement and clamp their result at zero.
 * GetValue counts non-sharing pairs minus sharing pairs, while GetFastValue subtracts twice the
 * sharing pairs from the pair count of all methods.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;


namespace MivoVo.Metrics
{
    public abstract partial class LackCohesionOfMethods
    {
        /// <summary>
        /// Both lists are filtered from the same Members enumeration, and a common element's
        /// position in its list is the index that later identifies it when two methods are
        /// compared.
        /// </summary>
        public static int GetValue(ITypeElement type)
        {
            IEnumerable members = type.Members;

            IList commonElements = CommonElementsTypes;
            IList methodsElements = MethodElementsTypes;

            ArrayList methods = MetricHelper.GetElementsListByElementsTypes(members, methodsElements);
            ArrayList commonElementsList = MetricHelper.GetElementsListByElementsTypes(members, commonElements);
            return GetValue(methods, commonElementsList);
        }

        /// <summary>
        /// Uses the same member split as GetValue but scores it with the pair-count formula, so the
        /// two results can differ for the same type.
        /// </summary>
        public static int GetFastValue(ITypeElement type)
        {
            IEnumerable members = type.Members;

            IList commonElements = CommonElementsTypes;
            IList methodsElements = MethodElementsTypes;

            ArrayList methods = MetricHelper.GetElementsListByElementsTypes(members, methodsElements);
            ArrayList commonElementsList = MetricHelper.GetElementsListByElementsTypes(members, commonElements);
            return GetFastValue(methods, commonElementsList);
        }

        /// <summary>
        /// Returns null with fewer than two methods or no common elements. A method whose scan
        /// finds nothing is dropped instead of being stored as an empty list, so after a drop the
        /// later cache positions are lower than the matching method positions.
        /// </summary>
        private static ArrayList GetMetricCache(ArrayList methods, IList commonElements)
        {
            if (null == methods || 2 > methods.Count || null == commonElements || 0 == commonElements.Count)
                return null;
            ArrayList resultList = new ArrayList();

            int count = methods.Count;
            for (int i = 0; i < count; i++)
            {
                LanguageElement method = methods[i] as LanguageElement;
                ArrayList list = GetMetricCache(method, commonElements);
                if (null != list)
                    resultList.Add(list);
            }
            return resultList;
        }

        /// <summary>
        /// Properties take the accessor path. Any other element is cast to CodeElement, and a
        /// non-CodeElement yields null, so the caller drops it.
        /// </summary>
        private static ArrayList GetMetricCache(LanguageElement method, IList commonElements)
        {
            if (null == method || null == method.Nodes || 0 == method.NodeCount
                || null == commonElements || 0 == commonElements.Count)
                return null;

            Property prop = method as Property;
            if (prop != null)
                return GetMetricCacheInProperty(prop, commonElements);

            CodeElement el = method as CodeElement;

            return GetCommonElementNumbers(el, commonElements);
        }

        /// <summary>
        /// Each accessor that is present triggers a scan of the property's own nodes. The setter
        /// pass reuses the getter's result list, so indices found by either pass end up in one list
        /// and indices already recorded are skipped.
        /// </summary>
        private static ArrayList GetMetricCacheInProperty(Property element, IList list)
        {
            if (null == element || null == element.Nodes || 0 == element.NodeCount
                || null == list || 0 == list.Count)
                return null;

            Get getter = element.Getter;
            ArrayList resultList = null;
            if (null != getter)
                resultList = GetCommonElementNumbers(element as CodeElement, list);

            Set setter = element.Setter;
            if (null != setter)
                resultList = GetCommonElementNumbers(element as CodeElement, list, resultList);

            return resultList;
        }

        /// <summary>
        /// Returns null for an element with no nodes or when the list is still empty after
        /// scanning. Each index is added at most once, so a count equal to list.Count means every
        /// common element has been found and the scan can stop early.
        /// </summary>
        private static ArrayList GetCommonElementNumbers(CodeElement element, IList list, ArrayList resultList)
        {
            if (null == element || null == element.Nodes || 0 == element.NodeCount
                || null == list || 0 == list.Count)
                return null;

            if (null == resultList)
                resultList = new ArrayList();

            NodeList nodes = element.Nodes;

            int count = nodes.Count;
            int temp = list.Count;

            if (resultList.Count == temp)
                return resultList;

            for (int i = 0; i < count; i++)
            {
                CodeElement methodsBody = nodes[i] as CodeElement;

                SetCommonElementNumber(methodsBody, list, resultList);
                if (resultList.Count == temp)
                    return resultList;
            }

            if (0 == resultList.Count)
                return null;

            return resultList;
        }

        private static ArrayList GetCommonElementNumbers(CodeElement element, IList list)
        {
            return GetCommonElementNumbers(element, list, null);
        }

        /// <summary>
        /// An empty list or a negative index gives false; otherwise Contains compares the boxed
        /// index with the stored ints.
        /// </summary>
        private static bool HasCommonElement(ArrayList excludedList, int i)
        {
            if (0 == excludedList.Count || 0 > i)
                return false;
            return excludedList.Contains(i);
        }

        /// <summary>
        /// For each index not yet recorded, the element's ElementReferenceExpression descendants
        /// are walked again and compared by name with that common element. Entries that are not
        /// LanguageElements are skipped.
        /// </summary>
        private static void SetCommonElementNumber(CodeElement element, IList list, ArrayList excludedList)
        {
            if (null == element || null == list || 0 == list.Count || null == excludedList)
                return;

            ElementEnumerable enumer = new ElementEnumerable(element, typeof(ElementReferenceExpression), true);

            int count = list.Count;

            for (int i = 0; i < count; i++)
            {
                if (HasCommonElement(excludedList, i))
                    continue;

                LanguageElement el = list[i] as LanguageElement;
                if (null == el)
                    continue;


                // Each index is recorded at most once: the scan stops at its first match, and
                // HasCommonElement skips it on later passes.
                foreach (ElementReferenceExpression reference in enumer)
                {
                    if (IsSimilarElements(reference, el))
                    {
                        excludedList.Add(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sums 1 through num-1, which equals num*(num-1)/2, the number of unordered pairs; for 4
        /// methods that is 1+2+3 = 6.
        /// </summary>
        private static int CountOfPairs(int num)
        {
            if (2 > num)
                return 0;

            int resultCount = 0;

            for (int i = 1; i < num; i++)
            {
                resultCount += i;
            }
            return resultCount;
        }

        /// <summary>
        /// maximum comes from methods.Count, not the cache size. Example: 4 methods, all cached,
        /// with 2 sharing pairs give 6 - 2*2 = 2; three or more sharing pairs would go negative and
        /// are clamped to 0.
        /// </summary>
        private static int GetFastValue(ArrayList methods, IList commonElements)
        {
            if (null == methods || 2 > methods.Count || null == commonElements || 0 == commonElements.Count)
                return 0;

            ArrayList metricCash = GetMetricCache(methods, commonElements);
            if (null == metricCash || 2 > metricCash.Count)
                return 0;

            int maximum = CountOfPairs(methods.Count);
            int haveCommonElementCount = 0;

            int maxI = metricCash.Count - 1;
            int maxJ = metricCash.Count - 1;

            if (1 > maximum)
                return 0;

            // Every unordered pair of cache slots is visited once, since j starts after i and runs
            // to the last slot inclusive.
            for (int i = 0; i < maxI; i++)
            {
                ArrayList fList = metricCash[i] as ArrayList;
                if (null == fList || 0 == fList.Count)
                    continue;

                for (int j = i + 1; j <= maxJ; j++)
                {
                    ArrayList sList = metricCash[j] as ArrayList;
                    if (null == sList)
                        continue;
                    if (HasCommonElement(fList, sList))
                        haveCommonElementCount++;
                }
            }

            int result = maximum - haveCommonElementCount * 2;
            if (0 > result)
                return 0;

            return result;
        }

        /// <summary>
        /// Walks method positions rather than only cache slots, so pairs that fall beyond the cache
        /// count as non-sharing. Example: 4 methods with a 3-entry cache: i=0 compares j=1,2 and
        /// then adds 4-3=1 for j=3; i=1 compares j=2 and adds 1; i=2 is not below maxJ=2, so it
        /// adds maxI-i=1.
        /// </summary>
        private static int GetValue(ArrayList methods, IList commonElements)
        {
            if (null == methods || 2 > methods.Count || null == commonElements || 0 == commonElements.Count)
                return 0;

            ArrayList metricCash = GetMetricCache(methods, commonElements);
            if (null == metricCash || 2 > metricCash.Count)
                return 0;

            int maxJ = metricCash.Count - 1;

            int count = methods.Count;


            int maxI = methods.Count - 1;

            int managingElementCount = 0;
            int excludedElementCount = 0;

            for (int i = 0; i < maxI; i++)
            {
                if (i < maxJ)
                {

                    ArrayList fList = metricCash[i] as ArrayList;
                    // A null or empty first list skips all its pairs, so they are counted neither
                    // as sharing nor as non-sharing.
                    if (null == fList || 0 == fList.Count)
                        continue;

                    for (int j = i + 1; j < count; j++)
                    {
                        if (j <= maxJ)
                        {

                            ArrayList sList = metricCash[j] as ArrayList;
                            if (null == sList)
                                continue;

                            if (HasCommonElement(fList, sList))
                            {
                                managingElementCount++;
                            }
                            else
                            {
                                excludedElementCount++;
                            }
                        }
                        else
                        {
                            // Every remaining j for this i lies past the cache, so those pairs are
                            // counted at once as count - j.
                            excludedElementCount += (count - j);
                            break;
                        }
                    }
                }
                else
                {
                    excludedElementCount += (maxI - i);
                }
            }

            // Example: 3 methods, all cached, where only the pair (0,1) shares an index: excluded
            // is 2, managing is 1, and the result is 1.
            int result = excludedElementCount - managingElementCount;
            if (0 > result)
                return 0;

            return result;
        }

        /// <summary>
        /// A nested scan over both lists that unboxes each stored int and returns at the first
        /// equal index.
        /// </summary>
        private static bool HasCommonElement(ArrayList fList, ArrayList sList)
        {
            if (null == fList || 0 == fList.Count || null == sList || 0 == sList.Count)
                return false;

            int fCount = fList.Count;
            int sCount = sList.Count;

            for (int i = 0; i < fCount; i++)
            {
                int t = (int)fList[i];

                for (int j = 0; j < sCount; j++)
                {
                    int k = (int)sList[j];
                    if (t == k)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Names are compared with string ==, so a match is exact and case-sensitive. A reference
        /// with a null or empty name never matches.
        /// </summary>
        private static bool IsSimilarElements(LanguageElement fElement, LanguageElement sElement)
        {
            if (null == fElement || null == sElement)
                return false;

            string name = fElement.Name;
            if (null == name || string.Empty == name)
                return false;

            string sName = sElement.Name;

            if (name == sName)
                return true;

            return false;
        }
    }
}
