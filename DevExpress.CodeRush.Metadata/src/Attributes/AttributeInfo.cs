using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Metadata.Signatures.Types;

namespace DevExpress.CodeRush.Metadata.Attributes {
	/// <summary>A custom attribute of a metadata item: its type and its decoded arguments.</summary>
	public interface IAttributeInfo {
		string FullName { get; }
		/// <summary>The name as code writes it: the type's name without the Attribute suffix.</summary>
		string Name { get; }
		IArgument[] Arguments { get; }
		INamedArgument[] NamedArguments { get; }
		/// <summary>The metadata the attribute stands on: its constructor (definition or reference).</summary>
		IEnumerable<Handle> Dependencies { get; }
		INamedArgument GetArgument(string name);
	}
	/// <summary>An attribute that metadata holds as a flag, not as a custom attribute (Serializable).</summary>
	public interface IImplicitAttributeInfo : IAttributeInfo {
		string ConstructorPath { get; }
	}

	class Argument : INamedArgument {
		public Argument(string name, ITypeSignature type, object value, ArgumentType argumentType) {
			Name = name;
			Type = type;
			Value = value;
			ArgumentType = argumentType;
		}
		public string Name { get; }
		public ITypeSignature Type { get; }
		public object Value { get; }
		public ArgumentType ArgumentType { get; }
	}

	public class AttributeInfo : IAttributeInfo {
		/// <summary>
		/// Gives the decoder the types of the arguments: a System.Type argument is kept by its
		/// name, and an enum type's underlying type is read from its definition.
		/// </summary>
		class Provider : ICustomAttributeTypeProvider<ITypeSignature> {
			readonly IAssemblyItem assembly;
			public Provider(IAssemblyItem assembly) {
				this.assembly = assembly;
			}
			public ITypeSignature GetPrimitiveType(PrimitiveTypeCode typeCode) {
				ITypeSignature type;
				PrimitiveTypeSig.Parse((SignatureTypeCode)typeCode, assembly, out type);
				return type;
			}
			public ITypeSignature GetSystemType() => new UnresolvedSig("System.Type");
			public ITypeSignature GetSZArrayType(ITypeSignature elementType) => new SZArraySig(elementType);
			public ITypeSignature GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => SignatureParser.GetTypeSigByHandle(handle, assembly);
			public ITypeSignature GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) => SignatureParser.GetTypeSigByHandle(handle, assembly);
			public ITypeSignature GetTypeFromSerializedName(string name) => SignatureParser.ParseTypeFullSignature(name);
			public PrimitiveTypeCode GetUnderlyingEnumType(ITypeSignature type) {
				EnumResolvingResult result;
				if (assembly.IsEnum(type, out result) && result.UnderlyingType is IPrimitiveTypeSignature)
					return (PrimitiveTypeCode)result.UnderlyingType.TypeCode;
				return PrimitiveTypeCode.Int32;
			}
			public bool IsSystemType(ITypeSignature type) => (type as IUnresolvedSignature)?.FullName == "System.Type" || type.IsTypeRef && type.ToString() == "System.Type";
		}
		readonly Handle constructor;
		public AttributeInfo(IAssemblyItem assembly, CustomAttribute attribute) {
			constructor = attribute.Constructor;
			FullName = GetTypeFullName(assembly.Reader, attribute);
			CustomAttributeValue<ITypeSignature> value;
			try {
				value = attribute.DecodeValue(new Provider(assembly));
			} catch (BadImageFormatException) {
				value = new CustomAttributeValue<ITypeSignature>(ImmutableArray<CustomAttributeTypedArgument<ITypeSignature>>.Empty, ImmutableArray<CustomAttributeNamedArgument<ITypeSignature>>.Empty);
			}
			Arguments = value.FixedArguments.Select(a => (IArgument)ToArgument(null, a.Type, a.Value, assembly)).ToArray();
			NamedArguments = value.NamedArguments.Select(a => ToArgument(a.Name, a.Type, a.Value, assembly)).ToArray();
		}
		static string GetTypeFullName(MetadataReader reader, CustomAttribute attribute) {
			if (attribute.Constructor.Kind == HandleKind.MemberReference)
				return reader.GetTypeFullName(reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent);
			return reader.GetTypeFullName(reader.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType());
		}
		protected AttributeInfo(string fullName) {
			FullName = fullName;
			Arguments = new IArgument[0];
			NamedArguments = new INamedArgument[0];
		}
		static INamedArgument ToArgument(string name, ITypeSignature type, object value, IAssemblyItem assembly) {
			var elements = value as ImmutableArray<CustomAttributeTypedArgument<ITypeSignature>>?;
			if (elements != null)
				return new Argument(name, type, elements.Value.Select(e => e.Value).ToArray(), ArgumentType.PrimitiveOrArray);
			if (type is IUnresolvedSignature && ((IUnresolvedSignature)type).FullName == "System.Type")
				return new Argument(name, type, value, ArgumentType.Type);
			if (!(type is IPrimitiveTypeSignature) && !(type is IArraySignature))
				return new Argument(name, type, value, ArgumentType.FieldReference);
			return new Argument(name, type, value, ArgumentType.PrimitiveOrArray);
		}
		public string FullName { get; }
		public string Name {
			get {
				string name = FullName.Substring(FullName.LastIndexOfAny(new[] { '.', '+', '/' }) + 1);
				return name.EndsWith("Attribute") && name.Length > "Attribute".Length ? name.Substring(0, name.Length - "Attribute".Length) : name;
			}
		}
		public IArgument[] Arguments { get; }
		public INamedArgument[] NamedArguments { get; }
		public virtual IEnumerable<Handle> Dependencies { get { if (!constructor.IsNil) yield return constructor; } }
		public INamedArgument GetArgument(string name) => NamedArguments.FirstOrDefault(a => a.Name == name);
		public override string ToString() => FullName;
	}

	/// <summary>An attribute that a metadata flag stands for, in the runtime's library.</summary>
	public class ImplicitAttributeInfo : AttributeInfo, IImplicitAttributeInfo {
		public ImplicitAttributeInfo(string namespaceName, string name) : base(namespaceName + "." + name) {
			NamespaceName = namespaceName;
		}
		public string NamespaceName { get; }
		public string ConstructorPath => ".ctor()";
		public override IEnumerable<Handle> Dependencies => Enumerable.Empty<Handle>();
	}

	/// <summary>[Out] of a by-reference parameter that metadata marks with the Out flag.</summary>
	public class OutInfo : ImplicitAttributeInfo {
		public OutInfo() : base("System.Runtime.InteropServices", "OutAttribute") {
		}
	}
}
namespace DevExpress.CodeRush.Metadata {
	using DevExpress.CodeRush.Metadata.Attributes;

