using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// An enum type found for a signature: its definition, the assembly that holds it and the type
	/// of its values.
	/// </summary>
	public class EnumResolvingResult {
		public EnumResolvingResult(IAssemblyItem assembly, TypeDefinition definition, ITypeSignature underlyingType) {
			Assembly = assembly;
			Definition = definition;
			UnderlyingType = underlyingType;
		}
		public IAssemblyItem Assembly { get; }
		public TypeDefinition Definition { get; }
		public ITypeSignature UnderlyingType { get; }
		/// <summary>Whether the enum is marked [Flags] (its values combine).</summary>
		public bool HasFlagsAttribute() {
			return Definition.GetCustomAttributes().Any(h => Assembly.Reader.GetCustomAttributeTypeFullName(h) == "System.FlagsAttribute");
		}
	}
	public static partial class MetadataExt {
		/// <summary>A constant's value (null for a null reference); false for a nil handle.</summary>
		public static bool TryReadValue(this IAssemblyItem assembly, ConstantHandle handle, out object value) {
			value = null;
			if (handle.IsNil)
				return false;
			Constant constant = assembly.Reader.GetConstant(handle);
			BlobReader blob = assembly.Reader.GetBlobReader(constant.Value);
			if (constant.TypeCode == ConstantTypeCode.String) {
				value = blob.Length == 0 ? string.Empty : blob.ReadUTF16(blob.Length);
				return true;
			}
			value = constant.TypeCode == ConstantTypeCode.NullReference ? null : blob.ReadConstant(constant.TypeCode);
			return true;
		}
		/// <summary>The type a reference names, in the assembly that defines it.</summary>
		public static TypeDefinition? Resolve(this TypeReference reference, IAssemblyItem assembly, out IAssemblyItem result) {
			string fullName = assembly.Reader.GetTypeFullName(GetHandle(assembly.Reader, reference));
			return assembly.Resolve(fullName, out result);
		}
		static EntityHandle GetHandle(MetadataReader reader, TypeReference reference) {
			return reader.TypeReferences.First(h => {
				TypeReference r = reader.GetTypeReference(h);
				return r.Name == reference.Name && r.Namespace == reference.Namespace && r.ResolutionScope == reference.ResolutionScope;
			});
		}
		/// <summary>A type by its full name: in the assembly, else in the assemblies it references.</summary>
		public static TypeDefinition? Resolve(this IAssemblyItem assembly, string typeFullName, out IAssemblyItem result) {
			return assembly.Resolver.Resolve(assembly, typeFullName, out result);
		}
		/// <summary>The field a field reference names, in the assembly that defines its type.</summary>
		public static FieldDefinition? Resolve(this MemberReference reference, IAssemblyItem assembly, out IAssemblyItem result) {
			result = null;
			string typeName = reference.Parent.Kind == HandleKind.TypeReference || reference.Parent.Kind == HandleKind.TypeDefinition
				? assembly.Reader.GetTypeFullName(reference.Parent) : null;
			IAssemblyItem typeAssembly = null;
			TypeDefinition? type = typeName == null ? null : assembly.Resolve(typeName, out typeAssembly);
			if (type == null)
				return null;
			string name = assembly.Reader.GetString(reference.Name);
			foreach (FieldDefinitionHandle handle in type.Value.GetFields()) {
				FieldDefinition field = typeAssembly.Reader.GetFieldDefinition(handle);
				if (typeAssembly.Reader.GetString(field.Name) == name) {
					result = typeAssembly;
					return field;
				}
			}
			return null;
		}
		public static TypeDefinition GetDeclaringType(this MethodDefinition definition, MetadataReader reader) {
			return reader.GetTypeDefinition(definition.GetDeclaringType());
		}
		/// <summary>
		/// Whether a signature names an enum (a type whose base is System.Enum); the result gives
		/// its definition and the type of its value__ field.
		/// </summary>
		public static bool IsEnum(this IAssemblyItem assembly, ITypeSignature type, out EnumResolvingResult result) {
			result = null;
			if (type == null || type is IPrimitiveTypeSignature)
				return false;
			TypeDefinition? definition = null;
			IAssemblyItem owner = assembly;
			if (type.IsTypeDef)
				definition = type.TypeDef;
			else if (type.IsTypeRef)
				definition = type.TypeRef.Resolve(assembly, out owner);
			else if (type is IUnresolvedSignature)
				definition = assembly.Resolve(((IUnresolvedSignature)type).FullName, out owner);
			if (definition == null || owner == null)
				return false;
			EntityHandle baseType = definition.Value.BaseType;
			if (baseType.IsNil || owner.Reader.GetTypeFullName(baseType) != "System.Enum")
				return false;
			ITypeSignature underlyingType = null;
			foreach (FieldDefinitionHandle handle in definition.Value.GetFields()) {
				FieldDefinition field = owner.Reader.GetFieldDefinition(handle);
				if ((field.Attributes & System.Reflection.FieldAttributes.Static) == 0) {
					underlyingType = owner.GetFieldSignature(field).Type;
					break;
				}
			}
			result = new EnumResolvingResult(owner, definition.Value, underlyingType);
			return true;
		}
	}
}
