/*
 * Works out the type element that each kind of expression node stands for. The Resolve overloads
 * mostly return null for null input and get their result in one of three ways: by resolving a
 * sub-expression again through ResolveExpression, by looking up a fixed core type such as Boolean,
 * String or Type, or by taking the element type of the first declaration found. Method calls try
 * declaration and overload lookup first, then extension methods, then built-in casts and the
 * makeref/reftype/refvalue forms. Several Visual Basic paths treat parentheses as indexing, and
 * one builds fake AsEnumerable/ElementAtOrDefault calls. The cache helpers key results either by a
 * metadata signature or by the expression itself, and ResolveExpressionWithoutCache shares a
 * counter that caps how deep resolution may nest.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		#region ResolveAnonymousType
		/// <summary>
		/// Builds a new anonymous type element on every call and parents it where
		/// GetParentForObjectInitializer points. It adds one member for each non-null initializer
		/// for which GetAnonymousTypeMember returns a member, and drops the rest. For example, two
		/// initializers that both yield members give two members. An initializer list with nothing
		/// usable still returns the empty type element, not null.
		/// </summary>
		IElement ResolveAnonymousType(IObjectInitializerExpression init) {
			if(init == null)
				return null;
			LiteAnonymousTypeElement anotATY = new LiteAnonymousTypeElement();
			IElement parentNode = GetParentForObjectInitializer(init);
			anotATY.SetParent(parentNode);
			IExpressionCollection initializers = init.Initializers;
			int count = initializers.Count;
			for(int i = 0; i < count; i++) {
				IExpression expr = initializers[i];
				if(expr == null)
					continue;
				LiteMemberElement ch = GetAnonymousTypeMember(expr);
				if(ch != null) {
					anotATY.AddMember(ch);
				}
			}
			return anotATY;
		}
		#endregion 
		#region ResolveMethodCall
		/// <summary>
		/// Treats a call whose source is a plain reference naming a built-in type as a conversion
		/// to that type, resolved by its full name. This applies only in languages that support
		/// root members. Any other call returns null, so the caller goes on to the
		/// makeref/reftype/refvalue checks.
		/// </summary>
		IElement ResolveMethodCallTypeCast(IMethodCallExpression expression) {
			if(expression == null)
				return null;
			IReferenceExpression refExpr = expression.Source as IReferenceExpression;
			if(refExpr == null)
				return null;
			if(!ParserServices.SupportsRootMembers(expression))
				return null;
			if(ParserServices.IsBuiltInType(refExpr)) {
				string fullTypeName = ParserServices.GetFullTypeName(refExpr);
				return ResolveType(expression, fullTypeName);
			}
			return null;
		}
		#endregion
		#region ResolveObjectCreationExpression
		/// <summary>
		/// An object creation with no type expression is an anonymous type built from its
		/// initializer. Otherwise the declaration lookup must find at least one element, or the
		/// result is null, even though the type that is returned comes from resolving the type
		/// expression.
		/// </summary>
		public IElement Resolve(IObjectCreationExpression expression) {
			if(expression == null)
				return null;
			IExpression objectTypeExpr = expression.ObjectType;
			if(objectTypeExpr == null) {
				IObjectInitializerExpression initializer = expression.ObjectInitializer;
				if(initializer != null) {
					return ResolveAnonymousType(initializer);
				}
				return null;
			}
			IElementCollection found = FindElementDeclarations(expression);
			if(found == null || found.Count == 0)
				return null;
			IElement result = ResolveExpression(objectTypeExpr);
			if(result == null)
				return null;
			// wrapPointers is false only for native C++ creation, meaning the expression is
			// neither a managed creation nor a lite element. The flag matters only when the
			// language lacks implicit pointers, because then the resolved type is wrapped in a new
			// type reference; otherwise the bare type is returned.
			bool wrapPointers = true;
			if(ParserServices.IsInCPlusPlus(expression) && !(expression is ManagedObjectCreationExpression) && !(expression is LiteElement))
				wrapPointers = false;
			if(!ParserServices.SupportsImplicitPointers(expression)) {
				return LiteModelUtils.CreateTypeReferenceExpression(result, true, wrapPointers);
			}
			return result;
		}
		#endregion
		#region ResolveTypeCastExpression
		public IElement Resolve(ITypeCastExpression expression) {
			if(expression == null)
				return null;
			// A cast's type is the target type expression alone; the operand being cast is never
			// resolved.
			IExpression LHS = expression.TypeReference;
			if(LHS == null)
				return null;
			return ResolveExpression(LHS);
		}
		#endregion
		#region ResolveConditionalTypeCast
		public IElement Resolve(IConditionalTypeCast expression) {
			if(expression == null)
				return null;
			// Only the right side, the type named after the conditional cast operator, gives the
			// result.
			IExpression rightSide = expression.RightSide;
			if(rightSide == null)
				return null;
			return ResolveExpression(rightSide);
		}
		#endregion
		#region ResolveTypeCheckExpression
		public IElement Resolve(ITypeCheckExpression expression) {
			if(expression == null)
				return null;
			// A type check always yields Boolean, whatever the checked operand or type is.
			return Resolve(expression, PrimitiveType.Boolean);
		}
		#endregion
		#region ResolveTypeReferenceExpression
		/// <summary>
		/// Checks run in a fixed order: dynamic, then element-typed or nullable references, then
		/// anonymous type references, then unqualified names, global-qualified names,
		/// alias-qualified names, names qualified by a resolvable source, and finally
		/// full-signature lookups. Each successful branch activates generics against this
		/// expression, except the alias branch.
		/// </summary>
		public IElement Resolve(ITypeReferenceExpression expression) {
			if(expression == null)
				return null;
			// Dynamic references all map to the one shared DynamicTypeElement.
			if(expression.IsDynamic)
				return DynamicTypeElement;
			// Arrays, pointers and nullable types come back as the reference expression itself, so
			// callers see the composite type rather than the type of its element.
			if(expression.HasElementType || expression.IsNullable)
				return expression;
			IElement start = GetResolvePoint(expression);
			// The anonymous type may be attached to the expression or to its resolve point; the
			// expression is checked first.
			IAnonymousTypeReferenceExpression atr = expression as IAnonymousTypeReferenceExpression;
			if(atr == null)
				atr = start as IAnonymousTypeReferenceExpression;
			if(atr != null)
				return atr.AnonymousType;
			IExpression source = expression.Source;
			if(source == null) {
				// An unqualified name is resolved from the resolve point by its signature part,
				// with the first declaration as a fallback. A result that is neither a type nor a
				// namespace is accepted only if ResolveTypeDefField maps it to a declared type;
				// otherwise the name does not resolve.
				IElement type = ResolveType(start, LiteModelUtils.GetSignaturePart(expression));
				if(type == null) {
					type = FindFirstElementDeclaration(expression);
				}
				if(!ElementFilters.IsTypeOrNamespace(type)) {
					IElement declarationType = ResolveTypeDefField(type);
					if(declarationType != null)
						type = declarationType;
					else
						return null;
				}
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, type, expression);
			}
			// A global-qualified name is looked up by its full name and must name a type or
			// namespace.
			if(SourceModelUtils.IsGlobalReferenceExpression(source as IReferenceExpression)) {
				IElement declaration = FindElementByFullName(start, LiteModelUtils.GetSignaturePart(expression));
				if(declaration == null || !ElementFilters.IsTypeOrNamespace(declaration))
					return null;
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, declaration, expression);
			}
			IQualifiedAliasExpression q = source as IQualifiedAliasExpression;
			if(q != null) {
				// An alias-qualified name returns the first alias match as it is. If nothing
				// matches, it falls through to ordinary source resolution.
				IElementCollection aliasFound = FindExpressionDeclarationInAlias(q, expression);
				if(aliasFound != null && aliasFound.Count > 0) {
					return aliasFound[0];
				}
			}
			IElement sourceElement = ResolveExpression(source);
			if(sourceElement != null) {
				System.Collections.Generic.IEnumerable<NamespaceInfo> aliases;
				// When the source resolves to a XAML xmlns alias, the name is searched inside the
				// namespaces that alias maps to before the normal member search.
				if(XamlNamespaceHelper.IsXmlnsAliasDeclaration(sourceElement, out aliases)) {
					IElement declaration = FindDeclarationInsideNamespaces(aliases, expression, expression.Name);
					if(declaration != null)
						return declaration;
				}
				string name = LiteModelUtils.GetSignaturePart(expression);
				bool isCaseSensitive = IsLanguageCaseSensitive(expression);
				// Members named like the signature part are searched inside the source element. A
				// declaration whose name matches under the language's case rule is preferred;
				// otherwise the first one is taken. For example, in a case-sensitive language with
				// declarations Foo and foo and the name foo, foo is chosen.
				IElementCollection declarations = FindDeclarationsInContext(sourceElement, expression, null, name, false, false);
				if(declarations != null && declarations.Count > 0) {
					IElement found = declarations.FirstOrDefault(d => LiteModelUtils.NamesMatch(d, name, isCaseSensitive, true));
					if(found == null)
						found = declarations[0];
					return GenericElementActivator.ActivateGenericElementIfNeeded(this, found, expression);
				}
				else if(sourceElement is INamespaceElement) {
					INamespaceElement ns = (INamespaceElement)sourceElement;
					IElement element = FindElementByFullName(expression, GetFullName(new string[] { ns.FullName, name }));
					if(element != null) {
						return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
					}
				}
			}
			// This last fallback applies only when HasCleanReferences holds. It tries the full
			// signature as an element name and then as a type. A field that comes back from
			// ResolveType is turned into a type with CreateTypeForTypeDef when possible.
			if(QualifiedExpressionHelper.HasCleanReferences(expression)) {
				IElement element = FindElementByFullName(start, expression.FullSignature);
				if(element != null) {
					return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				}
				element = ResolveType(start, expression.FullSignature);
				if(element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
					if(element is IFieldElement) {
						IElement newType = CreateTypeForTypeDef(element as IFieldElement);
						if(newType != null)
							return newType;
					}
					return element;
				}
			}
			return null;
		}
		#endregion 
		#region ResolvePrimitiveType
		/// <summary>
		/// The primitive kind is turned into a full type name and looked up from start with
		/// ResolveCoreType, so the result depends on what is visible from start.
		/// </summary>
		public IElement Resolve(IElement start, PrimitiveType type) {
			if(start == null)
				return null;
			string typeName = PrimitiveTypeUtils.GetFullTypeName(type);
			return ResolveCoreType(start, typeName);
		}
		public IElement Resolve(IPrimitiveExpression expression) {
			if(expression == null)
				return null;
			// The literal's primitive type is resolved first, and the language-specific pointer
			// adjustment is applied to it afterwards, as is also done for binary operators.
			IElement type = Resolve(expression, expression.PrimitiveType);
			return ResolveLanguagePointerType(expression, type);
		}
		#endregion ResolvePrimitiveType
		#region ResolveThisReference
		/// <summary>
		/// Inside a generic type that is not yet activated, this resolves to the type activated
		/// with its own type parameters. For example, in Foo&lt;T&gt; the result is Foo&lt;T&gt;
		/// and not the open template. A parent that is a qualified element reference skips the
		/// activation and returns the plain type.
		/// </summary>
		public IElement Resolve(IThisReferenceExpression expression) {
			if(expression == null)
				return null;
			IElement type = FindThisType(expression);
			if(type == null)
				return null;
			IGenericElement type2 = type as IGenericElement;
			if(type2 == null || type2.IsActivatedGeneric || type2.TypeParameters == null || expression.Parent is IQualifiedElementReferenceExpression)
				return type;
			LiteTypeReferenceExpressionCollection args = new LiteTypeReferenceExpressionCollection();
			for(int i = 0; i < type2.TypeParameters.Count; i++) {
				// Type parameters whose type or reference can't be built are skipped, so the list
				// of arguments can be shorter than the list of parameters.
				IElement paramType = CreateTypeParameterType(type2.TypeParameters[i]);
				if(paramType == null)
					continue;
				ITypeReferenceExpression param = LiteModelUtils.CreateTypeReferenceExpression(paramType);
				if(param == null)
					continue;
				IElementModifier param2 = param as IElementModifier;
				// Each argument is parented to the this expression so that resolving it later
				// starts from this location.
				if(param2 != null)
					param2.SetParent(expression);
				args.Add(param);
			}
			return GenericElementActivator.ActivateGenericElementIfNeeded(type, args);
		}
		#endregion ResolveThisReference
		#region ResolveBaseReference
		public IElement Resolve(IBaseReferenceExpression expression) {
			if(expression == null)
				return null;
			return FindBaseType(expression);
		}
		#endregion ResolveBaseReference
		/// <summary>
		/// Sets the fake flag on a lite element and then recurses through its Children. This lets
		/// synthesized nodes be told apart from parsed source, as TryToResolveEnumerableIndexer
		/// does with IsFakeNode.
		/// </summary>
		void MarkAsFakeNode(LiteElement element) {
			if(element == null)
				return;
			element.SetFakeFlag(true);
			IElementCollection childCollection = element.Children;
			if(childCollection == null)
				return;
			foreach(LiteElement child in childCollection) {
				MarkAsFakeNode(child);
			}
		}
		/// <summary>
		/// The same recursive marking for language elements, covering both the Nodes and the
		/// DetailNodes lists.
		/// </summary>
		void MarkAsFakeNode(LanguageElement element) {
			if(element == null)
				return;
			element.SetFakeFlag(true);
			NodeList nodes = element.Nodes;
			if(nodes != null) {
				foreach(LanguageElement node in nodes) {
					MarkAsFakeNode(node);
				}
			}
			NodeList detailNodes = element.DetailNodes;
			if(detailNodes != null) {
				foreach(LanguageElement node in detailNodes) {
					MarkAsFakeNode(node);
				}
			}
		}
		/// <summary>
		/// Builds a synthetic call source.name(arguments) from clones of the source and the
		/// arguments, so the real tree is not changed. The call is marked fake and parented so that
		/// lookups run in the caller's scope. It returns null for a null source or an empty name.
		/// Only the lite branch copies the source's file and ranges onto the new nodes.
		/// </summary>
		IMethodCallExpression GetMethodCall(IExpression source, IExpressionCollection arguments, string name, IElement parent) {
			if(source == null || string.IsNullOrEmpty(name))
				return null;
			LiteElement liteSource = source as LiteElement;
			if(liteSource != null) {
				LiteExpression newObject = liteSource.Clone() as LiteExpression;
				LiteMethodReferenceExpression methodRef = new LiteMethodReferenceExpression(source.Clone() as LiteExpression, name);
				methodRef.AddLocation(source.FirstFile as SourceFile, source.FirstRange, source.FirstNameRange);
				LiteMethodCallExpression items = new LiteMethodCallExpression(methodRef);
				items.AddLocation(source.FirstFile as SourceFile, source.FirstRange, source.FirstNameRange);
				MarkAsFakeNode(items);
				if(arguments != null) {
					foreach(IExpression arg in arguments) {
						LiteExpression newArg = arg == null ? null : arg.Clone() as LiteExpression;
						if(newArg != null)
							items.AddArgument(newArg);
					}
				}
				items.SetParent(parent);
				return items;
			}
			else {
				Expression newObject = source.Clone() as Expression;
				MethodReferenceExpression methodRef = new MethodReferenceExpression(source.Clone() as Expression, name);
				MethodCallExpression items = new MethodCallExpression(methodRef);
				MarkAsFakeNode(items);
				foreach(IExpression arg in arguments) {
					Expression newArg = arg == null ? null : arg.Clone() as Expression;
					if(newArg != null)
						items.AddArgument(newArg);
				}
				items.SetParent(parent as LanguageElement);
				return items;
			}
		}
		/// <summary>
		/// In Visual Basic, resolves x(i) on an enumerable, where there is a single argument of
		/// type Int32, to the element type. The order is: the source itself is IEnumerable(Of T),
		/// giving T; the source is the non-generic IEnumerable, giving Object; then base types are
		/// checked; last, the element type is taken from synthesized AsEnumerable() and
		/// ElementAtOrDefault(i) calls. Returns true with the result set when any of these
		/// succeeds.
		/// </summary>
		bool TryToResolveEnumerableIndexer(IElement start, IElement sourceElement, IExpressionCollection arguments, out IElement result) {
			result = null;
			if(start == null || sourceElement == null || arguments == null || arguments.Count != 1)
				return false;
			ITypeElement sourceType = sourceElement as ITypeElement;
			if(sourceType == null)
				return false;
			if(!IsInVisualBasic(start))
				return false;
			IExpression args0 = arguments[0];
			if(args0 == null)
				return false;
			ITypeElement argsType = ResolveExpression(args0) as ITypeElement;
			if(argsType == null || !argsType.Is("System.Int32"))
				return false;
			// Matches only the generic definition whose full name is IEnumerable`1 and which has
			// exactly one activated type argument, then resolves that argument. For example,
			// IEnumerable(Of Integer) gives Integer.
			Func<ITypeElement, IElement> makeResult = (ITypeElement type) => {
				if(type == null || type.FullName != "System.Collections.Generic.IEnumerable`1")
					return null;
				var activatedTypeParameters = type.TypeParameters;
				if(activatedTypeParameters == null || activatedTypeParameters.Count != 1)
					return null;
				var activatedTypeParameter = type.TypeParameters[0];
				if(activatedTypeParameter == null || activatedTypeParameter.ActivatedType == null)
					return null;
				return ResolveExpression(activatedTypeParameter.ActivatedType);
			};
			IElement typeResult = makeResult(sourceType);
			if(typeResult != null) {
				result = typeResult;
				return true;
			}
			if(sourceType.FullName == "System.Collections.IEnumerable") {
				result = ResolveSystemObject(start);
				return true;
			}
			ITypeElement[] baseTypes = ResolveAllBaseTypes(sourceType);
			if(baseTypes != null) {
				// A generic IEnumerable base wins at once. A non-generic base only records Object
				// and the scan goes on, so a later generic base can still give the more precise
				// element type.
				foreach(ITypeElement baseType in baseTypes) {
					if(baseType != null) {
						typeResult = makeResult(baseType);
						if(typeResult != null) {
							result = typeResult;
							return true;
						}
						if(baseType.FullName == "System.Collections.IEnumerable") {
							result = ResolveSystemObject(start);
						}
					}
				}
				if(result != null)
					return true;
			}
			// Nothing is synthesized from a node that is already fake, which keeps the synthesized
			// calls from starting this path again on themselves.
			IMethodCallExpression asEnumerableMethodCall = start.IsFakeNode ? null : GetMethodCall(start as IExpression, new LiteExpressionCollection(), "AsEnumerable", start.Parent);
			if(asEnumerableMethodCall != null) {
				IElementCollection methodCallDeclarations = FindMethodDeclarations(asEnumerableMethodCall, false);
				if(methodCallDeclarations != null && methodCallDeclarations.Count != 0) {
					// ElementAtOrDefault is built on top of the AsEnumerable call, and the
					// declaration found for it supplies the element type.
					IMethodCallExpression elementAtMethodCall = GetMethodCall(asEnumerableMethodCall, arguments, "ElementAtOrDefault", start.Parent);
					if(elementAtMethodCall != null)
						methodCallDeclarations = FindMethodDeclarations(elementAtMethodCall, false);
					if(methodCallDeclarations != null && methodCallDeclarations.Count != 0) {
						result = ResolveElementType(methodCallDeclarations[0]);
						return true;
					}
				}
			}
			return false;
		}
		#region ResolveIndexerExpression
		/// <summary>
		/// The declaring type of the source is resolved first, and a matching indexer gives its
		/// element type. Without an indexer, indexing a pointer yields the pointer's base type; for
		/// example, p[i] on int* gives int.
		/// </summary>
		public IElement Resolve(IIndexerExpression expression) {
			if(expression == null)
				return null;
			IExpression source = expression.Source;
			if(source == null) {
				return null;
			}
			IElement declaringType = ResolveExpression(source);
			if(declaringType == null)
				return null;
			IElement decl = FindIndexerDeclaration(declaringType, expression);
			if(decl != null) {
				return ResolveElementType(decl);
			}
			if(IsPointer(declaringType)) {
				ITypeReferenceExpression typeReference = declaringType as ITypeReferenceExpression;
				if(typeReference != null) {
					IElement result = ResolveExpression(typeReference.BaseType);
					return result;
				}
			}
			return null;
		}
		#endregion ResolveIndexerExpression
		#region ResolveTypeOfIsExpression
		public IElement Resolve(ITypeOfIsExpression expression) {
			if(expression == null)
				return null;
			return Resolve(expression, PrimitiveType.Boolean);
		}
		#endregion ResolveTypeOfIsExpression
		#region ResolveSizeOfExpression
		public IElement Resolve(ISizeOfExpression expression) {
			if(expression == null)
				return null;
			// sizeof is typed UInt32 in C++ and Int32 in every other language.
			return Resolve(expression, ParserServices.IsInCPlusPlus(expression) ? PrimitiveType.UInt32 : PrimitiveType.Int32);
		}
		#endregion ResolveSizeOfExpression
		#region ResolveUnaryOperatorExpression
		/// <summary>
		/// The operand's element type is resolved first, and the result of an operator overload
		/// replaces it when one is found.
		/// </summary>
		public IElement Resolve(IUnaryOperatorExpression expression) {
			if(expression == null)
				return null;
			IExpression symbol = expression.Expression;
			if(symbol == null)
				return null;
			IElement symbolType = ResolveExpression(symbol);
			IElement symbolElementType = ResolveElementType(symbolType);
			IElement resolved = ResolveUnaryOperatorExpression(expression, symbolElementType);
			if(resolved != null)
				symbolElementType = resolved;
			ITypeReferenceExpression pointerType = symbolElementType as ITypeReferenceExpression;
			if(pointerType != null) {
				// For pointers that IsComplexPointer accepts, operators other than ++ and -- yield
				// the base type, so *p on int* gives int. Increment and decrement keep the pointer
				// type, so p++ stays int*.
				if(IsComplexPointer(pointerType) && !((expression is IUnaryIncrementExpression) || (expression is IUnaryDecrementExpression))) {
					symbolElementType = ResolveType(pointerType.BaseType);
				}
			}
			if((expression is IUnaryIncrementExpression) || (expression is IUnaryDecrementExpression))
				return symbolElementType;
			// Every operator other than increment and decrement passes through
			// ChooseAppropriateType for the final choice.
			return ChooseAppropriateType(expression, symbolElementType);
		}
		#endregion ResolveUnaryOperatorExpression
		#region ResolveBinaryOperatorExpression
		public IElement Resolve(IBinaryOperatorExpression expression) {
			if(expression == null)
				return null;
			// The type computed for the binary operator gets the same pointer adjustment that
			// primitive literals get.
			IElement type = ResolveBinaryOperatorExpression(expression);
			return ResolveLanguagePointerType(expression, type);
		}
		#endregion ResolveBinaryOperatorExpression
		#region ResolveTypeOfExpression
		public IElement Resolve(ITypeOfExpression expression) {
			if(expression == null)
				return null;
			// typeof always yields the core Type element, whatever the operand is.
			return ResolveCoreType(expression, STR_SystemType);
		}
		#endregion ResolveTypeOfExpression
		#region ResolveMethodReferenceExpression
		public IElement Resolve(IMethodReferenceExpression expression) {
			if(expression == null)
				return null;
			// A method reference takes the element type of its first declaration; when no
			// declaration is found, the null goes on to ResolveElementType.
			IElement decl = FindFirstElementDeclaration(expression);
			return ResolveElementType(decl);
		}
		#endregion ResolveMethodReferenceExpression
		#region ResolveMethodCallExpression
		/// <summary>
		/// Handles the argument-list keyword. It yields RuntimeArgumentHandle only if the enclosing
		/// method declares an arglist parameter; otherwise, or outside a method, it returns null.
		/// </summary>
		IElement ResolveArglistExpression(IElementReferenceExpression expression) {
			if(expression == null)
				return null;
			IMethodElement method = expression.ParentMethod;
			if (method == null)
				return null;
			IParameterElementCollection parameters = method.Parameters;
			if (parameters == null || parameters.Count == 0)
				return null;
			foreach (IParameterElement param in parameters) {
				if (param == null)
					continue;
				if (param.IsArgList)
					return ResolveCoreType(expression, "System.RuntimeArgumentHandle");
			}
			return null;
		}
		#region ResolveMakerefExpression
		/// <summary>
		/// Takes exactly one argument, which must resolve, and yields TypedReference whatever the
		/// argument's type is.
		/// </summary>
		IElement ResolveMakerefExpression(IMethodCallExpression expression) {
			if(expression == null)
				return null;
			IExpressionCollection args = expression.Arguments;
			if(args == null || args.Count != 1)
				return null;
			IExpression arg = args[0];
			if(arg == null)
				return null;
			IElement argType = ResolveExpression(arg);
			if(argType == null)
				return null;
			return ResolveCoreType(expression, STR_SystemTypedReference);
		}
		#endregion ResolveMakerefExpression
		#region ResolveReftypeExpression
		/// <summary>
		/// Takes exactly one argument, which must resolve to TypedReference, and yields Type.
		/// </summary>
		IElement ResolveReftypeExpression(IMethodCallExpression expression) {
			if(expression == null)
				return null;
			IExpressionCollection args = expression.Arguments;
			if(args == null || args.Count != 1)
				return null;
			IExpression arg = args[0];
			if(arg == null)
				return null;
			ITypeElement argType = ResolveExpression(arg) as ITypeElement;
			if(argType == null || argType.FullName != STR_SystemTypedReference)
				return null;
			return ResolveCoreType(expression, STR_SystemType);
		}
		#endregion ResolveReftypeExpression
		#region ResolveRefvalueExpression
		/// <summary>
		/// Takes exactly two arguments. The first must resolve, and the second must be a type
		/// reference, which is the result.
		/// </summary>
		IElement ResolveRefvalueExpression(IMethodCallExpression expression) {
			if(expression == null)
				return null;
			IExpressionCollection args = expression.Arguments;
			if(args == null || args.Count != 2)
				return null;
			IExpression arg1 = args[0];
			IExpression arg2 = args[1];
			if(arg1 == null || arg2 == null)
				return null;
			IElement arg1Type = ResolveExpression(arg1);
			if(arg1Type == null)
				return null;
			ITypeReferenceExpression typeArg = arg2 as ITypeReferenceExpression;
			if(typeArg == null)
				return null;
			return ResolveExpression(typeArg);
		}
		#endregion ResolveRefvalueExpression
		/// <summary>
		/// A named source, meaning a method or element reference, is looked up by declaration, and
		/// its first match goes through special checks. Any other source is resolved as an
		/// expression, for example when a returned delegate is invoked. Both paths then use
		/// overload lookup, then extension methods, and then the special built-in forms when no
		/// declaration is found.
		/// </summary>
		public IElement Resolve(IMethodCallExpression expression) {
			if(expression == null)
				return null;
			IExpression source = expression.Source;
			if(source == null)
				return null;
			IElement declaringElement = null;
			IExpressionCollection args = expression.Arguments;
			IElementCollection methodCollection = null;
			if((source is IMethodReferenceExpression) || (source is IElementReferenceExpression)) {
				methodCollection = FindDeclarationForExpression(source, out declaringElement);
				if(methodCollection != null && methodCollection.Count > 0) {
					IElement firstMethod = methodCollection[0];
					// Implicit variables skip the special checks and go straight to overload
					// lookup.
					if((firstMethod != null) && !IsImplicitVariable(firstMethod)) {
						IPropertyElement property = firstMethod as IPropertyElement;
						if(property != null && property.IsIndexed)
							return ResolveElementType(property);
						// Any dynamic argument makes the whole call dynamic, before any overload
						// is looked at.
						if(ArgumentsHelper.ArgumentsContainDynamicExpression(this, args))
							return DynamicTypeElement;
						IElement invocationType = ResolveElementType(firstMethod);
						if(invocationType is IDynamicTypeElement)
							return invocationType;
						// In Visual Basic, parentheses on a member whose type has an indexer mean
						// indexing. For example, a property returning a collection written as
						// Items(0) resolves to the collection's element type and not to the
						// property's type.
						if(IsInVisualBasic(expression) && IsMemberWithIndexerType(source, firstMethod, args)) {
							IElement indexer = FindIndexerDeclaration(source, invocationType, args);
							if(indexer != null)
								return ResolveElementType(indexer);
						}
						if(LiteModelUtils.IsLateBindingReference(this, (IExpression)source))
							return ResolveSystemObject(expression);
						// The sentinel declaration used for nameof makes the call resolve to
						// String.
						if(firstMethod == FakeNameOfDeclaration)
							return ResolveSystemString(expression);
					}
				}
			}
			else {
				declaringElement = ResolveExpression(source);
				if(declaringElement == null)
					return null;
				if(IsInVisualBasic(expression)) {
					// In Visual Basic, an arbitrary expression followed by parentheses is first
					// tried as an indexer on its resolved type.
					IElement indexer = FindIndexerDeclaration(source, declaringElement, args);
					if(indexer != null)
						return ResolveElementType(indexer);
				}
				IDelegateElement sourceElementDelegateElement = declaringElement as IDelegateElement;
				if(sourceElementDelegateElement != null) {
					// Invoking a delegate value yields the delegate's return type.
					IElement returnType = ResolveType(sourceElementDelegateElement.Type);
					if(returnType != null)
						return returnType;
				}
				if(LiteModelUtils.IsLateBindingReference(this, (IExpression)expression))
					return ResolveSystemObject(expression);
			}
			IElement decl = null;
			methodCollection = FindMethodOrDelegateDeclarations(expression, methodCollection, args);
			if(methodCollection == null || methodCollection.Count == 0) {
				// Extension methods are searched only when a declaring element is known or the
				// code is Visual Basic.
				if(declaringElement != null || IsInVisualBasic(expression))
					methodCollection = FindExtensionMethodDeclarations(source as IMethodReferenceExpression, expression.Arguments, true, false);
			}
			if(methodCollection != null && methodCollection.Count > 0) {
				decl = methodCollection[0];
			}
			if(decl is IDelegateElement) {
				return ResolveElementTypeInternal(decl);
			}
			else if(decl == null) {
				// With no declaration, the call is tried in order as a built-in type conversion,
				// then makeref, then reftype, then refvalue. If all of these fail, it ends in
				// ResolveElementType(null).
				IElement result = ResolveMethodCallTypeCast(expression);
				if(result != null)
					return result;
				else if(SourceModelUtils.IsMakerefExpression(expression))
					return ResolveMakerefExpression(expression);
				else if(SourceModelUtils.IsReftypeExpression(expression))
					return ResolveReftypeExpression(expression);
				else if(SourceModelUtils.IsRefvalueExpression(expression))
					return ResolveRefvalueExpression(expression);
			}
			return ResolveElementType(decl);
		}
		#endregion ResolveMethodCallExpression
		#region ResolveIsNotExpression
		public IElement Resolve(IIsNotExpression expression) {
			if(expression == null)
				return null;
			return Resolve(expression, PrimitiveType.Boolean);
		}
		#endregion ResolveIsNotExpression
		#region ResolveMemberAccessExpression
		/// <summary>
		/// These kinds of elements bound the upward search for an enclosing object initializer.
		/// </summary>
		static bool IsCodeBlockElement(IElement element) {
			if(element == null)
				return false;
			return element is IStatement
			|| element is IBaseVariable
			|| element is IAnonymousMethodExpression
			|| element is IMemberElement;
		}
		/// <summary>
		/// Walks up the parents to the nearest object initializer. It stops at any statement,
		/// variable, anonymous method or member, so an access inside a nested lambda or statement
		/// is never tied to an outer initializer.
		/// </summary>
		static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression) {
			if(expression == null)
				return null;
			IElement cur = expression;
			IElement parent = cur.Parent;
			while(parent != null) {
				if(IsCodeBlockElement(parent))
					return null;
				if(parent is IObjectInitializerExpression)
					return (IObjectInitializerExpression)parent;
				cur = parent;
				parent = cur.Parent;
			}
			return null;
		}
		/// <summary>
		/// A member access with an implied target resolves to the created type when it sits inside
		/// an object initializer that has an explicit type. Otherwise it resolves to the expression
		/// of the enclosing With statement.
		/// </summary>
		public IElement Resolve(IMemberAccessExpression expression) {
			if(expression == null)
				return null;
			IObjectInitializerExpression parentInitializer = GetParentObjectInitializerExpression(expression);
			if(parentInitializer != null) {
				IObjectCreationExpression creation = parentInitializer.Parent as IObjectCreationExpression;
				if(creation != null && creation.ObjectType != null) {
					ITypeReferenceExpression referenceExpression = creation.ObjectType;
					return ResolveExpression(referenceExpression);
				}
			}
			IElement parentWith = expression.ParentWith;
			if(parentWith == null)
				return null;
			if(!(parentWith is IWithStatement))
				return null;
			IWithStatement with = (IWithStatement)parentWith;
			IExpression withExpression = with.Expression;
			if(withExpression == null)
				return null;
			// An access that sits inside the With's own expression refers to the next outer With.
			// For example, in a nested With whose expression is .b, the .b is resolved against the
			// outer With's expression.
			if(expression.IsParentedBy(withExpression))
				with = with.GetParent(LanguageElementType.WithStatement) as IWithStatement;
			if(with == null)
				return null;
			withExpression = with.Expression;
			if(withExpression == null)
				return null;
			return ResolveExpression(withExpression);
		}
		#endregion ResolveMemberAccessExpression
		#region ResolveQueryExpression
		public IElement Resolve(IQueryExpression expression) {
			if(expression == null)
				return null;
			IExpression translation = expression.Translation;
			if(translation == null)
				return null;
			// A translation that is itself a query expression is not resolved, which keeps the
			// query from resolving through itself again.
			if(translation is IQueryExpressionBase)
				return null;
			return ResolveExpression(translation);
		}
		#endregion ResolveQueryExpression
		#region ResolveMemberInitializerExpression
		public IElement Resolve(IMemberInitializerExpression expression) {
			if(expression == null)
				return null;
			// A member initializer takes its type from the first declaration it names; a field is
			// one example.
			IElementCollection found = FindDeclarationForExpression(expression);
			if(found == null || found.Count == 0)
				return null;
			IElement field = found[0];
			return ResolveElementType(field);
		}
		#endregion ResolveMemberInitializerExpression
		#region  ResolveXmlNode
		public IElement Resolve(IXmlNode expression) {
			if(expression == null)
				return null;
			// XML literal nodes are typed as XElement.
			return ResolveSystemXElement(expression);
		}
		#endregion
		#region ResolveXmlExpression
		public IElement Resolve(IXmlExpression expression) {
			if(expression == null)
				return null;
			IElementCollection childCollection = expression.Children;
			if(childCollection != null && childCollection.Count > 0) {
				// An XML literal whose first child is a processing instruction is a document, so
				// it is typed XDocument; any other literal is typed XElement.
				XmlProcessingInstruction ch2 = childCollection[0] as XmlProcessingInstruction;
				if(ch2 != null)
					return ResolveSystemXDocument(expression);
			}
			return ResolveSystemXElement(expression);
		}
		#endregion
		#region ResolveXmlElementReferenceExpression
		public IElement Resolve(IXmlElementReferenceExpression expression) {
			if(expression == null)
				return null;
			// An XML element reference yields IEnumerable of XElement.
			return ResolveSystemIEnumerableOfXElement(expression);
		}
		#endregion
		#region ResolveXmlAttributeReferenceExpression
		public IElement Resolve(IXmlAttributeReferenceExpression expression) {
			if(expression == null)
				return null;
			// XML attribute references are typed String.
			return ResolveSystemString(expression);
		}
		#endregion
		#region ResolveGetXmlNamespaceOperator
		public IElement Resolve(IGetXmlNamespaceOperator expression) {
			if(expression == null)
				return null;
			return ResolveXNamespace(expression);
		}
		#endregion
		/// <summary>
		/// Markup extensions never resolve and always give null.
		/// </summary>
		public IElement Resolve(IMarkupExtensionExpression expression) {
			return null;
		}
		/// <summary>
		/// With metadata info, the cache key is the full signature. A stored generic template is
		/// activated against this expression on the way out, which matches AddResolvedElement
		/// storing the template. Without metadata info, the key is the expression together with the
		/// resolveMethodGroup flag.
		/// </summary>
		bool TryGetResolvedElement(IResolvingCache cache, IExpression expression, bool resolveMethodGroup, ExpressionCacheInfo metaDataInfo, out IElement resolvedElement) {
			resolvedElement = null;
			if(cache == null || expression == null)
				return false;
			if(metaDataInfo != null) {
				if(cache.TryGetMetaDataElement(metaDataInfo.FullSignature, out resolvedElement)) {
					if(metaDataInfo.TypeRef.IsGeneric) {
						resolvedElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, resolvedElement, expression);
					}
					return true;
				}
				return false;
			}
			return cache.TryGetResolvedElement(expression, resolveMethodGroup, out resolvedElement);
		}
		/// <summary>
		/// Answers only whether the cache holds an entry, using the same key choice as
		/// TryGetResolvedElement.
		/// </summary>
		bool ContainsResolvedElement(IResolvingCache cache, IExpression expression, bool resolveMethodGroup, ExpressionCacheInfo metaDataInfo) {
			if(cache == null || expression == null)
				return false;
			if(metaDataInfo != null) {
				return cache.ContainsMetaDataElement(metaDataInfo.FullSignature);
			}
			else
				return cache.ContainsResolvedElement(expression, resolveMethodGroup);
		}
		/// <summary>
		/// Reads with the same key choice as TryGetResolvedElement and activates a generic metadata
		/// result the same way.
		/// </summary>
		IElement GetResolvedElement(IResolvingCache cache, IExpression expression, bool resolveMethodGroup, ExpressionCacheInfo metaDataInfo) {
			if(cache == null || expression == null)
				return null;
			if(metaDataInfo != null) {
				IElement metaDataResult = cache.GetMetaDataElement(metaDataInfo.FullSignature);
				if(metaDataInfo.TypeRef.IsGeneric) {
					metaDataResult = GenericElementActivator.ActivateGenericElementIfNeeded(this, metaDataResult, expression);
				}
				return metaDataResult;
			}
			else
				return cache.GetResolvedElement(expression, resolveMethodGroup);
		}
		void AddResolvedElement(IResolvingCache cache, IExpression expression, bool resolveMethodGroup, ExpressionCacheInfo metaDataInfo, IElement result) {
			if(cache == null || expression == null)
				return;
			if(metaDataInfo != null) {
				// A generic result is stored as its template so that one entry can serve every
				// activation. A non-generic type nested in generic outer classes gets a key
				// rebuilt from the assembly name and a signature that includes type arguments, so
				// nested types under different outer activations get separate entries.
				if(metaDataInfo.TypeRef.IsGeneric) {
					IGenericElement genericElement = result as IGenericElement;
					if(genericElement != null && genericElement.GenericTemplate != null)
						result = genericElement.GenericTemplate;
				}
				else
					if(LiteModelUtils.HasGenericOuterClasses(metaDataInfo.TypeRef) && !LiteModelUtils.SignatureContainsTypeArguments(metaDataInfo.FullSignature)) {
						metaDataInfo.FullSignature = metaDataInfo.AssemblyName + LiteModelUtils.GetSignatureWithTypeArguments(metaDataInfo.TypeRef);
					}
				cache.AddMetaDataElement(metaDataInfo.FullSignature, result);
				return;
			}
			cache.AddResolvedElement(expression, result, resolveMethodGroup);
		}
		/// <summary>
		/// True only for element references that are neither plain reference expressions nor this
		/// references.
		/// </summary>
		bool CanBeMethodGroupReference(IExpression expression) {
			IElementReferenceExpression elementReference = expression as IElementReferenceExpression;
			if(elementReference == null)
				return false;
			LanguageElementType type = elementReference.ElementType;
			if(type == LanguageElementType.ReferenceExpression || type == LanguageElementType.ThisReferenceExpression)
				return false;
			return true;
		}
		/// <summary>
		/// The counter is shared by nested calls. It goes up before the depth check and comes down
		/// in finally, so the early null return, a normal return and an exception all restore it.
		/// With resolveMethodGroup true, the expression dispatches to its own Resolve overload.
		/// With false, the element-reference overload is used with the flag passed through.
		/// </summary>
		IElement ResolveExpressionWithoutCache(IExpression expression, bool resolveMethodGroup) {
			if(expression == null)
				return null;
			try {
				_ResolveExpressionWithoutCacheCounter++;
				if(_ResolveExpressionWithoutCacheCounter > MAX_ResolveExpressionWithoutCacheCount)
					return null;
				if(resolveMethodGroup)
					return expression.Resolve(this);
				else
					return Resolve(expression as IElementReferenceExpression, resolveMethodGroup);
			}
			finally {
				_ResolveExpressionWithoutCacheCounter--;
			}
		}
		/// <summary>
		/// Resolution includes method groups unless a caller asks otherwise.
		/// </summary>
		public IElement ResolveExpression(IExpression expression) {
			return ResolveExpression(expression, true);
		}
	}
}
