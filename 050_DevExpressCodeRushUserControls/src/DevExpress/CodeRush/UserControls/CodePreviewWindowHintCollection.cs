/*
 * Keeps an ordered list of code preview window hints on top of CollectionBase; each member casts
 * to and from CodePreviewWindowHint, while storage stays in the base List.
 */
using System.Collections;

namespace DevExpress.CodeRush.UserControls
{
    internal class CodePreviewWindowHintCollection : CollectionBase
    {
        internal int Add(CodePreviewWindowHint codePreviewWindowHint)
        {
            // Returns the zero-based position of the new hint, which equals the Count before
            // adding.
            return List.Add(codePreviewWindowHint);
        }

        internal int IndexOf(CodePreviewWindowHint codePreviewWindowHint)
        {
            // Linear scan using ==, so if a hint was added twice, the first position wins.
            for (int i = 0; i < List.Count; i++)
            {
                if (this[i] == codePreviewWindowHint)
                    return i;
            }

            return -1;
        }

        internal void Insert(int index, CodePreviewWindowHint codePreviewWindowHint)
        {
            List.Insert(index, codePreviewWindowHint);
        }

        internal void Remove(CodePreviewWindowHint codePreviewWindowHint)
        {
            List.Remove(codePreviewWindowHint);
        }

        internal CodePreviewWindowHint Find(CodePreviewWindowHint codePreviewWindowHint)
        {
            foreach (CodePreviewWindowHint existingHint in this)
            {
                // Contains relies on this returning the stored entry rather than null when an
                // entry compares equal.
                if (existingHint == codePreviewWindowHint)
                    return existingHint;
            }
            return null;
        }

        internal bool Contains(CodePreviewWindowHint codePreviewWindowHint)
        {
            return Find(codePreviewWindowHint) != null;
        }

        internal CodePreviewWindowHint this[int index]
        {
            get { return (CodePreviewWindowHint)List[index]; }
            set { List[index] = value; }
        }
    }
}
