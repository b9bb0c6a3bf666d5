/*
 * Keeps user attributes as a key-sorted map from attribute name to value. It persists the map in a
 * DecoupledStorage as two parallel string arrays, one of keys and one of values, under the same
 * options section.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace DX_UserInfo
{
    public class UserAttrList : SortedList
    {
        private const string  StrOptions    = "Options";
        private const string  StrKeys       = "Keys";
        private const string  StrFields     = "Fields";

        public UserAttrList ()
        {
        }

        public void LoadFrom(DecoupledStorage storage)
        {
            this.Clear();
            if ( storage == null ) return;
            string[]    temp1;
            string[]    temp2;
            // Both arrays are read back and paired by index. If either is missing, if their
            // lengths differ or if they are empty, the list stays empty. A repeated key makes
            // SortedList.Add throw.
            temp1 = storage.ReadStrings(StrOptions,StrKeys  , null, false);
            temp2 = storage.ReadStrings(StrOptions,StrFields, null, false);
            if ( temp2 == null || temp1 == null ) return;
            if ( temp1.Length == temp2.Length && temp2.Length != 0)
            {
                for(int iI=0; iI<temp2.Length; iI++)
                    this.Add (temp1[iI], temp2[iI]);
            }
        }
        public void SaveTo (DecoupledStorage storage)
        {
            if ( storage == null ) return;
            // The whole storage is cleared first, so saving an empty list leaves it empty.
            // SortedList orders entries by key, so both arrays are written in key order.
            storage.Clear();
            if ( this.Count == 0 ) return;
            string[]    temp1 = new string [this.Count];
            string[]    temp2 = new string [this.Count];
            for(int iI=0; iI<this.Count; iI++)
            {
                temp1[iI] = (string)this.GetKey(iI);
                temp2[iI] = (string)this.GetByIndex(iI);
            }
            storage.WriteStrings(StrOptions,StrKeys, temp1);
            storage.WriteStrings(StrOptions,StrFields,temp2);
        }
    }
}
