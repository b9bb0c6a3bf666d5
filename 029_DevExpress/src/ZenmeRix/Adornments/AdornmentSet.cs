/*
 * Maps holder names to adornment lists so a decorator can return adornments for several layers at
 * once; a view host later matches each name to its registered holder.
 */
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Adornments
{
    public class AdornmentSet
    {
        private Dictionary<string, AdornmentList> _Adornments = null;
        public AdornmentSet()
        {
            _Adornments = new Dictionary<string, AdornmentList>();
        }

        /// <summary>
        /// Dictionary.Add throws on a holder name already present; CombineWith is the way to merge
        /// into an existing list.
        /// </summary>
        public void Add(string holder, AdornmentList adornments)
        {
            _Adornments.Add(holder, adornments);
        }

        /// <summary>
        /// Appends the other set's items to this set's list of the same name, creating a new list
        /// where this set has none; for example {A:[x]} combined with {A:[y], B:[z]} gives
        /// {A:[x,y], B:[z]}. The item references are added, not copies.
        /// </summary>
        public void CombineWith(AdornmentSet adornments)
        {
            if (adornments == null)
                return;
            Dictionary<string, AdornmentList> newAdornments = adornments._Adornments;
            if (newAdornments == null)
                return;
            foreach (string holderName in newAdornments.Keys)
            {
                AdornmentList targetList, sourceList;
                _Adornments.TryGetValue(holderName, out targetList);
                newAdornments.TryGetValue(holderName, out sourceList);
                if (targetList == null)
                {
                    targetList = new AdornmentList();
                    _Adornments.Add(holderName, targetList);
                }
                foreach (AdornmentBase item in sourceList)
                    targetList.Add(item);
            }

        }
            

        public void Clear()
        {
            _Adornments.Clear();
        }

        private AdornmentList GetAdornments(string holder)
        {
            if (_Adornments == null)
                return null;
            AdornmentList list;
            if (_Adornments.TryGetValue(holder, out list))
                return list;
            return null;
        }

        private string[] GetHolders()
        {
            if (_Adornments == null)
                return new string[] { };

            string[] keys = new string[_Adornments.Count];
            _Adornments.Keys.CopyTo(keys, 0);
            return keys;
        }

        public string[] Holders
        {
            get
            {
                return GetHolders();
            }
        }


        /// <summary>
        /// Returns null, not an empty list, for a holder name the set lacks.
        /// </summary>
        public AdornmentList this[string holder]
        {
            get
            {
                return GetAdornments(holder);
            }
        }
    }
}
