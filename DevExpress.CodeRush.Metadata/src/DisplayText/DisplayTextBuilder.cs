using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection.Metadata;
using System.Text;

namespace DevExpress.CodeRush.Metadata.DisplayText {
	/// <summary>
	/// The display text of an assembly's metadata items (assemblies and their references, namespaces,
	/// types, methods, fields, properties and events) as the options ask; types in signatures are
	/// decoded from the metadata, with the generic context of the item they belong to.
	/// </summary>
	public class DisplayTextBuilder {
		static readonly Dictionary<string, string> keywords = new Dictionary<string, string> {
			{ "System.Void", "void" }, { "System.Boolean", "bool" }, { "System.Char", "char" }, { "System.SByte", "sbyte" },
			{ "System.Byte", "byte" }, { "System.Int16", "short" }, { "System.UInt16", "ushort" }, { "System.Int32", "int" },
			{ "System.UInt32", "uint" }, { "System.Int64", "long" }, { "System.UInt64", "ulong" }, { "System.Single", "float" },
			{ "System.Double", "double" }, { "System.Decimal", "decimal" }, { "System.String", "string" }, { "System.Object", "object" }
		};
		readonly IAssemblyItem assembly;

		public DisplayTextBuilder(IAssemblyItem assembly) {
			this.assembly = assembly;
		}
		MetadataReader Reader => assembly.Reader;

		public string Build(AssemblyDefinition definition, DisplayTextOptions options = DisplayTextOptions.Name) {
			return (options & DisplayTextOptions.FullAssemblyName) != 0 || (options & DisplayTextOptions.IncludeAssemblyName) != 0
				? definition.GetAssemblyName().FullName : Reader.GetString(definition.Name);
		}
		public string Build(AssemblyReference reference, DisplayTextOptions options = DisplayTextOptions.Name) {
			return (options & DisplayTextOptions.FullAssemblyName) != 0 ? reference.GetAssemblyName().FullName : Reader.GetString(reference.Name);
		}
		public string Build(TypeDefinition definition, DisplayTextOptions options = DisplayTextOptions.FullName) {
			string name = TrimArity(Reader.GetString(definition.Name));
			TypeDefinitionHandle declaring = definition.GetDeclaringType();
			if ((options & DisplayTextOptions.TypeParameters) != 0) {
				// A nested type repeats the generic parameters of the types it is nested in: only its own are shown.
				int inherited = declaring.IsNil ? 0 : Reader.GetTypeDefinition(declaring).GetGenericParameters().Count;
				name += BuildTypeParameters(definition.GetGenericParameters().Skip(inherited), options);
			}
			else if ((options & DisplayTextOptions.SignatureTypeParameters) != 0)
				name += BuildArity(Reader.GetString(definition.Name), options);
			if (!ShowsNamespace(options))
				return name;
			if (!declaring.IsNil)
				return Build(Reader.GetTypeDefinition(declaring), options & ~DisplayTextOptions.IncludeAssemblyName) + "." + name;
			string ns = Reader.GetString(definition.Namespace);
			return string.IsNullOrEmpty(ns) ? name : ns + "." + name;
		}
		public string Build(MethodDefinition definition, DisplayTextOptions options = DisplayTextOptions.DisplayName) {
			string name = Reader.GetString(definition.Name);
			TypeDefinition declaring = Reader.GetTypeDefinition(definition.GetDeclaringType());
			if (name == ".ctor" || name == ".cctor")
				name = TrimArity(Reader.GetString(declaring.Name));
			else if ((options & DisplayTextOptions.WithImplementedType) == 0 && name.IndexOf('.') > 0)
				name = name.Substring(name.LastIndexOf('.') + 1);
			if ((options & DisplayTextOptions.TypeParameters) != 0)
				name += BuildTypeParameters(definition.GetGenericParameters(), options);
			if (ShowsNamespace(options))
				name = Build(declaring, options & ~DisplayTextOptions.IncludeAssemblyName) + "." + name;
			if ((options & (DisplayTextOptions.Metadata | DisplayTextOptions.MethodArgumentsWithParametersNames)) == 0)
				return name;
			MethodSignature<string> signature = definition.DecodeSignature(new TypeNameProvider(this, options), new GenericContext(declaring.GetGenericParameters(), definition.GetGenericParameters()));
			string[] names = new string[signature.ParameterTypes.Length];
			foreach (ParameterHandle handle in definition.GetParameters()) {
				Parameter parameter = Reader.GetParameter(handle);
				if (parameter.SequenceNumber > 0 && parameter.SequenceNumber <= names.Length)
					names[parameter.SequenceNumber - 1] = Reader.GetString(parameter.Name);
			}
			List<string> parameters = new List<string>();
			for (int i = 0; i < signature.ParameterTypes.Length; i++) {
				string parameter = signature.ParameterTypes[i];
				if ((options & DisplayTextOptions.MethodArgumentsWithParametersNames) != 0 && !string.IsNullOrEmpty(names[i]))
					parameter += " " + names[i];
				parameters.Add(parameter);
			}
			return name + "(" + string.Join(Comma(options), parameters) + ")";
		}
		public string Build(FieldDefinition definition, DisplayTextOptions options = DisplayTextOptions.Name) {
			string name = Reader.GetString(definition.Name);
			return ShowsNamespace(options) ? Build(Reader.GetTypeDefinition(definition.GetDeclaringType()), options & ~DisplayTextOptions.IncludeAssemblyName) + "." + name : name;
		}
		public string Build(PropertyDefinition definition, DisplayTextOptions options = DisplayTextOptions.Name) {
			return Reader.GetString(definition.Name);
		}
		public string Build(EventDefinition definition, DisplayTextOptions options = DisplayTextOptions.Name) {
			return Reader.GetString(definition.Name);
		}
		/// <summary>
		/// The text of an item by its handle: a type definition, reference or specification (decoded in
		/// the generic context of the method and type given), a namespace, an assembly or assembly
		/// reference, or a string; empty for others.
		/// </summary>
		public string Build(Handle handle, DisplayTextOptions options = DisplayTextOptions.FullName, MethodDefinition? genericMethod = null, Handle genericType = default(Handle)) {
			if (handle.IsNil)
				return string.Empty;
			switch (handle.Kind) {
				case HandleKind.TypeDefinition:
					return Build(Reader.GetTypeDefinition((TypeDefinitionHandle)handle), options);
				case HandleKind.TypeReference:
					return BuildTypeReference((TypeReferenceHandle)handle, options);
				case HandleKind.TypeSpecification: {
					TypeSpecification specification = Reader.GetTypeSpecification((TypeSpecificationHandle)handle);
					return specification.DecodeSignature(new TypeNameProvider(this, options), CreateContext(genericMethod, genericType));
				}
				case HandleKind.NamespaceDefinition:
					return BuildNamespace((NamespaceDefinitionHandle)handle, options);
				case HandleKind.String:
					return Reader.GetString((StringHandle)handle);
				case HandleKind.AssemblyDefinition:
					return Build(Reader.GetAssemblyDefinition(), options);
				case HandleKind.AssemblyReference:
					return Build(Reader.GetAssemblyReference((AssemblyReferenceHandle)handle), options);
				case HandleKind.MethodDefinition:
					return Build(Reader.GetMethodDefinition((MethodDefinitionHandle)handle), options);
				case HandleKind.FieldDefinition:
					return Build(Reader.GetFieldDefinition((FieldDefinitionHandle)handle), options);
			}
			return string.Empty;
		}

