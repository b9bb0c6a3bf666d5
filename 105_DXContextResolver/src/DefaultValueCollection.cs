/*
 * Keeps an ordered, typed list of DefaultValue items in CollectionBase's inner List; Find scans it
 * for the first entry whose Matches accepts a context and parameters.
 */
using System.Collections;

namespace DX_ContextResolver
{
    public class DefaultValueCollection : CollectionBase
    {
        public int Add(DefaultValue defaultValue)
        {
            return List.Add(defaultValue);
        }
        
        public int IndexOf(DefaultValue defaultValue) 
        {
            for (int index = 0; index < List.Count; index++)
                if (this[index] == defaultValue)
                    return index;
            return -1;
        }
        
        public void Insert(int index, DefaultValue defaultValue)
        {
            List.Insert(index, defaultValue);
        }
        
        public void Remove(DefaultValue defaultValue)
        {
            List.Remove(defaultValue);
        }
        
        public DefaultValue Find(string context, string parameters)
        {
            // The earliest matching entry wins, so insertion order matters; null comes back when
            // none match or the list is empty.
            foreach (DefaultValue defaultValue in this)
                if (defaultValue.Matches(context, parameters))
                    return defaultValue;
            return null;
        }

        public DefaultValue this[int index]
        {
            get { return (DefaultValue) List[index]; }
            set { List[index] = value; }
        }
    }
}
