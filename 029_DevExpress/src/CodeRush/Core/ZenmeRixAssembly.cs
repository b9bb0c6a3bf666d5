using System.Reflection;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// An assembly the core knows of, with its kind.
    /// </summary>
    public class ZenmeRixAssembly
    {
        readonly Assembly _Assembly;
        readonly ZenmeRixAssemblyType _AssemblyType;

        public ZenmeRixAssembly(Assembly assembly, ZenmeRixAssemblyType assemblyType)
        {
            _Assembly = assembly;
            _AssemblyType = assemblyType;
        }

        public Assembly Assembly { get { return _Assembly; } }
        public ZenmeRixAssemblyType AssemblyType { get { return _AssemblyType; } }
        public string Name { get { return _Assembly.GetName().Name; } }
        public string FullName { get { return _Assembly.FullName; } }
        public string Location { get { return _Assembly.Location; } }

        public override string ToString()
        {
            return Name;
        }
    }
}
