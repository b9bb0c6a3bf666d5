namespace DevExpress.CodeRush.Core.MultiSelect
{
    /// <summary>
    /// The multi-selection service the core registers under "MultiSelect" (CodeRush.MultiSelect).
    /// </summary>
    public sealed class MultiSelectServices : Service
    {
        internal MultiSelectServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.MultiSelect; }
        }
    }
}
