using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>The flags, kinds, names and values of metadata items as the decompiler asks for them.</summary>
	public static partial class MetadataExt {
		public static bool IsMscorlibName(string name) {
			switch (name) {
				case "mscorlib":
				case "System.Private.CoreLib":
				case "netstandard":
				case "System.Runtime":
					return true;
			}
			return false;
		}
		/// <summary>Whether a reference of the assembly names the runtime's core library.</summary>
		public static bool IsMscorlib(this IAssemblyItem assembly, AssemblyReference reference) {
			return IsMscorlibName(assembly.Reader.GetString(reference.Name));
		}
		public static bool IsConstructorName(string name) => name == ".ctor" || name == ".cctor";
		public static bool HasBody(this MethodDefinition definition) => definition.RelativeVirtualAddress != 0;
		public static bool IsStatic(this MethodDefinition definition) => (definition.Attributes & MethodAttributes.Static) != 0;
		public static bool IsVirtual(this MethodDefinition definition) => (definition.Attributes & MethodAttributes.Virtual) != 0;
		public static bool IsAbstract(this MethodDefinition definition) => (definition.Attributes & MethodAttributes.Abstract) != 0;
		public static bool IsPrivate(this MethodDefinition definition) => (definition.Attributes & MethodAttributes.MemberAccessMask) == MethodAttributes.Private;
		/// <summary>A virtual method that takes its slot from a base type (not marked NewSlot).</summary>
		public static bool IsOverride(this MethodDefinition definition) => definition.IsVirtual() && (definition.Attributes & MethodAttributes.NewSlot) == 0;
		/// <summary>A conversion operator, by the method's name.</summary>
		public static bool IsImplicitOperator(this MethodDefinition definition, string name) => (definition.Attributes & MethodAttributes.SpecialName) != 0 && name == "op_Implicit";
		public static bool IsExplicitOperator(this MethodDefinition definition, string name) => (definition.Attributes & MethodAttributes.SpecialName) != 0 && name == "op_Explicit";
		public static bool IsStatic(this TypeDefinition definition) => (definition.Attributes & (TypeAttributes.Abstract | TypeAttributes.Sealed)) == (TypeAttributes.Abstract | TypeAttributes.Sealed);
		public static bool IsSealed(this TypeDefinition definition) => (definition.Attributes & TypeAttributes.Sealed) != 0;
		public static bool IsAbstract(this TypeDefinition definition) => (definition.Attributes & TypeAttributes.Abstract) != 0;
		public static TypeDefinitionKind Kind(this TypeDefinition definition, IAssemblyItem assembly) => Kind(definition, assembly, definition.Attributes);
		/// <summary>An exported type's kind, from the type it forwards to; a class when that can't be found.</summary>
		public static TypeDefinitionKind Kind(this ExportedType type, IAssemblyItem assembly) {
			string ns = assembly.Reader.GetString(type.Namespace);
			string name = assembly.Reader.GetString(type.Name);
			IAssemblyItem owner;
			TypeDefinition? definition = assembly.Resolve(string.IsNullOrEmpty(ns) ? name : ns + "." + name, out owner);
			return definition == null ? TypeDefinitionKind.Class : Kind(definition.Value, owner);
		}
		/// <summary>A nested type's declaring type, else its namespace.</summary>
		public static Handle ParentHandle(this TypeDefinition definition) {
			TypeDefinitionHandle declaring = definition.GetDeclaringType();
			return declaring.IsNil ? (Handle)definition.NamespaceDefinition : declaring;
		}
		/// <summary>A constant of an enum (a static literal field of a type whose base is System.Enum).</summary>
		public static bool IsEnumMember(this FieldDefinition definition, IAssemblyItem assembly) {
			if ((definition.Attributes & (FieldAttributes.Static | FieldAttributes.Literal)) != (FieldAttributes.Static | FieldAttributes.Literal))
				return false;
			TypeDefinition type = assembly.Reader.GetTypeDefinition(definition.GetDeclaringType());
			return !type.BaseType.IsNil && assembly.Reader.GetTypeFullName(type.BaseType) == "System.Enum";
		}
		/// <summary>Whether a method is a property's or an event's accessor in the type given.</summary>
		public static bool IsAccessorMethod(this MethodDefinitionHandle handle, MetadataReader reader, TypeDefinition type) {
			foreach (PropertyDefinitionHandle property in type.GetProperties()) {
				PropertyAccessors accessors = reader.GetPropertyDefinition(property).GetAccessors();
				if (accessors.Getter == handle || accessors.Setter == handle)
					return true;
			}
			foreach (EventDefinitionHandle @event in type.GetEvents()) {
				EventAccessors accessors = reader.GetEventDefinition(@event).GetAccessors();
				if (accessors.Adder == handle || accessors.Remover == handle || accessors.Raiser == handle)
					return true;
			}
			return false;
		}
		/// <summary>The type that declares a property (the type of its accessors).</summary>
		public static TypeDefinitionHandle GetDeclaringType(this PropertyDefinition definition, MetadataReader reader) {
			PropertyAccessors accessors = definition.GetAccessors();
			MethodDefinitionHandle accessor = accessors.Getter.IsNil ? accessors.Setter : accessors.Getter;
			return accessor.IsNil ? default(TypeDefinitionHandle) : reader.GetMethodDefinition(accessor).GetDeclaringType();
		}
		public static TypeDefinitionHandle GetDeclaringType(this EventDefinition definition, MetadataReader reader) {
			EventAccessors accessors = definition.GetAccessors();
			MethodDefinitionHandle accessor = accessors.Adder.IsNil ? accessors.Remover : accessors.Adder;
			return accessor.IsNil ? default(TypeDefinitionHandle) : reader.GetMethodDefinition(accessor).GetDeclaringType();
		}
		public static bool IsSystemObject(this IAssemblyItem assembly, EntityHandle type) {
			return !type.IsNil && (type.Kind == HandleKind.TypeDefinition || type.Kind == HandleKind.TypeReference) && assembly.Reader.GetTypeFullName(type) == "System.Object";
		}
		public static bool IsSystemValueType(this string typeFullName) => typeFullName == "System.ValueType";
		/// <summary>A constant's value as the type asked for; false when there is none or it is of another type.</summary>
		public static bool TryReadValue<T>(this IAssemblyItem assembly, ConstantHandle handle, out T value) {
			object result;
			if (TryReadValue(assembly, handle, out result) && result is T) {
				value = (T)result;
				return true;
			}
			value = default(T);
			return false;
		}
		/// <summary>A field's constant (an enum member's value).</summary>
		public static bool TryReadDefaultValue<T>(IAssemblyItem assembly, FieldDefinition field, out T value) {
			return TryReadValue(assembly, field.GetDefaultValue(), out value);
		}
		// The navigation names of types (see MetadataPathBuilder).
		public static string NavName(this TypeDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => MetadataPathBuilder.NavName(definition, assembly, options);
		public static string NavName(this TypeReference reference, IAssemblyItem assembly, DisplayTextOptions options) => MetadataPathBuilder.NavName(reference, assembly, options);
		/// <summary>A type signature's metadata name (System.Nullable`1, with its arity).</summary>
		public static string NavName(this Signatures.ITypeSignature type, IAssemblyItem assembly) => type?.ToString();
		// The names the decompiler shows for items (documentation ids, declaration names).
		public static string GetDisplayName(this TypeDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string GetDisplayName(this MethodDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string GetDisplayName(this FieldDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => assembly.NameBuilder.Build(definition, options);
		public static string GetDisplayName(this TypeReference reference, IAssemblyItem assembly, DisplayTextOptions options) {
			string ns = assembly.Reader.GetString(reference.Namespace);
			string name = assembly.Reader.GetString(reference.Name);
			return (options & DisplayTextOptions.DisplayNamespace) == 0 || string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
		/// <summary>A property or event with the type that declares it, when the options ask for the namespace.</summary>
		public static string GetDisplayName(this PropertyDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) {
			return Qualified(assembly, definition.GetDeclaringType(assembly.Reader), assembly.Reader.GetString(definition.Name), options);
		}
		public static string GetDisplayName(this EventDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) {
			return Qualified(assembly, definition.GetDeclaringType(assembly.Reader), assembly.Reader.GetString(definition.Name), options);
		}
		public static string GetDisplayName(this MemberReference reference, IAssemblyItem assembly, DisplayTextOptions options) {
			string name = assembly.Reader.GetString(reference.Name);
			if ((options & DisplayTextOptions.DisplayNamespace) == 0)
				return name;
			return assembly.NameBuilder.Build(reference.Parent, options & ~DisplayTextOptions.TypeParameters) + "." + name;
		}
		static string Qualified(IAssemblyItem assembly, TypeDefinitionHandle type, string name, DisplayTextOptions options) {
			if ((options & DisplayTextOptions.DisplayNamespace) == 0 || type.IsNil)
				return name;
			return assembly.NameBuilder.Build(assembly.Reader.GetTypeDefinition(type), options) + "." + name;
		}
		/// <summary>The parts of an assembly's full name ("Name, Version=..., Culture=..., PublicKeyToken=..."); missing parts are null.</summary>
		public static void ParseAssemblyFullName(this string fullName, out string name, out string version, out string culture, out string publicKeyToken) {
			name = version = culture = publicKeyToken = null;
			if (string.IsNullOrEmpty(fullName))
				return;
			string[] parts = fullName.Split(',');
			name = parts[0].Trim();
			foreach (string part in parts.Skip(1)) {
				int equals = part.IndexOf('=');
				if (equals < 0)
					continue;
				string key = part.Substring(0, equals).Trim();
				string value = part.Substring(equals + 1).Trim();
				if (key.Equals("Version", StringComparison.OrdinalIgnoreCase))
					version = value;
				else if (key.Equals("Culture", StringComparison.OrdinalIgnoreCase))
					culture = value;
				else if (key.Equals("PublicKeyToken", StringComparison.OrdinalIgnoreCase))
					publicKeyToken = value;
			}
		}
		/// <summary>
		/// The identity of the core library that an assembly was built against: the version its own
		/// reference to it names (the identity given when it names none).
		/// </summary>
		public static IAssemblyInfo WithTargetFramework(this IAssemblyInfo info, IAssemblyItem assembly) {
			if (assembly == null || !assembly.HasMetadata || assembly.Resolver == null)
				return info;
			foreach (AssemblyReferenceHandle handle in assembly.Reader.AssemblyReferences) {
				AssemblyReference reference = assembly.Reader.GetAssemblyReference(handle);
				if (assembly.Reader.GetString(reference.Name) == info.Name)
					return assembly.Resolver.CreateAssemblyInfo(reference, assembly.Reader);
			}
			return info;
		}
	}
}
