using System.Collections.Generic;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Metadata.Signatures {
	/// <summary>
	/// A type as a signature blob names it: a primitive, a type definition, reference or
	/// specification of its assembly, or a constructed type (array, pointer, by-ref, generic
	/// instance, generic parameter).
	/// </summary>
	public interface ITypeSignature {
		SignatureTypeCode TypeCode { get; }
		bool IsTypeDef { get; }
		bool IsTypeRef { get; }
		bool IsTypeSpec { get; }
		TypeDefinition TypeDef { get; }
		TypeReference TypeRef { get; }
		TypeSpecification TypeSpec { get; }
	}
	public interface IPrimitiveTypeSignature : ITypeSignature {
		string FullName { get; }
	}
	public interface IArraySignature : ITypeSignature {
		ITypeSignature BaseType { get; }
	}
	public interface ITypeWithModifierSignature : ITypeSignature {
		ITypeSignature TypeSignature { get; }
		bool IsByRef { get; }
		bool IsPointer { get; }
	}
	public interface IPinnedSignature : ITypeSignature {
		ITypeSignature TypeSignature { get; }
	}
	public interface IReturnTypeSignature : ITypeSignature {
		ITypeSignature TypeSignature { get; }
	}
	/// <summary>
	/// A type parameter by its index; MetadataDefinition is the member (a MemberReference or a
	/// definition) whose signature named it.
	/// </summary>
	public interface IGenericParameterSignature : ITypeSignature {
		int Index { get; }
		object MetadataDefinition { get; }
	}
	public interface IGenericInstanceTypeSignature : ITypeSignature {
		ITypeSignature GenericType { get; }
		ITypeSignature[] GenericArgs { get; }
	}
	/// <summary>
	/// A type known by its full name only (from a custom attribute's blob or a serialized type name).
	/// </summary>
	public interface IUnresolvedSignature : ITypeSignature {
		string FullName { get; }
	}
	public interface IParameterSignature {
		ITypeSignature Type { get; }
	}
	public interface IHasParamsSignature {
		IEnumerable<IParameterSignature> Params { get; }
	}
	public interface IMethodSignature : IHasParamsSignature {
		ITypeSignature ReturnType { get; }
		SignatureHeader Header { get; }
		int GenericParameterCount { get; }
		/// <summary>The parameter of a sequence number (1 is the first parameter); null past the end.</summary>
		IParameterSignature GetParam(int sequenceNumber);
	}
	public interface IFieldSignature {
		ITypeSignature Type { get; }
	}
	public interface IPropertySignature : IHasParamsSignature {
		ITypeSignature Type { get; }
	}
	public interface IMethodSpecSignature {
		IEnumerable<ITypeSignature> GenericArgumentTypes { get; }
	}
	public interface ILocalVariablesSignature {
		ITypeSignature[] VariableTypes { get; }
	}
}
