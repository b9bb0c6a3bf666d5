namespace CR_DuplicateLine
{
    using DevExpress.CodeRush.Core;
    using System.Text.RegularExpressions;

    /// <summary>
    /// One duplicate-line rule: the pattern a line must match, the line it becomes, its context and
    /// the white-space and comment options. Stored in one section per rule (DuplicateLineRegexCollection).
    /// </summary>
    public class DuplicateLineRegex
    {
        private string _Name = "";
        private bool _Enabled = true;
        private string _MatchWith = "";
        private string _ReplaceWith = "";
        private string _Comment = "";
        private bool _IsRegEx;
        private bool _PreserveWhiteSpace = true;
        private bool _OptionalWhiteSpace = true;
        private bool _StripWhiteSpace;
        private bool _StripComment;
        private ContextPickerData _Context = new ContextPickerData();
        private ContextNode _ContextRoot;

        public static DuplicateLineRegex FromStorage(DecoupledStorage storage, string section)
        {
            DuplicateLineRegex result = new DuplicateLineRegex();
            result.LoadFromStorage(storage, section);
            return result;
        }

        public void LoadFromStorage(DecoupledStorage storage, string section)
        {
            _Name = storage.ReadString(section, "Name");
            _Enabled = storage.ReadBoolean(section, "Enabled", true);
            _MatchWith = storage.ReadString(section, "MatchWith");
            _ReplaceWith = storage.ReadString(section, "ReplaceWith", true);
            _Comment = storage.ReadString(section, "Comment");
            _IsRegEx = storage.ReadBoolean(section, "IsRegEx");
            _PreserveWhiteSpace = storage.ReadBoolean(section, "PreserveWhiteSpace", true);
            _OptionalWhiteSpace = storage.ReadBoolean(section, "OptionalWhiteSpace", true);
            _StripWhiteSpace = storage.ReadBoolean(section, "StripWhiteSpace");
            _StripComment = storage.ReadBoolean(section, "StripComment");
            _Context.Load(storage, section, "Context");
            _ContextRoot = new ContextNode(_Context.Selected);
        }

        public void SaveToStorage(DecoupledStorage storage, string section)
        {
            storage.WriteString(section, "Name", _Name);
            storage.WriteBoolean(section, "Enabled", _Enabled);
            storage.WriteString(section, "MatchWith", _MatchWith);
            storage.WriteString(section, "ReplaceWith", _ReplaceWith, true);
            storage.WriteString(section, "Comment", _Comment);
            storage.WriteBoolean(section, "IsRegEx", _IsRegEx);
            storage.WriteBoolean(section, "PreserveWhiteSpace", _PreserveWhiteSpace);
            storage.WriteBoolean(section, "OptionalWhiteSpace", _OptionalWhiteSpace);
            storage.WriteBoolean(section, "StripWhiteSpace", _StripWhiteSpace);
            storage.WriteBoolean(section, "StripComment", _StripComment);
            _Context.Save(storage, section, "Context");
        }

        public override string ToString()
        {
            return _Name;
        }

        public string GetReadableContext(ContextNameDecorator decorator)
        {
            if (_ContextRoot == null)
                return "";
            return _ContextRoot.GetReadableContext(_Context, decorator);
        }

        /// <summary>The selected context holds (or none is set) and no excluded one does.</summary>
        public bool ContextMatches()
        {
            bool ok = _ContextRoot == null || _ContextRoot.IsSatisfied();
            return ok & CodeRush.Context.Satisfied(_Context.Excluded, false);
        }

        /// <summary>As ContextMatches(), with the contexts' parameters taken from the match.</summary>
        public bool ContextMatches(Match match)
        {
            bool ok = _ContextRoot == null || _ContextRoot.IsSatisfied(match);
            return ok & CodeRush.Context.Satisfied(_Context.Excluded, match, false);
        }

        public string Name { get { return _Name; } set { _Name = value; } }
        public bool Enabled { get { return _Enabled; } set { _Enabled = value; } }
        public string MatchWith { get { return _MatchWith; } set { _MatchWith = value; } }
        public string ReplaceWith { get { return _ReplaceWith; } set { _ReplaceWith = value; } }
        public string Comment { get { return _Comment; } set { _Comment = value; } }
        public bool IsRegEx { get { return _IsRegEx; } set { _IsRegEx = value; } }
        public bool PreserveWhiteSpace { get { return _PreserveWhiteSpace; } set { _PreserveWhiteSpace = value; } }
        public bool OptionalWhiteSpace { get { return _OptionalWhiteSpace; } set { _OptionalWhiteSpace = value; } }
        public bool StripWhiteSpace { get { return _StripWhiteSpace; } set { _StripWhiteSpace = value; } }
        public bool StripComment { get { return _StripComment; } set { _StripComment = value; } }

        public ContextPickerData Context
        {
            get { return _Context; }
            set
            {
                _Context = value == null ? null : value.Clone();
                _ContextRoot = value == null ? null : new ContextNode(_Context.Selected);
            }
        }

        public string ReadableContext
        {
            get { return GetReadableContext(delegate(string name, string path) { return name; }); }
        }
    }
}
