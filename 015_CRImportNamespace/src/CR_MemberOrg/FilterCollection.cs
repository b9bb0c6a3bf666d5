using System.Collections;

namespace CR_MemberOrg
{
    public class FilterCollection:CollectionBase
    {
        // Add
        public int Add(Filter filter)
        {
            return List.Add(filter);
        }
        // Find the position of the Filter in the collection 
        public int IndexOf(Filter filter)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Matching uses Filter's == operator, while List.Remove matches with Equals.
                if (this[i] == filter)
                {
                    return i;
                }
            }
            // -1 means no match, as IList.IndexOf reports.
            return -1;
        }
        // Insert 
        public void Insert(int index, Filter filter)
        {
            List.Insert(index, filter);
        }
        // Remove 
        public void Remove(Filter filter)
        {
            List.Remove(filter);
        }
        // Find
        public Filter Find(Filter filter)
        {
            foreach (Filter ass in this)
            {
                if (ass == filter)
                {
                    return ass;
                }
            }
            return null;
        }
        // True if part is found in collection
        public bool Contains(Filter filter)
        {
            // Contains(null) is always false, because Find returns null both when nothing matches
            // and when a stored null matches.
            return (Find(filter) != null);
        }
        // This property represents a typed version of the list's item property.
        // Because it's added as the default property for the collection, 
        // we can access the parts slot in the collection using array notation.
        public Filter this[int index]
        {
            get { return (Filter)List[index]; }
            set { List[index] = value; }
        }
    }
}
