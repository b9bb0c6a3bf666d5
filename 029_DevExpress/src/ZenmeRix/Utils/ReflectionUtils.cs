using System;
using System.Reflection;

namespace DevExpress.ZenmeRix.Utils {
	/// <summary>
	/// Resolves types of IDE assemblies that may or may not be installed, so callers can try
	/// several assembly versions in turn.
	/// </summary>
	public static class ReflectionUtils {
		/// <summary>
		/// Returns the type from the named assembly, or null when the assembly or the type can't be
		/// found. An assembly already loaded is used before one is loaded by name.
		/// </summary>
		public static Type GetType(string typeName, string assemblyName) {
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				if (string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase)) {
					Type type = assembly.GetType(typeName, false);
					if (type != null)
						return type;
				}
			try {
				return Type.GetType(typeName + ", " + assemblyName, false);
			} catch (Exception) {
				// A malformed or unloadable assembly counts as not installed.
				return null;
			}
		}
	}
}
