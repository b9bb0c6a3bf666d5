namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The most recently inserted text commands, string providers and regular expression aliases,
    /// which the template editor offers first in its insert menus.
    /// </summary>
    public sealed class HistoryServices : Service
    {
        readonly HistoryList _TextCommands = new HistoryList();
        readonly HistoryList _StringProviders = new HistoryList();
        readonly HistoryList _RegExAliases = new HistoryList();

        internal HistoryServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.History; }
        }

        public HistoryList TextCommands { get { return _TextCommands; } }
        public HistoryList StringProviders { get { return _StringProviders; } }
        public HistoryList RegExAliases { get { return _RegExAliases; } }
    }
}
