/*
 * GetValue passes the element's direct child nodes to GetPrivatMembers, which filters them and
 * returns null when there are no nodes. GetValue turns a null or empty result into 0 and otherwise
 * returns the list's count.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;


namespace MivoVo.Metrics
{
    /// <summary>
    /// Counts instance methods and properties declared with private visibility among the element's direct
    /// child nodes; nested members are not visited.
    /// </summary>
    public static class NumberOfPrivateInstanceMethods
    {
        public static int GetValue(LanguageElement type)
        {
            if (null == type)
                return 0;

            NodeList nodes = type.Nodes;

            ArrayList members = GetPrivatMembers(nodes);

            if (null == members || 0 == members.Count)
                return 0;

            return members.Count;
        }

        private static ArrayList GetPrivatMembers(NodeList list)
        {
            if (null == list || 0 == list.Count)
                return null;
            int count = list.Count;

            ArrayList memebersArrayList = new ArrayList();

            for (int i = 0; i < count; i++)
            {
                // Non-Member nodes are skipped. A member is kept only if it is private, not
                // static, and of the Method or Property element type; the checks run in that
                // order.
                Member member = list[i] as Member;
                if (null == member)
                    continue;
                if (MemberVisibility.Private != member.Visibility)
                    continue;
                if (member.IsStatic)
                    continue;
                LanguageElementType type = member.ElementType;
                if (LanguageElementType.Method != type && LanguageElementType.Property != type)
                    continue;

                memebersArrayList.Add(member);
            }
            return memebersArrayList;
        }
    }
}
