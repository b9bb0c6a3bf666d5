using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>The kind of a type definition (Enumeration and Structure are the Visual Basic names of Enum and Struct).</summary>
	public enum TypeDefinitionKind {
		Class,
		Interface,
		Struct,
		Enum,
		Delegate,
		Module,
		Enumeration = Enum,
		Structure = Struct
	}
	public static partial class MetadataExt {
		const string StandardModuleAttribute = "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute";
		/// <summary>
		/// An interface by its flags; an enum, a struct or a delegate by its base type; a Visual
		/// Basic module by its StandardModule attribute; any other type is a class.
		/// </summary>
		public static TypeDefinitionKind Kind(TypeDefinition definition, IAssemblyItem assembly, TypeAttributes attributes) {
			if ((attributes & TypeAttributes.Interface) != 0)
				return TypeDefinitionKind.Interface;
			string baseType = definition.BaseType.IsNil ? null : assembly.Reader.GetTypeFullName(definition.BaseType);
			if (baseType == "System.Enum")
				return TypeDefinitionKind.Enum;
			if (baseType == "System.ValueType")
				return TypeDefinitionKind.Struct;
			if (baseType == "System.MulticastDelegate")
				return TypeDefinitionKind.Delegate;
			if (definition.GetCustomAttributes().Any(h => assembly.Reader.GetCustomAttributeTypeFullName(h) == StandardModuleAttribute))
				return TypeDefinitionKind.Module;
			return TypeDefinitionKind.Class;
		}
		public static bool IsSystemValueType(this IAssemblyItem assembly, EntityHandle baseType) {
			return !baseType.IsNil && assembly.Reader.GetTypeFullName(baseType) == "System.ValueType";
		}
	}
}
