namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// A plug-in the loader creates from a plug-in assembly: initialized once it is created and
    /// finalized when its assembly unloads.
    /// </summary>
    public interface IPlugIn
    {
        void InitializePlugIn();
        void FinalizePlugIn();
    }
}