	/// <summary>The custom attributes of metadata items.</summary>
	public static class AttributeExt {
		public static IEnumerable<IAttributeInfo> Enumerate(this IAssemblyItem assembly, CustomAttributeHandleCollection collection) {
			return collection.Select(handle => (IAttributeInfo)new AttributeInfo(assembly, assembly.Reader.GetCustomAttribute(handle))).ToList();
		}
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this TypeDefinition definition, IAssemblyItem assembly) {
			var result = assembly.Enumerate(definition.GetCustomAttributes()).ToList();
			if ((definition.Attributes & TypeAttributes.Serializable) != 0)
				result.Insert(0, new ImplicitAttributeInfo("System", "SerializableAttribute"));
			return result;
		}
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this MethodDefinition definition, IAssemblyItem assembly) => assembly.Enumerate(definition.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this FieldDefinition definition, IAssemblyItem assembly) => assembly.Enumerate(definition.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this PropertyDefinition definition, IAssemblyItem assembly) => assembly.Enumerate(definition.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this EventDefinition definition, IAssemblyItem assembly) => assembly.Enumerate(definition.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this Parameter parameter, IAssemblyItem assembly) => assembly.Enumerate(parameter.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetCustomAttributes(this GenericParameter parameter, IAssemblyItem assembly) => assembly.Enumerate(parameter.GetCustomAttributes());
		public static IEnumerable<IAttributeInfo> GetAttributes(this IAssemblyItem assembly, EventDefinitionHandle handle) => assembly.Reader.GetEventDefinition(handle).GetCustomAttributes(assembly);
		/// <summary>The attributes of the return value (the parameter of sequence number 0).</summary>
		public static IEnumerable<IAttributeInfo> GetReturnCustomAttributes(this MethodDefinition definition, IAssemblyItem assembly) {
			return definition.GetParameters().Select(h => assembly.Reader.GetParameter(h)).Where(p => p.SequenceNumber == 0).SelectMany(p => p.GetCustomAttributes(assembly)).ToList();
		}
		/// <summary>The attributes of the parameters (sequence numbers from 1).</summary>
		public static IEnumerable<IAttributeInfo> GetParamCustomAttributes(this MethodDefinition definition, IAssemblyItem assembly) {
			return definition.GetParameters().Select(h => assembly.Reader.GetParameter(h)).Where(p => p.SequenceNumber > 0).SelectMany(p => p.GetCustomAttributes(assembly)).ToList();
		}
		public static bool IsParamArray(this IAttributeInfo info) => info.FullName == "System.ParamArrayAttribute";
		/// <summary>The first metadata item an attribute stands on, with its assembly's full name; nil for none.</summary>
		public static Handle FirstDependency(this IAssemblyItem assembly, IAttributeInfo info, out string assemblyFullName) {
			assemblyFullName = assembly.FullName;
			return info.Dependencies.FirstOrDefault();
		}
	}
}
