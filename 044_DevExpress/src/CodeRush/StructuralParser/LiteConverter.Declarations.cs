/*
 * Builds a parallel tree of lightweight "Lite" objects from parsed source elements such as
 * namespaces, types, delegates, parameters, template parameters, methods, properties and events.
 * ConvertElement is the central dispatcher: it tests the runtime type of a LanguageElement and
 * hands it to a matching Convert overload or helper, and the list and child loops call it back for
 * nested nodes. Most converters follow one pattern: return null for null input, build the Lite
 * object from the name and a converted type reference, then copy location, fake flag, member
 * flags, children, type parameters and attributes through shared helpers. Bodies of methods and
 * property accessors are converted only when the project's source model cache keeps methods, or
 * when there is no project or no cache.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser {
	public partial class LiteConverter {
		#region Convert Methods
		#region Expressions
		/// <summary>
		/// The source expression is converted first because the await wrapper takes it in its
		/// constructor; location and fake flag then come from the parsed await node.
		/// </summary>
		public IAwaitExpression Convert(AwaitExpression expression) {
			if (expression == null)
				return null;
			var localSourceExpression = ConvertExpression(expression.SourceExpression);
			var localAwaitExpression = new LiteAwaitExpression(localSourceExpression);
			ConvertLocation(localAwaitExpression, expression);
			ConvertFakeFlag(localAwaitExpression, expression);
			return localAwaitExpression;
		}
		#endregion

		#region Elements
		/// <summary>
		/// Returns an empty collection rather than null for a null or empty list, so callers can
		/// loop without a null check. Nodes that are not LanguageElement reach ConvertElement as
		/// null and give null, and so do elements no converter handles; all such results are left
		/// out, so the result can hold fewer items than the input list.
		/// </summary>
		public IElementCollection ConvertElementList(NodeList list) {
			IElementCollection result = new IElementCollection();
			if (list == null || list.Count == 0)
				return result;
			for (int i = 0; i < list.Count; i++) {
				IElement element = ConvertElement(list[i] as LanguageElement);
				if (element != null)
					result.Add(element);
			}
			return result;
		}
		/// <summary>
		/// Checks for a convertible statement before general dispatch. ConvertElement makes the
		/// same check only after its namespace, type, member and attribute tests, so calling this
		/// method lets the statement conversion take precedence over those.
		/// </summary>
		public IElement ConvertElementToStatement(LanguageElement element) {
			if (ElementIsStatementToConvert(element))
				return ConvertStatement(element);
			return ConvertElement(element);
		}
		/// <summary>
		/// The first matching test wins, so the order of these checks decides which converter an
		/// element reaches when it matches more than one. Elements matched by none of the tests go
		/// to ConvertOtherElement, and null comes back when that gives nothing either.
		/// </summary>
		public IElement ConvertElement(LanguageElement element) {
			if (element == null)
				return null;
			if (element is Namespace)
				return Convert(element as Namespace);
			// Both type declarations and elaborated type references go through ConvertType, which
			// picks the concrete type converter.
			if (element is TypeDeclaration)
				return ConvertType(element);
			if (element is ElaboratedTypeReference)
				return ConvertType(element);
			if (element is DelegateDefinition)
				return Convert(element as DelegateDefinition);
			// A BaseVariable that is local, lies in JavaScript code or is a QueryIdent is not
			// converted as a member; it falls through to the later checks, where it can be handled
			// as a statement or an expression. The flag is named inJS but covers all three cases.
			if (element is Member) {
				bool inJS = element is BaseVariable && (((BaseVariable)element).IsLocal || LiteModelUtils.InJavaScript(element) || element is QueryIdent);
				if (!inJS)
					return ConvertMember(element);
			}
			if (element is Attribute)
				return Convert(element as Attribute);
			if (element is AttributeSection)
				return Convert(element as AttributeSection);
			if (ElementIsStatementToConvert(element))
				return ConvertStatement(element);
			if (element is Expression)
				return ConvertExpression((Expression)element);
			if (element is TemplateModifier)
				return Convert((TemplateModifier)element);
			if (element is NamespaceReference)
				return Convert((NamespaceReference)element);
			if (element is XmlNode)
				return Convert((XmlNode)element);
			if (element is BaseCssElement)
				return Convert((BaseCssElement)element);
			if (element is ExternAlias)
				return Convert((ExternAlias)element);
			IElement lElement = ConvertOtherElement(element);
			if (lElement != null)
				return lElement;
			return null;
		}
		/// <summary>
		/// Matches on the ElementType value rather than on the runtime type. If the value matches
		/// but the object is not of that class, the as-cast gives null and the Convert overload
		/// then returns null.
		/// </summary>
		public IElement ConvertOtherElement(IElement element) {
			if (element == null)
				return null;
			if (element.ElementType == LanguageElementType.ArrayNameModifier)
				return Convert(element as ArrayNameModifier);
			if (element.ElementType == LanguageElementType.ExternDeclaration)
				return Convert(element as ExternDeclaration);
			return null;
		}
		/// <summary>
		/// Each child node that is a LanguageElement is converted through ConvertElement, and only
		/// non-null results are added as children, in node order. The loop bound is read once from
		/// NodeCount before the loop starts.
		/// </summary>
		public IExternDeclaration Convert(ExternDeclaration externDeclaration) {
			if (externDeclaration == null)
				return null;
			LiteExternDeclaration result = new LiteExternDeclaration();
			result.HasBrackets = externDeclaration.HasBrackets;
			if (externDeclaration.Nodes != null || externDeclaration.NodeCount != 0)
				for (int i = externDeclaration.NodeCount, j = 0; j < i; j++) {
					LanguageElement element = externDeclaration.Nodes[j] as LanguageElement;
					if (element != null) {
						IElement lsElement = ConvertElement(element);
						if (lsElement != null)
							result.AddChild(lsElement as LiteElement);
					}
				}
			ConvertLocation(result, externDeclaration);
			ConvertFakeFlag(result, externDeclaration);
			return result;
		}
		/// <summary>
		/// Size initializers are converted as a batch and appended in their original order; a null
		/// array from ConvertExpressions leaves the modifier with no size initializers.
		/// </summary>
		public IArrayNameModifier Convert(ArrayNameModifier expression) {
			if (expression == null)
				return null;
			var lsSizeInitializers = ConvertExpressions(expression.SizeInitializers);
			var result = new LiteArrayNameModifier();
			if (lsSizeInitializers != null)
				for (int i = 0; i < lsSizeInitializers.Length; i++)
					result.AddSizeInitializer(lsSizeInitializers[i]);
			ConvertLocation(result, expression);
			ConvertFakeFlag(result, expression);
			return result;
		}
		#endregion

		#region Namespace/Module Elements
		/// <summary>
		/// Keeps the whole namespace name, dots included, in one element, with every child
		/// converted beneath it. RequestNamespace instead splits the name into a chain of nested
		/// elements.
		/// </summary>
		public INamespaceElement Convert(Namespace @namespace) {
			if (@namespace == null)
				return null;
			LiteNamespaceElement result = new LiteNamespaceElement(@namespace.Name);
			ConvertLocation(result, @namespace);
			ConvertFakeFlag(result, @namespace);
			ConvertChildren(result, @namespace);
			return result;
		}
		public INamespaceElement RequestNamespace(Namespace @namespace) {
			if (@namespace == null)
				return null;
			SourceRange fullNameRange = @namespace.NameRange;
			SourcePoint currentPoint = fullNameRange.Start;
			LiteNamespaceElement lParent = null, lRoot = null;
			string sFullName = @namespace.Name;
			sFullName = SourceModelUtils.ReplaceAccessOperators(sFullName);
			// Splitting is done after ReplaceAccessOperators has been applied to the name, and
			// only the '.' character is used as the separator.
			string[] names = sFullName.Split('.');
			if (names != null && names.Length != 0) {
				for (int i = 0; i < names.Length; i++) {
					string name = names[i];
					// The end of this segment is its start plus its length, and the next segment
					// starts one character further on, skipping the separator.
					SourcePoint endPoint = new SourcePoint(currentPoint.Line, currentPoint.Offset + name.Length);
					SourcePoint startPoint = new SourcePoint(endPoint.Line, endPoint.Offset + 1);
					SourceRange nameRange = new SourceRange(currentPoint, endPoint);
					currentPoint = startPoint;
					LiteNamespaceElement lNamespaceElement = new LiteNamespaceElement(name);
					ConvertLocation(lNamespaceElement, @namespace, nameRange);
					ConvertFakeFlag(lNamespaceElement, @namespace);
					if (i == names.Length - 1)
						ConvertChildren(lNamespaceElement, @namespace);
					// The first segment becomes the root. Each later segment is added under the
					// previous one and then becomes the parent for the next, which builds a single
					// chain rather than siblings.
					if (lParent == null) {
						lRoot = lNamespaceElement;
						lParent = lNamespaceElement;
					}
					else
						lParent.AddChild(lNamespaceElement);
					lParent = lNamespaceElement;
				}
			}
			return lRoot;
		}
		#endregion

		#region Type Elements
		#region Concrete Types
		/// <summary>
		/// Each of the concrete class, struct, union and interface-class converters creates its
		/// matching Lite type from the name and leaves location, flags, ancestors, children, type
		/// parameters and attributes to ConvertTypeInternals.
		/// </summary>
		public IClassElement Convert(Class @class) {
			if (@class == null)
				return null;
			LiteClassElement result = new LiteClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IStructElement Convert(Struct @struct) {
			if (@struct == null)
				return null;
			LiteStructElement result = new LiteStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IRefClassElement Convert(ManagedClass @class) {
			if (@class == null)
				return null;
			LiteRefClassElement result = new LiteRefClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IRefStructElement Convert(ManagedStruct @struct) {
			if (@struct == null)
				return null;
			LiteRefStructElement result = new LiteRefStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IValueClassElement Convert(ValueClass @class) {
			if (@class == null)
				return null;
			LiteValueClassElement result = new LiteValueClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IValueStructElement Convert(ValueStruct @struct) {
			if (@struct == null)
				return null;
			LiteValueStructElement result = new LiteValueStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		public IUnionElement Convert(Union union) {
			if (union == null)
				return null;
			LiteUnionElement result = new LiteUnionElement(union.Name);
			ConvertTypeInternals(result, union);
			return result;
		}
		public IInterfaceClassElement Convert(InterfaceClass @class) {
			if (@class == null)
				return null;
			LiteInterfaceClassElement result = new LiteInterfaceClassElement(@class.Name);
			ConvertTypeInternals(result, @class);
			return result;
		}
		public IInterfaceStructElement Convert(InterfaceStruct @struct) {
			if (@struct == null)
				return null;
			LiteInterfaceStructElement result = new LiteInterfaceStructElement(@struct.Name);
			ConvertTypeInternals(result, @struct);
			return result;
		}
		/// <summary>
		/// Modules, interfaces and enumerations do not use ConvertTypeInternals; they list their
		/// steps one by one instead. The cast to TypeDeclaration chooses the ConvertChildren
		/// overload used for type declarations.
		/// </summary>
		public IModuleElement Convert(Module module) {
			if (module == null)
				return null;
			LiteModuleElement result = new LiteModuleElement(module.Name);
			ConvertLocation(result, module);
			ConvertFakeFlag(result, module);
			ConvertMemberFlags(result, module);
			ConvertAncestorTypes(result, module);
			ConvertChildren(result, (TypeDeclaration)module);
			ConvertTypeParameters(result, module);
			ConvertElementAttributes(result, module);
			return result;
		}
		public IInterfaceElement Convert(Interface @interface) {
			if (@interface == null)
				return null;
			LiteInterfaceElement result = new LiteInterfaceElement(@interface.Name);
			ConvertLocation(result, @interface);
			ConvertFakeFlag(result, @interface);
			ConvertMemberFlags(result, @interface);
			ConvertAncestorTypes(result, @interface);
			ConvertChildren(result, (TypeDeclaration)@interface);
			ConvertTypeParameters(result, @interface);
			ConvertElementAttributes(result, @interface);
			return result;
		}
		public IEnumerationElement Convert(Enumeration enumeration) {
			if (enumeration == null)
				return null;
			// Unlike modules and interfaces, an enumeration copies its underlying type and gets no
			// ancestor types.
			LiteEnumerationElement result = new LiteEnumerationElement(enumeration.Name);
			ConvertLocation(result, enumeration);
			ConvertFakeFlag(result, enumeration);
			result.UnderlyingType = enumeration.UnderlyingType;
			ConvertMemberFlags(result, enumeration);
			ConvertChildren(result, (TypeDeclaration)enumeration);
			ConvertTypeParameters(result, enumeration);
			ConvertElementAttributes(result, enumeration);
			return result;
		}
		#endregion
		#region DelegateElement
		/// <summary>
		/// Each entry is cast to MethodPrototype, giving null when it is not one, and the converted
		/// result is passed to AddDelegateMethod as returned, with no null check.
		/// </summary>
		void ConvertDelegateMethods(LiteDelegateElement lElement, IElementCollection delegateMethods) {
			if (lElement == null)
				return;
			for (int i = 0; i < delegateMethods.Count; i++) {
				IElementModifier delegateMethod = Convert(delegateMethods[i] as MethodPrototype) as IElementModifier;
				lElement.AddDelegateMethod(delegateMethod);
			}
		}
		/// <summary>
		/// The return type reference is converted first because the delegate element takes it in
		/// its constructor. The cast throws if the converted type is not a
		/// LiteTypeReferenceExpression. Type parameters, delegate methods, parameters and
		/// attributes are then added in that order.
		/// </summary>
		public IDelegateElement Convert(DelegateDefinition @delegate) {
			if (@delegate == null)
				return null;
			LiteTypeReferenceExpression lTypeReference = (LiteTypeReferenceExpression)Convert(@delegate.MemberTypeReference);
			LiteDelegateElement lElement = new LiteDelegateElement(@delegate.Name, lTypeReference);
			ConvertLocation(lElement, @delegate);
			ConvertFakeFlag(lElement, @delegate);
			ConvertMemberFlags(lElement, @delegate);
			ConvertTypeParameters(lElement, @delegate);
			ConvertDelegateMethods(lElement, ((DelegateDefinition)@delegate).DelegateMethods);
			lElement.AddParameters(ConvertParameters(@delegate.Parameters));
			ConvertElementAttributes(lElement, @delegate);
			return lElement;
		}
		#endregion
		#region ElaboratedTypeElement
		/// <summary>
		/// The location is taken from the source expression rather than from the elaborated
		/// reference itself, so the element's range covers only that expression, while the fake
		/// flag and attributes come from the elaborated node.
		/// </summary>
		public IElaboratedTypeElement Convert(ElaboratedTypeReference elaborated) {
			if (elaborated == null)
				return null;
			LiteExpression lSourceExpression = ConvertExpression(elaborated.SourceExpression);
			LiteElaboratedTypeElement result = new LiteElaboratedTypeElement(lSourceExpression, elaborated.ElaboratedKind);
			ConvertLocation(result, elaborated.SourceExpression);
			ConvertFakeFlag(result, elaborated);
			ConvertElementAttributes(result, elaborated);
			return result;
		}
		#endregion
		#endregion

		#region Parameters
		/// <summary>
		/// The first node is the declared type or member, but a fake second node takes its place
		/// when one is present. Only TypeParameter and TemplateParameter entries are kept as
		/// parameters; null entries and other kinds are dropped. The chosen node is tried as a type
		/// first and then as a member, and the resolved parameters are attached to whichever
		/// succeeds. Null comes back when there are no nodes, the chosen node is not a
		/// LanguageElement, or neither conversion gives a result.
		/// </summary>
		public IElement Convert(TemplateModifier modifier) {
			if (modifier == null || modifier.NodeCount == 0)
				return null;
			LanguageElement sType = modifier.Nodes[0] as LanguageElement;
			if (modifier.NodeCount > 1) {
				LanguageElement sTemplateType = modifier.Nodes[1] as LanguageElement;
				if (sTemplateType != null && sTemplateType.IsFakeNode)
					sType = sTemplateType;
			}
			if (sType == null)
				return null;
			LanguageElementCollection sTemplateParameters = modifier.Parameters;
			LanguageElementCollection sResolvedTemplateParams = new LanguageElementCollection();
			int templateParameterCount = modifier.ParametersCount;
			for (int i = 0; i < templateParameterCount; i++) {
				LanguageElement templateParameterElement = sTemplateParameters[i];
				if (templateParameterElement != null)
					if (templateParameterElement is TypeParameter || templateParameterElement is TemplateParameter)
						sResolvedTemplateParams.Add(templateParameterElement);
			}
			LiteTypeElement lsType = ConvertType(sType);
			if (lsType != null) {
				ConvertTypeOrTemplateParameters(lsType, sResolvedTemplateParams);
				return lsType;
			}
			LiteMemberElement lsMember = ConvertMember(sType);
			if (lsMember != null) {
				ConvertTypeOrTemplateParameters(lsMember, sResolvedTemplateParams);
				return lsMember;
			}
			return null;
		}
		#region ParameterElements
		/// <summary>
		/// The type reference is converted before the parameter kind is known. Extension-method
		/// parameters keep it, implicitly typed lambda parameters are built from the name alone,
		/// and every other parameter goes through CreateParameterElement. The direction and local
		/// declaration flags are copied after construction, whichever kind was created.
		/// </summary>
		public IParameterElement Convert(Param param) {
			if (param == null)
				return null;
			LiteTypeReferenceExpression lTypeReference = Convert(param.MemberTypeReference) as LiteTypeReferenceExpression;
			LiteParameterElement lElement = null;
			if (param is ExtensionMethodParam)
				lElement = new LiteExtensionMethodParam(param.Name, lTypeReference);
			else if (param is LambdaImplicitlyTypedParam)
				lElement = new LiteLambdaImplicitlyTypedParam(param.Name);
			else
				lElement = CreateParameterElement(param, lTypeReference);
			ConvertLocation(lElement, param);
			ConvertFakeFlag(lElement, param);
			lElement.Direction = param.Direction;
			ConvertLocalDeclarationFlags(lElement, param);
			ConvertElementAttributes(lElement, param);
			return lElement;
		}
		#endregion
		#region TypeParameter, TypeParameterConstraint
		/// <summary>
		/// A type reference in the first detail node becomes ConstraintReference. The constraint
		/// list is filled separately by ConvertTypeParameterConstraints.
		/// </summary>
		public ITypeParameter Convert(TypeParameter param) {
			if (param == null)
				return null;
			LiteTypeParameterElement result = new LiteTypeParameterElement(param.Name);
			ConvertLocation(result, param);
			ConvertFakeFlag(result, param);
			if (param.DetailNodeCount > 0 && param.DetailNodes[0] is TypeReferenceExpression)
				result.ConstraintReference = Convert((TypeReferenceExpression)param.DetailNodes[0]) as LiteTypeReferenceExpression;
			ConvertTypeParameterConstraints(result, param);
			ConvertElementAttributes(result, param);
			result.Direction = param.Direction;
			return result;
		}
		/// <summary>
		/// The ElementType value picks one of three template parameter classes, and any other value
		/// gives null. The default value is converted before the switch, so that happens even when
		/// null is then returned.
		/// </summary>
		public ITypeParameter Convert(TemplateParameter param) {
			if (param == null)
				return null;
			string name = param.Name;
			LiteExpression defaultValue = ConvertExpression(param.DefaultValue);
			LiteTemplateParameterElement lElement = null;
			switch(param.ElementType) {
				case LanguageElementType.NamedTemplateParam:
					lElement = new LiteNamedTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.ClassTemplateParam:
					lElement = new LiteClassTemplateParameterElement(name, defaultValue);
					break;
				case LanguageElementType.NestedTemplateParam:
					lElement = new LiteNestedTemplateParameterElement(name, defaultValue);
					break;
			}
			if (lElement == null)
				return null;
			// Parameters of a nested template parameter are converted through ConvertElementList,
			// which skips entries it cannot convert, and each one is added with an as-cast to
			// LiteElement.
			if (lElement is LiteNestedTemplateParameterElement && param is NestedTemplateParameter) {
				NestedTemplateParameter nestedParamter = (NestedTemplateParameter)param;
				LiteNestedTemplateParameterElement nested = (LiteNestedTemplateParameterElement)lElement;
				IElementCollection children = ConvertElementList(nestedParamter.Parameters);
				if (children != null) {
					for (int i = 0; i < children.Count; i++)
						nested.AddParameter(children[i] as LiteElement);
				}
			}
			ConvertLocation(lElement, param);
			ConvertFakeFlag(lElement, param);
			return lElement;
		}
		/// <summary>
		/// Named constraints carry a converted type reference; the new, class and struct kinds
		/// carry nothing beyond location and fake flag.
		/// </summary>
		public ITypeParameterConstraint Convert(TypeParameterConstraint constraint) {
			if (constraint == null)
				return null;
			LiteTypeParameterConstraintElement result = null;
			if (constraint is NewTypeParameterConstraint)
				result = new LiteNewTypeParameterConstraintElement();
			else if (constraint is ClassTypeParameterConstraint)
				result = new LiteClassTypeParameterConstraintElement();
			else if (constraint is StructTypeParameterConstraint)
				result = new LiteStructTypeParameterConstraintElement();
			else if (constraint is NamedTypeParameterConstraint) {
				TypeReferenceExpression typeReference = ((NamedTypeParameterConstraint)constraint).TypeReference;
				LiteTypeReferenceExpression lTypeReference = (LiteTypeReferenceExpression)Convert(typeReference);
				result = new LiteNamedTypeParameterConstraintElement(lTypeReference);
			}
			ConvertLocation(result, constraint);
			ConvertFakeFlag(result, constraint);
			return result;
		}
		#endregion
		#region MethodElements
		/// <summary>
		/// In each of these factories the prototype flag picks a declaration-only class over a full
		/// element. Constructors take an initializer and functions take a return type; destructors,
		/// finalizers and procedures take only a name.
		/// </summary>
		LiteMethodElement CreateConstructorElement(string name, LiteConstructorInitializerElement initializer, bool prototype) {
			if (prototype)
				return new LiteConstructorPrototype(name, initializer);
			return new LiteConstructorElement(name, initializer);
		}
		LiteMethodElement CreateDestructorElement(string name, bool prototype) {
			if (prototype)
				return new LiteDestructorPrototype(name);
			return new LiteDestructorElement(name);
		}
		LiteMethodElement CreateFinalizerElement(string name, bool prototype) {
			if (prototype)
				return new LiteFinalizerPrototype(name);
			return new LiteFinalizerElement(name);
		}
		LiteMethodElement CreateFunctionElement(string name, LiteTypeReferenceExpression type, bool prototype) {
			if (prototype)
				return new LiteFunctionPrototype(name, type);
			return new LiteFunctionElement(name, type);
		}
		LiteMethodElement CreateProcedureElement(string name, bool prototype) {
			if (prototype)
				return new LiteProcedurePrototype(name);
			return new LiteProcedureElement(name);
		}
		/// <summary>
		/// MethodType chooses the element class. A static constructor always becomes a type
		/// initializer, whatever the prototype flag says. Operators and conversions become
		/// functions when they have a return type and procedures when they do not. A MethodType not
		/// listed here leaves element null, and null is returned before any further step runs.
		/// </summary>
		public IMethodElement Convert(Method method) {
			if (method == null)
				return null;
			LiteMethodElement element = null;
			string name = method.Name;
			bool prototype = method is MethodPrototype;
			switch (method.MethodType) {
				case MethodTypeEnum.Constructor:
					if (method.IsStatic)
						element = new LiteTypeInitializerElement(name);
					else {
						LiteConstructorInitializerElement initializer = null;
						if (method.Initializer != null) {
							// A complex initializer is not passed to the constructor. The
							// constructor is created with none, and each ConstructorInitializer
							// among its detail nodes is converted and added as a child, so a
							// constructor can hold several initializers.
							if (method.Initializer is ComplexConstructorInitializer) {
								element = CreateConstructorElement(name, null, prototype);
								ComplexConstructorInitializer complexInitializer = (ComplexConstructorInitializer)method.Initializer;
								for (int i = complexInitializer.DetailNodeCount, j = 0; j < i; j++) {
									ConstructorInitializer ctorInit = complexInitializer.DetailNodes[j] as ConstructorInitializer;
									if (ctorInit != null) {
										initializer = Convert(ctorInit) as LiteConstructorInitializerElement;
										if (initializer != null)
											element.AddChild(initializer);
									}
								}
							}
							else {
								initializer = Convert(method.Initializer) as LiteConstructorInitializerElement;
								element = CreateConstructorElement(name, initializer, prototype);
							}
						}
						else
							element = CreateConstructorElement(name, initializer, prototype);
					}
					break;
				case MethodTypeEnum.Destructor:
					element = CreateDestructorElement(name, prototype);
					break;
				case MethodTypeEnum.Finalizer:
					element = CreateFinalizerElement(name, prototype);
					break;
				case MethodTypeEnum.Function:
					LiteTypeReferenceExpression lTypeReference = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
					element = CreateFunctionElement(name, lTypeReference, prototype);
					break;
				case MethodTypeEnum.Procedure:
					element = CreateProcedureElement(name, prototype);
					break;
				case MethodTypeEnum.Operator:
				case MethodTypeEnum.Conversion:
					if (method.MemberTypeReference != null) {
						LiteTypeReferenceExpression lTypeRef = (LiteTypeReferenceExpression)Convert(method.MemberTypeReference);
						element = CreateFunctionElement(name, lTypeRef, prototype);
					}
					else
						element = CreateProcedureElement(name, prototype);
					break;
			}
			if (element == null)
				return null;
			ConvertLocation(element, method);
			ConvertFakeFlag(element, method);
			// The implicit variable is parented to the new method element before it is stored, so
			// its parent refers to the Lite method rather than to nothing.
			if (method.HasImplicitVariable) {
				IBaseVariable lsImplicitVariable = ConvertBaseVariable(method.ImplicitVariable);
				IElementModifier elementModifier = lsImplicitVariable as IElementModifier;
				if (elementModifier != null)
					elementModifier.SetParent(element);
				element.ImplicitVariable = lsImplicitVariable;
			}
			ConvertMemberFlags(element, method);
			ConvertMethodFlags(element, method);
			ConvertMemberQualifier(element, method);
			element.AddParameters(ConvertParameters(method.Parameters));
			ConvertTypeParameters(element, method);
			ConvertImplementsAndHandles(element, method);
			// Body nodes are converted only when the method has no project, the project has no
			// cache, or the cache keeps methods. Otherwise the element keeps its signature, flags
			// and attributes but has no body.
			ProjectSourceModelCache modelCache = GetProjectSourceModelCache(method.Project);
			if (method.Project == null || modelCache == null || modelCache.KeepMethods)
				ConvertElementNodes(element, method, method.Nodes);
			element.IsAsynchronous = method.IsAsynchronous;
			ConvertElementAttributes(element, method);
			return element;
		}
		/// <summary>
		/// The first node, when it is an Expression, becomes the invoke target; Target is passed
		/// through unchanged, and the converted arguments are appended in source order.
		/// </summary>
		public IConstructorInitializerElement Convert(ConstructorInitializer initializer) {
			if (initializer == null)
				return null;
			LiteExpression lInvokeTargetExpression = null;
			if (initializer.NodeCount > 0)
				lInvokeTargetExpression = ConvertExpression(initializer.Nodes[0] as Expression);
			LiteConstructorInitializerElement result = new LiteConstructorInitializerElement(lInvokeTargetExpression, initializer.Target);
			ConvertLocation(result, initializer);
			ConvertFakeFlag(result, initializer);
			LiteExpression[] argumentExpressions = ConvertExpressions(initializer.Arguments);
			if (argumentExpressions != null) {
				for (int i = 0; i < argumentExpressions.Length; i++)
					result.AddArgument(argumentExpressions[i]);
			}
			return result;
		}
		#endregion
		#region PropertyElement
		/// <summary>
		/// Indexed properties become indexer elements that carry their own parameters. Accessors
		/// are converted only when present, through the Get and Set overloads, which name them from
		/// the parent property.
		/// </summary>
		public IPropertyElement Convert(Property property) {
			if (property == null)
				return null;
			LitePropertyElement result = null;
			LiteTypeReferenceExpression lypeReference = (LiteTypeReferenceExpression)Convert(property.MemberTypeReference);
			if (property.IsIndexed) {
				LiteIndexerPropertyElement indexerElement = new LiteIndexerPropertyElement(property.Name, lypeReference);
				indexerElement.AddParameters(ConvertParameters(property.Parameters));
				result = indexerElement;
			}
			else
				result = new LitePropertyElement(property.Name, lypeReference);
			ConvertLocation(result, property);
			ConvertFakeFlag(result, property);
			ConvertImplementsAndHandles(result, property);
			if (property.Getter != null)
				result.GetMethod = Convert(property.Getter);
			if (property.Setter != null)
				result.SetMethod = Convert(property.Setter);
			result.IsAutoImplemented = property.IsAutoImplemented;
			result.Initializer = ConvertExpression(property.Initializer);
			ConvertMemberFlags(result, property);
			ConvertMemberQualifier(result, property);
			ConvertElementAttributes(result, property);
			return result;
		}
		/// <summary>
		/// The name is "get_" followed by the parent property's name, so a property Count gives
		/// "get_Count". Null comes back when the parent is not a Property. A type reference on the
		/// getter makes a function element; without one the getter becomes a procedure.
		/// </summary>
		public IMethodElement Convert(Get getter) {
			if (getter == null)
				return null;
			Property parentProperty = getter.Parent as Property;
			if (parentProperty == null)
				return null;
			string name = string.Format("get_{0}", parentProperty.Name);
			LiteTypeReferenceExpression type = null;
			IHasType hasType = getter;
			if (hasType != null && hasType.Type is TypeReferenceExpression)
				type = (LiteTypeReferenceExpression)Convert(hasType.Type as TypeReferenceExpression);
			LiteMethodElement element = null;
			if (type == null)
				element = new LiteProcedureElement(name);
			else
				element = new LiteFunctionElement(name, type);
			ConvertLocation(element, getter);
			ConvertFakeFlag(element, getter);
			if (getter.HasImplicitVariable)
				element.ImplicitVariable = ConvertBaseVariable(getter.ImplicitVariable);
			// Parameters are set only when the collection is non-empty, so an accessor without
			// parameters keeps the element's default parameter list.
			LanguageElementCollection getterParameters = GetGetterParameters(getter);
			if (getterParameters != null && getterParameters.Count > 0) {
				LiteParameterElementCollection lsParameters = ConvertParameters(getterParameters);
				element.SetParameters(lsParameters);
			}
			ConvertMemberFlags(element, getter);
			ProjectSourceModelCache modelCache = GetProjectSourceModelCache(getter.Project);
			if (getter.Project == null || modelCache == null || modelCache.KeepMethods)
				ConvertElementNodes(element, getter, getter.Nodes);
			ConvertElementAttributes(element, getter);
			return element;
		}
		/// <summary>
		/// Collects the detail nodes that the Param type filter accepts, in their order. The result
		/// is an empty collection, not null, when the element has no such nodes, and the foreach
		/// casts each kept node to Param.
		/// </summary>
		LanguageElementCollection GetElementParametersCore(LanguageElement element) {
			if (element == null)
				return null;
			LanguageElementCollection result = new LanguageElementCollection();
			ElementTypeFilter paramFilter = new ElementTypeFilter(typeof(Param));
			IElementCollection childElements = new IElementCollection();
			childElements.AddRange(element.DetailNodes);
			childElements = paramFilter.Apply(childElements);
			if (childElements != null && childElements.Count > 0) {
				foreach (Param param in childElements)
					result.Add(param);
			}
			return result;
		}
		/// <summary>
		/// Parameters found among the detail nodes take priority; the accessor's Parameters
		/// property is used only when none are found.
		/// </summary>
		LanguageElementCollection GetEventAccessorParameters(EventAccessor accessor) {
			if (accessor == null)
				return null;
			LanguageElementCollection params1 = GetElementParametersCore(accessor);
			if (params1 == null || params1.Count == 0)
				params1 = accessor.Parameters;
			return params1;
		}
		/// <summary>
		/// Follows the same rule as the getter: parameters among the detail nodes come first, then
		/// the setter's Parameters property.
		/// </summary>
		LanguageElementCollection GetSetterParameters(Set setter) {
			if (setter == null)
				return null;
			LanguageElementCollection params1 = GetElementParametersCore(setter);
			if (params1 == null || params1.Count == 0)
				params1 = setter.Parameters;
			return params1;
		}
		LanguageElementCollection GetGetterParameters(Get getter) {
			if (getter == null)
				return null;
			LanguageElementCollection params1 = GetElementParametersCore(getter);
			if (params1 == null || params1.Count == 0)
				params1 = getter.Parameters;
			return params1;
		}
		/// <summary>
		/// A setter always becomes a procedure named "set_" followed by the property name, with no
		/// return type. Its parameters, implicit variable and body follow the same rules as the
		/// getter.
		/// </summary>
		public IMethodElement Convert(Set setter) {
			if (setter == null)
				return null;
			Property parentProperty = setter.Parent as Property;
			if (parentProperty == null)
				return null;
			string name = string.Format("set_{0}", parentProperty.Name);
			LiteMethodElement element = new LiteProcedureElement(name);
			ConvertLocation(element, setter);
			ConvertFakeFlag(element, setter);
			if (setter.HasImplicitVariable)
				element.ImplicitVariable = ConvertBaseVariable(setter.ImplicitVariable);
			LanguageElementCollection setterParameters = GetSetterParameters(setter);
			if (setterParameters != null && setterParameters.Count > 0) {
				LiteParameterElementCollection lsParameters = ConvertParameters(setterParameters);
				element.SetParameters(lsParameters);
			}
			ConvertMemberFlags(element, setter);
			ProjectSourceModelCache modelCache = GetProjectSourceModelCache(setter.Project);
			if (setter.Project == null || modelCache == null || modelCache.KeepMethods)
				ConvertElementNodes(element, setter, setter.Nodes);
			ConvertElementAttributes(element, setter);
			return element;
		}
		#endregion
		#region EventElement
		/// <summary>
		/// Only delegate definitions and variables are converted; other implicit elements are
		/// ignored. The continue keeps an item that is a delegate definition from also being tested
		/// as a variable.
		/// </summary>
		void ConvertEventImplicitElements(LiteEventElement element, IElementCollection implicitElements) {
			if (element == null || implicitElements == null)
				return;
			for (int i = 0; i < implicitElements.Count; i++) {
				DelegateDefinition delegateDefinition = implicitElements[i] as DelegateDefinition;
				if (delegateDefinition != null) {
					element.AddImplicitElement(Convert(delegateDefinition));
					continue;
				}
				Variable variable = implicitElements[i] as Variable;
				if (variable != null)
					element.AddImplicitElement(Convert(variable));
			}
		}
		/// <summary>
		/// Parameters are set only when present and non-empty, and the initializer and the add,
		/// remove and raise accessors are each converted only when the event has them. Implicit
		/// elements are added before the member flags, qualifier and attributes are copied.
		/// </summary>
		public IEventElement Convert(Event @event) {
			if (@event == null)
				return null;
			LiteTypeReferenceExpression lTypeReference = (LiteTypeReferenceExpression)Convert(@event.MemberTypeReference);
			LiteEventElement result = new LiteEventElement(@event.Name, lTypeReference);
			ConvertLocation(result, @event);
			ConvertFakeFlag(result, @event);
			ConvertImplementsAndHandles(result, @event);
			LanguageElementCollection @params = @event.Parameters;
			if (@params != null && @params.Count > 0) {
				LiteParameterElementCollection lparams = ConvertParameters(@params);
				result.SetParameters(lparams);
			}
			if (@event.Initializer != null)
				result.Initializer = ConvertExpression(@event.Initializer);
			if (@event.Adder != null)
				result.AddMethod = Convert(@event.Adder);
			if (@event.Remover != null)
				result.RemoveMethod = Convert(@event.Remover);
			if (@event.Raise != null)
				result.RaiseMethod = Convert(@event.Raise);
			ConvertEventImplicitElements(result, @event.ImplicitElements);
			ConvertMemberFlags(result, @event);
			ConvertMemberQualifier(result, @event);
			ConvertElementAttributes(result, @event);
			return result;
		}
		#endregion
		#endregion
		#endregion
	}
}
