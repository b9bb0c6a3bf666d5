/*
 * Keeps a name-to-string table for variables, with lookups that never fail for unknown names. Set
 * adds or overwrites an entry, and Get falls back to an empty string.
 */
using System.Collections;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core
{
    public sealed class VariableSubServices
    {
        public void Clear()
        {
            _Variables.Clear();
        }

        public void Clear(string varName)
        {
            // The entry is kept rather than removed. Get returns an empty string either way, but
            // Variables still lists the name.
            Set(varName, string.Empty);
        }

        public void Set(string varName, string newValue)
        {
            _Variables[varName] = newValue;
        }

        public string Get(string varName)
        {
            // A missing name gives an empty string instead of null. A stored value that is not a
            // string gives null through the as cast.
            if (!_Variables.ContainsKey(varName))
                return string.Empty;
            return _Variables[varName] as string;
        }

        private Hashtable _Variables = DictionaryFactory.CreateAdaptiveHash();
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Hashtable Variables { get { return _Variables; } }
    }
}
