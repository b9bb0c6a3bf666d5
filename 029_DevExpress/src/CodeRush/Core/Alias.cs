/*
 * Holds named text aliases and expands them inside other text. Alias carries a name, a value, a
 * description and extra strings, and reads and writes itself in one storage section.
 * AliasCollection keys aliases by name and stores the start delimiter, end delimiter and escape
 * character used to mark an alias. It persists either as numbered "AliasN" sections under a
 * "Header" count, or as a whole object through ISerializable. AliasReplacer scans text for
 * delimited names and swaps each one for its alias value, expanding nested aliases recursively;
 * its Aliases collection must be assigned before any replacement runs.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;

using DevExpress.CodeRush.Common;
using DX = DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Name is the one identity of an alias: it is what ToString, DisplayText and FilterText
    /// return, and what AliasCollection.Add uses as the key.
    /// </summary>
    public class Alias : IAlias, ICloneable, IFilterable
    {
        string _Name;
        string _Value;
        string _Description;
        string[] _Extras;

        /// <summary>
        /// Empty strings and an empty extras array mean a default alias never holds null in any
        /// field.
        /// </summary>
        public Alias() : this(string.Empty, string.Empty, string.Empty, new string[] { }) { }

        public Alias(string name, string value, string description) : this(name, value, description, new string[] { }) { }

        /// <summary>
        /// Stores the extras array reference as given, while the Extras setter replaces null with
        /// an empty array and passes the value through CodeRush.StrUtil.DuplicateArray.
        /// </summary>
        public Alias(string name, string value, string description, string[] extras)
        {
            _Name = name;
            _Value = value;
            _Description = description;
            _Extras = extras;
        }

        /// <summary>
        /// Reads the older extras layout: a count under "ExtraCount", then one key per item, so a
        /// count of 2 reads "Extra0" and "Extra1".
        /// </summary>
        void OldLoadExtras(DecoupledStorage storage, string section)
        {
            int lExtraCount = storage.ReadInt32(section, "ExtraCount");
            _Extras = new string[lExtraCount];
            for (int i = 0; i < lExtraCount; i++)
                _Extras[i] = storage.ReadString(section, "Extra" + i.ToString());
        }
        public void Load(DecoupledStorage storage, string section)
        {
            _Name = storage.ReadString(section, "Name");
            _Value = storage.ReadString(section, "Value");
            // A "Comment" key takes precedence over "Description" when both exist. Save writes
            // only "Description", so an alias loaded from a "Comment" key is written back under
            // the newer key.
            if (storage.ValueExists(section, "Comment"))
                _Description = storage.ReadString(section, "Comment");
            else
                _Description = storage.ReadString(section, "Description");
            // The presence of "ExtraCount" selects the older per-index layout; otherwise the
            // extras are read as a single string list named "Extra".
            if (storage.ValueExists(section, "ExtraCount"))
                OldLoadExtras(storage, section);
            else
                _Extras = storage.ReadStrings(section, "Extra", true);
        }

        /// <summary>
        /// Always writes the newer layout ("Description" and a string list for extras), whatever
        /// layout Load read.
        /// </summary>
        public void Save(DecoupledStorage storage, string section)
        {
            storage.WriteString(section, "Name", _Name);
            storage.WriteString(section, "Value", _Value);
            storage.WriteString(section, "Description", _Description);
            storage.WriteStrings(section, "Extra", _Extras, true);
        }

        public override string ToString()
        {
            return _Name;
        }

        public string Name { get { return _Name; } set { _Name = value; } }
        public string Value { get { return _Value; } set { _Value = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        /// <summary>
        /// A null assignment becomes an empty array, so Extras is not null after any assignment
        /// through this setter.
        /// </summary>
        public string[] Extras {get{return _Extras;} set {if(value == null)value = new string[] {};_Extras = CodeRush.StrUtil.DuplicateArray(value);}}
        /// <summary>
        /// Copies through the property setters, so the clone's Extras go through the setter's null
        /// handling and DuplicateArray instead of sharing this alias's array reference.
        /// </summary>
        public Alias Clone()
        {
            Alias lClone = new Alias();
            lClone.Name = _Name;
            lClone.Value = _Value;
            lClone.Description = _Description;
            lClone.Extras = _Extras;
            return lClone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public string DisplayText
        {
            get { return _Name; }
        }

        public string FilterText
        {
            get { return _Name; }
        }
    }

    /// <summary>
    /// Aliases are keyed by name through NameObjectCollectionBase. The default delimiters are "%"
    /// on both sides, with a backslash as the escape character.
    /// </summary>
    [Serializable]
    public class AliasCollection : NameObjectCollectionBase, ISerializable, IStorable
    {
        public AliasCollection()
        {
            startDelimiter = "%";
            endDelimiter = "%";
            escapeChar = '\\';
        }

        public AliasCollection(string startDelimiter, string endDelimiter)
        {
            this.startDelimiter = startDelimiter;
            this.endDelimiter = endDelimiter;
            escapeChar = '\\';
        }

        public AliasCollection(string startDelimiter, string endDelimiter, char escapeChar)
        {
            this.startDelimiter = startDelimiter;
            this.endDelimiter = endDelimiter;
            this.escapeChar = escapeChar;
        }

        /// <summary>
        /// Deserialization constructor. The three keys must match the names written in
        /// GetObjectData, or the delimiters cannot be restored.
        /// </summary>
        protected AliasCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            startDelimiter = info.GetString("_StartDelimiter");
            endDelimiter = info.GetString("_EndDelimiter");
            escapeChar = info.GetChar("_EscapeChar");
        }

        /// <summary>
        /// The key is taken from value.Name when the alias is added. Renaming the alias later does
        /// not change the key it is stored under.
        /// </summary>
        public void Add(Alias value)
        {
            BaseAdd(value.Name, value);
        }

        public void Add(string name, string value, string comment)
        {
            BaseAdd(name, new Alias(name, value, comment));
        }
        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// With the default delimiters, "Foo" becomes "%Foo%".
        /// </summary>
        public string MakeDelimitedName(string name)
        {
            return startDelimiter + name + endDelimiter;
        }

        public StringCollection GetAliases()
        {
            StringCollection lNames = new StringCollection();
            lNames.AddRange(GetAllKeys());
            return lNames;
        }

        public string[] GetAllKeys()
        {
            return BaseGetAllKeys();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_StartDelimiter", startDelimiter);
            info.AddValue("_EndDelimiter", endDelimiter);
            info.AddValue("_EscapeChar", escapeChar);
        }

        public bool HasKeys()
        {
            return BaseHasKeys();
        }

        public void Remove(string name)
        {
            BaseRemove(name);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        /// <summary>
        /// Writes the whole collection, delimiters included, through ISerializable. Load and Save
        /// use a separate section-based layout that does not store the delimiters.
        /// </summary>
        public void SaveToStorage(DecoupledStorage storage, string fileName)
        {
            storage.SaveSerialized(this, fileName);
        }

        private string startDelimiter;
        public string StartDelimiter
        {
            get { return startDelimiter; }
            set { startDelimiter = value; }
        }

        private string endDelimiter;
        public string EndDelimiter
        {
            get { return endDelimiter; }
            set { endDelimiter = value; }
        }

        private char escapeChar;
        public char EscapeChar
        {
            get { return escapeChar; }
            set { escapeChar = value; }
        }

        public Alias this[int index]
        {
            get { return (Alias)BaseGet(index); }
        }

        public Alias this[string key]
        {
            // BaseGet returns null for an unknown key, and StandardAliasReplace relies on that to
            // detect a missing alias. The setter uses BaseSet, which adds a new entry when the key
            // is absent.
            get { return (Alias)BaseGet(key); }
            set { BaseSet(key, value); }
        }
        /// <summary>
        /// Clear runs first, so the fallback passed for a missing "Header"/"Count" is the now-zero
        /// Count, and a storage with no header loads no aliases.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            Clear();
            int lCount = storage.ReadInt32("Header", "Count", Count);
            for (int i = 0; i < lCount; i++)
            {
                Alias lAlias = new Alias();
                lAlias.Load(storage, "Alias" + i.ToString());
                Add(lAlias);
            }
        }

        public void Save(DecoupledStorage storage)
        {
            // Clearing the storage first keeps stale "AliasN" sections from a previously larger
            // collection from being read back by Load. Section indexes follow the order of
            // BaseGetAllValues.
            storage.Clear();
            storage.WriteInt32("Header", "Count", Count);
            object[] lAliases = BaseGetAllValues();
            for (int i = 0; i < lAliases.Length; i++)
            {
                Alias lAlias = (Alias)lAliases[i];
                lAlias.Save(storage, "Alias" + i.ToString());
            }
        }
    }

    /// <summary>
    /// Expands delimited alias names in text. By default each name is looked up in Aliases; a
    /// GetAliasText handler replaces that lookup entirely.
    /// </summary>
    public class AliasReplacer
    {
        AliasCollection _Aliases;

        /// <summary>
        /// When the event has a handler, only the handler is called and StandardAliasReplace is
        /// skipped. A null value returned from either path means the alias is unknown.
        /// </summary>
        protected virtual void OnGetAliasText(string name, AliasReplaceOption option, out string value)
        {
            if (GetAliasText != null)
                GetAliasText(name, option, out value);
            else
                StandardAliasReplace(name, option, out value);
        }

        public string ReplaceAliases(string text)
        {
            // By default, unknown aliases are dropped from the output.
            return ReplaceAliases(text, AliasReplaceOption.aroDiscard);
        }

        public string ReplaceAliases(string text, AliasReplaceOption option)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            if (text == string.Empty)
                return string.Empty;

            // Delimiters are read from the collection on every call, so Aliases must not be null.
            // They are read again on each nested expansion.
            string startDelimiter = Aliases.StartDelimiter;
            string endDelimiter = Aliases.EndDelimiter;
            char escapeChar = Aliases.EscapeChar;
            int startDelimiterLength = startDelimiter.Length;
            int endDelimiterLength = endDelimiter.Length;

            StringBuilder result = new StringBuilder();
            int currentPosition = 0;
            int lastPosition = text.Length;
            while (currentPosition < lastPosition) 
            {

                int delimiterPosition = text.IndexOf(startDelimiter, currentPosition);
                if (delimiterPosition == -1) 
                {
                    result.Append(text.Substring(currentPosition));
                    break;
                }

                // An escape character just before a start delimiter emits the delimiter literally
                // and drops the escape. Trace with the default delimiters: "a \%x%" gives "a %",
                // then "x", then an unterminated "%", so the result is "a %x%".
                if (delimiterPosition > 0 && text[delimiterPosition - 1] == escapeChar) 
                {
                    // Math.Max keeps the substring length from going negative when the escape
                    // character lies before currentPosition, for example as the last character of
                    // text already consumed.
                    result.Append(text.Substring(currentPosition, Math.Max(0, delimiterPosition - 1 - currentPosition)) + startDelimiter);
                    currentPosition = delimiterPosition + startDelimiterLength;
                    continue;
                }

                result.Append(text.Substring(currentPosition, delimiterPosition - currentPosition));
                currentPosition = delimiterPosition + startDelimiterLength;

                delimiterPosition = text.IndexOf(endDelimiter, currentPosition);
                // A start delimiter with no matching end delimiter is not treated as an alias. The
                // delimiter and the rest of the text are copied unchanged.
                if (delimiterPosition == -1) 
                {
                    result.Append(startDelimiter + text.Substring(currentPosition));
                    break;
                }

                string name = text.Substring(currentPosition, delimiterPosition - currentPosition);
                string value;
                OnGetAliasText(name, option, out value);
                // Only null counts as "not found". An empty string value is a found alias that
                // expands to nothing, and the option is not consulted.
                if (value != null)
                    result.Append(value);
                else {
                    switch (option) {
                        case AliasReplaceOption.aroDiscard:
                            break;

                        case AliasReplaceOption.aroKeep:
                            result.Append(startDelimiter + name + endDelimiter);
                            break;

                        case AliasReplaceOption.aroThrowException:
                            // aroThrowException stops the whole expansion, including any outer
                            // recursive expansion already in progress.
                            throw new AliasNotFoundException("Alias not found: {0}", name);
                    }
                }

                // Skips past the end delimiter. Text between aliases is copied as-is on the next
                // pass.
                currentPosition = delimiterPosition + endDelimiterLength;
            }

            return result.ToString();

        }

        /// <summary>
        /// Holds the names currently being expanded along the recursion chain, for cycle detection.
        /// </summary>
        private Stack _UsedStack = new Stack();

        /// <summary>
        /// Expands an alias's value by calling ReplaceAliases again with the same option, so
        /// aliases nested in a value are replaced too. A name already on the stack means a cycle,
        /// such as a → "%b%" and b → "%a%". The finally block pops the name even when an exception
        /// is thrown, so the stack is empty again after a failed top-level call.
        /// </summary>
        public void StandardAliasReplace(string name, AliasReplaceOption option, out string value)
        {
            if (_UsedStack.Contains(name))
                throw new AliasReplaceException("Recursive alias definition!");

            _UsedStack.Push(name);

            try
            {
                Alias lAlias = _Aliases[name];
                if (lAlias == null)
                    value = null;
                else
                    value = ReplaceAliases(lAlias.Value, option);
            }
            finally
            {
                _UsedStack.Pop();
            }
        }
        public AliasCollection Aliases { get { return _Aliases; } set { _Aliases = value; } }

        public event AliasReplaceEventHandler GetAliasText;
    }
}
