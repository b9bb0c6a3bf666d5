/*
 * Read-only list of OptionsPageType entries plus a ReloadAll flag, as carried by options-change
 * notifications. Contains matches on FullName with ordinal, case-sensitive string equality. When
 * ReloadAll is set, each Contains overload answers true without searching, even on an empty list,
 * after first rejecting null.
 */
using System.Collections;
using System;

namespace DevExpress.CodeRush.Core {
    public sealed class OptionsPageCollection : ReadOnlyCollectionBase {
        private bool _ReloadAll;

        internal OptionsPageCollection(OptionsPageType[] pages) : this(pages, false) {
        }
        /// <summary>
        /// A null array yields an empty collection. The elements are copied into the inner list, so
        /// later changes to the array don't show here.
        /// </summary>
        internal OptionsPageCollection(OptionsPageType[] pages, bool reloadAll) {
            if (pages != null)
                InnerList.AddRange(pages);
            _ReloadAll = reloadAll;
        }
        /// <summary>
        /// Wrapping the type in OptionsPageType runs that constructor's checks and its
        /// static-method calls. A type not derived from OptionsPage throws ArgumentException,
        /// except under ReloadAll, which returns before the wrap.
        /// </summary>
        public bool Contains(Type type) {
            if (type == null)
                throw new ArgumentNullException("type");
            if (ReloadAll)
                return true;
            string fullName = new OptionsPageType(type).FullName;
            for (int i = 0; i < Count; i++)
                if (this[i].FullName == fullName)
                    return true;
            return false;
        }
        public bool Contains(string fullName) {
            if (fullName == null)
                throw new ArgumentNullException("fullName");
            if (ReloadAll)
                return true;
            for (int i = 0; i < Count; i++)
                if (this[i].FullName == fullName)
                    return true;
            return false;
        }
        public bool Contains(OptionsPageType type) {
            if (type == null)
                throw new ArgumentNullException("type");
            if (ReloadAll)
                return true;
            string fullName = type.FullName;
            for (int i = 0; i < Count; i++)
                if (this[i].FullName == fullName)
                    return true;
            return false;
        }
        public void CopyTo(OptionsPageType[] array, int index) {
            InnerList.CopyTo(array, index);
        }
        /// <summary>
        /// Returns a new array each call, so callers may change it freely.
        /// </summary>
        public OptionsPageType[] ToArray() {
            OptionsPageType[] result = new OptionsPageType[Count];
            CopyTo(result, 0);
            return result;
        }
        public bool ReloadAll { get { return _ReloadAll; } }
        public OptionsPageType this[int index] { get { return (OptionsPageType)(InnerList[index]); } }
    }
}