		public string Build(NamespaceDefinition definition, DisplayTextOptions options) {
			string name = Reader.GetString(definition.Name);
			if ((options & DisplayTextOptions.DisplayNamespace) == 0 || definition.Parent.IsNil)
				return name;
			string parent = BuildNamespace(definition.Parent, options);
			return string.IsNullOrEmpty(parent) ? name : parent + "." + name;
		}

		GenericContext CreateContext(MethodDefinition? method, Handle type) {
			ImmutableArray<GenericParameterHandle> typeParameters = ImmutableArray<GenericParameterHandle>.Empty;
			if (!type.IsNil && type.Kind == HandleKind.TypeDefinition)
				typeParameters = Reader.GetTypeDefinition((TypeDefinitionHandle)type).GetGenericParameters().ToImmutableArray();
			ImmutableArray<GenericParameterHandle> methodParameters = method?.GetGenericParameters().ToImmutableArray() ?? ImmutableArray<GenericParameterHandle>.Empty;
			return new GenericContext(typeParameters, methodParameters);
		}
		string BuildNamespace(NamespaceDefinitionHandle handle, DisplayTextOptions options) {
			NamespaceDefinition definition = Reader.GetNamespaceDefinition(handle);
			string name = Reader.GetString(definition.Name);
			if ((options & DisplayTextOptions.DisplayNamespace) == 0 || definition.Parent.IsNil)
				return name;
			string parent = BuildNamespace(definition.Parent, options);
			return string.IsNullOrEmpty(parent) ? name : parent + "." + name;
		}
		string BuildTypeReference(TypeReferenceHandle handle, DisplayTextOptions options) {
			TypeReference reference = Reader.GetTypeReference(handle);
			string name = TrimArity(Reader.GetString(reference.Name));
			if ((options & DisplayTextOptions.SignatureTypeParameters) != 0)
				name += BuildArity(Reader.GetString(reference.Name), options);
			string result = name;
			if (reference.ResolutionScope.Kind == HandleKind.TypeReference) {
				if (ShowsNamespace(options))
					result = BuildTypeReference((TypeReferenceHandle)reference.ResolutionScope, options & ~DisplayTextOptions.IncludeAssemblyName) + "." + name;
			} else if (ShowsNamespace(options)) {
				string ns = Reader.GetString(reference.Namespace);
				result = string.IsNullOrEmpty(ns) ? name : ns + "." + name;
			}
			if ((options & DisplayTextOptions.IncludeAssemblyName) != 0 && reference.ResolutionScope.Kind == HandleKind.AssemblyReference)
				result = "[" + Reader.GetString(Reader.GetAssemblyReference((AssemblyReferenceHandle)reference.ResolutionScope).Name) + "]" + result;
			return result;
		}
		string BuildTypeParameters(IEnumerable<GenericParameterHandle> parameters, DisplayTextOptions options) {
			if (!parameters.Any())
				return string.Empty;
			return "<" + string.Join(Comma(options), parameters.Select(p => Reader.GetString(Reader.GetGenericParameter(p).Name))) + ">";
		}
		static string BuildArity(string metadataName, DisplayTextOptions options) {
			int tick = metadataName.LastIndexOf('`');
			int arity;
			if (tick < 0 || !int.TryParse(metadataName.Substring(tick + 1), out arity) || arity <= 0)
				return string.Empty;
			return "<" + new string(',', arity - 1) + ">";
		}
		static string TrimArity(string name) {
			int tick = name.LastIndexOf('`');
			return tick > 0 ? name.Substring(0, tick) : name;
		}
		static bool ShowsNamespace(DisplayTextOptions options) {
			return (options & DisplayTextOptions.DisplayNamespace) != 0 && (options & DisplayTextOptions.IgnoreNamespace) == 0;
		}
		static string Comma(DisplayTextOptions options) {
			return (options & DisplayTextOptions.WhitespaceAfterComma) != 0 ? ", " : ",";
		}

