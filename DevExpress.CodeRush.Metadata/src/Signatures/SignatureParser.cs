using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures.Types;
using System.Reflection.Metadata.Ecma335;

namespace DevExpress.CodeRush.Metadata.Signatures {
	/// <summary>
	/// Reads the signature blobs of an assembly (methods, fields, properties, locals, type and
	/// method specifications) into the signature types, through System.Reflection.Metadata's decoder.
	/// </summary>
	public static class SignatureParser {
		/// <summary>Gives the signature types for the decoder; the generic context is the member whose signature is read.</summary>
		class Provider : ISignatureTypeProvider<ITypeSignature, object> {
			readonly IAssemblyItem assembly;
			public Provider(IAssemblyItem assembly) {
				this.assembly = assembly;
			}
			public ITypeSignature GetPrimitiveType(PrimitiveTypeCode typeCode) {
				ITypeSignature type;
				PrimitiveTypeSig.Parse((SignatureTypeCode)typeCode, assembly, out type);
				return type;
			}
			public ITypeSignature GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => FromHandle(assembly, handle);
			public ITypeSignature GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) => FromHandle(assembly, handle);
			public ITypeSignature GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => GetTypeSigByHandle(handle, assembly, genericContext);
			public ITypeSignature GetSZArrayType(ITypeSignature elementType) => new SZArraySig(elementType);
			public ITypeSignature GetArrayType(ITypeSignature elementType, ArrayShape shape) => new SZArraySig(elementType, SignatureTypeCode.Array);
			public ITypeSignature GetByReferenceType(ITypeSignature elementType) => new TypeWithModsSig(SignatureTypeCode.ByReference, elementType);
			public ITypeSignature GetPointerType(ITypeSignature elementType) => new TypeWithModsSig(SignatureTypeCode.Pointer, elementType);
			public ITypeSignature GetPinnedType(ITypeSignature elementType) => new PinnedSig(elementType);
			public ITypeSignature GetGenericInstantiation(ITypeSignature genericType, ImmutableArray<ITypeSignature> typeArguments) => new GenericInstanceSig(genericType, typeArguments.ToArray());
			public ITypeSignature GetGenericMethodParameter(object genericContext, int index) => new GenericParameterSig(SignatureTypeCode.GenericMethodParameter, index, genericContext);
			public ITypeSignature GetGenericTypeParameter(object genericContext, int index) => new GenericParameterSig(SignatureTypeCode.GenericTypeParameter, index, genericContext);
			public ITypeSignature GetModifiedType(ITypeSignature modifier, ITypeSignature unmodifiedType, bool isRequired) => unmodifiedType;
			public ITypeSignature GetFunctionPointerType(MethodSignature<ITypeSignature> signature) => new TypeWithModsSig(SignatureTypeCode.Pointer, GetPrimitiveType(PrimitiveTypeCode.Void));
		}
		/// <summary>A type definition or reference; one named like a primitive type is that primitive.</summary>
		static ITypeSignature FromHandle(IAssemblyItem assembly, EntityHandle handle) {
			ITypeSignature primitive;
			if (PrimitiveTypeSig.Parse(TypeCodes.GetTypeCode(assembly.Reader.GetTypeFullName(handle)), assembly, out primitive))
				return primitive;
			return new HandleTypeSig(assembly.Reader, handle);
		}
		static SignatureDecoder<ITypeSignature, object> Decoder(IAssemblyItem assembly, object genericContext) {
			return new SignatureDecoder<ITypeSignature, object>(new Provider(assembly), assembly.Reader, genericContext);
		}
		public static ITypeSignature GetTypeSigByHandle(Handle handle, IAssemblyItem assembly) {
			return GetTypeSigByHandle(handle, assembly, null);
		}
		static ITypeSignature GetTypeSigByHandle(Handle handle, IAssemblyItem assembly, object genericContext) {
			switch (handle.Kind) {
				case HandleKind.TypeDefinition:
				case HandleKind.TypeReference:
					return FromHandle(assembly, (EntityHandle)handle);
				case HandleKind.TypeSpecification:
					TypeSpecification spec = assembly.Reader.GetTypeSpecification((TypeSpecificationHandle)handle);
					BlobReader blob = assembly.Reader.GetBlobReader(spec.Signature);
					return Decoder(assembly, genericContext ?? spec).DecodeType(ref blob);
			}
			return null;
		}
		public static ITypeSignature GetTypeSpecSignature(IAssemblyItem assembly, TypeSpecification typeSpec) {
			BlobReader blob = assembly.Reader.GetBlobReader(typeSpec.Signature);
			return Decoder(assembly, typeSpec).DecodeType(ref blob);
		}
		public static IMethodSignature GetMethodSignature(IAssemblyItem assembly, MethodDefinition definition) {
			BlobReader blob = assembly.Reader.GetBlobReader(definition.Signature);
			return new MethodSig(Decoder(assembly, definition).DecodeMethodSignature(ref blob));
		}
		public static IMethodSignature GetMethodSignature(IAssemblyItem assembly, MemberReference reference) {
			BlobReader blob = assembly.Reader.GetBlobReader(reference.Signature);
			return new MethodSig(Decoder(assembly, reference).DecodeMethodSignature(ref blob));
		}
		public static IFieldSignature GetFieldSignature(IAssemblyItem assembly, FieldDefinition definition) {
			BlobReader blob = assembly.Reader.GetBlobReader(definition.Signature);
			return new FieldSig(Decoder(assembly, definition).DecodeFieldSignature(ref blob));
		}
		public static IPropertySignature GetPropertySignature(IAssemblyItem assembly, PropertyDefinition definition) {
			BlobReader blob = assembly.Reader.GetBlobReader(definition.Signature);
			return new PropertySig(Decoder(assembly, definition).DecodeMethodSignature(ref blob));
		}
		public static IMethodSpecSignature GetMethodSpecSignature(IAssemblyItem assembly, MethodSpecification specification) {
			BlobReader blob = assembly.Reader.GetBlobReader(specification.Signature);
			return new MethodSpecSig(Decoder(assembly, specification).DecodeMethodSpecificationSignature(ref blob));
		}
		public static ILocalVariablesSignature GetLocalVariablesSignature(IAssemblyItem assembly, StandaloneSignature signature) {
			BlobReader blob = assembly.Reader.GetBlobReader(signature.Signature);
			return new LocalVariablesSig(Decoder(assembly, signature).DecodeLocalSignature(ref blob).ToArray());
		}
		/// <summary>
		/// A field's or a method reference's signature, by the blob's kind.
		/// </summary>
		public static object GetMemberSignature(IAssemblyItem assembly, MemberReference reference) {
			BlobReader blob = assembly.Reader.GetBlobReader(reference.Signature);
			if (blob.ReadSignatureHeader().Kind == SignatureKind.Field)
				return new FieldSig(Decoder(assembly, reference).DecodeFieldSignature(ref blob));
			return GetMethodSignature(assembly, reference);
		}
		/// <summary>
		/// A type by its serialized full name (as custom attributes hold it): a primitive's name
		/// gives the primitive, any other name a type to resolve by that name.
		/// </summary>
		public static ITypeSignature ParseTypeFullSignature(string fullName) {
			ITypeSignature primitive;
			string name = fullName.Split(',')[0].Trim();
			if (PrimitiveTypeSig.Parse(TypeCodes.GetTypeCode(name), null, out primitive))
				return primitive;
			return new UnresolvedSig(name);
		}
		/// <summary>
		/// Reads one value of a primitive type (as a field's initial data holds it); an enum-like or
		/// other type reads as a 32-bit integer.
		/// </summary>
		public static object ReadValue(ITypeSignature type, ref BlobReader reader, IAssemblyItem assembly) {
			switch (type.TypeCode) {
				case SignatureTypeCode.Boolean: return reader.ReadBoolean();
				case SignatureTypeCode.Char: return reader.ReadChar();
				case SignatureTypeCode.SByte: return reader.ReadSByte();
				case SignatureTypeCode.Byte: return reader.ReadByte();
				case SignatureTypeCode.Int16: return reader.ReadInt16();
				case SignatureTypeCode.UInt16: return reader.ReadUInt16();
				case SignatureTypeCode.Int32: return reader.ReadInt32();
				case SignatureTypeCode.UInt32: return reader.ReadUInt32();
				case SignatureTypeCode.Int64: return reader.ReadInt64();
				case SignatureTypeCode.UInt64: return reader.ReadUInt64();
				case SignatureTypeCode.Single: return reader.ReadSingle();
				case SignatureTypeCode.Double: return reader.ReadDouble();
			}
			return reader.ReadInt32();
		}
	}
	/// <summary>The signatures of an assembly's members.</summary>
	public static class SignatureExt {
		public static IFieldSignature GetFieldSignature(this IAssemblyItem assembly, FieldDefinition definition) {
			return SignatureParser.GetFieldSignature(assembly, definition);
		}
		public static object GetMemberSignature(this IAssemblyItem assembly, MemberReference reference) {
			return SignatureParser.GetMemberSignature(assembly, reference);
		}
	}
}
