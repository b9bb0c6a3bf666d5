using System.Collections.Generic;

namespace Refactor_ReorderParams
{
    /// <summary>
    /// The declarations of a method being reordered (its parameters and its return value), in their
    /// current order. Positions are indexes into the list; IDs are the declarations' original
    /// places (-1 the return value).
    /// </summary>
    public class ParamCollection : List<ParamDeclaration>
    {
        /// <summary>The position of the declaration, or -1.</summary>
        public int Find(ParamDeclaration declaration)
        {
            return IndexOf(declaration);
        }

        /// <summary>The position of the declaration of that name, or -1.</summary>
        public int Find(string name)
        {
            for (int i = 0; i < Count; i++)
                if (this[i] != null && this[i].Name == name)
                    return i;
            return -1;
        }

        /// <summary>The position of the declaration of that ID, or -1.</summary>
        public int Find(int id)
        {
            for (int i = 0; i < Count; i++)
                if (this[i] != null && this[i].ID == id)
                    return i;
            return -1;
        }

        /// <summary>The greatest ID of the declarations (-1 when there is none).</summary>
        public int DefineMaxId()
        {
            int maxId = -1;
            for (int i = 0; i < Count; i++)
                if (this[i] != null && this[i].ID > maxId)
                    maxId = this[i].ID;
            return maxId;
        }

        /// <summary>The declaration after this one; past the last, the first when cycling, else null.</summary>
        public ParamDeclaration GetNext(ParamDeclaration declaration, bool useCycle)
        {
            int position = IndexOf(declaration);
            if (position < 0)
                return null;
            if (position + 1 < Count)
                return this[position + 1];
            return useCycle ? this[0] : null;
        }

        /// <summary>The declaration before this one; before the first, the last when cycling, else null.</summary>
        public ParamDeclaration GetPrior(ParamDeclaration declaration, bool useCycle)
        {
            int position = IndexOf(declaration);
            if (position < 0)
                return null;
            if (position > 0)
                return this[position - 1];
            return useCycle ? this[Count - 1] : null;
        }
    }
}
