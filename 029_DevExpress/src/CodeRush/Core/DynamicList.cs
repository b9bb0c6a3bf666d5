using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// One entry of a dynamic list: the mnemonic typed in a template name (Key) and what it
    /// expands to (ExpansionText, a type name in a list that holds types).
    /// </summary>
    public class DynamicEntry
    {
        readonly string _Key;
        readonly string _ExpansionText;

        public DynamicEntry(string key, string expansionText)
        {
            _Key = key;
            _ExpansionText = expansionText ?? string.Empty;
        }

        public string Key { get { return _Key; } }
        public string ExpansionText { get { return _ExpansionText; } }

        /// <summary>
        /// The entry's name: its mnemonic (the type shortcut rule and the template engine compare it with one).
        /// </summary>
        public string Name { get { return _Key; } }

        public override string ToString()
        {
            return _Key + " = " + _ExpansionText;
        }
    }

    /// <summary>
    /// A named set of mnemonics a template name can hold in place of a "?List?" wildcard (for
    /// example "i" for int in a list of types), bound to a template variable.
    /// </summary>
    public partial class DynamicList
    {
        readonly Dictionary<string, DynamicEntry> _Entries = new Dictionary<string, DynamicEntry>();

        public string DisplayName { get; set; }
        public string TemplateVariable { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Whether the entries expand to type names (which may need their namespaces imported).
        /// </summary>
        public bool HoldsTypes { get; set; }
        /// <summary>
        /// Text added after a type the list expands to, such as a generic argument list.
        /// </summary>
        public string GenericAddition { get; set; }

        /// <summary>
        /// Adds or replaces the entry of the mnemonic.
        /// </summary>
        public DynamicEntry Add(string key, string expansionText)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A dynamic list entry needs a mnemonic.", "key");
            DynamicEntry entry = new DynamicEntry(key, expansionText);
            _Entries[key] = entry;
            return entry;
        }

        public void Remove(DynamicEntry entry)
        {
            if (entry != null && _Entries.ContainsKey(entry.Key))
                _Entries.Remove(entry.Key);
        }

        /// <summary>
        /// The entry whose mnemonic is text, compared with or without case.
        /// </summary>
        public DynamicEntry GetDynamicEntry(string text, bool caseSensitive)
        {
            if (text == null)
                return null;
            DynamicEntry entry;
            if (_Entries.TryGetValue(text, out entry))
                return entry;
            if (caseSensitive)
                return null;
            foreach (DynamicEntry candidate in _Entries.Values)
                if (string.Compare(candidate.Key, text, StringComparison.OrdinalIgnoreCase) == 0)
                    return candidate;
            return null;
        }

        /// <summary>
        /// Length of the longest mnemonic, the most a match can take from a template name.
        /// </summary>
        public int LongestEntry
        {
            get
            {
                int result = 0;
                foreach (string key in _Entries.Keys)
                    result = Math.Max(result, key.Length);
                return result;
            }
        }

        public Dictionary<string, DynamicEntry> Entries { get { return _Entries; } }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// Dynamic lists found under one name.
    /// </summary>
    public partial class DynamicListCollection : List<DynamicList>
    {
        /// <summary>
        /// Whether any list of the collection has an entry.
        /// </summary>
        public bool HasEntries
        {
            get
            {
                foreach (DynamicList list in this)
                    if (list != null && list.Entries.Count > 0)
                        return true;
                return false;
            }
        }
    }
}
