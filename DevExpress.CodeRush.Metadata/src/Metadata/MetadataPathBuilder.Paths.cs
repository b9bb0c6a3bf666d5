using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// Finds the definition a dotted name gives in an assembly ("Namespace.Type", "Namespace.Type.Nested",
	/// "Namespace.Type.Member"), names compared as ComparisonType says: the path is the stack of handles from the
	/// outermost type down to the destination (on top), empty when the name gives nothing.
	/// </summary>
	public partial class MetadataPathBuilder {
		readonly IAssemblyItem assembly;

		public MetadataPathBuilder(IAssemblyItem assembly) {
			this.assembly = assembly;
		}
		public StringComparison ComparisonType { get; set; } = StringComparison.Ordinal;

		public Stack<Handle> BuildPath(string name) {
			var path = lastPath = new Stack<Handle>();
			MetadataReader reader = assembly?.Reader;
			if (reader == null || string.IsNullOrEmpty(name))
				return path;
			string signature = null;
			int parenthesis = name.IndexOf('(');
			if (parenthesis > 0) {
				signature = name.Substring(parenthesis);
				name = name.Substring(0, parenthesis);
			}
			TypeDefinitionHandle type = signature == null ? FindType(reader, name) : default(TypeDefinitionHandle);
			Handle member = default(Handle);
			int dot = name.LastIndexOf('.');
			if (type.IsNil && dot > 0) {
				type = FindType(reader, name.Substring(0, dot));
				if (type.IsNil)
					return path;
				member = FindMember(reader, reader.GetTypeDefinition(type), name.Substring(dot + 1), signature);
				if (member.IsNil)
					return path;
			}
			if (type.IsNil)
				return path;
			var types = new List<TypeDefinitionHandle>();
			for (TypeDefinitionHandle current = type; !current.IsNil; current = reader.GetTypeDefinition(current).GetDeclaringType())
				types.Insert(0, current);
			foreach (TypeDefinitionHandle each in types)
				path.Push(each);
			if (!member.IsNil)
				path.Push(member);
			return path;
		}
		TypeDefinitionHandle FindType(MetadataReader reader, string name) {
			return reader.TypeDefinitions.FirstOrDefault(handle => string.Equals(DottedName(reader, handle), name, ComparisonType));
		}
		static string DottedName(MetadataReader reader, TypeDefinitionHandle handle) {
			TypeDefinition definition = reader.GetTypeDefinition(handle);
			string name = reader.GetString(definition.Name);
			TypeDefinitionHandle declaring = definition.GetDeclaringType();
			if (!declaring.IsNil)
				return DottedName(reader, declaring) + "." + name;
			string ns = reader.GetString(definition.Namespace);
			return ns.Length == 0 ? name : ns + "." + name;
		}
		Handle FindMember(MetadataReader reader, TypeDefinition type, string name, string signature) {
			Func<StringHandle, bool> named = handle => string.Equals(reader.GetString(handle), name, ComparisonType);
			List<MethodDefinitionHandle> methods = type.GetMethods().Where(handle => named(reader.GetMethodDefinition(handle).Name)).ToList();
			if (signature != null && methods.Count > 1)
				return FindOverload(reader, methods, name + signature);
			if (methods.Count > 0)
				return methods[0];
			foreach (FieldDefinitionHandle handle in type.GetFields())
				if (named(reader.GetFieldDefinition(handle).Name))
					return handle;
			foreach (PropertyDefinitionHandle handle in type.GetProperties())
				if (named(reader.GetPropertyDefinition(handle).Name))
					return handle;
			foreach (EventDefinitionHandle handle in type.GetEvents())
				if (named(reader.GetEventDefinition(handle).Name))
					return handle;
			return default(Handle);
		}
	}

	public static class MetadataPathExt {
		/// <summary>The definition a path leads to (its top).</summary>
		public static T GetDestination<T>(this Stack<T> path) => path.Peek();
		/// <summary>The definition that holds the destination (a member's type); default when the path has one item.</summary>
		public static T GetDestinationParent<T>(this Stack<T> path) => path.Count > 1 ? path.ElementAt(1) : default(T);
	}
}
