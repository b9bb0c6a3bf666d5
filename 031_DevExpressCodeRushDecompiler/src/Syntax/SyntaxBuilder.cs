/*
 * Turns System.Reflection.Metadata definitions from one assembly (types, fields, properties,
 * events, methods, attributes, generic parameters and constants) into Roslyn syntax nodes. A
 * concrete subclass picks the target language and supplies the language-specific pieces:
 * statements, attribute lists, accessors and compilation units. The public Build*Def entry points
 * build one member's declaration and can wrap it outward in its declaring types and namespace.
 * While they build, the Push* methods record namespaces, simple type names and assembly references
 * in shared collections. NamespaceImports later turns those namespaces into import directives, and
 * EndBuild uses the recorded references to feed the Compilation. Lazily created helpers live on
 * the instance, and cancellation and progress flow through the optional session taken from the
 * Context.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Threading;

using DevExpress.CodeAnalysis.CSharp.CodeGeneration;
using DevExpress.CodeAnalysis.CSharp.Symbols;
using DevExpress.CodeAnalysis.Editing;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.UI.CodeView.RoslynImpl;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis.VisualBasic.CodeGeneration;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Decompiler.Optimize;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Pdb;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Wpf;
using DevExpress.Xpf.CodeView;
using DevExpress.Xpf.CodeView.Categorized;
using Span = DevExpress.Xpf.CodeView.Span;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Decompiler.Syntax {
	/// <summary>
	/// Abstract base holding every language-neutral step of syntax construction; the abstract
	/// members at the end and the Supports* flags are what a language subclass must provide.
	/// </summary>
	public abstract class SyntaxBuilder : ISyntaxBuilder, ISyntaxDataEx {
#pragma warning disable MEF
		public const string CompilationName = "#View";
		/// <summary>
		/// Text that AddErrorComments attaches, together with LimitationWillBeRemoved, to a method
		/// whose body could not be produced.
		/// </summary>
		private const string InstructionsAreNotSupported = "The body of the current method contains operators that aren't supported in the current version.";
		/// <summary>
		/// Attribute full names matched against IAttributeInfo names so these attributes can be
		/// dropped where the target language already expresses them with syntax (extension "this",
		/// accessor bodies, dynamic).
		/// </summary>
		internal const string STR_CompilerGeneratedAttribute = "System.Runtime.CompilerServices.CompilerGeneratedAttribute";
		internal const string STR_ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";
		private const string STR_DynamicAttribute = "System.Runtime.CompilerServices.DynamicAttribute";
		private const string LimitationWillBeRemoved = "This limitation will be addressed in the nearest update.";
		/// <summary>
		/// Used with LimitationWillBeRemoved by GetNotSupportedNode to build a whole compilation
		/// unit made only of comments.
		/// </summary>
		private const string ViewIsNotSupported = "This item cannot be completely decompiled in the current version.";
		protected readonly string strEOL = Environment.NewLine;
		protected readonly string strWS = " ";
		/// <summary>
		/// Full type names offered to subclasses for comparisons against metadata names.
		/// </summary>
		protected readonly string SystemEnum = "System.Enum";
		protected readonly string SystemMulticastDelegate = "System.MulticastDelegate";
		protected readonly string SystemValueType = "System.ValueType";
		/// <summary>
		/// The cached* fields below are filled on first use by the matching properties near the end
		/// of the class and then reused for the builder's lifetime.
		/// </summary>
		DevExpress.CodeAnalysis.Editing.CRSyntaxGenerator cachedCodeGenerator;
		ExpressionSyntaxBuilder cachedExpressionBuilder;
		DevExpress.CodeRush.Metadata.DisplayText.DisplayTextBuilder cachedNameBuilder;
		System.Reflection.Metadata.MetadataReader cachedReader;
		TypeExpressionSyntaxBuilder cachedTypeExpressionBuilder;
		/// <summary>
		/// Created lazily by the PdbHelper property; EndBuild sets it back to null so the next
		/// access opens a fresh helper.
		/// </summary>
		PdbHelper pdbHelper;
		/// <summary>
		/// Maps a simple type name to the first namespace recorded for it; PushTypeName never
		/// overwrites an existing entry.
		/// </summary>
		IDictionary<string, string> generatedTypeNames;
		/// <summary>
		/// Per-span cache for CategorizedSpans; each stored value is a fully built list, so later
		/// lookups do not walk the tree again.
		/// </summary>
		IDictionary<Span, IEnumerable<CategorizedSpan>> cachedCategorizedSpans;
		/// <summary>
		/// May be null; every use goes through "?." so that, without a context, there is no
		/// session, no XML documentation service and a private workspace.
		/// </summary>
		readonly Context context;
		/// <summary>
		/// Last namespace name passed through Namespace(NamespaceDefinition); NamespaceImports
		/// skips it so the enclosing namespace is not also imported.
		/// </summary>
		string parentNamespaceDeclaration;
		/// <summary>
		/// Language is assigned before CreateAdhocWorkspaceIfNeeded runs because that method keys
		/// the indentation option by Language. A null item leaves Resolver null, which makes
		/// GetMetadataReferences return an empty list.
		/// </summary>
		public SyntaxBuilder(DevExpress.CodeRush.Metadata.IAssemblyItem item, string language, Context context) {
			Assembly = item;
			Resolver = item?.Resolver;
			this.context = context;
			Language = language;
			Workspace = CreateAdhocWorkspaceIfNeeded();
		}
		/// <summary>
		/// Reuses the context's workspace when one exists; otherwise creates an AdhocWorkspace
		/// whose indentation size for this language is 4, which Format then relies on.
		/// </summary>
		Microsoft.CodeAnalysis.Workspace CreateAdhocWorkspaceIfNeeded() {
			var ws = context?.Workspace;
			if(ws != null)
				return ws;
			var adhocWorkspace = new AdhocWorkspace();
			adhocWorkspace.Options = adhocWorkspace.Options.WithChangedOption(FormattingOptions.IndentationSize, Language, 4);
			return adhocWorkspace;
		}
		/// <summary>
		/// Returns the text of the first syntax tree in Compilation, so a subclass must have set
		/// Compilation and added a tree before this is called.
		/// </summary>
		public override string ToString() {
			Microsoft.CodeAnalysis.Text.SourceText text = Tree.GetText(default(System.Threading.CancellationToken));
			return text.ToString();
		}
		/// <summary>
		/// Adds all type parameters in one call and only then adds constraint clauses, each
		/// addressed by the parameter's name. The sequence from GetGenericParameterInfos is lazy,
		/// so the Count call and each of the two loops re-read the metadata and rebuild the
		/// constraint type expressions.
		/// </summary>
		SyntaxNode AddTypeParametersAndConstraints(SyntaxNode declaration, IEnumerable<GenericParameterInfo> typeParameterInfos, string namespaceName) {
			// No generic parameters leaves the declaration exactly as given.
			if (typeParameterInfos.Count() == 0)
				return declaration;
			var typeParameters = new List<SyntaxNode>();
			foreach (GenericParameterInfo typeParameterInfo in typeParameterInfos) {
				SyntaxNode typeParameter = CodeGenerator.TypeParameter(typeParameterInfo.Name, typeParameterInfo.VarianceKind);
				// Attributes on a type parameter go into one section with no trailing line break,
				// so they stay inline, e.g. "[A, B] T".
				typeParameter = AddAttributes(typeParameter, typeParameterInfo.CustomAttributes, AttributeTarget.None, namespaceName, true, false);
				typeParameters.Add(typeParameter);
			}
			declaration = CodeGenerator.WithTypeParameters(declaration, typeParameters);
			foreach (GenericParameterInfo typeParameterInfo in typeParameterInfos) {
				// A clause is emitted when the parameter has any special constraint flag or at
				// least one constraint type; a parameter with only a variance flag gets none.
				if (typeParameterInfo.ConstraintKind != 0 || (typeParameterInfo.ConstraintTypes != null && typeParameterInfo.ConstraintTypes.Count() > 0)) {
					declaration = CodeGenerator.WithTypeConstraint(declaration, typeParameterInfo.Name, typeParameterInfo.ConstraintKind, typeParameterInfo.ConstraintTypes);
				}
			}
			return declaration;
		}
		/// <summary>
		/// Returns null for bases that need not be written: no base at all, System.ValueType under
		/// a structure, or System.Object. For example, a class whose metadata base is Object yields
		/// null, and ClassDeclaration gets no base list entry.
		/// </summary>
		SyntaxNode BaseType(TypeDefinitionInfo typeInfo) {
			System.Reflection.Metadata.TypeDefinition typeDefinition = typeInfo.Definition;
			if (typeDefinition.BaseType.IsNil)
				return null;
			if (typeInfo.Kind == TypeDefinitionKind.Structure && Assembly.IsSystemValueType(typeDefinition.BaseType))
				return null;
			if (Assembly.IsSystemObject(typeDefinition.BaseType))
				return null;
			return TypeExpressionBuilder.Build(typeDefinition.BaseType, Assembly, default(System.Reflection.Metadata.MethodDefinition), typeInfo);
		}
		/// <summary>
		/// Yields null both for a missing argument and for a value whose boxed type is not exactly
		/// T; a boxed int does not match uint, and that mismatch is what lets the caller tell the
		/// two argument layouts apart.
		/// </summary>
		T? GetAttributeArgumentValue<T>(IArgument argument)
			where T : struct {
			if (argument == null)
				return null;
			object argumentValue = argument.Value;
			if (!(argumentValue is T))
				return null;
			return (T)argumentValue;
		}
		/// <summary>
		/// Rebuilds a decimal constant, which metadata keeps as a DecimalConstantAttribute instead
		/// of a constant row. Only the first such attribute counts, and it must have exactly five
		/// arguments: scale, sign, then three 32-bit parts. On success the attribute is removed
		/// from the caller's sequence through the ref parameter so it is not printed as well. Any
		/// mismatch returns null and leaves the sequence untouched.
		/// </summary>
		object GetConstantValueFromAttributes(ref IEnumerable<IAttributeInfo> attributes) {
			IAttributeInfo decimalConstantAttribute = null;
			foreach (IAttributeInfo attributeInfo in attributes) {
				if (attributeInfo.FullName == "System.Runtime.CompilerServices.DecimalConstantAttribute") {
					decimalConstantAttribute = attributeInfo;
					break;
				}
			}
			if (decimalConstantAttribute == null)
				return null;
			IArgument[] arguments = decimalConstantAttribute.Arguments;
			if (arguments == null || arguments.Length != 5)
				return null;
			byte? scale = GetAttributeArgumentValue<byte>(arguments[0]);
			if (scale == null)
				return null;
			byte? sign = GetAttributeArgumentValue<byte>(arguments[1]);
			if (sign == null)
				return null;
			// The type of the third argument picks the layout: int parts use the signed
			// constructor, and anything else falls through to the uint constructor.
			var lo = GetAttributeArgumentValue<int>(arguments[2]);
			if (lo != null) {
				int? mid = GetAttributeArgumentValue<int>(arguments[3]);
				if (mid == null)
					return null;
				int? hi = GetAttributeArgumentValue<int>(arguments[4]);
				if (hi == null)
					return null;
				// Except gives a lazy filtered sequence with duplicates removed under the element
				// type's equality; the caller's variable now refers to that sequence.
				attributes = attributes.Except(new IAttributeInfo[] { decimalConstantAttribute });
				// The BCL attribute computes the value. For example, scale 2, sign 0, low 12345,
				// mid 0, high 0 gives 12345 / 10^2 = 123.45m.
				return new System.Runtime.CompilerServices.DecimalConstantAttribute(scale.Value, sign.Value, lo.Value, mid.Value, hi.Value).Value;
			}
			else {
				uint? lowUInt = GetAttributeArgumentValue<uint>(arguments[2]);
				if (lowUInt == null)
					return null;
				uint? midUInt = GetAttributeArgumentValue<uint>(arguments[3]);
				if (midUInt == null)
					return null;
				uint? hiUInt = GetAttributeArgumentValue<uint>(arguments[4]);
				if (hiUInt == null)
					return null;
				attributes = attributes.Except(new IAttributeInfo[] { decimalConstantAttribute });
				return new System.Runtime.CompilerServices.DecimalConstantAttribute(scale.Value, sign.Value, lowUInt.Value, midUInt.Value, hiUInt.Value).Value;
			}
		}
		/// <summary>
		/// Reads a stored constant first and falls back to the decimal attribute only when none is
		/// stored. A null result means "no constant", which callers use to decide between a const
		/// field and a plain one, or between having a default parameter value and not.
		/// </summary>
		SyntaxNode ConstantValue(ITypeSignature type, System.Reflection.Metadata.ConstantHandle constHandle, ref IEnumerable<IAttributeInfo> attributes) {
			object value;
			if (!Assembly.TryReadValue(constHandle, out value)) {
				value = GetConstantValueFromAttributes(ref attributes);
				if (value == null)
					return null;
			}
			return ConstantValue(type, value);
		}
		/// <summary>
		/// Builds the expression for a constant of the given type. A non-null value of an enum type
		/// becomes an access to the matching enum member, and one particular signature type code
		/// with a null value becomes a default(type) expression. Every other case becomes a literal
		/// of the raw value.
		/// </summary>
		SyntaxNode ConstantValue(ITypeSignature type, object value) {
			DevExpress.CodeRush.Metadata.EnumResolvingResult enumItem;
			if (Assembly.IsEnum(type, out enumItem) && value != null) {
				return ExpressionBuilder.EnumElementAccess(value, type, Assembly);
			}
			else if (type.TypeCode == (System.Reflection.Metadata.SignatureTypeCode)17 && value == null) {
				SyntaxNode typeExpr = TypeExpressionBuilder.Build(type, Assembly, default(System.Reflection.Metadata.MethodDefinition), null);
				return CodeGenerator.DefaultExpression(typeExpr);
			}
			return CodeGenerator.LiteralExpression(value);
		}
		/// <summary>
		/// A delegate's parameters and return type come from its method named "Invoke"; the first
		/// such method wins. If none is found, both stay null when the declaration is generated.
		/// </summary>
		SyntaxNode DelegateDefinition(TypeDefinitionInfo typeInfo) {
			IEnumerable<SyntaxNode> parameters = null;
			SyntaxNode returnType = null;
			System.Reflection.Metadata.TypeDefinition typeDefinition = typeInfo.Definition;
			foreach (System.Reflection.Metadata.MethodDefinitionHandle methodDefHandle in typeDefinition.GetMethods()) {
				System.Reflection.Metadata.MethodDefinition methodDefinition = Reader.GetMethodDefinition(methodDefHandle);
				if (Reader.GetString(methodDefinition.Name) == "Invoke") {
					MethodDefinitionInfo definitionInfo = new MethodDefinitionInfo(methodDefinition, methodDefHandle, Assembly, typeInfo);
					// The info is passed by ref so the attribute exclusions made while building
					// parameters and the return type stay on this copy.
					parameters = MethodParameters(ref definitionInfo);
					returnType = GetReturnType(ref definitionInfo);
					break;
				}
			}
			return CodeGenerator.DelegateDeclaration(typeInfo.Name, parameters, null, returnType, typeInfo.Accessibility);
		}
		/// <summary>
		/// Lazy: the interface type expressions are built only when the code generator enumerates
		/// this sequence.
		/// </summary>
		IEnumerable<SyntaxNode> BaseInterfaces(TypeDefinitionInfo typeInfo) {
			foreach (System.Reflection.Metadata.EntityHandle baseInterfaceHandle in typeInfo.BaseInterfaces) {
				yield return TypeExpressionBuilder.Build(baseInterfaceHandle, Assembly, default(System.Reflection.Metadata.MethodDefinition), typeInfo);
			}
		}
		/// <summary>
		/// Converts each generic parameter's metadata flags into variance, special constraints and
		/// constraint types; it is lazy and re-reads metadata every time it is enumerated.
		/// </summary>
		IEnumerable<GenericParameterInfo> GetGenericParameterInfos(System.Reflection.Metadata.GenericParameterHandleCollection genericParameters, System.Reflection.Metadata.MethodDefinition methodDefinition, TypeDefinitionInfo typeDefinition) {
			foreach (System.Reflection.Metadata.GenericParameterHandle genericParameterHandle in genericParameters) {
				System.Reflection.Metadata.GenericParameter genericParameter = Reader.GetGenericParameter(genericParameterHandle);
				System.Reflection.GenericParameterAttributes attributes = genericParameter.Attributes;
				// Covariant maps to "out" and contravariant to "in"; if both flags were somehow
				// set, covariant is checked first and wins.
				VarianceKind varianceKind = attributes.HasFlag(System.Reflection.GenericParameterAttributes.Covariant) ? VarianceKind.Out :
					attributes.HasFlag(System.Reflection.GenericParameterAttributes.Contravariant) ? VarianceKind.In : VarianceKind.None;
				SpecialTypeConstraintKind grantedConstraintKind = 0;
				// A value-type constraint suppresses the constructor and reference flags. For
				// example, "where T : struct" is stored with the value-type and
				// default-constructor flags plus a System.ValueType constraint, and here it
				// becomes only ValueType.
				if (attributes.HasFlag(System.Reflection.GenericParameterAttributes.NotNullableValueTypeConstraint))
					grantedConstraintKind |= SpecialTypeConstraintKind.ValueType;
				else {
					if (attributes.HasFlag(System.Reflection.GenericParameterAttributes.DefaultConstructorConstraint)) {
						grantedConstraintKind |= SpecialTypeConstraintKind.Constructor;
					}
					if (attributes.HasFlag(System.Reflection.GenericParameterAttributes.ReferenceTypeConstraint)) {
						grantedConstraintKind |= SpecialTypeConstraintKind.ReferenceType;
					}
				}
				List<SyntaxNode> constraintTypes = new List<SyntaxNode>();
				foreach (System.Reflection.Metadata.GenericParameterConstraintHandle genericParameterConstraintHandle in genericParameter.GetConstraints()) {
					System.Reflection.Metadata.GenericParameterConstraint constraint = Reader.GetGenericParameterConstraint(genericParameterConstraintHandle);
					System.Reflection.Metadata.EntityHandle typeHandle = constraint.Type;
					string typeName = NameBuilder.Build(typeHandle, DisplayTextOptions.FullName, methodDefinition, typeDefinition.DefinitionHandle);
					// Skips a System.ValueType constraint type only when the value-type flag is
					// set, which completes the "struct" example above; without that flag the type
					// is kept as an ordinary constraint.
					if (!typeName.IsSystemValueType() || (grantedConstraintKind & SpecialTypeConstraintKind.ValueType) == 0) {
						constraintTypes.Add(TypeExpressionBuilder.Build(typeHandle, Assembly, methodDefinition, typeDefinition));
					}
				}
				yield return new GenericParameterInfo(Reader.GetString(genericParameter.Name), varianceKind, grantedConstraintKind, constraintTypes, genericParameter.GetCustomAttributes(Assembly));
			}
		}
		/// <summary>
		/// Returns null for a void return. When the language has a dynamic type, the
		/// DynamicAttribute is removed from the return attributes through the ref info, and its
		/// presence switches the type to the dynamic keyword.
		/// </summary>
		SyntaxNode GetReturnType(ref MethodDefinitionInfo definitionInfo) {
			ITypeSignature returnType = definitionInfo.ReturnType;
			if (returnType.TypeCode == System.Reflection.Metadata.SignatureTypeCode.Void) {
				return null;
			}
			bool isDynamic = false;
			if (SupportsDynamicType) {
				definitionInfo.ExcludeReturnAttribute(STR_DynamicAttribute, out isDynamic);
			}
			return BuildType(returnType, definitionInfo.Definition, definitionInfo.DeclaringType, isDynamic);
		}
		/// <summary>
		/// The dynamic flag overrides the signature entirely; otherwise the type expression is
		/// resolved in the context of the method and declaring type so generic parameters can be
		/// named.
		/// </summary>
		SyntaxNode BuildType(ITypeSignature type, System.Reflection.Metadata.MethodDefinition methodDefinition, TypeDefinitionInfo declaringType, bool isDynamic) {
			if (isDynamic)
				return TypeExpressionBuilder.DynamicTypeExpression();
			return TypeExpressionBuilder.Build(type, Assembly, methodDefinition, declaringType);
		}
		/// <summary>
		/// Maps each supported binary operator kind to its generator call; any other kind throws.
		/// The parameters and statements pass through unchanged.
		/// </summary>
		SyntaxNode OperatorDeclaration(BinaryOperatorKind operatorKind, SyntaxNode type, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) {
			switch(operatorKind) {
				case BinaryOperatorKind.Add: {
					return CodeGenerator.AddOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Subtraction: {
					return CodeGenerator.SubtractOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Multiply: {
					return CodeGenerator.MultiplyOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Division: {
					return CodeGenerator.DivideOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Modulus: {
					return CodeGenerator.ModuloOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Equality: {
					return CodeGenerator.EqualsOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.Inequality: {
					return CodeGenerator.NotEqualsOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.GreaterThan: {
					return CodeGenerator.GreaterThanOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.GreaterThanOrEqual: {
					return CodeGenerator.GreaterThanOrEqualOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.LessThan: {
					return CodeGenerator.LessThanOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.LessThanOrEqual: {
					return CodeGenerator.LessThanOrEqualsOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.BitwiseAnd: {
					return CodeGenerator.BitwiseAndOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.BitwiseOr: {
					return CodeGenerator.BitwiseOrOperatorDeclaration(type, parameters, statements);
				}
				case BinaryOperatorKind.ExclusiveOr: {
					return CodeGenerator.ExclusiveOrOperatorDeclaration(type, parameters, statements);
				}
				default: {
					throw new Exception();
				}
			}
		}
		/// <summary>
		/// Unary + and - reuse the same generator calls as binary + and -, and the single-parameter
		/// list is what separates them. Not, True and False have their own calls, and any other
		/// kind throws.
		/// </summary>
		SyntaxNode OperatorDeclaration(UnaryOperatorKind operatorKind, SyntaxNode type, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) {
			switch(operatorKind) {
				case UnaryOperatorKind.Addition: {
					return CodeGenerator.AddOperatorDeclaration(type, parameters, statements);
				}
				case UnaryOperatorKind.Subtraction: {
					return CodeGenerator.SubtractOperatorDeclaration(type, parameters, statements);
				}
				case UnaryOperatorKind.Not: {
					return CodeGenerator.BitwiseNotOperatorDeclaration(type, parameters, statements);
				}
				case UnaryOperatorKind.True: {
					return CodeGenerator.TrueOperatorDeclaration(type, parameters, statements);
				}
				case UnaryOperatorKind.False: {
					return CodeGenerator.FalseOperatorDeclaration(type, parameters, statements);
				}
				default: {
					throw new Exception();
				}
			}
		}
		/// <summary>
		/// References is created lazily as a HashSet, so pushing the same reference handle twice
		/// keeps one entry; the cast assumes References still holds the set created here.
		/// </summary>
		void PushAssemblyReference(System.Reflection.Metadata.AssemblyReferenceHandle handle) {
			if(References == null)
				References = new HashSet<System.Reflection.Metadata.AssemblyReferenceHandle>();
			((HashSet<System.Reflection.Metadata.AssemblyReferenceHandle>)References).Add(handle);
		}
		/// <summary>
		/// Finds which entry of this assembly's reference table matches the resolved assembly under
		/// Like and records the first match. If no entry matches, it throws.
		/// </summary>
		void PushAssemblyReference(IAssemblyItem resolvedAssembly) {
			DevExpress.CodeRush.Metadata.Resolving.IAssemblyInfo info = Resolver.CreateAssemblyInfo(resolvedAssembly);
			foreach (System.Reflection.Metadata.AssemblyReferenceHandle reference in Reader.AssemblyReferences) {
				System.Reflection.Metadata.AssemblyReference item = Reader.GetAssemblyReference(reference);
				DevExpress.CodeRush.Metadata.Resolving.IAssemblyInfo referenceInfo = Resolver.CreateAssemblyInfo(item, Reader);
				
				if (info.Like(referenceInfo)) {
					PushAssemblyReference(reference);
					return;
				}
			}
			throw new Exception();
		}
		/// <summary>
		/// Both parts must be non-empty or it throws. The first namespace recorded for a name is
		/// kept, so pushing "List" with "A" and then with "B" leaves "List" mapped to "A".
		/// </summary>
		void PushTypeName(string name, string ns) {
			if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(ns))
				throw new Exception();
			if(!GeneratedTypeNames.ContainsKey(name))
				GeneratedTypeNames.Add(name, ns);
		}
		/// <summary>
		/// Converts the reference handle into a full assembly display name, which is stored with
		/// the namespace so imports can carry a navigation target.
		/// </summary>
		void PushNamespace(string nsName, System.Reflection.Metadata.AssemblyReferenceHandle refHandle) {
			var assemblyReference = Reader.GetAssemblyReference(refHandle);
			PushNamespace(nsName, Assembly.NameBuilder.Build(assemblyReference, DisplayTextOptions.FullAssemblyName));
		}
		/// <summary>
		/// UsedNamespaces is created lazily as a dictionary from namespace name to assembly names.
		/// An empty namespace name throws, after the dictionary already exists.
		/// </summary>
		void PushNamespace(string nsName, string assemblyName) {
			if (UsedNamespaces == null)
				UsedNamespaces = new Dictionary<string, IEnumerable<string>>();
			var usedNamespaces = (Dictionary<string, IEnumerable<string>>)UsedNamespaces;
			if (string.IsNullOrEmpty(nsName))
				throw new Exception();
			usedNamespaces.Push(nsName, assemblyName);
		}
		void PushNamespace(string nsName, IAssemblyItem assembly) {
			PushNamespace(nsName, assembly.FullName);
		}
		/// <summary>
		/// Builds the bare declaration for a type, with no members, type parameters or attributes.
		/// Modifiers keep a static type from also being marked abstract or sealed, structures get
		/// default modifiers, and an unknown kind throws. The result carries the type name plus
		/// navigation and declaration annotations.
		/// </summary>
		SyntaxNode TypeDefinition(TypeDefinitionInfo typeInfo) {
			SyntaxNode syntax = null;
			System.Reflection.Metadata.TypeDefinition typeDef = typeInfo.Definition;
			var declarationModifiers = new DeclarationModifiers()
				.WithIsAbstract(typeDef.IsAbstract() && !typeDef.IsStatic())
				.WithIsSealed(typeDef.IsSealed() && !typeDef.IsStatic())
				.WithIsStatic(typeDef.IsStatic());
			switch(typeInfo.Kind) {
				case TypeDefinitionKind.Interface: {
					syntax = CodeGenerator.InterfaceDeclaration(typeInfo.Name, null, typeInfo.Accessibility, BaseInterfaces(typeInfo));
					break;
				}
				case TypeDefinitionKind.Enumeration: {
					syntax = CodeGenerator.EnumDeclaration(typeInfo.Name, typeInfo.Accessibility);
					break;
				}
				case TypeDefinitionKind.Structure: {
					syntax = CodeGenerator.StructDeclaration(typeInfo.Name, null, typeInfo.Accessibility, new DeclarationModifiers(), BaseInterfaces(typeInfo));
					break;
				}
				case TypeDefinitionKind.Delegate: {
					syntax = DelegateDefinition(typeInfo);
					break;
				}
				case TypeDefinitionKind.Class: {
					syntax = CodeGenerator.ClassDeclaration(typeInfo.Name, null, typeInfo.Accessibility, declarationModifiers, BaseType(typeInfo), BaseInterfaces(typeInfo));
					break;
				}
				case TypeDefinitionKind.Module: {
					syntax = CodeGenerator.ModuleDeclaration(typeInfo.Name, null, typeInfo.Accessibility, declarationModifiers, BaseType(typeInfo), BaseInterfaces(typeInfo));
					break;
				}
				default: {
					throw new Exception();
				}
			}
			// The annotations tie the declaration back to its metadata definition;
			// CategorizedSpansInternal later reads navigation annotations like these to find
			// clickable spans.
			return syntax.WithAnnotations(typeInfo.Name, typeInfo.Assembly.NavLinkAnnotation(typeInfo.Definition), typeInfo.Assembly.DeclarationAnnotation(typeInfo.Definition));
		}
		/// <summary>
		/// Lets callers pass comment lines as arguments; the language subclass does the actual
		/// insertion.
		/// </summary>
		public SyntaxNode AddComments(SyntaxNode node, params string[] comments) {
			return AddComments(node, (IEnumerable<string>)comments);
		}
		public SyntaxNode AddErrorComments(SyntaxNode node) {
			return AddComments(node, InstructionsAreNotSupported, LimitationWillBeRemoved);
		}
		/// <summary>
		/// Positional arguments come first, then named ones, and any argument whose expression
		/// cannot be built is skipped. Named arguments also get a navigation annotation pointing at
		/// the member they set.
		/// </summary>
		protected IEnumerable<SyntaxNode> AttributeArguments(IAttributeInfo info) {
			foreach (IArgument argument in info.Arguments) {
				SyntaxNode arg = ExpressionBuilder.Build(argument, Assembly);
				if (arg != null)
					yield return CodeGenerator.AttributeArgument(arg);
			}
			foreach (INamedArgument argument in info.NamedArguments) {
				SyntaxNode arg = ExpressionBuilder.Build(argument, Assembly);
				if (arg != null) {
					SyntaxNode attributeArg = CodeGenerator.AttributeArgument(argument.Name, arg);
					yield return attributeArg.WithNavAnnotation(argument.Name, Assembly, info);
				}
			}
		}
		/// <summary>
		/// Splits an enum's fields into members and the underlying type. The field without a
		/// default value is the instance storage field, and its type sets underlyingType only when
		/// it is not Int32. For example, an enum stored as byte yields a "byte" type expression,
		/// while an int-based one yields null and needs no base clause. Every other field becomes a
		/// member with its attributes.
		/// </summary>
		protected List<T> CombineEnumMembers<T>(TypeDefinitionInfo typeDef, out SyntaxNode underlyingType)
			where T : SyntaxNode {
			underlyingType = null;
			var declarations = new List<T>();
			foreach (System.Reflection.Metadata.FieldDefinitionHandle fieldDefHandle in typeDef.Definition.GetFields()) {
				var fieldInfo = new FieldDefinitionInfo(Reader.GetFieldDefinition(fieldDefHandle), Assembly, typeDef);
				if (fieldInfo.GetDefaultValue().IsNil) {
					underlyingType = fieldInfo.Type.TypeCode != System.Reflection.Metadata.SignatureTypeCode.Int32 ? TypeExpressionBuilder.Build(fieldInfo.Type, Assembly, default(System.Reflection.Metadata.MethodDefinition), null) : null;
				}
				else {
					var declaration = (T)(SyntaxNode)EnumMember(fieldInfo);
					declaration = (T)(SyntaxNode)AddAttributes(declaration, fieldInfo.CustomAttributes, AttributeTarget.None, typeDef.NamespaceName, false, true);
					declarations.Add(declaration);
				}
			}
			return declarations;
		}
		/// <summary>
		/// Builds all members of a type in a fixed order: nested types, fields, properties, events,
		/// then methods. Each loop checks cancellation and advances progress. Fields and methods
		/// hidden as compiler-generated come back null and are dropped, and the cast to T must fit
		/// every kind of declaration.
		/// </summary>
		protected List<T> CombineMembers<T>(TypeDefinitionInfo typeinfo)
			where T : SyntaxNode {
			System.Reflection.Metadata.TypeDefinition typeDefinition = typeinfo.Definition;
			var nestedTypes = typeDefinition.GetNestedTypes();
			var fields = typeDefinition.GetFields();
			var properties = typeDefinition.GetProperties();
			var events = typeDefinition.GetEvents();
			var methods = typeDefinition.GetMethods();
			// Resets the progress start to 0 and extends the end by the number of items about to
			// be visited; without a session the getter returns a default value and the setter does
			// nothing.
			ProgressInfo = new AsyncProgressInfo(0, ProgressInfo.End + nestedTypes.Length + fields.Count + properties.Count + events.Count + methods.Count);
			var declarations = new List<T>();
			foreach (System.Reflection.Metadata.TypeDefinitionHandle typeDefinitionHandle in nestedTypes) {
				CancellationToken.ThrowIfCancellationRequested();
				var typeDef = new TypeDefinitionInfo(typeDefinitionHandle, Assembly);
				SyntaxNode declaration = TypeDefinition(typeDef);
				// Nested types recurse through the abstract AddMembers, so each nested type fills
				// its own members before being added here.
				declaration = AddMembers(declaration, typeDef);
				declarations.Add((T)declaration);
				ProgressInfo = ProgressInfo.Increment(1);
			}
			foreach (System.Reflection.Metadata.FieldDefinitionHandle fieldDefHandle in fields) {
				CancellationToken.ThrowIfCancellationRequested();
				SyntaxNode declaration = FieldDefinition(fieldDefHandle, typeinfo);
				if (declaration != null)
					declarations.Add((T)declaration);
				ProgressInfo = ProgressInfo.Increment(1);
			}
			foreach (System.Reflection.Metadata.PropertyDefinitionHandle propertyDefhandle in properties) {
				CancellationToken.ThrowIfCancellationRequested();
				SyntaxNode declaration = PropertyDefinition(propertyDefhandle, typeinfo);
				declarations.Add((T)declaration);
				ProgressInfo = ProgressInfo.Increment(1);
			}
			foreach (System.Reflection.Metadata.EventDefinitionHandle eventDefhandle in events) {
				CancellationToken.ThrowIfCancellationRequested();
				SyntaxNode declaration = EventDefinition(eventDefhandle, typeinfo);
				// Events get their attributes here, in one section, while fields and methods add
				// their own attributes inside their builders.
				declaration = AddAttributes(declaration, Assembly.GetAttributes(eventDefhandle), AttributeTarget.None, null, true);
				declarations.Add((T)declaration);
				ProgressInfo = ProgressInfo.Increment(1);
			}
			foreach (System.Reflection.Metadata.MethodDefinitionHandle methodDefhandle in methods) {
				CancellationToken.ThrowIfCancellationRequested();
				// Property and event accessors are skipped because PropertyDefinition and
				// EventDefinition already emit them; skipped methods do not advance progress.
				if (!methodDefhandle.IsAccessorMethod(Reader, typeDefinition)) {
					SyntaxNode declaration = MethodDefinition(methodDefhandle, typeinfo);
					if (declaration != null)
						declarations.Add((T)declaration);
					ProgressInfo = ProgressInfo.Increment(1);
				}
			}
			return declarations;
		}
		/// <summary>
		/// Collects metadata references for the Compilation: this assembly first, then every
		/// recorded reference the resolver can open. Failures and unresolved entries are skipped
		/// silently. If neither this assembly nor any added reference is mscorlib, mscorlib is
		/// resolved for this assembly's target framework and appended last.
		/// </summary>
		protected IEnumerable<Microsoft.CodeAnalysis.MetadataReference> GetMetadataReferences() {
			bool isMscorlib = false;
			var references = new List<Microsoft.CodeAnalysis.MetadataReference>();
			if(Resolver == null)
				return references;
			var thisRef = new PreLoadedAssemblyReference(Resolver.GetStream(Assembly));
			isMscorlib |= Assembly.IsMscorlib();
			references.Add(thisRef);
			if(References == null)
				return references;
			foreach (System.Reflection.Metadata.AssemblyReferenceHandle item in References) {
				CancellationToken.ThrowIfCancellationRequested();
				try {
					System.Reflection.Metadata.AssemblyReference reference = Reader.GetAssemblyReference(item);
					PEStream resolved = Resolver.GetStream(reference, Assembly);
					if (resolved == null)
						continue;
					var mref = new PreLoadedAssemblyReference(resolved);
					isMscorlib |= Assembly.IsMscorlib(reference);
					references.Add(mref);
				}
				catch {
				}
			}
			if (isMscorlib)
				return references;
			var refInfo = Resolver.CreateAssemblyInfo("mscorlib").WithTargetFramework(Assembly);
			var resolvedFramework = Resolver.Resolve(string.Empty, refInfo);
			references.Add(new PreLoadedAssemblyReference(Resolver.GetStream(resolvedFramework)));
			return references;
		}
		/// <summary>
		/// Replaces a temporary variable by name. No occurrence gives null. A single occurrence is
		/// replaced with value, e.g. "return t;" with t = a + b becomes "return a + b;". With
		/// several occurrences, only the first is replaced, with assignmentExpression, or null is
		/// returned if none was given. A null result tells the caller the variable cannot be
		/// inlined.
		/// </summary>
		protected SyntaxNode InlineTempVariable(SyntaxNode node, SyntaxNode identifier, SyntaxNode value, SyntaxNode assignmentExpression = null) {
			string name = ExpressionBuilder.GetIdentifierName(identifier);
			IEnumerable<SyntaxNode> identifiers = node.DescendantNodesAndSelf().Where(descendant => ExpressionBuilder.IsIdentifierName(descendant, name));
			if (identifiers == null)
				return null;
			int count = identifiers.Count();
			if (count == 0)
				return null;
			SyntaxNode currentIdentifier = identifiers.First();
			if (count == 1) {
				return node.ReplaceNode(currentIdentifier, value);
			}
			if (assignmentExpression == null)
				return null;
			return node.ReplaceNode(currentIdentifier, assignmentExpression);
		}
		/// <summary>
		/// The traversal asks CanApply of each node and stops descending below a node it matches
		/// unless the rule is recursive; the list forces that walk to run at once. The returned
		/// node comes from rule.Apply on the whole input.
		/// </summary>
		protected SyntaxNode Normalize(SyntaxNode node, INormalizeRule rule) {
			var appropriateDescendants = new List<SyntaxNode>();
			var descendants = new List<SyntaxNode>(node.DescendantNodesAndSelf(delegate (SyntaxNode d) {
				bool canApply = rule.CanApply(d, CancellationToken);
				if (canApply)
					appropriateDescendants.Add(d);
				return rule.CheckRecursive || !canApply;
			}));
			return rule.Apply(node, CancellationToken);
		}
		/// <summary>
		/// Shortcut that turns a raw metadata attribute collection into attribute infos before the
		/// general overload runs.
		/// </summary>
		public SyntaxNode AddAttributes(SyntaxNode declaration, System.Reflection.Metadata.CustomAttributeHandleCollection collection, string namespaceName = null, bool singleSection = false) {
			IEnumerable<IAttributeInfo> attributeInfos = Assembly.Enumerate(collection);
			return AddAttributes(declaration, attributeInfos, AttributeTarget.None, namespaceName, singleSection);
		}
		/// <summary>
		/// With singleSection, all attributes go into one list, e.g. "[A, B]". Otherwise each
		/// attribute gets its own list, e.g. "[A]" then "[B]". withEOL controls whether each list
		/// ends its line, which keeps parameter and accessor attributes inline.
		/// </summary>
		public SyntaxNode AddAttributes(SyntaxNode declaration, IEnumerable<IAttributeInfo> infos, AttributeTarget target = AttributeTarget.None, string namespaceName = null, bool singleSection = false, bool withEOL = true) {
			IEnumerable<SyntaxNode> attributes = Attributes(infos, namespaceName);
			if (singleSection && attributes.Any()) {
				return this.AddAttributes(declaration, AttributeList(attributes, target, withEOL));
			}
			foreach (SyntaxNode attribute in attributes) {
				declaration = this.AddAttributes(declaration, AttributeList(new SyntaxNode[] { attribute }, target, withEOL));
			}
			return declaration;
		}
		/// <summary>
		/// Return-value attributes are passed to the generator as bare attributes, and the
		/// generator places them.
		/// </summary>
		public SyntaxNode AddReturnAttributes(SyntaxNode declaration, IEnumerable<IAttributeInfo> infos, string namespaceName) {
			IEnumerable<SyntaxNode> attributes = Attributes(infos, namespaceName);
			return CodeGenerator.AddReturnAttributes(declaration, attributes);
		}
		/// <summary>
		/// Compilation must already exist; the language subclass creates it.
		/// </summary>
		public void AddReferences(IEnumerable<Microsoft.CodeAnalysis.MetadataReference> references) {
			Compilation = Compilation.AddReferences(references);
		}
		/// <summary>
		/// A new Optimizer is used for every body. initializer receives the base or this
		/// constructor call when the body starts with one, so it can be moved out of the
		/// statements.
		/// </summary>
		IEnumerable<SyntaxNode> GetStatements(MethodDefinitionInfo methodInfo, out SyntaxNode initializer) {
			var optimizer = new Optimizer();
			return optimizer.GetMethodBody(methodInfo, this, out initializer);
		}
		/// <summary>
		/// Builds a body in three steps: statements are inserted, the constructor initializer is
		/// attached, then the language's normalize rules run in order. If any step throws and
		/// ErrorMessaging is NotSupported, the declaration comes back without a body but with the
		/// two explanatory comments. Otherwise the exception propagates.
		/// </summary>
		public SyntaxNode AddStatements(SyntaxNode method, MethodDefinitionInfo methodInfo) {
			try {
				SyntaxNode initializer;
				IEnumerable<SyntaxNode> statements = GetStatements(methodInfo, out initializer);
				SyntaxNode statementSyntax = AddStatements(method, statements);
				if (initializer != null) {
					statementSyntax = AddConstructorInitializer(statementSyntax, initializer);
				}
				return Normalize(statementSyntax, methodInfo.Handle);
			}
			catch(Exception type) {
				if (ErrorMessaging == ErrorMessaging.NotSupported) {
					return AddErrorComments(method);
				}
				throw type;
			}
		}
		/// <summary>
		/// Each added tree joins the compilation after earlier ones, which matters to Tree and
		/// GetTree since both address trees by position.
		/// </summary>
		public void AddSyntaxTree(SyntaxTree tree) {
			Compilation = Compilation.AddSyntaxTrees(new SyntaxTree[] { tree });
		}
		/// <summary>
		/// Builds one attribute and records what it depends on. Implicit attributes import their
		/// namespace as coming from mscorlib, while others push each dependency handle. If building
		/// the arguments fails, the attribute is kept without arguments.
		/// </summary>
		public SyntaxNode Attribute(IAttributeInfo info, string currentNamespace = null) {
			if (info is ImplicitAttributeInfo impliciInfo)
				PushNamespace(impliciInfo.NamespaceName, Assembly.GetMscorlibFullName());
			else
				foreach (System.Reflection.Metadata.Handle handle in info.Dependencies) {
					PushDependency(handle, Assembly);
				}
			SyntaxNode name = CodeGenerator.IdentifierName(info.Name).WithNavAnnotation(Assembly, info);
			SyntaxNode attr = AttributeInternal(name);
			try {
				if (info.Arguments.Length > 0 || info.NamedArguments.Length > 0) {
					attr = CodeGenerator.AddAttributeArguments(attr, AttributeArguments(info));
				}
			}
			catch {
			}
			return attr;
		}
		/// <summary>
		/// Lazy, with a cancellation check before each attribute, so the attributes are built, and
		/// their dependencies pushed, only when the sequence is enumerated.
		/// </summary>
		public IEnumerable<SyntaxNode> Attributes(IEnumerable<IAttributeInfo> list, string currentNamespace) {
			foreach (IAttributeInfo info in list) {
				CancellationToken.ThrowIfCancellationRequested();
				yield return this.Attribute(info, currentNamespace);
			}
		}
		/// <summary>
		/// Imports come from UsedNamespaces, so the declaration must be fully built first; the
		/// Push* calls it triggered are what fill the import list.
		/// </summary>
		public SyntaxNode CompilationUnit(SyntaxNode declaration) {
			return this.Format(this.CompilationUnitInternal(this.NamespaceImports(), new List<SyntaxNode>() { declaration }, false));
		}
		public SyntaxNode CompilationUnit(IEnumerable<SyntaxNode> declarations, bool attributes = false) {
			return this.Format(this.CompilationUnitInternal(this.NamespaceImports(), declarations, attributes));
		}
		/// <summary>
		/// Blank lines appear only between groups that are both present. With every option on and a
		/// member name "N.T", the lines are: file path, assembly full name, "", "N.T", "", then the
		/// credit line from Constants. With only the credit option on, it is the single line.
		/// </summary>
		IEnumerable<string> GetHeaderCommentStrings(string memberFullName, IViewOptions options) {
			bool needStart = false;
			if (options.ShowAssemblyInfo) {
				yield return Assembly.FilePath;
				yield return Assembly.FullName;
				needStart = true;
			}
			if (options.ShowMemberFullName && !string.IsNullOrEmpty(memberFullName)) {
				if (needStart)
					yield return string.Empty;
				yield return memberFullName;
				needStart = true;
			}
			if (options.ShowDecompiledByCodeRush) {
				if (needStart) {
					yield return string.Empty;
				}
				yield return Constants.STR_DecompiledByCodeRush;
			}
		}
		/// <summary>
		/// An empty header list leaves the node unchanged, so no empty comment block is produced.
		/// </summary>
		public SyntaxNode AddHeaderCommentIfNeed(SyntaxNode node, string memberFullName, IViewOptions options) {
			var stringComments = GetHeaderCommentStrings(memberFullName, options).ToList();
			if (stringComments.Count <= 0)
				return node;
			return this.AddComments(node, stringComments);
		}
		/// <summary>
		/// Call after all syntax has been built, because References only holds what the Push* calls
		/// recorded during building; the PDB helper is released afterwards.
		/// </summary>
		public void EndBuild() {
			IEnumerable<MetadataReference> references = GetMetadataReferences();
			if (references != null) {
				AddReferences(references);
			}
			pdbHelper = null;
		}
		/// <summary>
		/// The value expression comes from the field's constant, and the name token gets the same
		/// navigation and declaration annotations as other members.
		/// </summary>
		public SyntaxNode EnumMember(FieldDefinitionInfo fieldInfo) {
			SyntaxNode expr = ExpressionBuilder.EnumMemberExpression(fieldInfo);
			SyntaxToken name = this.IdentifierToken(fieldInfo.Name).WithAdditionalAnnotations(fieldInfo.NavLinkAnnotation, fieldInfo.DeclarationAnnotation);
			var declaration = CodeGenerator.EnumMember(name, expr);
			return AddDocumentationCommentIfExists(declaration, fieldInfo.GetDocumentationId());
		}
		public SyntaxNode EventDefinition(System.Reflection.Metadata.EventDefinitionHandle eventDefhandle, TypeDefinitionInfo declaringType) {
			var eventInfo = new EventDefinitionInfo(Reader.GetEventDefinition(eventDefhandle), Assembly, declaringType);
			return this.EventDefinition(eventInfo, ShowMembersWithBodyForType);
		}
		/// <summary>
		/// Method attributes come first. A non-void accessor (a getter) then gets its return
		/// attributes with the return target, while a void one (setter, adder, remover) gets its
		/// value-parameter attributes with the param target. Either way the DynamicAttribute is
		/// removed first when the language has a dynamic type.
		/// </summary>
		SyntaxNode AddAccessorAttributes(SyntaxNode accessor, MethodDefinitionInfo methodInfo) {
			string namespaceName = methodInfo.DeclaringType.NamespaceName;
			accessor = AddAttributes(accessor, methodInfo.CustomAttributes, AttributeTarget.None, namespaceName, true);
			if (methodInfo.ReturnType.TypeCode != System.Reflection.Metadata.SignatureTypeCode.Void) {
				if (SupportsDynamicType) {
					methodInfo.ExcludeReturnAttribute(STR_DynamicAttribute);
				}
				accessor = AddAttributes(accessor, methodInfo.ReturnCustomAttributes, AttributeTarget.Return, namespaceName, true, false);
			}
			else {
				if (SupportsDynamicType) {
					methodInfo.ExcludeParamAttribute(STR_DynamicAttribute);
				}
				accessor = AddAttributes(accessor, methodInfo.ParamCustomAttributes, AttributeTarget.Param, namespaceName, true, false);
			}
			return accessor;
		}
		/// <summary>
		/// The accessor whose accessibility the event declaration uses is chosen as add, else
		/// remove, else raise; with none, a default info is used. Accessor bodies are built only
		/// when withBody is set and the accessor is not compiler-generated. If neither accessor was
		/// built, a field-like event declaration is produced.
		/// </summary>
		SyntaxNode EventDefinition(EventDefinitionInfo eventInfo, bool withBody) {
			MethodDefinitionInfo methodInfo = new MethodDefinitionInfo();
			SyntaxNode addAccessor = null, removeAccessor = null;
			if (eventInfo.HasAddAccessor) {
				methodInfo = eventInfo.AddAccessorInfo;
				if (withBody) {
					if (eventInfo.AddAccessorInfo.CustomAttributes.Find(STR_CompilerGeneratedAttribute) == null) {
						addAccessor = AdderDefinition(eventInfo.AddAccessorInfo, true);
						addAccessor = AddStatements(addAccessor, eventInfo.AddAccessorInfo);
						addAccessor = AddAccessorAttributes(addAccessor, eventInfo.AddAccessorInfo);
					}
				}
			}
			if (eventInfo.HasRemoveAccessor) {
				if (!eventInfo.HasAddAccessor) {
					methodInfo = eventInfo.RemoveAccessorInfo;
				}
				if (withBody) {
					if (eventInfo.RemoveAccessorInfo.CustomAttributes.Find(STR_CompilerGeneratedAttribute) == null) {
						removeAccessor = RemoverDefinition(eventInfo.RemoveAccessorInfo, true);
						removeAccessor = AddStatements(removeAccessor, eventInfo.RemoveAccessorInfo);
						removeAccessor = AddAccessorAttributes(removeAccessor, eventInfo.RemoveAccessorInfo);
					}
				}
			}
			if (!eventInfo.HasAddAccessor && !eventInfo.HasRemoveAccessor && eventInfo.HasRaiseAccessor) {
				methodInfo = eventInfo.RaiseAccessorInfo;
			}
			var modifiers = new DeclarationModifiers();
			// The event type is resolved without a method context, only against the declaring
			// type, so its generic parameters can still be named.
			SyntaxNode typeExpr = TypeExpressionBuilder.Build(eventInfo.Definition.Type, Assembly, default(System.Reflection.Metadata.MethodDefinition), eventInfo.DeclaringType);
			SyntaxNode syntax = null;
			if (addAccessor != null || removeAccessor != null) {
				syntax = CodeGenerator.CustomEventDeclaration(eventInfo.Name, typeExpr, methodInfo.Accessibility, modifiers, addAccessor, removeAccessor);
			}
			else {
				syntax = CodeGenerator.EventDeclaration(eventInfo.Name, typeExpr, methodInfo.Accessibility, modifiers);
			}
			syntax = AddExplicitInterfaceSpecifierIfNeeded(syntax, eventInfo);
			return AddDocumentationCommentIfExists(syntax, eventInfo.GetDocumentationId());
		}
		/// <summary>
		/// A compiler-generated field comes back null when such code is hidden; CombineMembers
		/// drops the null.
		/// </summary>
		public SyntaxNode FieldDefinition(System.Reflection.Metadata.FieldDefinitionHandle handle, TypeDefinitionInfo declaringType) {
			var fieldInfo = new FieldDefinitionInfo(Reader.GetFieldDefinition(handle), Assembly, declaringType);
			if (HideCompilerGeneratedCode && fieldInfo.CustomAttributes.HasCompilerGenerated())
				return null;
			return FieldDefinition(fieldInfo);
		}
		/// <summary>
		/// A field with a constant becomes const, which rules out readonly and static. For example,
		/// a static readonly decimal carrying a DecimalConstantAttribute with 1.5 becomes "const
		/// decimal X = 1.5m". Because attributes is passed by ref, that decimal attribute is left
		/// out of the attribute list.
		/// </summary>
		public SyntaxNode FieldDefinition(FieldDefinitionInfo fieldInfo) {
			IEnumerable<IAttributeInfo> attributes = fieldInfo.CustomAttributes;
			SyntaxNode defaultValue = ConstantValue(fieldInfo.Type, fieldInfo.GetDefaultValue(), ref attributes);
			bool hasConstantValue = defaultValue != null;
			var modifiers = new DeclarationModifiers()
				.WithIsReadOnly(!hasConstantValue && fieldInfo.Attributes.HasFlag(System.Reflection.FieldAttributes.InitOnly))
				.WithIsStatic(!hasConstantValue && fieldInfo.Attributes.HasFlag(System.Reflection.FieldAttributes.Static))
				.WithIsConst(hasConstantValue);
			SyntaxNode typeExpr = TypeExpressionBuilder.Build(fieldInfo.Type, Assembly, default(System.Reflection.Metadata.MethodDefinition), fieldInfo.DeclaringType);
			SyntaxToken name = this.IdentifierToken(fieldInfo.Name).WithAdditionalAnnotations(fieldInfo.NavLinkAnnotation, fieldInfo.DeclarationAnnotation);
			SyntaxNode declaration = CodeGenerator.FieldDeclaration(name, typeExpr, fieldInfo.Attributes.GetAccessibility(), modifiers, defaultValue);
			declaration = AddAttributes(declaration, attributes, AttributeTarget.None, fieldInfo.DeclaringType.NamespaceName, false);
			return AddDocumentationCommentIfExists(declaration, fieldInfo.GetDocumentationId());
		}
		/// <summary>
		/// Formats with the workspace's options; if the formatter throws, it falls back to plain
		/// whitespace normalization with four-space indentation. With a session, the work runs
		/// through Session.Invoke, and without one it runs directly.
		/// </summary>
		public SyntaxNode Format(SyntaxNode node) {
			var func = new Func<SyntaxNode>(() => {
				try {
					return Formatter.Format(node, Workspace);
				}
				catch {
					return node.NormalizeWhitespace(new string(' ', 4).ToString(), false);
				}
			});
			if(Session == null)
				return func();
			return Session.Invoke(func);
		}
		/// <summary>
		/// Gives a compilation unit that holds only the two explanatory comments in place of the
		/// requested item.
		/// </summary>
		public SyntaxNode GetNotSupportedNode() {
			return GetCompilationUnitWithComments(new List<string>() { ViewIsNotSupported, LimitationWillBeRemoved });
		}
		/// <summary>
		/// Walks trees in compilation order; an index past the end, or a negative one, returns
		/// null.
		/// </summary>
		public SyntaxTree GetTree(int index) {
			int i = 0;
			foreach (SyntaxTree tree in Compilation.SyntaxTrees) {
				if (i++ == index) return tree;
			}
			return null;
		}
		/// <summary>
		/// Removes only the first ParamArray attribute and reports it through isParamArray; the
		/// flag set inside the predicate lets every later attribute through. For example,
		/// [ParamArray, Foo] gives [Foo] with isParamArray true. An Out attribute is appended when
		/// asked for.
		/// </summary>
		IEnumerable<IAttributeInfo> GetParameterCustomAttributes(System.Reflection.Metadata.Parameter parameter, bool addOut, out bool isParamArray) {
			var attrs = new List<IAttributeInfo>();
			IEnumerable<IAttributeInfo> openAttrs = parameter.GetCustomAttributes(Assembly);
			bool wasParamArrayAttribute = false;
			attrs.AddRange(openAttrs.Where((a) => {
				if (!wasParamArrayAttribute)
					return !(wasParamArrayAttribute = a.IsParamArray());
				return true;
			}));
			isParamArray = wasParamArrayAttribute;
			if (addOut)
				attrs.Add(new Metadata.Attributes.OutInfo());
			return attrs;
		}
		/// <summary>
		/// Builds one declaration per metadata parameter, looking up its signature by sequence
		/// number. For a static method's first parameter, when the language has extension methods,
		/// the ExtensionAttribute is removed from the method info through ref and the parameter is
		/// marked as the extension receiver. Languages without an out keyword get an Out attribute
		/// instead, and defaults come from constants or decimal attributes.
		/// </summary>
		public IEnumerable<SyntaxNode> MethodParameters(ref MethodDefinitionInfo methodInfo) {
			var parameterList = new List<SyntaxNode>();
			foreach (System.Reflection.Metadata.Parameter param in methodInfo.Parameters) {
				bool isExtension = false;
				if (param.SequenceNumber == 1 && SupportsExtensionMethod && methodInfo.IsStatic) {
					methodInfo.ExcludeAttribute(STR_ExtensionAttribute, out isExtension);
				}
				IParameterSignature paramSig = methodInfo.Signature.GetParam(param.SequenceNumber);
				ITypeSignature paramType = paramSig.Type;
				bool isParams;
				ParameterInfo helper = new ParameterInfo(paramSig, Reader.GetString(param.Name), param.Attributes, false);
				Microsoft.CodeAnalysis.RefKind refKind = helper.GetRefKind();
				bool addOutAttribute = refKind == RefKind.Out && !SupportsOutParameter;
				IEnumerable<IAttributeInfo> attributes = GetParameterCustomAttributes(param, addOutAttribute, out isParams);
				SyntaxNode defaultValue = ConstantValue(paramType, param.GetDefaultValue(), ref attributes);
				bool isDynamic = false;
				if (SupportsDynamicType) {
					// Removing DynamicAttribute here keeps it out of the printed attributes while
					// its presence switches the parameter type to dynamic.
					attributes = attributes.Except(STR_DynamicAttribute, out isDynamic);
				}
				SyntaxNode paramDeclaration = CodeGenerator.ParameterDeclaration(Reader.GetString(param.Name), isParams, isExtension, BuildType(paramType, methodInfo.Definition, methodInfo.DeclaringType, isDynamic), defaultValue, refKind);
				// Parameter attributes share one section without a trailing line break so they
				// stay inline in the parameter list.
				parameterList.Add(this.AddAttributes(paramDeclaration, attributes, AttributeTarget.None, methodInfo.DeclaringType.NamespaceName, true, false));
			}
			return parameterList;
		}
		public SyntaxNode Namespace(System.Reflection.Metadata.NamespaceDefinitionHandle handle, params SyntaxNode[] children) {
			System.Reflection.Metadata.NamespaceDefinition nsDef = Reader.GetNamespaceDefinition(handle);
			return this.Namespace(nsDef, children);
		}
		/// <summary>
		/// Records this namespace as the enclosing one so NamespaceImports does not import it
		/// again.
		/// </summary>
		public SyntaxNode Namespace(System.Reflection.Metadata.NamespaceDefinition nsDef, params SyntaxNode[] children) {
			string text = parentNamespaceDeclaration = NameBuilder.Build(nsDef, DisplayTextOptions.None);
			return this.Namespace(text, children);
		}
		/// <summary>
		/// An empty name is the global namespace; it gets a single-space identifier and a "-"
		/// navigation target instead of a qualified name.
		/// </summary>
		public SyntaxNode Namespace(string name, params SyntaxNode[] children) {
			SyntaxNode syntax = null;
			if(string.IsNullOrEmpty(name))
				syntax = CodeGenerator.IdentifierName(" ").WithNavAnnotation(Assembly.FullName, "-");
			else
				syntax = this.QualifiedIdentifier(name).WithNavAnnotation(Assembly.FullName, name);
			return this.CodeGenerator.NamespaceDeclaration(syntax, children);
		}
		/// <summary>
		/// Imports are produced only when WrapToParent is set, and the enclosing namespace is
		/// skipped. Each import's navigation target is the first assembly name recorded for that
		/// namespace.
		/// </summary>
		public IEnumerable<SyntaxNode> NamespaceImports() {
			if (WrapToParent) {
				if (UsedNamespaces == null)
					yield break;
				foreach(var keyValue in UsedNamespaces) {
					string name = keyValue.Key;
					if(name == parentNamespaceDeclaration)
						continue;
					string assemblyName = keyValue.Value.First();
					yield return CodeGenerator.NamespaceImportDeclaration(this.QualifiedIdentifier(name).WithNavAnnotation(assemblyName, name));
				}
			}
		}
		/// <summary>
		/// Rules run in the order the subclass returns them, each receiving the previous rule's
		/// output, with a cancellation check between rules.
		/// </summary>
		SyntaxNode Normalize(SyntaxNode node, System.Reflection.Metadata.MethodDefinitionHandle handle) {
			foreach (INormalizeRule rule in GetNormalizeRules(handle)) {
				CancellationToken.ThrowIfCancellationRequested();
				node = this.Normalize(node, rule);
			}
			return node;
		}
		/// <summary>
		/// Attributes are added after the property is built, in one section, with no namespace.
		/// </summary>
		SyntaxNode PropertyDefinition(System.Reflection.Metadata.PropertyDefinitionHandle propDefhandle, TypeDefinitionInfo declaringType) {
			System.Reflection.Metadata.PropertyDefinition propDef = Reader.GetPropertyDefinition(propDefhandle);
			var propertyInfo = new PropertyDefinitionInfo(propDef, Assembly, declaringType);
			SyntaxNode syntax = this.PropertyDefinition(ref propertyInfo, ShowMembersWithBodyForType);
			return this.AddAttributes(syntax, propertyInfo.CustomAttributes, AttributeTarget.None, null, true);
		}
		/// <summary>
		/// Decides whether the property can be shown in auto form and then builds its accessors. A
		/// getter counts as auto only when compiler-generated code is hidden. In languages without
		/// accessor-level auto properties, extra attributes on either accessor cancel the auto form
		/// so they are not lost. Auto accessors are emitted without bodies, and the
		/// compiler-generated attribute is removed from them.
		/// </summary>
		SyntaxNode PropertyDefinition(ref PropertyDefinitionInfo propertyInfo, bool withBody) {
			MethodDefinitionInfo methodInfo = new MethodDefinitionInfo();
			bool isAutoGenerated = false;
			bool hasInvisibleGetter = false;
			IEnumerable<SyntaxNode> parameterList = null;
			if (propertyInfo.HasGetAccessor) {
				methodInfo = propertyInfo.GetAccessorInfo;
				isAutoGenerated = HideCompilerGeneratedCode && methodInfo.IsAutoImplementedPropertyGetter();
				parameterList = MethodParameters(ref methodInfo);
				if (isAutoGenerated && !SupportsAutoImplementedPropertiesAccessors) {
					// More than one method attribute means something besides the
					// compiler-generated marker is present, and any return attribute also needs a
					// visible accessor.
					if (methodInfo.CustomAttributes.Count() > 1 || methodInfo.ReturnCustomAttributes.Count() > 0) {
						isAutoGenerated = false;
					}
				}
			}
			if (propertyInfo.HasSetAccessor) {
				methodInfo = propertyInfo.SetAccessorInfo;
				// True when the set accessor is private but the property is not, as in "public int
				// X { get; private set; }".
				hasInvisibleGetter = methodInfo.Accessibility == Microsoft.CodeAnalysis.Accessibility.Private && propertyInfo.Accessibility != Microsoft.CodeAnalysis.Accessibility.Private;
				// With no getter, the index parameters come from the setter minus its last
				// parameter, the value. For example, an indexer setter (int i, T value) gives (int
				// i).
				if (!propertyInfo.HasGetAccessor) {
					parameterList = MethodParameters(ref methodInfo);
					int parameterCount = parameterList.Count();
					if (parameterCount > 0)
						parameterList = parameterList.Take(parameterCount - 1);
				}
				// Languages without accessor-level auto properties cannot show a private setter in
				// auto form, so the full form is used.
				if (isAutoGenerated && !SupportsAutoImplementedPropertiesAccessors && hasInvisibleGetter)
					isAutoGenerated = false;
				if (isAutoGenerated && !SupportsAutoImplementedPropertiesAccessors) {
					if (methodInfo.CustomAttributes.Count() > 1 || methodInfo.ParamCustomAttributes.Count() > 0) {
						isAutoGenerated = false;
					}
				}
			}
			SyntaxNode getter = null;
			SyntaxNode setter = null;
			// Auto properties never get bodies, whatever the caller asked for.
			withBody = withBody && !isAutoGenerated;
			if (propertyInfo.HasGetAccessor) {
				methodInfo = propertyInfo.GetAccessorInfo;
				bool hasBody = withBody && methodInfo.HasBody;
				getter = GetterDefinition(methodInfo, hasBody);
				if (hasBody) {
					getter = AddStatements(getter, methodInfo);
				}
				if (isAutoGenerated) {
					methodInfo.ExcludeAttribute(STR_CompilerGeneratedAttribute);
				}
				getter = AddAccessorAttributes(getter, methodInfo);
			}
			if (propertyInfo.HasSetAccessor) {
				methodInfo = propertyInfo.SetAccessorInfo;
				bool hasBody = withBody && methodInfo.HasBody;
				setter = SetterDefinition(methodInfo, hasBody, hasInvisibleGetter);
				if (hasBody) {
					setter = AddStatements(setter, methodInfo);
				}
				if (isAutoGenerated) {
					methodInfo.ExcludeAttribute(STR_CompilerGeneratedAttribute);
				}
				setter = AddAccessorAttributes(setter, methodInfo);
			}
			DeclarationModifiers modifiers = propertyInfo.GetDeclarationModifiers(SupportsModule);
			bool isDynamic = false;
			if (SupportsDynamicType) {
				propertyInfo.ExcludeAttribute(STR_DynamicAttribute, out isDynamic);
			}
			SyntaxNode type = BuildType(propertyInfo.Signature.Type, default(System.Reflection.Metadata.MethodDefinition), propertyInfo.DeclaringType, isDynamic);
			SyntaxNode syntax;
			// Any remaining parameter makes the declaration an indexer; otherwise it is a named
			// property with navigation and declaration annotations on its name.
			if (parameterList.Count() > 0) {
				syntax = CodeGenerator.IndexerDeclaration(parameterList, type, propertyInfo.Accessibility, modifiers, getter, setter);
			}
			else {
				SyntaxToken identifier = this.IdentifierToken(propertyInfo.Name).WithAdditionalAnnotations(propertyInfo.Assembly.NavLinkAnnotation(propertyInfo.Definition), propertyInfo.Assembly.DeclarationAnnotation(propertyInfo.Definition));
				syntax = CodeGenerator.PropertyDeclaration(identifier, type, propertyInfo.Accessibility, modifiers, getter, setter);
			}
			syntax = AddExplicitInterfaceSpecifierIfNeeded(syntax, propertyInfo);
			return AddDocumentationCommentIfExists(syntax, propertyInfo.GetDocumentationId());
		}
		/// <summary>
		/// Fields of an enum become enum members; all other fields go through the general field
		/// builder.
		/// </summary>
		SyntaxNode FieldDefinition(FieldDefinitionInfo fieldInfo, TypeDefinitionInfo declaringTypeInfo) {
			if (declaringTypeInfo.IsEnum)
				return EnumMember(fieldInfo);
			return FieldDefinition(fieldInfo);
		}
		/// <summary>
		/// Records what a type reference needs. A nested reference walks up to its outer reference,
		/// and only that outermost one is recorded. A reference to the same module records nothing,
		/// and any other scope throws. For an external assembly, special types such as int or
		/// string are skipped because they print as keywords, while others record the assembly, the
		/// namespace and the simple type name.
		/// </summary>
		public void PushDependency(System.Reflection.Metadata.TypeReference typeRef) {
			System.Reflection.Metadata.EntityHandle item = typeRef.ResolutionScope;
			switch (item.Kind) {
				case System.Reflection.Metadata.HandleKind.TypeReference:
					System.Reflection.Metadata.TypeReference parent = Reader.GetTypeReference((System.Reflection.Metadata.TypeReferenceHandle)item);
					PushDependency(parent);
					break; 
				case System.Reflection.Metadata.HandleKind.ModuleDefinition:
					Reader.GetModuleDefinition();
					break;
				case System.Reflection.Metadata.HandleKind.AssemblyReference: {
					string ns = Reader.GetString(typeRef.Namespace);
					string name = Reader.GetString(typeRef.Name);
					if (TypeExpressionSyntaxBuilder.SpecialTypes.GetSpecialType(name, ns) != SpecialType.None) {
						break;
					}
					var reference = (System.Reflection.Metadata.AssemblyReferenceHandle)item;
					PushAssemblyReference(reference);
					PushNamespace(ns, reference);
					PushTypeName(name, ns);
					break;
				}
				default:
					throw new Exception();
			}
		}
		/// <summary>
		/// Resolves a type by full name. If it cannot be resolved, nothing is recorded. A type in
		/// this assembly goes through the definition path. A type elsewhere records the owning
		/// assembly plus the namespace, taken from the declaring type when the type itself has
		/// none, as nested types do.
		/// </summary>
		public void PushDependency(IUnresolvedSignature type) {
			IAssemblyItem resolvedAssembly;
			System.Reflection.Metadata.TypeDefinition? definition = Assembly.Resolve(type.FullName, out resolvedAssembly);
			if (definition == null)
				return;
			if (resolvedAssembly == Assembly) {
				PushDependency(definition.Value, Assembly);
				return;
			}
			PushAssemblyReference(resolvedAssembly);
			var typeDef = definition.Value;
			if (typeDef.NamespaceDefinition.IsNil) {
				System.Reflection.Metadata.TypeDefinitionHandle handle = typeDef.GetDeclaringType();
				System.Reflection.Metadata.TypeDefinition parent = resolvedAssembly.Reader.GetTypeDefinition(handle);
				PushNamespace(resolvedAssembly.NameBuilder.Build(parent.NamespaceDefinition, DisplayTextOptions.FullName, null, default(System.Reflection.Metadata.Handle)), resolvedAssembly);
			}
			else
				PushNamespace(resolvedAssembly.NameBuilder.Build(typeDef.NamespaceDefinition, DisplayTextOptions.FullName, null, default(System.Reflection.Metadata.Handle)), resolvedAssembly);
		}
		/// <summary>
		/// A method or field contributes the namespace of its declaring type.
		/// </summary>
		public void PushDependency(System.Reflection.Metadata.MethodDefinition definition) {
			System.Reflection.Metadata.Handle parent = definition.GetDeclaringType();
			PushDependency(parent, Assembly);
		}
		public void PushDependency(System.Reflection.Metadata.FieldDefinition definition) {
			System.Reflection.Metadata.Handle parent = definition.GetDeclaringType();
			PushDependency(parent, Assembly);
		}
		/// <summary>
		/// A member reference contributes through its parent, which may be a type definition, type
		/// reference or method.
		/// </summary>
		public void PushDependency(System.Reflection.Metadata.MemberReference memberRef) {
			PushDependency(memberRef.Parent, Assembly);
		}
		/// <summary>
		/// Dispatches on the signature kind. Primitives and generic parameters record nothing, and
		/// wrappers such as arrays, modifiers, pinned types and return types are unwrapped. A
		/// generic instance records its generic type and not its arguments, and a type
		/// specification is parsed and handled again. Any other kind throws.
		/// </summary>
		public void PushDependency(ITypeSignature type, IAssemblyItem assembly) {
			if(type is IPrimitiveTypeSignature) {
				return;
			}
			if (type is IReturnTypeSignature) {
				PushDependency(((IReturnTypeSignature)type).TypeSignature, assembly);
			}else if(type.IsTypeDef) {
				PushDependency(type.TypeDef, assembly);
			}else if(type.IsTypeRef) {
				PushDependency(type.TypeRef);
			}else if(type.IsTypeSpec) {
				ITypeSignature spec = SignatureParser.GetTypeSpecSignature(assembly, type.TypeSpec);
				PushDependency(spec, assembly);
			}else if(type is IUnresolvedSignature) {
				PushDependency((IUnresolvedSignature)type);
			}else if(type is IGenericParameterSignature) {
				return;
			}else if(type is IGenericInstanceTypeSignature) {
				PushDependency(((IGenericInstanceTypeSignature)type).GenericType, assembly);
			}else if(type is IArraySignature) {
				PushDependency(((IArraySignature)type).BaseType, assembly);
			}else if(type is ITypeWithModifierSignature) {
				PushDependency(((ITypeWithModifierSignature)type).TypeSignature, assembly);
			}else if(type is IPinnedSignature) {
				PushDependency(((IPinnedSignature)type).TypeSignature, assembly);
			}else
				throw new Exception();
		}
		/// <summary>
		/// Nested definitions have no namespace, so the walk moves to the declaring type until it
		/// reaches one that has a namespace, which then records that namespace and its name. A
		/// definition with neither records nothing.
		/// </summary>
		public void PushDependency(System.Reflection.Metadata.TypeDefinition definition, IAssemblyItem assembly) {
			if (definition.NamespaceDefinition.IsNil) {
				System.Reflection.Metadata.TypeDefinitionHandle declaring = definition.GetDeclaringType();
				if (!declaring.IsNil) {
					PushDependency(declaring, assembly);
				}
			}
			else {
				string namespaceName = assembly.NameBuilder.Build(definition.NamespaceDefinition, DisplayTextOptions.FullName, null, default(System.Reflection.Metadata.Handle));
				PushNamespace(namespaceName, assembly);
				PushTypeName(assembly.Reader.GetString(definition.Name), namespaceName);
			}
		}
		/// <summary>
		/// Only type definitions, type references, method definitions and member references are
		/// accepted; any other handle kind throws.
		/// </summary>
		public void PushDependency(System.Reflection.Metadata.Handle handle, IAssemblyItem assembly) {
			switch (handle.Kind) {
				case System.Reflection.Metadata.HandleKind.TypeDefinition:
					PushDependency(assembly.Reader.GetTypeDefinition((System.Reflection.Metadata.TypeDefinitionHandle)handle), assembly);
					break;
				case System.Reflection.Metadata.HandleKind.TypeReference:
					PushDependency(assembly.Reader.GetTypeReference((System.Reflection.Metadata.TypeReferenceHandle)handle));
					break;
				case System.Reflection.Metadata.HandleKind.MethodDefinition:
					PushDependency(assembly.Reader.GetMethodDefinition((System.Reflection.Metadata.MethodDefinitionHandle)handle));
					break;
				case System.Reflection.Metadata.HandleKind.MemberReference:
					PushDependency(assembly.Reader.GetMemberReference((System.Reflection.Metadata.MemberReferenceHandle)handle));
					break;
				default:
					throw new Exception();
			}
		}
		/// <summary>
		/// Builds a left-nested qualified name. The first iteration consumes two parts by advancing
		/// i, then each later part wraps the previous result. For example, "A.B.C" gives
		/// QualifiedName(QualifiedName(A, B), C), while a single part gives a plain identifier.
		/// </summary>
		public SyntaxNode QualifiedIdentifier(string name) {
			string[] parts = name.Split('.');
			if (parts.Length == 1)
				return CodeGenerator.IdentifierName(parts[0]);
			SyntaxNode qualified = null;
			for (int i = 0; i < parts.Length; i++) {
				if (qualified == null)
					qualified = CodeGenerator.QualifiedName(CodeGenerator.IdentifierName(parts[i]), CodeGenerator.IdentifierName(parts[++i]));
				else
					qualified = CodeGenerator.QualifiedName(qualified, CodeGenerator.IdentifierName(parts[i]));
			}
			if (qualified == null) throw new Exception();
			return qualified;
		}
		/// <summary>
		/// Replaces every occurrence of the old name with the same new node. TrackNodes lets each
		/// original match be found again in the updated tree after earlier replacements;
		/// ReplaceNode on a node from the original tree would not find it.
		/// </summary>
		public SyntaxNode ReplaceIdentifiers(SyntaxNode node, SyntaxNode oldIdentifier, SyntaxNode newIdentifier) {
			string name = ExpressionBuilder.GetIdentifierName(oldIdentifier);
			IEnumerable<SyntaxNode> identifiers = node.DescendantNodesAndSelf().Where(descendant => ExpressionBuilder.IsIdentifierName(descendant, name));
			if (identifiers == null)
				return node;
			node = node.TrackNodes(identifiers);
			foreach (SyntaxNode identifier in identifiers) {
				SyntaxNode currentIdentifier = node.GetCurrentNode(identifier);
				node = node.ReplaceNode(currentIdentifier, newIdentifier);
			}
			return node;
		}
		/// <summary>
		/// Public entry point for a whole type: attributes go in separate sections, members are
		/// added, and with WrapToParent the type is placed inside its declaring types and
		/// namespace.
		/// </summary>
		public SyntaxNode BuildTypeDef(System.Reflection.Metadata.TypeDefinition typeDef, System.Reflection.Metadata.TypeDefinitionHandle handle) {
			var definitionInfo = new TypeDefinitionInfo(handle, typeDef, Assembly);
			SyntaxNode syntax = TypeDefinition(definitionInfo, false);
			syntax = this.AddMembers(syntax, definitionInfo);
			if (WrapToParent)
				return WrapToParentDefinitions(typeDef.ParentHandle(), syntax);
			return syntax;
		}
		/// <summary>
		/// Unlike BuildTypeDef, this overload puts all type attributes in one section and adds no
		/// members.
		/// </summary>
		public SyntaxNode TypeDefinition(System.Reflection.Metadata.TypeDefinitionHandle handle) {
			var typeInfo = new TypeDefinitionInfo(handle, Assembly);
			return this.TypeDefinition(typeInfo, true);
		}
		/// <summary>
		/// Adds type parameters, constraints, attributes and the XML documentation comment to the
		/// bare declaration. ExtensionAttribute and DefaultMemberAttribute, plus
		/// StandardModuleAttribute in languages with modules, are dropped because the declaration
		/// syntax already implies them. When any attribute remains, a leading line break is
		/// inserted first.
		/// </summary>
		public SyntaxNode TypeDefinition(TypeDefinitionInfo typeInfo, bool singleSectionAttributes = false) {
			SyntaxNode syntax = TypeDefinition(typeInfo);
			var genericParameterInfos = GetGenericParameterInfos(typeInfo.Definition.GetGenericParameters(), default(System.Reflection.Metadata.MethodDefinition), typeInfo);
			syntax = AddTypeParametersAndConstraints(syntax, genericParameterInfos, typeInfo.NamespaceName);
			IEnumerable<IAttributeInfo> attributes = typeInfo.CustomAttributes;
			var exceptAttributeNames = new List<string>() { STR_ExtensionAttribute, "System.Reflection.DefaultMemberAttribute" };
			if (SupportsModule) {
				exceptAttributeNames.Add("Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute");
			}
			attributes = attributes.Except(exceptAttributeNames);
			if (attributes.Count() > 0) {
				syntax = syntax.WithLeadingTrivia(this.EOL);
			}
			syntax = AddAttributes(syntax, attributes, AttributeTarget.None, typeInfo.NamespaceName, singleSectionAttributes);
			return AddDocumentationCommentIfExists(syntax, typeInfo.GetDocumentationId());
		}
		/// <summary>
		/// Wraps outward one level per call. A parent type is rebuilt as a bare declaration that
		/// holds only the child, and the recursion continues from that parent. At namespace level,
		/// a nil handle returns the child as is, and any other handle wraps it in a namespace. For
		/// example, Inner nested in Outer in N gives "namespace N { class Outer { class Inner ... }
		/// }". A nil type handle or any other kind throws.
		/// </summary>
		public SyntaxNode WrapToParentDefinitions(System.Reflection.Metadata.Handle parentHandle, SyntaxNode child) {
			switch (parentHandle.Kind) {
				case System.Reflection.Metadata.HandleKind.TypeDefinition:
					if (!parentHandle.IsNil) {
						var definitionInfo = new TypeDefinitionInfo((System.Reflection.Metadata.TypeDefinitionHandle)parentHandle, Assembly);
						SyntaxNode syntax = TypeDefinition(definitionInfo);
						syntax = CodeGenerator.AddMembers(syntax, child);
						return WrapToParentDefinitions(definitionInfo.Definition.ParentHandle(), syntax);
					}
					break;
				case (System.Reflection.Metadata.HandleKind)115:
				case System.Reflection.Metadata.HandleKind.NamespaceDefinition:
					if(parentHandle.IsNil)
						return child;
					return Namespace((System.Reflection.Metadata.NamespaceDefinitionHandle)parentHandle, child);
			}
			throw new Exception();
		}
		public IAssemblyItem Assembly { get; protected set; }
		/// <summary>
		/// Without a session this is the default token, which never signals cancellation.
		/// </summary>
		public CancellationToken CancellationToken {
			get {
				if(Session != null)
					return Session.Token;
				return default(CancellationToken);
			}
		}
		/// <summary>
		/// Reads and writes go to the session; without one, reads give a default value and writes
		/// are ignored.
		/// </summary>
		public AsyncProgressInfo ProgressInfo {
			get {
				if(Session != null)
					return Session.ProgressInfo;
				return default(AsyncProgressInfo);
			}
			set {
				if(Session != null)
					Session.ProgressInfo = value;
			}
		}
		public IAsyncSession Session {
			get { return context?.Session; }
		}
		public IXmlDocumentationService XmlDocumentationService {
			get {
				return context?.XmlDocumentationService;
			}
		}
		/// <summary>
		/// Chosen by the exact strings "C#" and "Visual Basic". For any other language it returns
		/// null, and because null is what gets cached, the check repeats on every access.
		/// </summary>
		public CRSyntaxGenerator CodeGenerator {
			get {
				if (cachedCodeGenerator != null) return cachedCodeGenerator;
				CRSyntaxGenerator generator = null;
				if (Language == "C#")
					generator = new DevExpress.CodeAnalysis.CSharp.CodeGeneration.CSharpSyntaxGenerator(Workspace, Language);
				else if (Language == "Visual Basic")
					generator = new DevExpress.CodeAnalysis.VisualBasic.CodeGeneration.VisualBasicSyntaxGenerator(Workspace, Language);
				return cachedCodeGenerator = generator;
			}
		}
		protected abstract SyntaxTrivia EOL { get; }
		public Compilation Compilation { get; protected set; }
		public ErrorMessaging ErrorMessaging { get; set; }
		public ExpressionSyntaxBuilder ExpressionBuilder { get { return cachedExpressionBuilder ?? (cachedExpressionBuilder = CreateExpressionSyntaxBuilder()); } }
		public string Language { get; protected set; }
		/// <summary>
		/// NameBuilder and Reader are taken once from Assembly and then reused.
		/// </summary>
		public DisplayTextBuilder NameBuilder { get { return cachedNameBuilder ?? (cachedNameBuilder = Assembly.NameBuilder); } }
		public System.Reflection.Metadata.MetadataReader Reader { get { return cachedReader ?? (cachedReader = Assembly.Reader); } }
		/// <summary>
		/// The Supports* flags let one builder serve languages with different features; each one
		/// switches a specific attribute-to-syntax conversion above.
		/// </summary>
		protected abstract bool SupportsModule { get; }
		protected abstract bool SupportsExtensionMethod { get; }
		protected abstract bool SupportsOutParameter { get; }
		protected abstract bool SupportsDynamicType { get; }
		protected abstract bool SupportsAutoImplementedPropertiesAccessors { get; }
		public PdbHelper PdbHelper {
			get {
				return pdbHelper ?? (pdbHelper = new PdbHelper(Assembly.FilePath));
			}
		}
		public IEnumerable<System.Reflection.Metadata.AssemblyReferenceHandle> References { get; protected set; }
		public IAssemblyResolver Resolver { get; protected set; }
		/// <summary>
		/// Built over the first tree only, the same tree ToString prints.
		/// </summary>
		public SemanticModel SemanticModel { get { return Compilation.GetSemanticModel(Tree); } }
		/// <summary>
		/// When false, members are emitted as declarations only, with no bodies.
		/// </summary>
		public bool ShowMembersWithBodyForType { get; set; }
		/// <summary>
		/// When set, compiler-generated fields and methods are omitted and auto-property accessors
		/// are collapsed.
		/// </summary>
		public bool HideCompilerGeneratedCode { get; set; }
		/// <summary>
		/// Controls both wrapping single members in their declaring types and namespace and whether
		/// NamespaceImports emits anything.
		/// </summary>
		public bool WrapToParent { get; set; }
		public SyntaxTree Tree { get { return Compilation.SyntaxTrees.FirstOrDefault(); } }
		public TypeExpressionSyntaxBuilder TypeExpressionBuilder { get { return cachedTypeExpressionBuilder ?? (cachedTypeExpressionBuilder = CreateTypeExpressionSyntaxBuilder()); } }
		public IEnumerable<KeyValuePair<string, IEnumerable<string>>> UsedNamespaces { get; protected set; }
		public IDictionary<string, string> GeneratedTypeNames {
			get {
				if (generatedTypeNames == null)
					generatedTypeNames = new Dictionary<string, string>();
				return generatedTypeNames;
			}
		}
		public Microsoft.CodeAnalysis.Workspace Workspace { get; protected set; }
		public int SpanOffset => 0;
		/// <summary>
		/// The declaring type is rebuilt bare (with attributes and type parameters but no other
		/// members), receives the one member, and is then wrapped outward to its namespace.
		/// </summary>
		SyntaxNode WrapMemberToDeclaringType(TypeDefinitionInfo declaringTypeInfo, SyntaxNode member) {
			SyntaxNode declaringType = TypeDefinition(declaringTypeInfo, false);
			declaringType = AddMember(declaringType, member);
			return WrapToParentDefinitions(declaringTypeInfo.Definition.ParentHandle(), declaringType);
		}
		/// <summary>
		/// A compiler-generated method comes back null when such code is hidden; member-level
		/// attributes are included.
		/// </summary>
		SyntaxNode MethodDefinition(System.Reflection.Metadata.MethodDefinitionHandle methodDefhandle, TypeDefinitionInfo declaringType) {
			System.Reflection.Metadata.MethodDefinition definition = Reader.GetMethodDefinition(methodDefhandle);
			bool hasBody = definition.HasBody();
			var methodInfo = new MethodDefinitionInfo(definition, methodDefhandle, Assembly, declaringType);
			if (HideCompilerGeneratedCode && methodInfo.CustomAttributes.HasCompilerGenerated()) {
				return null;
			}
			return MethodDefinition(methodInfo, false);
		}
		/// <summary>
		/// Bodies are built only when members are shown with bodies and the method has IL. The
		/// steps are ordered: declaration, statements, the destructor form, unsafe and extern
		/// marking, attributes, then documentation. Attributes come after the declaration because
		/// building parameters and the return type, through ref, already removed the extension and
		/// dynamic attributes.
		/// </summary>
		SyntaxNode MethodDefinition(MethodDefinitionInfo methodInfo, bool skipAttributes) {
			bool withBody = ShowMembersWithBodyForType && methodInfo.Definition.HasBody();
			SyntaxNode syntax = MethodDefinition(ref methodInfo, methodInfo.DeclaringType, withBody);
			if (withBody) {
				syntax = AddStatements(syntax, methodInfo);
			}
			syntax = DestructorDefinitionIfNeeded(syntax, methodInfo.DeclaringType);
			syntax = MarkUnsafeIfNeeded(syntax);
			syntax = MarkExternIfNeed(syntax, methodInfo);
			if (!skipAttributes) {
				syntax = this.AddAttributes(syntax, methodInfo.CustomAttributes, AttributeTarget.None, methodInfo.DeclaringType.NamespaceName);
				syntax = this.AddReturnAttributes(syntax, methodInfo.ReturnCustomAttributes, methodInfo.DeclaringType.NamespaceName);
			}
			return AddDocumentationCommentIfExists(syntax, methodInfo.GetDocumentationId());
		}
		/// <summary>
		/// Without an XML documentation service, or with no text for this id, the node is returned
		/// unchanged.
		/// </summary>
		SyntaxNode AddDocumentationCommentIfExists(SyntaxNode node, string documentationCommentId) {
			string xmlDocComment = XmlDocumentationService?.GetXmlDocComment(documentationCommentId, Assembly.FilePath);
			if (string.IsNullOrEmpty(xmlDocComment))
				return node;
			return AddDocumentationComment(node, xmlDocComment);
		}
		protected abstract SyntaxNode AddDocumentationComment(SyntaxNode node, string documentationCommentXml);
		protected abstract bool IsNavigableReference(SyntaxNodeOrToken node, SyntaxAnnotation annotation, out object category);
		protected abstract SyntaxNode AdderDefinition(MethodDefinitionInfo addAccessorDefinition, bool withBody);
		protected abstract SyntaxNode AddExplicitInterfaceSpecifier(SyntaxNode member, SyntaxNode interfaceName, string memberName);
		/// <summary>
		/// Constructors return early, before any return type is built. Operators try implicit, then
		/// explicit, then binary, where the Is kind means "not binary", then unary. An operator
		/// matching none of these throws with its name. Ordinary methods get their name
		/// annotations, type parameters with constraints, and an explicit interface qualifier when
		/// they implement an interface member explicitly.
		/// </summary>
		SyntaxNode MethodDefinition(ref MethodDefinitionInfo methodInfo, TypeDefinitionInfo declaringType, bool withBody) {
			IEnumerable<SyntaxNode> parameterList = MethodParameters(ref methodInfo);
			var statements = withBody ? new List<SyntaxNode>() : null;
			if(methodInfo.IsConstructor)
				return ConstructorDefinition(methodInfo, parameterList, statements);
			SyntaxNode returnType = GetReturnType(ref methodInfo);
			if(methodInfo.IsOperator) {
				if(methodInfo.IsImplicitOperator)
					return CodeGenerator.ImplicitOperatorDeclaration(returnType, parameterList, statements);
				else if(methodInfo.IsExplicitOperator)
					return CodeGenerator.ExplicitOperatorDeclaration(returnType, parameterList, statements);
				else if(methodInfo.BinaryOperatorKind != BinaryOperatorKind.Is)
					return OperatorDeclaration(methodInfo.BinaryOperatorKind, returnType, parameterList, statements);
				else {
					var unaryOperator = methodInfo.UnaryOperatorKind;
					if (unaryOperator != UnaryOperatorKind.None)
						return OperatorDeclaration(unaryOperator, returnType, parameterList, statements);
				}
				throw new Exception(string.Format("'{0}' operator is not supported.", methodInfo.Name));
			} else {
				SyntaxToken identifier = this.IdentifierToken(methodInfo.Name).WithAdditionalAnnotations(Assembly.NavLinkAnnotation(methodInfo.Definition), Assembly.DeclarationAnnotation(methodInfo.Definition));
				var syntax = CodeGenerator.MethodDeclaration(identifier, parameterList, null, returnType, methodInfo.Accessibility, methodInfo.GetDeclarationModifiers(SupportsModule), statements);
				var genericParameterInfos = GetGenericParameterInfos(methodInfo.Definition.GetGenericParameters(), methodInfo.Definition, declaringType);
				syntax = AddTypeParametersAndConstraints(syntax, genericParameterInfos, methodInfo.DeclaringType.NamespaceName);
				syntax = AddExplicitInterfaceSpecifierIfNeeded(syntax, methodInfo);
				return syntax;
			}
		}
		/// <summary>
		/// The three overloads share one pattern: when the member explicitly implements an
		/// interface member, the interface type is built and prefixed to the member's name;
		/// otherwise the node is unchanged.
		/// </summary>
		SyntaxNode AddExplicitInterfaceSpecifierIfNeeded(SyntaxNode method, MethodDefinitionInfo methodInfo) {
			var implemented = methodInfo.GetInterfaceImplementedMember();
			if (implemented != null)
				return AddExplicitInterfaceSpecifier(method, TypeExpressionBuilder.Build(implemented.Value, Assembly, default(System.Reflection.Metadata.MethodDefinition), methodInfo.DeclaringType), methodInfo.Name);
			return method;
		}
		SyntaxNode AddExplicitInterfaceSpecifierIfNeeded(SyntaxNode @event, EventDefinitionInfo eventInfo) {
			var implemented = eventInfo.GetInterfaceImplementedMember();
			if (implemented != null)
				return AddExplicitInterfaceSpecifier(@event, TypeExpressionBuilder.Build(implemented.Value, Assembly, default(System.Reflection.Metadata.MethodDefinition), eventInfo.DeclaringType), eventInfo.Name);
			return @event;
		}
		SyntaxNode AddExplicitInterfaceSpecifierIfNeeded(SyntaxNode property, PropertyDefinitionInfo propertyInfo) {
			var implemented = propertyInfo.GetInterfaceImplementedMember();
			if (implemented != null)
				return AddExplicitInterfaceSpecifier(property, TypeExpressionBuilder.Build(implemented.Value, Assembly, default(System.Reflection.Metadata.MethodDefinition), propertyInfo.DeclaringType), propertyInfo.Name);
			return property;
		}
		/// <summary>
		/// Walks the nodes and tokens overlapping the span and yields those carrying a navigation
		/// annotation that lie wholly inside it and that the subclass judges navigable. Each
		/// yielded span carries the category the subclass assigned. If the check throws, the
		/// exception is swallowed and the item is yielded only if a category was set before the
		/// throw.
		/// </summary>
		IEnumerable<CategorizedSpan> CategorizedSpansInternal(Span span) {
			SyntaxNode root = Tree.GetRoot(default(System.Threading.CancellationToken));
			SourceText text = Tree.GetText(default(System.Threading.CancellationToken));
			var spanzz = new Microsoft.CodeAnalysis.Text.TextSpan(span.Start, span.Length);
			IEnumerable<SyntaxNodeOrToken> nodes = root.DescendantNodesAndTokens(spanzz);
			foreach (SyntaxNodeOrToken nodeOrToken in nodes) {
				foreach(var node in nodeOrToken.GetNavAnnotatedNodesOrTokens()) {
					if (spanzz.Contains(node.Span)) {
						object category = null;
						try {
							SyntaxAnnotation annotation = node.GetNavAnnotation();
							if(annotation == null || !IsNavigableReference(node, annotation, out category))
								continue;
						} catch {
						}
						if (category != null) {
							yield return new CategorizedSpan(node.Span.Convert(), category);
						}
					}
				}
			}
		}
		/// <summary>
		/// A static constructor gets NotApplicable accessibility so no access modifier is written;
		/// instance constructors keep the method's accessibility.
		/// </summary>
		protected virtual SyntaxNode ConstructorDefinition(MethodDefinitionInfo methodInfo, IEnumerable<SyntaxNode> parameters, List<SyntaxNode> statements) {
			Microsoft.CodeAnalysis.Accessibility accessibility = methodInfo.Accessibility;
			DeclarationModifiers modifiers = methodInfo.GetDeclarationModifiers(SupportsModule);
			if (modifiers.IsStatic) {
				accessibility = Microsoft.CodeAnalysis.Accessibility.NotApplicable;
			}
			return CodeGenerator.ConstructorDeclaration(methodInfo.DeclaringType.Name, parameters, accessibility, modifiers, statements);
		}
		/// <summary>
		/// Public entry point for one event: accessor bodies are always requested and event
		/// attributes go in separate sections. With WrapToParent the event is placed in its
		/// declaring type and namespace.
		/// </summary>
		public SyntaxNode BuildEventDef(System.Reflection.Metadata.EventDefinition eventDef, System.Reflection.Metadata.TypeDefinition declaringType) {
			var declaringTypeInfo = new TypeDefinitionInfo(eventDef.GetDeclaringType(Reader), declaringType, Assembly);
			var eventInfo = new EventDefinitionInfo(eventDef, Assembly, declaringTypeInfo);
			SyntaxNode syntax = EventDefinition(eventInfo, true);
			syntax = this.AddAttributes(syntax, eventInfo.CustomAttributes, AttributeTarget.None, null);
			if (WrapToParent)
				return WrapMemberToDeclaringType(declaringTypeInfo, syntax);
			return syntax;
		}
		public SyntaxNode BuildMethodDef(System.Reflection.Metadata.MethodDefinition methodDef, System.Reflection.Metadata.MethodDefinitionHandle methodDefHandle) {
			return BuildMethodDef(methodDef, methodDefHandle, WrapToParent);
		}
		/// <summary>
		/// skipAttributes lets a caller build the method without method and return attributes;
		/// wrapToParent overrides the WrapToParent property for this call.
		/// </summary>
		public SyntaxNode BuildMethodDef(System.Reflection.Metadata.MethodDefinition methodDef, System.Reflection.Metadata.MethodDefinitionHandle methodDefHandle, bool wrapToParent, bool skipAttributes = false) {
			var declaringTypeInfo = new TypeDefinitionInfo(methodDef.GetDeclaringType(), Assembly);
			MethodDefinitionInfo methodInfo = new MethodDefinitionInfo(methodDef, methodDefHandle, Assembly, declaringTypeInfo);
			SyntaxNode syntax = MethodDefinition(methodInfo, skipAttributes);
			if (wrapToParent)
				return WrapMemberToDeclaringType(declaringTypeInfo, syntax);
			return syntax;
		}
		/// <summary>
		/// Public entry point for one property; like BuildEventDef, it always requests accessor
		/// bodies, then adds attributes in separate sections and optionally wraps the result.
		/// </summary>
		public SyntaxNode BuildPropertyDef(System.Reflection.Metadata.PropertyDefinition propDef, System.Reflection.Metadata.TypeDefinition declaringType) {
			var typeDefNfo = new TypeDefinitionInfo(propDef.GetDeclaringType(Reader), declaringType, Assembly);
			var propertyInfo = new PropertyDefinitionInfo(propDef, Assembly, typeDefNfo);
			SyntaxNode syntax = PropertyDefinition(ref propertyInfo, true);
			syntax = this.AddAttributes(syntax, propertyInfo.CustomAttributes, AttributeTarget.None, null);
			if (WrapToParent)
				return WrapMemberToDeclaringType(typeDefNfo, syntax);
			return syntax;
		}
		/// <summary>
		/// Enum fields come out as enum members, so a wrapped result is a single-member enum inside
		/// its namespace.
		/// </summary>
		public SyntaxNode BuildFieldDef(System.Reflection.Metadata.FieldDefinition fieldDef) {
			var typeDefNfo = new TypeDefinitionInfo(fieldDef.GetDeclaringType(), Assembly);
			var fieldInfo = new FieldDefinitionInfo(fieldDef, Assembly, typeDefNfo);
			SyntaxNode syntax = FieldDefinition(fieldInfo, typeDefNfo);
			if (WrapToParent)
				return WrapMemberToDeclaringType(typeDefNfo, syntax);
			return syntax;
		}
		/// <summary>
		/// Results stay cached for the builder's lifetime, so a span asked for again gets the list
		/// computed from the tree as it was at the first request.
		/// </summary>
		public IEnumerable<CategorizedSpan> CategorizedSpans(Span span) {
			if (cachedCategorizedSpans == null)
				cachedCategorizedSpans = new Dictionary<Span, IEnumerable<CategorizedSpan>>();
			IEnumerable<CategorizedSpan> result;
			if(cachedCategorizedSpans.TryGetValue(span, out result))
				return result;
			result = CategorizedSpansInternal(span).ToList();
			cachedCategorizedSpans.Add(span, result);
			return result;
		}
		public abstract SyntaxNode CompressAssignment(SyntaxNode statement);
		public abstract SyntaxNode AddComments(SyntaxNode node, IEnumerable<string> comments);
		protected abstract SyntaxNode AddStatements(SyntaxNode method, IEnumerable<SyntaxNode> statements);
		protected abstract SyntaxNode AddConstructorInitializer(SyntaxNode method, SyntaxNode initializer);
		protected abstract SyntaxNode AttributeInternal(SyntaxNode name);
		protected abstract SyntaxNode CompilationUnitInternal(IEnumerable<SyntaxNode> usings, IEnumerable<SyntaxNode> declarations, bool attributes);
		protected abstract Compilation CreateCompilation();
		protected abstract ExpressionSyntaxBuilder CreateExpressionSyntaxBuilder();
		protected abstract TypeExpressionSyntaxBuilder CreateTypeExpressionSyntaxBuilder();
		protected abstract IEnumerable<INormalizeRule> GetNormalizeRules(System.Reflection.Metadata.MethodDefinitionHandle handle);
		public abstract SyntaxNode AddMember(SyntaxNode typeSyntax, SyntaxNode member);
		public abstract SyntaxNode AddMembers(SyntaxNode typeSyntax, TypeDefinitionInfo typeDef);
		public abstract SyntaxNode AddAttributes(SyntaxNode declaration, SyntaxNode attributeList);
		public abstract SyntaxNode AssemblyAttributeList(IAttributeInfo info);
		public abstract SyntaxNode AttributeList(IEnumerable<SyntaxNode> attributes, AttributeTarget target, bool withEOL);
		public abstract SyntaxToken ExtractIdentifier(SyntaxNode declaration);
		public abstract SyntaxNode GetCompilationUnitWithComments(IEnumerable<string> comments);
		public abstract SyntaxNode InlineTempVariables(SyntaxNode node, IEnumerable<SyntaxNode> tempVariables);
		public abstract SyntaxNode AddElseStatement(SyntaxNode ifElse, SyntaxNode falseNode);
		public abstract SyntaxNode AddIfStatement(SyntaxNode ifElse, SyntaxNode trueNode);
		protected abstract SyntaxNode DestructorDefinitionIfNeeded(SyntaxNode node, TypeDefinitionInfo declaringType);
		protected abstract SyntaxNode GetterDefinition(MethodDefinitionInfo getAccessorDefinition, bool withBody);
		protected abstract SyntaxNode MarkUnsafeIfNeeded(SyntaxNode node);
		protected abstract SyntaxNode MarkExternIfNeed(SyntaxNode method, MethodDefinitionInfo definitionInfo);
		protected abstract SyntaxNode RemoverDefinition(MethodDefinitionInfo removeAccessorDefinition, bool withBody);
		protected abstract SyntaxNode SetterDefinition(MethodDefinitionInfo setAccessorDefinition, bool withBody, bool isPrivateSetter);
		protected abstract SyntaxToken IdentifierToken(string name);
		/// <summary>
		/// Immutable snapshot of one generic parameter, carrying exactly what
		/// AddTypeParametersAndConstraints needs to emit the parameter and its constraint clause.
		/// </summary>
		class GenericParameterInfo {
			public GenericParameterInfo(string name, VarianceKind varianceKind, SpecialTypeConstraintKind constraintKind, IEnumerable<SyntaxNode> constraintTypes, IEnumerable<IAttributeInfo> customAttributes) {
				this.Name = name;
				this.VarianceKind = varianceKind;
				this.ConstraintKind = constraintKind;
				this.ConstraintTypes = constraintTypes;
				this.CustomAttributes = customAttributes;
			}
			public SpecialTypeConstraintKind ConstraintKind { get; private set; }
			public IEnumerable<SyntaxNode> ConstraintTypes { get; private set; }
			public string Name { get; private set; }
			public VarianceKind VarianceKind { get; private set; }
			public IEnumerable<IAttributeInfo> CustomAttributes { get; private set; }
		}
#pragma warning restore
	}
}
