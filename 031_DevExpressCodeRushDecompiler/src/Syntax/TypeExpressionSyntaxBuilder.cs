/*
 * Turns metadata type descriptions (type definitions, type references, type specifications, parsed
 * signatures and raw handles) into syntax nodes for type expressions. The signature-based Build
 * overload picks a handler by signature kind and recurses into element types, generic arguments
 * and declaring types, and most overloads report a dependency to the shared SyntaxBuilder as they
 * go. Each public signature call creates one set of visited signatures, compared by reference, and
 * the nested calls share it; a signature seen again yields the expression for SpecialType.None
 * instead of recursing. Generic parameters are resolved by index through a Context that carries
 * the enclosing type, the method and an optional method instantiation. Derived classes supply the
 * language-specific node shapes for pointers, special types and generic argument substitution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Text;
using DevExpress.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Decompiler.Syntax {
	public abstract partial class TypeExpressionSyntaxBuilder {
		/// <summary>
		/// Matched against the generic type's navigation name, so it includes the arity suffix
		/// after the backtick.
		/// </summary>
		const string NullableName = "System.Nullable`1";
		/// <summary>
		/// Bundles what generic parameter resolution needs: the assembly whose reader decodes
		/// handles, the enclosing method and type whose parameter lists are indexed, and an
		/// optional method instantiation whose arguments replace method type parameters.
		/// </summary>
		public class Context {
			public Context(IAssemblyItem assembly, MethodDefinition method, TypeDefinition type, IMethodSpecSignature methodSpecSignature) {
				Assembly = assembly;
				Method = method;
				Type = type;
				MethodSpecSignature = methodSpecSignature;
			}
			public IAssemblyItem Assembly { get; }
			public MethodDefinition Method { get; }
			public TypeDefinition Type { get; }
			public IMethodSpecSignature MethodSpecSignature { get; }
		}
		/// <summary>
		/// Provides dependency tracking, the type resolver, the table of generated type names and
		/// the current assembly; CodeGenerator is taken from it in the constructor.
		/// </summary>
		protected readonly SyntaxBuilder Builder;
		protected readonly CRSyntaxGenerator CodeGenerator;
		/// <summary>
		/// Receives a generic name built with placeholder parameters (or the nullable-of-T
		/// placeholder) together with the already built arguments, in declaration order.
		/// </summary>
		protected abstract SyntaxNode ReplaceTypeParamsByGenericArguments(SyntaxNode typeSyntax, IList<SyntaxNode> typeArguments);
		private SyntaxNode BuildReturnType(IReturnTypeSignature typeSig, Context context, HashSet<ITypeSignature> cache) {
			return Build(typeSig.TypeSignature, context, cache);
		}
		/// <summary>
		/// Only the pointer flag adds a wrapper; any other modifier is dropped and the inner type
		/// is returned as is.
		/// </summary>
		private SyntaxNode BuildTypeWithModifier(ITypeWithModifierSignature withModSignature, Context context, HashSet<ITypeSignature> cache) {
			SyntaxNode elementType = Build(withModSignature.TypeSignature, context, cache);
			if (withModSignature.IsPointer)
				return PointerTypeExpression(elementType);
			return elementType;
		}
		/// <summary>
		/// A generic parameter reached through a member reference whose parent is a generic
		/// instantiation is replaced by the matching argument of that instantiation, e.g. index 0
		/// on a member of List&lt;int&gt; builds int.
		/// </summary>
		private SyntaxNode BuildGenericParam(IGenericParameterSignature type, Context context, HashSet<ITypeSignature> cache) {
			if (type.MetadataDefinition is MemberReference) {
				EntityHandle handle = ((MemberReference)type.MetadataDefinition).Parent;
				if (handle.Kind == HandleKind.TypeSpecification) {
					TypeSpecification typeSpec = context.Assembly.Reader.GetTypeSpecification((TypeSpecificationHandle)handle);
					IGenericInstanceTypeSignature typeSpecSig = (IGenericInstanceTypeSignature)SignatureParser.GetTypeSpecSignature(context.Assembly, typeSpec);
					return Build(typeSpecSig.GenericArgs[type.Index], context, cache);
				}
			}
			int index = type.Index;
			GenericParameterHandle paramHandle;
			// Type parameters are looked up in the enclosing type, method parameters in the
			// enclosing method, both by position.
			if (type.TypeCode == SignatureTypeCode.GenericTypeParameter)
				paramHandle = context.Type.GetGenericParameters()[index];
			else {
				// A method instantiation substitutes the concrete argument; it is built with the
				// instantiation removed from the context, so a method parameter inside that
				// argument resolves to its declared name instead of being substituted again.
				if (context.MethodSpecSignature != null)
					return Build(context.MethodSpecSignature.GenericArgumentTypes.ElementAt(index), new Context(context.Assembly, context.Method, context.Type, null), cache);
				paramHandle = context.Method.GetGenericParameters()[index];
			}
			GenericParameter param = context.Assembly.Reader.GetGenericParameter(paramHandle);
			string name = context.Assembly.Reader.GetString(param.Name);
			return CodeGenerator.IdentifierName(name).WithNavAnnotation(context.Assembly.FullName, $"Generic Parameter {name}");
		}
		/// <summary>
		/// For Nullable the base is a nullable-of-T placeholder rather than the built definition,
		/// so substitution yields the nullable form; the generic type itself goes through the
		/// public overload and therefore starts a fresh visited set.
		/// </summary>
		private SyntaxNode BuildGenericInstanceType(IGenericInstanceTypeSignature genericInstance, Context context, HashSet<ITypeSignature> cache) {
			SyntaxNode type = IsNullable(genericInstance, context.Assembly) ? BuildNullable() : Build(genericInstance.GenericType, context);
			IList<SyntaxNode> argumentSyntaxes = BuildGenericArguments(genericInstance, context, cache);
			return ReplaceTypeParamsByGenericArguments(type, argumentSyntaxes);
		}
		/// <summary>
		/// Arguments are built in order and share the caller's visited set.
		/// </summary>
		private IList<SyntaxNode> BuildGenericArguments(IGenericInstanceTypeSignature genericInstance, Context context, HashSet<ITypeSignature> cache) {
			List<SyntaxNode> args = new List<SyntaxNode>();
			foreach (var item in genericInstance.GenericArgs) {
				SyntaxNode argument = Build(item, context, cache);
				args.Add(argument);
			}
			return args;
		}
		private SyntaxNode BuildNullable() {
			return CodeGenerator.NullableTypeExpression(CodeGenerator.IdentifierName("T"));
		}
		private SyntaxNode BuildArray(IArraySignature type, Context context, HashSet<ITypeSignature> cache) {
			SyntaxNode elementTypeExpression = Build(type.BaseType, context, cache);
			return CodeGenerator.ArrayTypeExpression(elementTypeExpression);
		}
		/// <summary>
		/// Builds lazily with only an assembly in the context, so generic parameters have no
		/// enclosing type or method to resolve against.
		/// </summary>
		private IEnumerable<SyntaxNode> Types(ITypeSignature[] types, IAssemblyItem assembly) {
			foreach (ITypeSignature item in types) {
				yield return Build(item, assembly);
			}
		}
		/// <summary>
		/// Uses the text after the last dot as the fallback name: "System.Int32" gives "Int32",
		/// which is only used when the type code maps to SpecialType.None; Int32 maps to
		/// System_Int32, so the keyword form from TypeExpression is returned instead.
		/// </summary>
		private SyntaxNode BuildPrimitiveType(IPrimitiveTypeSignature primitiveSignature) {
			string fullName = primitiveSignature.FullName;
			int dotIndex = fullName.LastIndexOf('.');
			string name = dotIndex < 0 ? fullName : fullName.Substring(dotIndex + 1);
			var code = TypeCodes.GetTypeCode(fullName);
			var specialType = ToSpecialType(code);
			SyntaxNode typeExpression = specialType == SpecialType.None ? (SyntaxNode)CodeGenerator.IdentifierName(name) : TypeExpression(specialType);
			// The annotation uses the builder's assembly, not the context's.
			return typeExpression.WithNavAnnotation(Builder.Assembly, primitiveSignature);
		}
		/// <summary>
		/// Covers fifteen signature codes; every other code, including IntPtr, UIntPtr and
		/// TypedReference, falls through to SpecialType.None.
		/// </summary>
		static SpecialType ToSpecialType(SignatureTypeCode code) {
			switch (code) {
				case SignatureTypeCode.Boolean:
					return SpecialType.System_Boolean;
				case SignatureTypeCode.Char:
					return SpecialType.System_Char;
				case SignatureTypeCode.SByte:
					return SpecialType.System_SByte;
				case SignatureTypeCode.Byte:
					return SpecialType.System_Byte;
				case SignatureTypeCode.Int16:
					return SpecialType.System_Int16;
				case SignatureTypeCode.UInt16:
					return SpecialType.System_UInt16;
				case SignatureTypeCode.Int32:
					return SpecialType.System_Int32;
				case SignatureTypeCode.UInt32:
					return SpecialType.System_UInt32;
				case SignatureTypeCode.Int64:
					return SpecialType.System_Int64;
				case SignatureTypeCode.UInt64:
					return SpecialType.System_UInt64;
				case SignatureTypeCode.Single:
					return SpecialType.System_Single;
				case SignatureTypeCode.Double:
					return SpecialType.System_Double;
				case SignatureTypeCode.String:
					return SpecialType.System_String;
				case SignatureTypeCode.Void:
					return SpecialType.System_Void;
				case SignatureTypeCode.Object:
					return SpecialType.System_Object;
			}
			return SpecialType.None;
		}
		private bool IsNullable(IGenericInstanceTypeSignature genericInstance, IAssemblyItem assembly) {
			return genericInstance.GenericType.NavName(assembly) == NullableName;
		}
		public abstract SyntaxNode PointerTypeExpression(SyntaxNode type);
		public abstract SyntaxNode DynamicTypeExpression();
		public abstract SyntaxNode TypeExpression(SpecialType specialType);
		public TypeExpressionSyntaxBuilder(SyntaxBuilder builder) {
			this.Builder = builder;
			CodeGenerator = this.Builder.CodeGenerator;
		}
		/// <summary>
		/// Names come from metadata; each identifier is annotated with the parameter's position.
		/// </summary>
		IEnumerable<SyntaxNode> GenericParams(GenericParameterHandleCollection handles, MetadataReader reader) {
			foreach (GenericParameterHandle handle in handles) {
				GenericParameter param = reader.GetGenericParameter(handle);
				string name = reader.GetString(param.Name);
				yield return CodeGenerator.IdentifierName(name).WithGenericParamAnnotation(param.Index);
			}
		}
		/// <summary>
		/// References carry no parameter names, so placeholders are made from the arity: 1 gives T,
		/// 3 gives T1, T2, T3, and 0 gives nothing.
		/// </summary>
		IEnumerable<SyntaxNode> GenericParams(int count) {
			if (count == 1) {
				yield return CodeGenerator.IdentifierName("T");
				yield break;
			}
			for (int i = 1; i <= count; i++)
				yield return CodeGenerator.IdentifierName($"T{i}");
		}
		/// <summary>
		/// Returns a namespace qualifier only when the short name was recorded among generated type
		/// names under a different namespace, e.g. Foo recorded in A but referenced from B is
		/// qualified with B; otherwise null, meaning no qualifier.
		/// </summary>
		SyntaxNode GenerateQualifierForAmbiguousTypeIfNeed(string typeName, TypeReference reference, IAssemblyItem assembly) {
			string generatedNamespace;
			if (!Builder.GeneratedTypeNames.TryGetValue(typeName, out generatedNamespace))
				return null;
			string currentNamespace = assembly.NameBuilder.Build(reference.Namespace, MetadataPathBuilder.TypeQualifedNameCaptionOption);
			if (currentNamespace == generatedNamespace)
				return null;
			return Builder.QualifiedIdentifier(currentNamespace);
		}
		/// <summary>
		/// Same rule as the reference overload, reading the namespace from the definition.
		/// </summary>
		SyntaxNode GenerateQualifierForAmbiguousTypeIfNeed(string typeName, TypeDefinition definition, IAssemblyItem assembly) {
			string generatedNamespace;
			if (!Builder.GeneratedTypeNames.TryGetValue(typeName, out generatedNamespace))
				return null;
			string currentNamespace = assembly.NameBuilder.Build(definition.Namespace, MetadataPathBuilder.TypeQualifedNameCaptionOption);
			if (currentNamespace == generatedNamespace)
				return null;
			return Builder.QualifiedIdentifier(currentNamespace);
		}
		/// <summary>
		/// A type with a nil namespace definition that has a declaring type is qualified by that
		/// type, built recursively, giving Outer.Inner; the ambiguity qualifier is tried only when
		/// no declaring type was found.
		/// </summary>
		public SyntaxNode Build(TypeDefinition typeDef, IAssemblyItem assembly) {
			Builder.PushDependency(typeDef, assembly);
			SyntaxNode namespacePart = null;
			SpecialType specialType;
			if (typeDef.NamespaceDefinition.IsNil) {
				TypeDefinitionHandle declaringTypeHandle = typeDef.GetDeclaringType();
				if (!declaringTypeHandle.IsNil) {
					TypeDefinition declaringTypeDef = assembly.Reader.GetTypeDefinition(declaringTypeHandle);
					namespacePart = Build(declaringTypeDef, assembly);
				}
			}
			string name = GetTypeName(typeDef, assembly, out specialType);
			if (namespacePart == null)
				namespacePart = GenerateQualifierForAmbiguousTypeIfNeed(name, typeDef, assembly);
			string genericlessName;
			// Only the stripped name is used here; the real parameters come from the definition's
			// own list.
			GetGenericParamsCount(name, out genericlessName);
			GenericParameterHandleCollection genericParams = typeDef.GetGenericParameters();
			// No generic parameters gives either a keyword for special types or a plain
			// identifier; otherwise a generic name with the metadata parameter names.
			SyntaxNode typeName = genericParams.Count == 0 ? specialType == SpecialType.None ? (SyntaxNode)CodeGenerator.IdentifierName(genericlessName) : TypeExpression(specialType) : CodeGenerator.GenericName(genericlessName, GenericParams(genericParams, assembly.Reader));
			// Special types get an annotation without the stripped name.
			typeName = specialType == SpecialType.None ? typeName.WithNavAnnotation(genericlessName, assembly, typeDef) : typeName.WithNavAnnotation(assembly, typeDef);
			if (namespacePart != null)
				return CodeGenerator.QualifiedName(namespacePart, typeName);
			return typeName;
		}
		/// <summary>
		/// A nested reference has its outer type reference as resolution scope, which is built
		/// recursively as the qualifier.
		/// </summary>
		public SyntaxNode Build(TypeReference typeRef, IAssemblyItem assembly) {
			Builder.PushDependency(typeRef);
			SyntaxNode namespacePart = null;
			if (typeRef.ResolutionScope.Kind == HandleKind.TypeReference) {
				TypeReferenceHandle declaringTypeHandle = (TypeReferenceHandle)typeRef.ResolutionScope;
				if (!declaringTypeHandle.IsNil) {
					TypeReference declaringTypeDef = assembly.Reader.GetTypeReference(declaringTypeHandle);
					namespacePart = Build(declaringTypeDef, assembly);
				}
			}
			SpecialType specialType;
			string name = GetTypeName(typeRef, assembly, out specialType);
			if (namespacePart == null)
				namespacePart = GenerateQualifierForAmbiguousTypeIfNeed(name, typeRef, assembly);
			// The arity from the name decides how many placeholder parameters are generated.
			int genericParamsCount = GetGenericParamsCount(name, out name);
			SyntaxNode typeName = genericParamsCount == 0 ? specialType == SpecialType.None ? (SyntaxNode)CodeGenerator.IdentifierName(name) : TypeExpression(specialType) : CodeGenerator.GenericName(name, GenericParams(genericParamsCount));
			typeName = specialType == SpecialType.None ? typeName.WithNavAnnotation(name, assembly, typeRef) : typeName.WithNavAnnotation(assembly, typeRef);
			if (namespacePart != null)
				return CodeGenerator.QualifiedName(namespacePart, typeName);
			return typeName;
		}
		public SyntaxNode Build(TypeDefinitionInfo typeInfo) {
			if (typeInfo.IsReference)
				return Build(typeInfo.Reference, typeInfo.Assembly);
			return Build(typeInfo.Definition, typeInfo.DeclaringAssembly);
		}
		/// <summary>
		/// The backtick counts only when it comes after the last dot: "List`1" gives "List" and 1,
		/// "A`1.B" gives 0 and keeps the name. A non-numeric suffix makes int.Parse throw.
		/// </summary>
		int GetGenericParamsCount(string name, out string corrected) {
			corrected = name;
			int index = name.IndexOf('`');
			int start = name.LastIndexOf('.');
			if (index < 0 || index <= start)
				return 0;
			corrected = name.Substring(0, index);
			return int.Parse(name.Substring(index + 1));
		}
		public SyntaxNode Build(TypeSpecification typeSpec, Context context) {
			ITypeSignature typeSig = SignatureParser.GetTypeSpecSignature(context.Assembly, typeSpec);
			return Build(typeSig, context);
		}
		public SyntaxNode Build(SpecialType specialType) {
			return TypeExpression(specialType);
		}
		public SyntaxNode Build(ITypeSignature type, IAssemblyItem assembly, MethodDefinitionInfo methodInfo) {
			return Build(type, assembly, methodInfo.Definition, null);
		}
		public SyntaxNode Build(ITypeSignature type, IAssemblyItem assembly, MethodDefinition method = default(MethodDefinition), TypeDefinitionInfo typeInfo = null) {
			return Build(type, new Context(assembly, method, typeInfo?.Definition ?? default(TypeDefinition), null));
		}
		/// <summary>
		/// A new reference-identity set per top-level call, so the seen-check applies only within
		/// one call tree.
		/// </summary>
		public SyntaxNode Build(ITypeSignature type, Context context) {
			var cache = new HashSet<ITypeSignature>(new Comparer());
			return Build(type, context, cache);
		}
		/// <summary>
		/// Check order matters: wrapper signatures (modifier, return type) are unwrapped first and
		/// primitives are handled before the definition and reference checks.
		/// </summary>
		SyntaxNode Build(ITypeSignature type, Context context, HashSet<ITypeSignature> cache) {
			// A signature already on this call's path yields the SpecialType.None expression
			// instead of recursing again.
			if (cache.Contains(type))
				return Build(SpecialType.None);
			cache.Add(type);
			Builder.PushDependency(type, context.Assembly);
			if (type is ITypeWithModifierSignature)
				return BuildTypeWithModifier((ITypeWithModifierSignature)type, context, cache);
			if (type is IReturnTypeSignature)
				return BuildReturnType((IReturnTypeSignature)type, context, cache);
			if (type is IPrimitiveTypeSignature primitiveSig)
				return BuildPrimitiveType(primitiveSig);
			if (type.IsTypeDef)
				return Build(type.TypeDef, context.Assembly);
			if (type.IsTypeRef)
				return Build(type.TypeRef, context.Assembly);
			if (type.IsTypeSpec)
				return Build(type.TypeSpec, context);
			if (type is IGenericParameterSignature)
				return BuildGenericParam((IGenericParameterSignature)type, context, cache);
			if (type is IGenericInstanceTypeSignature)
				return BuildGenericInstanceType((IGenericInstanceTypeSignature)type, context, cache);
			if (type is IArraySignature)
				return BuildArray((IArraySignature)type, context, cache);
			// Resolved by full name from the builder's assembly; if resolution finds nothing,
			// GetValueOrDefault passes a default definition on.
			if (type is IUnresolvedSignature) {
				IAssemblyItem typeAssembly;
				TypeDefinition typeDef = Builder.Resolver.Resolve(Builder.Assembly, ((IUnresolvedSignature)type).FullName, out typeAssembly).GetValueOrDefault();
				return Build(typeDef, typeAssembly);
			}
			// Any signature kind not matched above throws.
			throw new Exception();
		}
		public SyntaxNode Build(Handle handle, IAssemblyItem assembly, MethodDefinition method = default(MethodDefinition), TypeDefinitionInfo ownerTypeInfo = null) {
			return Build(handle, new Context(assembly, method, ownerTypeInfo?.Definition ?? default(TypeDefinition), null));
		}
		/// <summary>
		/// Interface implementations recurse on their interface handle; handle kinds other than the
		/// four listed throw.
		/// </summary>
		public SyntaxNode Build(Handle handle, Context context) {
			MetadataReader reader = context.Assembly.Reader;
			HandleKind kind = handle.Kind;
			switch (kind) {
				case HandleKind.TypeDefinition:
					TypeDefinition typeDef = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
					return Build(typeDef, context.Assembly);
				case HandleKind.TypeReference:
					TypeReference typeRef = reader.GetTypeReference((TypeReferenceHandle)handle);
					return Build(typeRef, context.Assembly);
				case HandleKind.TypeSpecification:
					TypeSpecification typeSpec = reader.GetTypeSpecification((TypeSpecificationHandle)handle);
					return Build(typeSpec, context);
				case HandleKind.InterfaceImplementation:
					InterfaceImplementation impl = reader.GetInterfaceImplementation((InterfaceImplementationHandle)handle);
					return Build(impl.Interface, context);
			}
			throw new Exception();
		}
		/// <summary>
		/// Maps full CLR names to special types; unlike ToSpecialType it also knows Decimal,
		/// IntPtr, UIntPtr and TypedReference, and unknown names give SpecialType.None.
		/// </summary>
		public class SpecialTypes {
			static Dictionary<string, SpecialType> fullNames = new Dictionary<string, SpecialType>() {
				{ "System.Void", SpecialType.System_Void } ,
				{ "System.Boolean", SpecialType.System_Boolean },
				{ "System.Char", SpecialType.System_Char },
				{ "System.SByte", SpecialType.System_SByte },
				{ "System.Byte", SpecialType.System_Byte },
				{ "System.Int16", SpecialType.System_Int16 },
				{ "System.UInt16", SpecialType.System_UInt16 },
				{ "System.Int32", SpecialType.System_Int32 },
				{ "System.UInt32", SpecialType.System_UInt32 },
				{ "System.Int64", SpecialType.System_Int64 },
				{ "System.UInt64", SpecialType.System_UInt64 },
				{ "System.Single", SpecialType.System_Single },
				{ "System.Double", SpecialType.System_Double },
				{ "System.Decimal", SpecialType.System_Decimal },
				{ "System.String", SpecialType.System_String },
				{ "System.TypedReference", SpecialType.System_TypedReference },
				{ "System.IntPtr", SpecialType.System_IntPtr },
				{ "System.UIntPtr", SpecialType.System_UIntPtr },
				{ "System.Object", SpecialType.System_Object }
			};
			/// <summary>
			/// Joins namespace and name with a dot, e.g. ("Int32", "System") looks up
			/// "System.Int32".
			/// </summary>
			public static SpecialType GetSpecialType(string name, string ns) {
				return GetSpecialType($"{ns}.{name}");
			}
			public static SpecialType GetSpecialType(string fullName) {
				SpecialType specialType;
				if (!fullNames.TryGetValue(fullName, out specialType))
					return SpecialType.None;
				return specialType;
			}
		}
		/// <summary>
		/// Equality is by reference, so two distinct signature objects describing the same type
		/// count as different entries in the visited set.
		/// </summary>
		class Comparer : IEqualityComparer<ITypeSignature> {
			public bool Equals(ITypeSignature x, ITypeSignature y) {
				return ReferenceEquals(x, y);
			}
			public int GetHashCode(ITypeSignature obj) {
				return obj.GetHashCode();
			}
		}
	}
}
