/*
 * Orders symbols by Name, or by FullName when asked. With an empty filter it sorts alphabetically
 * with string.Compare, otherwise by length, shorter first, so "Foo" sorts before "FooBar" (3 - 6 =
 * -3). Names of equal length compare as 0.
 */
namespace CR_DecompilerUI
{
    using System.Collections.Generic;

    public class SymbolsComparer : IComparer<SymbolInfo>
    {
        private bool _FilterIsEmpty;
        private bool _UseFullName;

        public SymbolsComparer(bool useFullName, bool filterIsEmpty)
        {
            this._UseFullName = useFullName;
            this._FilterIsEmpty = filterIsEmpty;
        }

        public int Compare(SymbolInfo x, SymbolInfo y)
        {
            string name = x.Name;
            if (this._UseFullName)
            {
                name = x.FullName;
            }
            string str2 = y.Name;
            if (this._UseFullName)
            {
                str2 = y.FullName;
            }
            if (this._FilterIsEmpty)
            {
                return string.Compare(name, str2);
            }
            return (name.Length - str2.Length);
        }
    }
}
