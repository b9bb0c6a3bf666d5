namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A provider of dynamic lists, registered under "DynamicList": it answers the lists of a name
    /// in a language, all its lists, and its lists grouped by template variable for a language.
    /// </summary>
    public abstract class DynamicListProviderBase : ProviderBase
    {
        public abstract DynamicListCollection OnGetLists();
        public abstract LanguageDynamicLists OnGetLanguageDynamicLists(string languageID);
        public abstract DynamicListCollection OnGetNamedLists(string name, string languageID);

        public virtual bool SupportsDynamicLists
        {
            get { return true; }
        }
    }
}
