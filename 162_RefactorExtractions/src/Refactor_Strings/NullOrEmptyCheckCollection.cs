/*
 * A typed list of NullOrEmptyCheck items built on CollectionBase, whose inner List stores them
 * while these members pass items in and cast them back out.
 */
namespace Refactor_Strings
{
    using System.Collections;

    public class NullOrEmptyCheckCollection : CollectionBase
    {
        public int Add(NullOrEmptyCheck nullOrEmptyCheck)
        {
            // Returns the index the item was appended at.
            return List.Add(nullOrEmptyCheck);
        }

        public int IndexOf(NullOrEmptyCheck nullOrEmptyCheck)
        {
            // Linear scan from the front, so with duplicates the first match wins; -1 means not
            // found.
            for (int i = 0; i < List.Count; i++)
            {
                if (this[i] == nullOrEmptyCheck)
                    return i;
            }

            return -1;
        }

        public void Insert(int index, NullOrEmptyCheck nullOrEmptyCheck)
        {
            List.Insert(index, nullOrEmptyCheck);
        }

        public void Remove(NullOrEmptyCheck nullOrEmptyCheck)
        {
            List.Remove(nullOrEmptyCheck);
        }

        public NullOrEmptyCheck this[int index]
        {
            get
            {
                // The cast fails for any stored item that isn't a NullOrEmptyCheck.
                return (NullOrEmptyCheck)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
