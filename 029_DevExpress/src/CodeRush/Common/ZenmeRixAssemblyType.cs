namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// What kind of assembly a plug-in assembly is, as its assembly attribute declares it; an
    /// assembly without the attribute is plain DotNet.
    /// </summary>
    public enum ZenmeRixAssemblyType
    {
        None,
        DotNet,
        DevExpress,
        PlugIn,
        PlugInSDK,
        StandardOrIDE,
        Universal
    }
}
