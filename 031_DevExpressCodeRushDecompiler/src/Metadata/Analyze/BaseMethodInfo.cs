using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Decompiler.Optimize;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Metadata.Signatures;
using ParameterInfo = DevExpress.CodeRush.Decompiler.Optimize.ParameterInfo;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>
	/// A method that an instruction calls (a definition, a reference, or a generic method's
	/// instantiation), as the decompiler writes the call: its name, signature, declaring type,
	/// and what kind of call it is (constructor, operator, accessor, extension, delegate).
	/// </summary>
	internal abstract class BaseMethodInfo {
		/// <summary>The method of a call's token; null for a token of another kind.</summary>
		public static BaseMethodInfo Build(Handle handle, IAssemblyItem assembly, MetadataReader reader) {
			switch (handle.Kind) {
				case HandleKind.MethodDefinition:
					return new MethodDefinitionCallInfo(assembly, (MethodDefinitionHandle)handle);
				case HandleKind.MemberReference:
					return new MemberReferenceCallInfo(assembly, (MemberReferenceHandle)handle);
				case HandleKind.MethodSpecification:
					MethodSpecification specification = reader.GetMethodSpecification((MethodSpecificationHandle)handle);
					BaseMethodInfo method = Build(specification.Method, assembly, reader);
					return method == null ? null : new MethodSpecificationInfo(method, SignatureParser.GetMethodSpecSignature(assembly, specification));
			}
			return null;
		}
		public abstract MethodDefinition MethodDefinition { get; }
		public abstract MethodDefinitionHandle MethodHandle { get; }
		/// <summary>The assembly that defines the method (the calling assembly when the method can't be resolved).</summary>
		public abstract IAssemblyItem Assembly { get; }
		public abstract TypeDefinitionInfo DeclaringType { get; }
		public abstract IMethodSignature Signature { get; }
		public abstract string Name { get; }
		/// <summary>The declaring type's handle, in DeclaringTypeAssembly.</summary>
		public abstract Handle DeclaringTypeHandle { get; }
		public abstract IAssemblyItem DeclaringTypeAssembly { get; }
		public virtual IMethodSpecSignature MethodSpecSignature => null;
		public virtual IEnumerable<ITypeSignature> TypeArguments => Enumerable.Empty<ITypeSignature>();
		public virtual bool IsMethodSpec => false;
		public abstract SyntaxAnnotation NavAnnotation { get; }
		public virtual MethodSignatureInfo SignatureInfo => new MethodSignatureInfo(Name, Signature);

		bool IsResolved => !MethodHandle.IsNil;
		public MethodAttributes Attributes => IsResolved ? MethodDefinition.Attributes : (Signature.Header.IsInstance ? 0 : MethodAttributes.Static);
		public bool IsStatic => !Signature.Header.IsInstance;
		public bool IsConstructor => Name == ".ctor";
		string DeclaringTypeBaseName {
			get {
				if (!IsResolved)
					return null;
				TypeDefinition type = Assembly.Reader.GetTypeDefinition(MethodDefinition.GetDeclaringType());
				return type.BaseType.IsNil ? null : Assembly.Reader.GetTypeFullName(type.BaseType);
			}
		}
		bool IsDelegateMember => DeclaringTypeBaseName == "System.MulticastDelegate";
		public bool IsDelegateConstructor => IsConstructor && IsDelegateMember;
		public bool IsDelegateInvoke => Name == "Invoke" && IsDelegateMember;
		string DeclaringTypeFullName => DeclaringTypeHandle.Kind == HandleKind.TypeDefinition || DeclaringTypeHandle.Kind == HandleKind.TypeReference
			? DeclaringTypeAssembly.Reader.GetTypeFullName((EntityHandle)DeclaringTypeHandle) : null;
		bool IsOperatorName => IsStatic && Name.StartsWith("op_") && (!IsResolved || Attributes.HasFlag(MethodAttributes.SpecialName));
		public BinaryOperatorKind OperatorKind => IsOperatorName && IsResolved ? MethodDefinition.GetBinaryOperatorKind(Name) : BinaryOperatorKind.None;
		public bool IsBinaryOperator => OperatorKind != BinaryOperatorKind.None;
		public bool IsConversionOperator => IsOperatorName && (Name == "op_Implicit" || Name == "op_Explicit");
		public bool IsExplicitOperator => IsOperatorName && Name == "op_Explicit";
		/// <summary>Type.GetTypeFromHandle, which typeof compiles to.</summary>
		public bool IsTypeOfOperator => Name == "GetTypeFromHandle" && DeclaringTypeFullName == "System.Type";
		/// <summary>RuntimeHelpers.InitializeArray, which an array initializer compiles to.</summary>
		public bool IsArrayInitializer => Name == "InitializeArray" && DeclaringTypeFullName == "System.Runtime.CompilerServices.RuntimeHelpers";
		public bool IsExtensionMethod => IsStatic && IsResolved && MethodDefinition.GetCustomAttributes(Assembly).Any(a => a.FullName == "System.Runtime.CompilerServices.ExtensionAttribute");
		public SyntaxAnnotation DeclaringTypeNavAnnotation {
			get {
				if (DeclaringTypeHandle.Kind == HandleKind.TypeDefinition)
					return Annotations.NavLinkAnnotation(DeclaringTypeAssembly, DeclaringTypeAssembly.Reader.GetTypeDefinition((TypeDefinitionHandle)DeclaringTypeHandle));
				return Annotations.NavLinkAnnotation(DeclaringTypeAssembly.FullName, DeclaringTypeFullName);
			}
		}
		/// <summary>The parameters, named as the method's definition names them.</summary>
		public IEnumerable<ParameterInfo> GetParameters() {
			var names = new Dictionary<int, Parameter>();
			if (IsResolved)
				foreach (ParameterHandle handle in MethodDefinition.GetParameters()) {
					Parameter parameter = Assembly.Reader.GetParameter(handle);
					names[parameter.SequenceNumber] = parameter;
				}
			int index = 1;
			foreach (IParameterSignature signature in Signature.Params) {
				Parameter parameter;
				if (names.TryGetValue(index++, out parameter)) {
					bool isParamArray = parameter.GetCustomAttributes(Assembly).Any(a => a.FullName == "System.ParamArrayAttribute");
					yield return new ParameterInfo(signature, Assembly.Reader.GetString(parameter.Name), parameter.Attributes, isParamArray);
				} else
					yield return new ParameterInfo(signature);
			}
		}
		public StackItemType GetReturnType(MethodDefinition method, TypeDefinitionInfo declaringType) {
			return new StackItemType(Signature.ReturnType, Assembly) { Method = method, DeclaringType = declaringType, MethodSpecSignature = MethodSpecSignature };
		}
		/// <summary>The declaring type as a type expression (a static call's receiver, a created object's type).</summary>
		public SyntaxNode GetDeclaringType(SyntaxBuilder builder, MethodDefinition method, TypeDefinitionInfo ownerType) {
			return builder.TypeExpressionBuilder.Build(DeclaringTypeHandle, DeclaringTypeAssembly, method, ownerType);
		}
		public bool TryGetAssociatedProperty(out PropertyDefinition property) {
			property = default(PropertyDefinition);
			if (!IsResolved || !Attributes.HasFlag(MethodAttributes.SpecialName))
				return false;
			MetadataReader reader = Assembly.Reader;
			foreach (PropertyDefinitionHandle handle in reader.GetTypeDefinition(MethodDefinition.GetDeclaringType()).GetProperties()) {
				PropertyDefinition candidate = reader.GetPropertyDefinition(handle);
				PropertyAccessors accessors = candidate.GetAccessors();
				if (accessors.Getter == MethodHandle || accessors.Setter == MethodHandle) {
					property = candidate;
					return true;
				}
			}
			return false;
		}
		public bool TryGetAssociatedEvent(out EventDefinition @event) {
			@event = default(EventDefinition);
			if (!IsResolved || !Attributes.HasFlag(MethodAttributes.SpecialName))
				return false;
			MetadataReader reader = Assembly.Reader;
			foreach (EventDefinitionHandle handle in reader.GetTypeDefinition(MethodDefinition.GetDeclaringType()).GetEvents()) {
				EventDefinition candidate = reader.GetEventDefinition(handle);
				EventAccessors accessors = candidate.GetAccessors();
				if (accessors.Adder == MethodHandle || accessors.Remover == MethodHandle) {
					@event = candidate;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>A method defined in the calling assembly.</summary>
	class MethodDefinitionCallInfo : BaseMethodInfo {
		readonly IAssemblyItem assembly;
		readonly MethodDefinitionHandle handle;
		IMethodSignature signature;
		public MethodDefinitionCallInfo(IAssemblyItem assembly, MethodDefinitionHandle handle) {
			this.assembly = assembly;
			this.handle = handle;
		}
		public override MethodDefinition MethodDefinition => assembly.Reader.GetMethodDefinition(handle);
		public override MethodDefinitionHandle MethodHandle => handle;
		public override IAssemblyItem Assembly => assembly;
		public override TypeDefinitionInfo DeclaringType => new TypeDefinitionInfo(MethodDefinition.GetDeclaringType(), assembly);
		public override IMethodSignature Signature => signature ?? (signature = SignatureParser.GetMethodSignature(assembly, MethodDefinition));
		public override string Name => assembly.Reader.GetString(MethodDefinition.Name);
		public override Handle DeclaringTypeHandle => MethodDefinition.GetDeclaringType();
		public override IAssemblyItem DeclaringTypeAssembly => assembly;
		public override SyntaxAnnotation NavAnnotation => Annotations.NavLinkAnnotation(assembly, MethodDefinition);
	}

	/// <summary>
	/// A method of another assembly (or of a generic type's instantiation) by reference: the
	/// definition it resolves to gives its attributes, parameter names and accessors.
	/// </summary>
	class MemberReferenceCallInfo : BaseMethodInfo {
		readonly IAssemblyItem assembly;
		readonly MemberReference reference;
		readonly IMethodSignature signature;
		readonly IAssemblyItem definitionAssembly;
		readonly MethodDefinitionHandle definitionHandle;
		public MemberReferenceCallInfo(IAssemblyItem assembly, MemberReferenceHandle handle) {
			this.assembly = assembly;
			reference = assembly.Reader.GetMemberReference(handle);
			signature = SignatureParser.GetMethodSignature(assembly, reference);
			definitionHandle = ResolveDefinition(out definitionAssembly);
		}
		/// <summary>The definition of the same name and parameter count in the declaring type's assembly; nil when there is none.</summary>
		MethodDefinitionHandle ResolveDefinition(out IAssemblyItem owner) {
			owner = null;
			EntityHandle parent = reference.Parent;
			if (parent.Kind == HandleKind.TypeSpecification) {
				var spec = SignatureParser.GetTypeSpecSignature(assembly, assembly.Reader.GetTypeSpecification((TypeSpecificationHandle)parent)) as IGenericInstanceTypeSignature;
				var generic = spec?.GenericType as Signatures.Types.HandleTypeSig;
				if (generic == null)
					return default(MethodDefinitionHandle);
				parent = generic.Handle;
			}
			TypeDefinition? type = null;
			try {
				if (parent.Kind == HandleKind.TypeDefinition) {
					type = assembly.Reader.GetTypeDefinition((TypeDefinitionHandle)parent);
					owner = assembly;
				} else if (parent.Kind == HandleKind.TypeReference)
					type = assembly.Reader.GetTypeReference((TypeReferenceHandle)parent).Resolve(assembly, out owner);
			} catch {
				type = null;
			}
			if (type == null || owner == null)
				return default(MethodDefinitionHandle);
			string name = Name;
			int count = signature.Params.Count();
			foreach (MethodDefinitionHandle handle in type.Value.GetMethods()) {
				MethodDefinition method = owner.Reader.GetMethodDefinition(handle);
				if (owner.Reader.GetString(method.Name) == name && SignatureParser.GetMethodSignature(owner, method).Params.Count() == count
					&& MethodSignatureInfo.SameTypes(SignatureParser.GetMethodSignature(owner, method), signature))
					return handle;
			}
			return default(MethodDefinitionHandle);
		}
		bool IsResolved => !definitionHandle.IsNil;
		public override MethodDefinition MethodDefinition => IsResolved ? definitionAssembly.Reader.GetMethodDefinition(definitionHandle) : default(MethodDefinition);
		public override MethodDefinitionHandle MethodHandle => definitionHandle;
		public override IAssemblyItem Assembly => IsResolved ? definitionAssembly : assembly;
		public override TypeDefinitionInfo DeclaringType {
			get {
				if (IsResolved)
					return new TypeDefinitionInfo(MethodDefinition.GetDeclaringType(), definitionAssembly);
				if (reference.Parent.Kind == HandleKind.TypeReference)
					return new TypeDefinitionInfo(assembly.Reader.GetTypeReference((TypeReferenceHandle)reference.Parent), assembly);
				if (reference.Parent.Kind == HandleKind.TypeDefinition)
					return new TypeDefinitionInfo((TypeDefinitionHandle)reference.Parent, assembly);
				return new TypeDefinitionInfo(default(TypeDefinitionHandle), assembly);
			}
		}
		public override IMethodSignature Signature => signature;
		public override string Name => assembly.Reader.GetString(reference.Name);
		/// <summary>The reference's parent in the calling assembly (a generic instantiation keeps its arguments).</summary>
		public override Handle DeclaringTypeHandle => reference.Parent;
		public override IAssemblyItem DeclaringTypeAssembly => assembly;
		public override SyntaxAnnotation NavAnnotation => Annotations.NavLinkAnnotation(assembly, reference);
	}
}
