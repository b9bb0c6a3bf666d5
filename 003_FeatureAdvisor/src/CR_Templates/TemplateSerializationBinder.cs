using System;
using System.Reflection;
using System.Runtime.Serialization;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace CR_Templates {

	public class TemplateSerializationBinder : SerializationBinder {

		private Assembly GetZenmeRixAssembly(string assemblyName) {
			if (string.IsNullOrEmpty(assemblyName))
				return null;
			ZenmeRixAssembly assembly = CodeRush.Assembly[new AssemblyName(assemblyName).Name];
			return assembly == null ? null : assembly.Assembly;
		}

		/// <summary>
		/// Color is mapped directly. Other types are looked up in the core's or a plug-in's assembly of that name
		/// (CodeRush.Assembly); otherwise the result is null, as it also is for an empty assembly name.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			if (assemblyName == "System.Drawing" && typeName == "System.Drawing.Color")
				return typeof(System.Drawing.Color);
			Assembly assembly = GetZenmeRixAssembly(assemblyName);
			if (assembly != null) {
				Type type = assembly.GetType(typeName, false);
				if (type != null)
					return type;
			}
			return null;
		}

	}

}
