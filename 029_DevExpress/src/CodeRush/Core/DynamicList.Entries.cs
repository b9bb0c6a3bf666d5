namespace DevExpress.CodeRush.Core
{
    public partial class DynamicList
    {
        /// <summary>
        /// The entry of the mnemonic as written (case counts); null when the list has none.
        /// </summary>
        public DynamicEntry GetEntry(string key)
        {
            return GetDynamicEntry(key, true);
        }
    }
}
