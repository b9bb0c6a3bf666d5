using System.Collections;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// One of the loader's plug-in assembly lists (system, plug-in, community folders).
    /// </summary>
    public interface IPlugInAssemblyCollection : IEnumerable
    {
        int Count { get; }
        IPlugInAssembly this[int index] { get; }
    }
}
