using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata.Analyze {
	/// <summary>What the analyses share: the handles behind definitions, base types, and the checks of which analyses a member offers.</summary>
	public static class AnalyzerExt {
		/// <summary>The generic type of an instance (List&lt;int&gt; gives List&lt;T&gt;); nil for other specifications.</summary>
		public static EntityHandle GetGenericType(MetadataReader reader, TypeSpecificationHandle handle) {
			BlobReader blob = reader.GetBlobReader(reader.GetTypeSpecification(handle).Signature);
			if (blob.ReadSignatureTypeCode() != SignatureTypeCode.GenericTypeInstance)
				return default(EntityHandle);
			blob.ReadCompressedInteger();
			return blob.ReadTypeHandle();
		}
		/// <summary>The handle of a type definition of the reader.</summary>
		public static TypeDefinitionHandle GetHandle(MetadataReader reader, TypeDefinition definition) {
			return reader.TypeDefinitions.FirstOrDefault(handle => reader.GetTypeDefinition(handle).Equals(definition));
		}
		public static object TypeResult(IAssemblyItem assembly, EntityHandle handle) {
			MetadataReader reader = assembly.Reader;
			switch (handle.Kind) {
				case HandleKind.TypeDefinition:
					return new AnalyzeResult<TypeDefinition>(assembly, reader.GetTypeDefinition((TypeDefinitionHandle)handle));
				case HandleKind.TypeReference:
					return new AnalyzeResult<TypeReference>(assembly, reader.GetTypeReference((TypeReferenceHandle)handle));
				default:
					return new AnalyzeResult<TypeSpecification>(assembly, reader.GetTypeSpecification((TypeSpecificationHandle)handle));
			}
		}
		/// <summary>The full names of a type's base type and interfaces (a generic instance by its generic type).</summary>
		public static IEnumerable<string> BaseNames(MetadataReader reader, TypeDefinition type) {
			var handles = new List<EntityHandle>();
			if (!type.BaseType.IsNil)
				handles.Add(type.BaseType);
			handles.AddRange(type.GetInterfaceImplementations().Select(handle => reader.GetInterfaceImplementation(handle).Interface));
			foreach (EntityHandle handle in handles)
				yield return reader.GetTypeFullName(handle.Kind == HandleKind.TypeSpecification ? GetGenericType(reader, (TypeSpecificationHandle)handle) : handle);
		}
		/// <summary>The definition of a type's base type and the assembly that holds it; false when it has none or it can't be found.</summary>
		public static bool ResolveBaseType(IAssemblyItem assembly, TypeDefinition type, out IAssemblyItem baseAssembly, out TypeDefinition baseType) {
			baseAssembly = assembly;
			baseType = default(TypeDefinition);
			EntityHandle handle = type.BaseType;
			if (handle.Kind == HandleKind.TypeSpecification)
				handle = GetGenericType(assembly.Reader, (TypeSpecificationHandle)handle);
			if (handle.IsNil)
				return false;
			if (handle.Kind == HandleKind.TypeDefinition) {
				baseType = assembly.Reader.GetTypeDefinition((TypeDefinitionHandle)handle);
				return true;
			}
			if (handle.Kind != HandleKind.TypeReference)
				return false;
			TypeDefinition? definition = assembly.Reader.GetTypeReference((TypeReferenceHandle)handle).Resolve(assembly, out baseAssembly);
			if (definition == null || baseAssembly == null)
				return false;
			baseType = definition.Value;
			return true;
		}
		public static IEnumerable<MethodDefinition> Accessors(IAssemblyItem assembly, MethodDefinitionHandle accessor) {
			if (!accessor.IsNil)
				yield return assembly.Reader.GetMethodDefinition(accessor);
		}
		static bool IsInterface(TypeDefinition type) => (type.Attributes & TypeAttributes.Interface) != 0;

		public static bool ValidForBaseType(this IAssemblyItem assembly, TypeDefinition type) => !type.BaseType.IsNil || type.GetInterfaceImplementations().Count > 0;
		public static bool ValidForDerivedType(this IAssemblyItem assembly, TypeDefinition type) => !type.IsSealed();
		public static bool ValidForBaseMethod(this IAssemblyItem assembly, MethodDefinition method) => method.IsOverride();
		public static bool ValidForImplementedBy(this IAssemblyItem assembly, MethodDefinition method, TypeDefinition parent) => IsInterface(parent);
		public static bool ValidForOverriddenBy(this IAssemblyItem assembly, MethodDefinition method, TypeDefinition parent)
			=> !IsInterface(parent) && method.IsVirtual() && (method.Attributes & MethodAttributes.Final) == 0 && !parent.IsSealed();

		/// <summary>The methods that the assembly imports from native libraries, by library.</summary>
		public static Dictionary<string, IEnumerable> GetDllImportDictionary(this IAssemblyItem assembly) {
			MetadataReader reader = assembly.Reader;
			var result = new SortedDictionary<string, List<object>>();
			foreach (MethodDefinitionHandle handle in reader.MethodDefinitions) {
				MethodDefinition method = reader.GetMethodDefinition(handle);
				if ((method.Attributes & MethodAttributes.PinvokeImpl) == 0)
					continue;
				MethodImport import = method.GetImport();
				string module = import.Module.IsNil ? string.Empty : reader.GetString(reader.GetModuleReference(import.Module).Name);
				Add(result, module, new AnalyzeResult<MethodDefinition>(assembly, method));
			}
			return result.ToDictionary(pair => pair.Key, pair => (IEnumerable)pair.Value);
		}
		/// <summary>The extension methods of the scope whose first parameter is of the type, by the type that declares them.</summary>
		public static Dictionary<string, IEnumerable> GetExtensionMethodsDictionary(this IAssemblyItem assembly, IEnumerable<IAssemblyItem> scope, TypeDefinition type) {
			string typeFullName = assembly.Reader.GetTypeFullName(GetHandle(assembly.Reader, type));
			var result = new SortedDictionary<string, List<object>>();
			foreach (IAssemblyItem item in scope.Where(a => a != null && a.HasMetadata)) {
				MetadataReader reader = item.Reader;
				foreach (MethodDefinitionHandle handle in reader.MethodDefinitions) {
					MethodDefinition method = reader.GetMethodDefinition(handle);
					if (!method.IsStatic() || !method.GetCustomAttributes().Any(a => reader.GetCustomAttributeTypeFullName(a) == "System.Runtime.CompilerServices.ExtensionAttribute"))
						continue;
					IMethodSignature signature = SignatureParser.GetMethodSignature(item, method);
					ITypeSignature first = signature?.Params?.FirstOrDefault()?.Type;
					if (first == null || TypeFullName(item, first) != typeFullName)
						continue;
					Add(result, reader.GetTypeFullName(method.GetDeclaringType()), new AnalyzeResult<MethodDefinition>(item, method));
				}
			}
			return result.ToDictionary(pair => pair.Key, pair => (IEnumerable)pair.Value);
		}
		/// <summary>The methods of the scope that create an instance of the type (call its constructor with newobj), by the type that declares them.</summary>
		public static Dictionary<string, IEnumerable> GetInstantiatedDictionary(this IAssemblyItem assembly, IEnumerable<IAssemblyItem> scope, TypeDefinition type) {
			MetadataReader ownerReader = assembly.Reader;
			var constructors = type.GetMethods().Select(handle => ownerReader.GetMethodDefinition(handle))
				.Where(method => ownerReader.GetString(method.Name) == ".ctor");
			var result = new SortedDictionary<string, List<object>>();
			foreach (AnalyzeResult<MethodDefinition> method in new ConstructorCallsAnalyzer(scope, constructors, assembly).Analyze())
				Add(result, method.Assembly.Reader.GetTypeFullName(method.Definition.GetDeclaringType()), method);
			return result.ToDictionary(pair => pair.Key, pair => (IEnumerable)pair.Value);
		}
		class ConstructorCallsAnalyzer : MethodCallsAnalyzer {
			public ConstructorCallsAnalyzer(IEnumerable<IAssemblyItem> scope, IEnumerable<MethodDefinition> methods, IAssemblyItem assembly) : base(scope, methods, assembly) { }
			protected override bool IsUsage(IAssemblyItem assembly, MethodBody.Instruction instruction)
				=> instruction.TypeCode == MethodBody.InstructionTypeCode.Newobj && base.IsUsage(assembly, instruction);
		}
		static void Add(SortedDictionary<string, List<object>> result, string key, object value) {
			List<object> list;
			if (!result.TryGetValue(key, out list))
				result[key] = list = new List<object>();
			list.Add(value);
		}
		static string TypeFullName(IAssemblyItem assembly, ITypeSignature type) {
			if (type.IsTypeDef || type.IsTypeRef)
				return assembly.Reader.GetTypeFullName(type.IsTypeDef ? GetHandle(assembly.Reader, type.TypeDef) : TypeReferenceHandleOf(assembly.Reader, type));
			var generic = type as IGenericInstanceTypeSignature;
			return generic != null ? TypeFullName(assembly, generic.GenericType) : null;
		}
		static EntityHandle TypeReferenceHandleOf(MetadataReader reader, ITypeSignature type) {
			if (!type.IsTypeRef)
				return default(EntityHandle);
			TypeReference reference = type.TypeRef;
			return reader.TypeReferences.FirstOrDefault(handle => reader.GetTypeReference(handle).Equals(reference));
		}

		/// <summary>The items of both sequences, each once.</summary>
		public static IEnumerable Union(this IEnumerable first, IEnumerable second) => Enumerable.Union(first.Cast<object>(), second.Cast<object>());

		public static ITypeSignature GetTypeSpecSignature(this IAssemblyItem assembly, TypeSpecification specification) => SignatureParser.GetTypeSpecSignature(assembly, specification);
		/// <summary>The definition a signature's type stands for (a generic instance's generic type) and its assembly; null when it is none or can't be found.</summary>
		public static TypeDefinition? ResolveDefinition(this ITypeSignature type, IAssemblyItem assembly, out IAssemblyItem result) {
			result = null;
			if (type == null)
				return null;
			if (type.IsTypeDef) {
				result = assembly;
				return type.TypeDef;
			}
			if (type.IsTypeRef)
				return type.TypeRef.Resolve(assembly, out result);
			var generic = type as IGenericInstanceTypeSignature;
			return generic != null ? generic.GenericType.ResolveDefinition(assembly, out result) : null;
		}
		public static TypeDefinition? ResolveDefinition(this TypeSpecification specification, IAssemblyItem assembly, out IAssemblyItem result)
			=> assembly.GetTypeSpecSignature(specification).ResolveDefinition(assembly, out result);

	}
}

