using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// The older name of the assembly kinds, kept for AssemblyServices.Assemblies(CodeRushAssemblyType);
    /// each member stands for the ZenmeRixAssemblyType of the same name.
    /// </summary>
    [Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
    public enum CodeRushAssemblyType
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
