/*
 * Computes inheritance counts from the base types returned by MetricHelper.GetAllBaseTypes.
 * GetDITValue returns how many base types were resolved. GetValue sums the non-override methods
 * and properties declared directly in each base type that is a TypeDeclaration. GetPMIValue adds
 * the type's own members of that kind to GetValue's sum.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;


namespace MivoVo.Metrics
{
    public static class NumbersOfMethodsInherited
    {
        /// <summary>
        /// Counts every entry the resolver returned, including entries that are not
        /// TypeDeclarations.
        /// </summary>
        public static int GetDITValue(TypeDeclaration type)
        {
            if (null == type)
                return 0;

            ArrayList baseTypesList = MetricHelper.GetAllBaseTypes(type);
            if (null == baseTypesList)
                return 0;

            return baseTypesList.Count;
        }

        public static int GetPMIValue(TypeDeclaration type)
        {
            if (null == type)
                return 0;

            // The type's own members are counted by the same non-override rule, so an override
            // declared here adds nothing to the inherited sum.
            int value = GetValue(type);

            NodeList listOfParsingNode = type.Nodes;

            if (null != listOfParsingNode && 0 != listOfParsingNode.Count)
            {
                ArrayList overridenMembers = GetNMIMembers(type.Nodes);
                if (null != overridenMembers)
                {
                    value += overridenMembers.Count;
                }
            }
            return value;
        }

        public static int GetValue(TypeDeclaration type)
        {
            if (null == type)
                return 0;

            ArrayList TypesList = MetricHelper.GetAllBaseTypes(type);
            if (null == TypesList)
                return 0;
            int count = TypesList.Count;

            int resultCount = 0;

            for (int i = 0; i < count; i++)
            {
                // Base types that are not TypeDeclarations add nothing to the sum.
                TypeDeclaration td = TypesList[i] as TypeDeclaration;

                if (null != td)
                {
                    ArrayList nmiMembers = GetNMIMembers(td.Nodes);
                    if (null != nmiMembers)
                    {
                        resultCount += nmiMembers.Count;
                    }
                }
            }
            return resultCount;
        }

        /// <summary>
        /// Members of any visibility, static ones included, are counted; only overrides and element
        /// types other than Method and Property are excluded.
        /// </summary>
        private static bool IsNmiMember(Member member)
        {
            if (null == member)
                return false;

            if (member.IsOverride)
                return false;

            LanguageElementType type = member.ElementType;

            return (type == LanguageElementType.Method || type == LanguageElementType.Property);
        }

        private static ArrayList GetNMIMembers(NodeList list)
        {
            // Returns null when there are no nodes, and every caller treats that as adding zero.
            if (null == list || 0 == list.Count)
                return null;
            int count = list.Count;

            ArrayList memebersArrayList = new ArrayList();

            for (int i = 0; i < count; i++)
            {
                Member member = list[i] as Member;
                if (IsNmiMember(member))
                {
                    memebersArrayList.Add(member);
                }
            }
            return memebersArrayList;
        }
    }
}