namespace DevExpress.CodeRush.Metadata {
	using DevExpress.CodeRush.Metadata.Analyze;

	public static partial class MetadataExt {
		public static bool HasAttribute(this IAssemblyItem assembly, FieldDefinition field, string attributeFullName)
			=> field.GetCustomAttributes().Any(handle => assembly.Reader.GetCustomAttributeTypeFullName(handle) == attributeFullName);
		public static bool IsSystemObject(this IAssemblyItem assembly, TypeDefinition type)
			=> assembly.Reader.GetTypeFullName(AnalyzerExt.GetHandle(assembly.Reader, type)) == "System.Object";

		public static string GetDisplayName(this TypeDefinition definition, IAssemblyItem assembly) => assembly.NameBuilder.Build(definition);
		public static string GetDisplayName(this MethodDefinition definition, IAssemblyItem assembly) => assembly.NameBuilder.Build(definition);
		public static string GetDisplayName(this FieldDefinition definition, IAssemblyItem assembly) => assembly.NameBuilder.Build(definition);
		public static string GetDisplayName(this PropertyDefinition definition, IAssemblyItem assembly) => assembly.NameBuilder.Build(definition);
		public static string GetDisplayName(this EventDefinition definition, IAssemblyItem assembly) => assembly.NameBuilder.Build(definition);
		public static string GetDisplayName(this TypeReference reference, IAssemblyItem assembly) => reference.GetDisplayName(assembly, DisplayTextOptions.FullName);

		public static string NavName(this TypeDefinition definition, IAssemblyItem assembly) => MetadataPathBuilder.NavName(definition, assembly);
		public static string NavName(this MethodDefinition definition, IAssemblyItem assembly) => MetadataPathBuilder.NavName(definition, assembly, MetadataPathBuilder.LinkOptions);
		public static string NavName(this FieldDefinition definition, IAssemblyItem assembly) => MetadataPathBuilder.NavName(definition, assembly, MetadataPathBuilder.LinkOptions);
		public static string NavName(this PropertyDefinition definition, IAssemblyItem assembly) => MetadataPathBuilder.NavName(definition, assembly, MetadataPathBuilder.LinkOptions);
		public static string NavName(this EventDefinition definition, IAssemblyItem assembly) => definition.NavName(assembly, MetadataPathBuilder.LinkOptions);
		public static string NavName(this EventDefinition definition, IAssemblyItem assembly, DisplayTextOptions options) => MetadataPathBuilder.NavName(definition, assembly, options);
	}
}