		struct GenericContext {
			public GenericContext(IEnumerable<GenericParameterHandle> typeParameters, IEnumerable<GenericParameterHandle> methodParameters) {
				TypeParameters = typeParameters.ToImmutableArray();
				MethodParameters = methodParameters.ToImmutableArray();
			}
			public ImmutableArray<GenericParameterHandle> TypeParameters { get; }
			public ImmutableArray<GenericParameterHandle> MethodParameters { get; }
		}

		/// <summary>Names the types of a signature as the options ask.</summary>
		class TypeNameProvider : ISignatureTypeProvider<string, GenericContext> {
			readonly DisplayTextBuilder builder;
			readonly DisplayTextOptions options;
			public TypeNameProvider(DisplayTextBuilder builder, DisplayTextOptions options) {
				this.builder = builder;
				this.options = options;
			}
			bool Keywords => (options & DisplayTextOptions.UseTypeKeywords) != 0 && (options & DisplayTextOptions.FullNamesVerbose) != DisplayTextOptions.FullNamesVerbose;
			DisplayTextOptions TypeOptions => DisplayTextOptions.Name | DisplayTextOptions.TypeParameters |
				((options & DisplayTextOptions.QualifyGenericArguments) != 0 ? DisplayTextOptions.DisplayNamespace : DisplayTextOptions.None);

			string Named(string fullName, string name) {
				string keyword;
				if (Keywords && keywords.TryGetValue(fullName, out keyword))
					return keyword;
				return (options & DisplayTextOptions.QualifyGenericArguments) != 0 ? fullName : name;
			}
			public string GetPrimitiveType(PrimitiveTypeCode typeCode) {
				string name = typeCode == PrimitiveTypeCode.IntPtr ? "IntPtr" : typeCode == PrimitiveTypeCode.UIntPtr ? "UIntPtr" : typeCode == PrimitiveTypeCode.TypedReference ? "TypedReference" : typeCode.ToString();
				return Named("System." + name, name);
			}
			public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) {
				return Named(reader.GetTypeFullName(handle), builder.Build(reader.GetTypeDefinition(handle), TypeOptions & ~DisplayTextOptions.TypeParameters));
			}
			public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) {
				return Named(reader.GetTypeFullName(handle), builder.BuildTypeReference(handle, TypeOptions));
			}
			public string GetTypeFromSpecification(MetadataReader reader, GenericContext genericContext, TypeSpecificationHandle handle, byte rawTypeKind) {
				return reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
			}
			public string GetSZArrayType(string elementType) {
				return elementType + "[]";
			}
			public string GetArrayType(string elementType, ArrayShape shape) {
				return elementType + "[" + new string(',', shape.Rank - 1) + "]";
			}
			public string GetByReferenceType(string elementType) {
				return (options & DisplayTextOptions.ReferenceTypeKeyword) != 0 ? "ref " + elementType : elementType + "&";
			}
			public string GetPointerType(string elementType) {
				return elementType + "*";
			}
			public string GetPinnedType(string elementType) {
				return elementType;
			}
			public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments) {
				return genericType + "<" + string.Join(Comma(options), typeArguments) + ">";
			}
			public string GetGenericTypeParameter(GenericContext genericContext, int index) {
				return index < genericContext.TypeParameters.Length ? builder.Reader.GetString(builder.Reader.GetGenericParameter(genericContext.TypeParameters[index]).Name) : "!" + index;
			}
			public string GetGenericMethodParameter(GenericContext genericContext, int index) {
				return index < genericContext.MethodParameters.Length ? builder.Reader.GetString(builder.Reader.GetGenericParameter(genericContext.MethodParameters[index]).Name) : "!!" + index;
			}
			public string GetFunctionPointerType(MethodSignature<string> signature) {
				return "method " + signature.ReturnType + " *(" + string.Join(Comma(options), signature.ParameterTypes) + ")";
			}
			public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) {
				return unmodifiedType;
			}
		}
	}
}
