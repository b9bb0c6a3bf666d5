/*
 * A typed list of SmartTagItem objects built on CollectionBase, whose List property stores items
 * in an inner ArrayList; each member forwards to it and casts results back.
 */
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    public class SmartTagItemCollection : System.Collections.CollectionBase
    {
        public int Add(SmartTagItem item)
        {
            // Returns the zero-based index where the item was stored.
            return List.Add(item);
        }

        public int IndexOf(SmartTagItem item)
        {
            return List.IndexOf(item);
        }

        public void Insert(int index, SmartTagItem item)
        {
            List.Insert(index, item);
        }

        public void Remove(SmartTagItem item)
        {
            List.Remove(item);
        }

        public bool Contains(SmartTagItem item)
        {
            return List.Contains(item);
        }

        public SmartTagItem[] ToArray()
        {
            // Passing the element type makes ToArray build a SmartTagItem array rather than
            // object[], so the cast holds.
            return (SmartTagItem[])InnerList.ToArray(typeof(SmartTagItem));
        }

        public SmartTagItem this[int index]
        {
            get
            {
                return ((SmartTagItem)List[index]);
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
