using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Types registered under names (compared without case), from which instances are created by
    /// name with their parameterless constructor.
    /// </summary>
    public class ClassRegistry
    {
        readonly Dictionary<string, Type> _Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public void Register(string name, Type type)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (type == null)
                throw new ArgumentNullException("type");
            _Types[name] = type;
        }

        public void Unregister(string name)
        {
            if (name != null)
                _Types.Remove(name);
        }

        public bool Contains(string name)
        {
            return name != null && _Types.ContainsKey(name);
        }

        /// <summary>
        /// A new instance of the type registered under name; throws ArgumentException for a name
        /// that isn't registered.
        /// </summary>
        public object CreateInstance(string name)
        {
            Type type;
            if (name == null || !_Types.TryGetValue(name, out type))
                throw new ArgumentException(string.Format("No class is registered under the name \"{0}\".", name), "name");
            return Activator.CreateInstance(type);
        }
    }
}
