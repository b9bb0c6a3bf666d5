/*
 * Keeps an ordered, serializable list of SpellDictionary entries behind typed add, insert, remove,
 * search and index members, all routed through the CollectionBase List. ToDictionaryCollection
 * walks the entries in list order and converts each one into a spell checker dictionary, so the
 * result keeps the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using System.Security;
using DevExpress.CodeRush.Diagnostics;


namespace CR_SpellChecker
{
    [Serializable]
    public class SpellDictionaryCollection : CollectionBase
    {
        /// <summary>
        /// Returns the position the entry landed at, which is the old Count; for example, 2 when
        /// two entries were already present.
        /// </summary>
        public int Add(SpellDictionary spellDictionary)
        {
            return this.List.Add(spellDictionary);
        }

        /// <summary>
        /// Scans from the front using the == operator, so the first match wins; returns -1 when
        /// nothing matches, including on an empty list.
        /// </summary>
        public int IndexOf(SpellDictionary spellDictionary)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (this[i] == spellDictionary)
                    return i;
            }
            return -1;
        }

        public void Insert(int index, SpellDictionary spellDictionary)
        {
            this.List.Insert(index, spellDictionary);
        }

        public void Remove(SpellDictionary spellDictionary)
        {
            this.List.Remove(spellDictionary);
        }

        /// <summary>
        /// Returns the stored entry that compares equal with ==, or null if none does.
        /// </summary>
        public SpellDictionary Find(SpellDictionary spellDictionary)
        {
            foreach (SpellDictionary SpellDictionary in this)
            {
                if (SpellDictionary == spellDictionary)
                    return SpellDictionary;
            }
            return null;
        }

        public bool Contains(SpellDictionary spellDictionary)
        {
            // True only when Find returns a non-null entry.
            return Find(spellDictionary) != null;
        }

        public DictionaryCollection ToDictionaryCollection()
        {
            var result = new DictionaryCollection();

            // "loop over the list"
            foreach (SpellDictionary dic in this)
            {
                // Type picks the cast: Standard is added as returned, Custom must convert to
                // SpellCheckerCustomDictionary and any other type to
                // SpellCheckerOpenOfficeDictionary, or the cast throws InvalidCastException and no
                // collection is returned.
                if (dic.Type == SpellDictionaryType.Standard)
                    result.Add(dic.ToSpellCheckerISpellDictionary());
                else if (dic.Type == SpellDictionaryType.Custom)
                    result.Add((SpellCheckerCustomDictionary)dic.ToSpellCheckerISpellDictionary());
                else
                    result.Add((SpellCheckerOpenOfficeDictionary)dic.ToSpellCheckerISpellDictionary());
            }

            return result;
        }

        public SpellDictionary this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
                return ((SpellDictionary) (this.List[index]));
            }
            set
            {
                this.List[index] = value;
            }
        }
    }
}
