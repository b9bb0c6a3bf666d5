using System;
using System.Linq;
using System.Reflection;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Reaches types and fields of the IDE's assemblies that are not public (or not always there).</summary>
	public static class ReflectionUtils {
		/// <summary>The type of the given full name in the loaded assembly of the given simple name; null when either isn't there.</summary>
		public static Type GetType(string assemblyName, string typeName) {
			Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
			return assembly?.GetType(typeName, false);
		}

		/// <summary>The value of an instance field (of any visibility, declared by the object's type or a base); default when there is none.</summary>
		public static T GetFieldValue<T>(object instance, string fieldName) {
			for (Type type = instance?.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return field.GetValue(instance) is T value ? value : default(T);
			}
			return default(T);
		}
	}
}
