using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata.Signatures.Types {
	/// <summary>
	/// The base of the signature types: none names a definition, reference or specification
	/// unless it says so.
	/// </summary>
	public abstract class TypeSig : ITypeSignature {
		protected TypeSig(SignatureTypeCode typeCode) {
			TypeCode = typeCode;
		}
		public SignatureTypeCode TypeCode { get; }
		public virtual bool IsTypeDef => false;
		public virtual bool IsTypeRef => false;
		public virtual bool IsTypeSpec => false;
		public virtual TypeDefinition TypeDef => default(TypeDefinition);
		public virtual TypeReference TypeRef => default(TypeReference);
		public virtual TypeSpecification TypeSpec => default(TypeSpecification);
	}
	/// <summary>
	/// A primitive type (bool, the numbers, char, string, object, void, IntPtr, TypedReference) by
	/// its code; its full name is the System type's.
	/// </summary>
	public class PrimitiveTypeSig : TypeSig, IPrimitiveTypeSignature {
		PrimitiveTypeSig(SignatureTypeCode typeCode, string fullName) : base(typeCode) {
			FullName = fullName;
		}
		public string FullName { get; }
		/// <summary>False when the code is no primitive type's.</summary>
		public static bool Parse(SignatureTypeCode typeCode, IAssemblyItem assembly, out ITypeSignature type) {
			string fullName = TypeCodes.GetFullName(typeCode);
			type = fullName == null ? null : new PrimitiveTypeSig(typeCode, fullName);
			return type != null;
		}
		public override string ToString() => FullName;
	}
	/// <summary>
	/// A type definition, reference or specification of an assembly, by handle.
	/// </summary>
	public class HandleTypeSig : TypeSig {
		readonly MetadataReader reader;
		public HandleTypeSig(MetadataReader reader, EntityHandle handle) : base(SignatureTypeCode.TypeHandle) {
			this.reader = reader;
			Handle = handle;
		}
		public EntityHandle Handle { get; }
		public override bool IsTypeDef => Handle.Kind == HandleKind.TypeDefinition;
		public override bool IsTypeRef => Handle.Kind == HandleKind.TypeReference;
		public override bool IsTypeSpec => Handle.Kind == HandleKind.TypeSpecification;
		public override TypeDefinition TypeDef => IsTypeDef ? reader.GetTypeDefinition((TypeDefinitionHandle)Handle) : default(TypeDefinition);
		public override TypeReference TypeRef => IsTypeRef ? reader.GetTypeReference((TypeReferenceHandle)Handle) : default(TypeReference);
		public override TypeSpecification TypeSpec => IsTypeSpec ? reader.GetTypeSpecification((TypeSpecificationHandle)Handle) : default(TypeSpecification);
		public override string ToString() => reader.GetTypeFullName(Handle);
	}
	/// <summary>A single-dimension, zero-based array (also used for the arrays of other shapes).</summary>
	public class SZArraySig : TypeSig, IArraySignature {
		public SZArraySig(ITypeSignature baseType) : this(baseType, SignatureTypeCode.SZArray) {
		}
		public SZArraySig(ITypeSignature baseType, SignatureTypeCode typeCode) : base(typeCode) {
			BaseType = baseType;
		}
		public ITypeSignature BaseType { get; }
		public override string ToString() => BaseType + "[]";
	}
	/// <summary>A pointer or by-ref type over its element type.</summary>
	public class TypeWithModsSig : TypeSig, ITypeWithModifierSignature {
		public TypeWithModsSig(SignatureTypeCode typeCode, ITypeSignature typeSignature) : base(typeCode) {
			TypeSignature = typeSignature;
		}
		public ITypeSignature TypeSignature { get; }
		public bool IsByRef => TypeCode == SignatureTypeCode.ByReference;
		public bool IsPointer => TypeCode == SignatureTypeCode.Pointer;
		public static bool Parse(SignatureTypeCode typeCode, ITypeSignature elementType, MethodDefinition method, out ITypeSignature type) {
			type = elementType == null ? null : new TypeWithModsSig(typeCode, elementType);
			return type != null;
		}
		public override string ToString() => TypeSignature + (IsPointer ? "*" : "&");
	}
	public class PinnedSig : TypeSig, IPinnedSignature {
		public PinnedSig(ITypeSignature typeSignature) : base(SignatureTypeCode.Pinned) {
			TypeSignature = typeSignature;
		}
		public ITypeSignature TypeSignature { get; }
	}
	public class GenericParameterSig : TypeSig, IGenericParameterSignature {
		public GenericParameterSig(SignatureTypeCode typeCode, int index, object metadataDefinition) : base(typeCode) {
			Index = index;
			MetadataDefinition = metadataDefinition;
		}
		public int Index { get; }
		public object MetadataDefinition { get; }
		public override string ToString() => (TypeCode == SignatureTypeCode.GenericMethodParameter ? "!!" : "!") + Index;
	}
	public class GenericInstanceSig : TypeSig, IGenericInstanceTypeSignature {
		public GenericInstanceSig(ITypeSignature genericType, ITypeSignature[] genericArgs) : base(SignatureTypeCode.GenericTypeInstance) {
			GenericType = genericType;
			GenericArgs = genericArgs;
		}
		public ITypeSignature GenericType { get; }
		public ITypeSignature[] GenericArgs { get; }
		public override string ToString() => GenericType + "<" + string.Join(",", GenericArgs.Select(a => a.ToString())) + ">";
	}
	public class UnresolvedSig : TypeSig, IUnresolvedSignature {
		public UnresolvedSig(string fullName) : base(SignatureTypeCode.TypeHandle) {
			FullName = fullName;
		}
		public string FullName { get; }
		public override string ToString() => FullName;
	}
	public class ParameterSig : IParameterSignature {
		public ParameterSig(ITypeSignature type) {
			Type = type;
		}
		public ITypeSignature Type { get; }
	}
	public class MethodSig : IMethodSignature {
		public MethodSig(MethodSignature<ITypeSignature> signature) {
			Header = signature.Header;
			GenericParameterCount = signature.GenericParameterCount;
			ReturnType = signature.ReturnType;
			Params = signature.ParameterTypes.Select(t => (IParameterSignature)new ParameterSig(t)).ToArray();
		}
		public SignatureHeader Header { get; }
		public int GenericParameterCount { get; }
		public ITypeSignature ReturnType { get; }
		public IEnumerable<IParameterSignature> Params { get; }
		public IParameterSignature GetParam(int sequenceNumber) {
			return Params.ElementAtOrDefault(sequenceNumber - 1);
		}
	}
	public class FieldSig : IFieldSignature {
		public FieldSig(ITypeSignature type) {
			Type = type;
		}
		public ITypeSignature Type { get; }
	}
	public class PropertySig : IPropertySignature {
		public PropertySig(MethodSignature<ITypeSignature> signature) {
			Type = signature.ReturnType;
			Params = signature.ParameterTypes.Select(t => (IParameterSignature)new ParameterSig(t)).ToArray();
		}
		public ITypeSignature Type { get; }
		public IEnumerable<IParameterSignature> Params { get; }
	}
	public class MethodSpecSig : IMethodSpecSignature {
		public MethodSpecSig(IEnumerable<ITypeSignature> genericArgumentTypes) {
			GenericArgumentTypes = genericArgumentTypes.ToArray();
		}
		public IEnumerable<ITypeSignature> GenericArgumentTypes { get; }
	}
	public class LocalVariablesSig : ILocalVariablesSignature {
		public LocalVariablesSig(ITypeSignature[] variableTypes) {
			VariableTypes = variableTypes;
		}
		public ITypeSignature[] VariableTypes { get; }
	}
}
