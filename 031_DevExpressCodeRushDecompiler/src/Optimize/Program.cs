/*
 * Carries type information for parameters and evaluation-stack values while statements are
 * rebuilt. ParameterInfo turns its attributes and signature into a Roslyn RefKind. StackItem pairs
 * a syntax node with a StackItemType, which answers type questions and builds a type expression.
 * The method, generic spec and declaring type held by the write-only setters at the time Build
 * runs go into the builder's context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;

using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Decompiler.Optimize.Rules;

using Dex.Ext.Collections;
using Dex.Ext.Extensions;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Analyze;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Decompiler.Optimize {
	class ParameterInfo {
		public ParameterInfo(IParameterSignature signature, string name = null, ParameterAttributes attributes = ParameterAttributes.None, bool isParamArray = false) {
			Signature = signature;
			Name = name;
			Attributes = attributes;
			IsParamArray = isParamArray;
		}
		public IParameterSignature Signature { get; private set; }
		public ParameterAttributes Attributes { get; private set; }
		public string Name { get; private set; }
		public bool IsParamArray { get; private set; }
		/// <summary>
		/// Out is checked first because an out parameter is also by-ref in its signature, so
		/// testing IsByRef first would report Ref. Ref is returned only when the type is a modifier
		/// signature marked IsByRef.
		/// </summary>
		public RefKind GetRefKind() {
			if(Attributes.HasFlag(ParameterAttributes.Out))
				return RefKind.Out;
			ITypeWithModifierSignature type = Signature.Type as ITypeWithModifierSignature;
			return type != null && type.IsByRef ? RefKind.Ref : RefKind.None;
		}
	}
}
namespace DevExpress.CodeRush.Decompiler.Optimize {
	class StackItem : IStackItem {
		public StackItem(SyntaxNode node, StackItemType type) {
			Node = node;
			Type = type;
		}
		public SyntaxNode Node { get; private set; }
		public StackItemType Type { get; private set; }
		public object Declaration { get; set; }
		/// <summary>
		/// Swaps the node while keeping the stack type and declaration.
		/// </summary>
		public void UpdateNode(SyntaxNode node) {
			Node = node;
		}
	}
	class StackItemType {
		ITypeSignature type;
		IAssemblyItem assembly;
		MethodDefinition method;
		IMethodSpecSignature methodSpecSignature;
		TypeDefinitionInfo declaringType;
		public StackItemType(ITypeSignature type, IAssemblyItem assembly) {
			this.type = type;
			this.assembly = assembly;
		}
		public ITypeSignature Type { get { return type; } }
		public bool IsVoid { get { return type.TypeCode == SignatureTypeCode.Void; } }
		public bool IsBoolean { get { return type.TypeCode == SignatureTypeCode.Boolean; } }
		public bool IsObject { get { return type.TypeCode == SignatureTypeCode.Object; } }
		public bool IsArray { get { return type.TypeCode == SignatureTypeCode.SZArray; } }
		public bool IsPointer { get { return type.TypeCode == SignatureTypeCode.Pointer; } }
		/// <summary>
		/// Of these checks, only this one tolerates a null type, and it returns false for one.
		/// </summary>
		public bool IsValueType { get { return type != null && type.TypeCode.IsValueType(); } }
		/// <summary>
		/// Null unless the type is an IArraySignature. Otherwise it gives the element type.
		/// </summary>
		public ITypeSignature ArrayType { get { return (type as IArraySignature)?.BaseType; } }
		public ITypeSignature PointerType { get { return (type as ITypeWithModifierSignature)?.TypeSignature; } }
		public SyntaxNode Build(TypeExpressionSyntaxBuilder builder) {
			// Without a declaring type, default(TypeDefinition) goes into the context.
			return builder.Build(type, new TypeExpressionSyntaxBuilder.Context(assembly, method, declaringType != null ? declaringType.Definition : default(TypeDefinition), this.methodSpecSignature));
		}
		public bool IsEnum() {
			EnumResolvingResult resolvingResult;
			return IsEnum(out resolvingResult);
		}
		public bool IsEnum(out EnumResolvingResult resolvingResult) {
			return assembly.IsEnum(type, out resolvingResult);
		}
		/// <summary>
		/// Reads each method handle through the given assembly's reader and skips overrides.
		/// </summary>
		IEnumerable<MethodSignatureInfo> GetMethods(TypeDefinition type, IAssemblyItem assembly) {
			foreach(MethodDefinitionHandle handle in type.GetMethods()) {
				MethodDefinition method = assembly.Reader.GetMethodDefinition(handle);
				if(method.IsOverride())
					continue;
				yield return new MethodSignatureInfo(method, assembly);
			}
		}
		/// <summary>
		/// A TypeDef is read directly. A TypeRef is resolved, possibly into another assembly, whose
		/// reader then supplies the methods. An unresolved reference, any other kind of type, or an
		/// exception thrown while resolving gives an empty array.
		/// </summary>
		IEnumerable<MethodSignatureInfo> GetMethods() {
			if(type.IsTypeDef)
				return GetMethods(type.TypeDef, assembly);
			try {
				if(type.IsTypeRef) {
					IAssemblyItem resultAssembly;
					TypeDefinition? typeDefinition = type.TypeRef.Resolve(assembly, out resultAssembly);
					if(typeDefinition.HasValue) {
						return GetMethods(typeDefinition.Value, resultAssembly);
					}
				}
			}
			catch { }
			return new MethodSignatureInfo[0];
		}
		/// <summary>
		/// True only when the method belongs to an interface, this value's type is not like that
		/// interface, and the type has a non-override method like the target. For example, a call
		/// to IDisposable.Dispose on a value whose type declares its own Dispose() gives true,
		/// while a type lacking one gives false.
		/// </summary>
		public bool NeedCastToInvoke(BaseMethodInfo methodInfo) {
			if(methodInfo.DeclaringType.Kind != TypeDefinitionKind.Interface)
				return false;
			TypeSignatureInfo typeSignature = new TypeSignatureInfo(type, assembly);
			if(typeSignature.Like(methodInfo.DeclaringType.ToSignatureInfo()))
				return false;
			MethodSignatureInfo targetMethodInfo = methodInfo.SignatureInfo;
			foreach(MethodSignatureInfo implementedMethodInfo in GetMethods()) {
				if(targetMethodInfo.Like(implementedMethodInfo))
					return true;
			}
			return false;
		}
		public MethodDefinition Method { set { method = value; } }
		public IMethodSpecSignature MethodSpecSignature { set { methodSpecSignature = value; } }
		public TypeDefinitionInfo DeclaringType { set { declaringType = value; } }
	}
}
