/*
 * Resolves source elements to the declarations they refer to: prototypes for fields and methods,
 * constructors for object creations and initializers, method and extension-method targets, local
 * variables and iteration element types. The public FindElementDeclarations picks a lookup from
 * the element's runtime kind and hands off to narrower finders, which rely on ResolveExpression,
 * FilterMembers and LiteModelUtils helpers. FindFirstElementDeclaration and
 * FindAllElementDeclarations push the element onto the shared _ElementDeclarationStack while they
 * search, so a lookup that loops back to an element already being resolved yields null instead of
 * recursing. Constructor lookup from an initializer temporarily replaces the active project and
 * case-sensitivity fields and restores them afterwards.
 */
using System;
using DevExpress.CodeRush.Common;
using System.Collections;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Finds the declarations that a field corresponds to. A qualified name is matched by
		/// signature among the children of the qualifier's declaration; an unqualified field is
		/// searched in the current, parent and default namespaces. Returns null, not an empty
		/// array, when nothing is found; in the namespace path, found members that are not fields
		/// become null entries in the returned array.
		/// </summary>
		public IFieldElement[] FindPrototypes(IBaseVariable variable) {
			if (variable == null)
				return null;
			if (variable.NameQualifier != null) {
				IElement scope = FindFirstElementDeclaration(variable.NameQualifier);
				if (scope == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(variable, true, false);
				IElementCollection members = LiteModelUtils.FindElements(scope.Children, signature);
				if (members == null || members.Count == 0)
					return null;
				return (IFieldElement[])members.ToArray(typeof(IFieldElement));
			}

			IFieldElement field = variable as IFieldElement;
			if (field == null)
				return null;
			IMemberElement[] prototypes = FindMemberPrototypesInProject(field);
			if (prototypes != null)
				return Array.ConvertAll<IMemberElement, IFieldElement>(prototypes, delegate(IMemberElement input) { return input as IFieldElement; });
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindAccessorPrototype(IMethodElement method) {
			if (method == null)
				return null;
			if (method.ElementType == LanguageElementType.GetAccessor || method.ElementType == LanguageElementType.SetAccessor)
				return (IMethodPrototypeElement)method;

			if (method.NameQualifier == null)
				return null;
			IElement decl = FindFirstElementDeclaration(method.NameQualifier);
			if (decl == null)
				return null;
			if (!(decl is IPropertyElement))
				return null;
			IPropertyElement prototypeProperty = (IPropertyElement)decl;
			// The comparison is case-sensitive, so only the exact name "get" selects GetMethod;
			// every other name, including "Get", returns SetMethod.
			if (String.Compare(method.Name, "get", false) == 0)
				return prototypeProperty.GetMethod;
			else
				return prototypeProperty.SetMethod;
		}

		/// <summary>
		/// Reduces all candidate prototypes to one; null when FindPrototypes yields null or an
		/// empty array.
		/// </summary>
		public IMethodPrototypeElement FindPrototype(IMethodElement method) {
			IMethodPrototypeElement[] prototypes = FindPrototypes(method);
			return FindMostCompletePrototype(prototypes);
		}

		private IMethodPrototypeElement FindMostCompletePrototype(IMethodPrototypeElement[] prototypes) {
			if (prototypes == null || prototypes.Length == 0)
				return null;
			int size = prototypes.Length;
			// Array.Sort reorders the caller's array in place, and the element the comparer places
			// last is returned, so the array passed in comes back reordered.
			Array.Sort(prototypes, OptionalParametersCountComparer.Default);
			return prototypes[size - 1];
		}

		/// <summary>
		/// Returns an empty array for a null method but null when a lookup step fails. A qualified
		/// method is matched only among method prototypes of the qualifier's declaration, and the
		/// returned single-element array holds null when FindMatchingMember finds no match.
		/// </summary>
		public IMethodPrototypeElement[] FindPrototypes(IMethodElement method) {
			if (method == null)
				return new IMethodPrototypeElement[0];
			if (method.NameQualifier != null) {
				IElement scope = FindFirstElementDeclaration(method.NameQualifier);
				if (scope == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(method, true, false);
				IElementCollection members = LiteModelUtils.FindElements(scope.Children, signature);
				if (members == null || members.Count == 0)
					return null;
				ElementTypeFilter methodFilter = new ElementTypeFilter(LanguageElementType.MethodPrototype);
				members = methodFilter.Apply(members);
				IMethodPrototypeElement result = FindMatchingMember(members, method) as IMethodPrototypeElement;
				return new IMethodPrototypeElement[] { result };
			}
			if (method.Parent is ITypeElement) {		// member of type
				if (method is IMethodPrototypeElement)	// is prototype 
					return new IMethodPrototypeElement[] { (IMethodPrototypeElement)method };
				return null;							// is implementation
			}
			// A method whose parent is not a type is searched in the current, parent and default
			// namespaces; found members that are not method prototypes become null entries.
			IMemberElement[] prototypes = FindMemberPrototypesInProject(method);
			if (prototypes != null)
				return Array.ConvertAll<IMemberElement, IMethodPrototypeElement>(prototypes, delegate(IMemberElement input) { return input as IMethodPrototypeElement; });
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElement ResolveIterationElementType(IElement element) {
			if (element == null)
				return null;
			ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
			if (typeReference != null) {
				IExpression source = typeReference.Source;
				if (source == null)
					return null;
				return ResolveExpression(source);
			}
			IArrayTypeElement array = element as IArrayTypeElement;
			if (array != null)
				return array.BaseType;
			ITypeElement type = element as ITypeElement;
			if (type == null)
				return null;
			IElement result = ResolveIterationElementTypeFromInterface(type);
			if (result != null)
				return result;
			return ResolveIterationElementTypeFromEnumerator(type);
		}

		/// <summary>
		/// Widens the search step by step and returns the first non-empty result: current
		/// namespace, then parent namespaces, then the default namespace. An empty array at a step
		/// counts as not found, so the method returns null rather than an empty array.
		/// </summary>
		private IMemberElement[] FindMemberPrototypesInProject(IMemberElement member) {
			IMemberElement[] result;

			result = FindPrototypesInCurrentNamespace(member);
			if (result != null && result.Length > 0)
				return result;

			result = FindPrototypesInParentNamespaces(member);
			if (result != null && result.Length > 0)
				return result;

			result = FindPrototypesInDefaultNamespace(member);
			if (result != null && result.Length > 0)
				return result;

			return null;
		}
		/// <summary>
		/// True only when the reference resolves to a variable declaration statement that is
		/// suitable for this reference and is flagged IsReturnedValue; any failed step yields
		/// false.
		/// </summary>
		public bool IsImplicitVariableReference(IElement reference) {
			if (reference == null)
				return false;
			IElement variable = FindLocalDeclaration(reference, LiteModelUtils.GetSignaturePart(reference));
			if (variable == null)
				return false;
			if (!(variable is IVariableDeclarationStatement))
				return false;
			IVariableDeclarationStatement declaration = variable as IVariableDeclarationStatement;
			if (!DeclarationTester.IsSuitableForLocalReference(declaration, reference))
				return false;
			return declaration.IsReturnedValue;
		}
		public bool IsAttributeMemberAssignment(IExpression expression) {
			return IsAttributeAssignmentLeft(expression) || IsAttributeInitializerLeft(expression);
		}
		/// <summary>
		/// Keeps the elements that sit in the given method and are implicit variable references.
		/// The method is first mapped to its element in the snapshot structure, and each element's
		/// ParentMethod is compared with that snapshot element. A null collection gives an empty
		/// one; a null method returns the input collection itself, unfiltered.
		/// </summary>
		public IElementCollection GetImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElement snapshotMethodElement = LiteModelUtils.FindElementInSnapshotStructure(method);
			IElementCollection result = new IElementCollection();
			int size = elements.Count;
			for (int i = 0; i < size; i++) {
				IElement element = elements[i];
				if (element == null)
					continue;
				if (LiteModelUtils.DeclarationsMatch(this, element.ParentMethod, snapshotMethodElement))
					if (IsImplicitVariableReference(element))
						result.Add(element);
			}
			return result;
		}
		/// <summary>
		/// Complement of GetImplicitVariableReferences: elements outside the method are kept, and
		/// only implicit references inside it are dropped. Unlike that method, this one compares
		/// ParentMethod with the method directly rather than with its snapshot element.
		/// </summary>
		public IElementCollection GetNotImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
			if (elements == null)
				return IElementCollection.Empty;
			if (method == null)
				return elements;
			IElementCollection result = new IElementCollection();
			int size = elements.Count;
			for (int i = 0; i < size; i++) {
				IElement element = elements[i];
				if (element == null)
					continue;
				if (LiteModelUtils.DeclarationsMatch(this, element.ParentMethod, method)) {
					if (IsImplicitVariableReference(element))
						continue;
				}
				result.Add(element);
			}
			return result;
		}
		public IElementCollection FindAllElementDeclarations(IElement element) {
			// Returns null when the element is already being resolved further up the call chain,
			// which breaks cycles between lookups that depend on each other.
			if (_ElementDeclarationStack.Value.Contains(element))
				return null;
			_ElementDeclarationStack.Value.Push(element);
			try {
				return FindElementDeclarations(element);
			} finally {
				// The finally block removes the entry even when the lookup throws; the Count check
				// keeps Pop from running on an empty stack.
				if (_ElementDeclarationStack.Value.Count > 0)
					_ElementDeclarationStack.Value.Pop();
			}
		}
		public IElementCollection FilterExplicitDeclarationsIfNeeded(IElementCollection declarations, IExpression active) {
			IMemberElement caller;
			// Narrows the declarations only when the active expression is an explicit implementer;
			// otherwise the collection is returned untouched.
			if (!LiteModelUtils.IsExplicitImplementer(active, out caller))
				return declarations;
			return FilterDeclarationsIfNeeded(declarations, active);
		}
		IElementCollection FilterDeclarationsIfNeeded(IElementCollection declarations, IExpression active) {
			if (active == null)
				return declarations;
			// The member enclosing the active expression is the one the declarations are matched
			// against.
			return FilterDeclarationsIfNeeded(declarations, active, active.Parent as IMemberElement);
		}
		IElementCollection FilterDeclarationsIfNeeded(IElementCollection declarations, IExpression active, IMemberElement member) {
			if (active == null || member == null)
				return declarations;
			if (member.Name != active.Name) {
				//Probably, we have an explicit implementer that implements another member
				//Create a copy of member and assign it the required name,
				//so that the FindMatchingMembers method finds it.

				// Safe assign name.
				IElement parent = member.Parent;
				// The clone is renamed so the member in the tree keeps its name; the clone gets
				// the original's parent so it sits in the same type, then takes the active
				// expression's name. A clone that is not an IElementModifier keeps the original
				// name.
				member = member.Clone() as IMemberElement;
				IElementModifier modifier = member as IElementModifier;
				if (modifier != null) {
					modifier.SetParent(parent);
					modifier.SetName(active.Name);
				}
			}
			return FindMatchingMembers(declarations, member, true);
		}
		public IElement FindFirstElementDeclaration(IElement element) {
			// Same recursion guard as FindAllElementDeclarations, but only the first declaration
			// is returned, or null when there is none.
			if (_ElementDeclarationStack.Value.Contains(element))
				return null;
			_ElementDeclarationStack.Value.Push(element);
			try {
				IElementCollection declarations = FindElementDeclarations(element);
				if ((declarations == null) || (declarations.Count == 0))
					return null;
				return declarations[0];
			} finally {
				if (_ElementDeclarationStack.Value.Count > 0)
					_ElementDeclarationStack.Value.Pop();
			}
		}
		/// <summary>
		/// Handles interfaces marked with CoClassAttribute. If the attribute has no arguments the
		/// interface itself is returned as the creation target; otherwise the coclass type named in
		/// the attribute is resolved and its constructors are filtered by the arguments.
		/// </summary>
		IElementCollection TryFindCoClassConstructors(IElement start, ITypeElement typeElement, IExpressionCollection arguments) {
			if (typeElement == null)
				return null;
			IAttributeElement coClassAttribute = FindCoClassAttribute(typeElement);
			if (coClassAttribute == null)
				return null;
			if (coClassAttribute.Arguments == null || coClassAttribute.Arguments.Count == 0) {
				IElementCollection res = new IElementCollection();
				res.Add(typeElement);
				return res;// return this because it has default ctor followed interface
			}
			ITypeElement type = FindCoClassType(start, coClassAttribute);
			if (type == null)
				return null;
			return FindConstructorsInType(start, type, arguments);
		}
		/// <summary>
		/// Returns the first attribute whose declaration resolves to a type that Is(this,
		/// typeof(CoClassAttribute)) accepts; attributes that do not resolve to a type are skipped.
		/// </summary>
		IAttributeElement FindCoClassAttribute(ITypeElement typeElement) {
			if (typeElement == null)return null;
			IAttributeElementCollection attrs = typeElement.Attributes;
			if (attrs == null || attrs.Count == 0)
				return null;

			foreach (IAttributeElement attribute in attrs) {
				ITypeElement attrType = FindAttributeDeclaration(attribute) as ITypeElement;
				if (attrType != null && attrType.Is(this, typeof(CoClassAttribute)))
					return attribute;
			}
			return null;
		}
		ITypeElement FindCoClassType(IElement start, ITypeElement typeElement) {
			if (typeElement == null)
				return null;
			IAttributeElement coClassAttribute = FindCoClassAttribute(typeElement);
			if (coClassAttribute == null)
				return null;
			return FindCoClassType(start, coClassAttribute);
		}
		/// <summary>
		/// Only the first attribute argument is read, and only when it is a typeof expression; its
		/// type reference is resolved to the coclass type. Any other argument form yields null.
		/// </summary>
		ITypeElement FindCoClassType(IElement start, IAttributeElement coClassAttribute) {
			IExpressionCollection arguments = coClassAttribute.Arguments;
			if (arguments == null || arguments.Count == 0)
				return null;
			IExpression arg = arguments[0];
			ITypeOfExpression typeOf = arg as ITypeOfExpression;
			if (typeOf != null) {
				ITypeElement type = ResolveExpression(typeOf.TypeReference) as ITypeElement;
				return type;
			}
			return null;
		}
		/// <summary>
		/// Types that can be created with no arguments even when the model holds no constructor for
		/// them: structs, enumerations and nullable type references.
		/// </summary>
		bool CanUseContstructorWithoutArguments(IElement type) {
			if (type is IStructElement)
				return true;
			if (type is IEnumerationElement)
				return true;
			ITypeReferenceExpression typeRef = type as ITypeReferenceExpression;
			if (typeRef != null && typeRef.IsNullable)
				return true;
			return false;
		}
		/// <summary>
		/// Resolves an object creation to its constructors. Delegate creations return the delegate
		/// type alone. Otherwise the created type is resolved; an interface is checked for a
		/// coclass first, then the type's constructors are filtered by the arguments, and finally
		/// an argument-less creation of a struct, enum or nullable type returns the type itself.
		/// Returns null when nothing applies.
		/// </summary>
		IElementCollection FindElementDeclarations(IObjectCreationExpression objectCreate) {
			if (objectCreate == null)
				return null;

			IElementCollection result = new IElementCollection();

			// Consider delegate creation hacks
			if (LiteModelUtils.IsDelegateCreationExpression(this, objectCreate)) {
				// Resolve delegate
				IElement dlg = LiteModelUtils.GetDelegateTypeFromCreationExpression(this, objectCreate);
				if (dlg == null)
					return null;
				IElementCollection delegateCol = new IElementCollection();
				delegateCol.Add(dlg);
				return delegateCol;
			}

			ITypeReferenceExpression type = objectCreate.ObjectType;
			if (type == null)
				return null;
			IElement element = ResolveExpression(type);
			if (element == null)
				return null;
			IExpressionCollection arguments = objectCreate.Arguments;
			IInterfaceElement interfaceType = element as IInterfaceElement;
			if (interfaceType != null) {
				//interface may has CoClassAttribute!!
				IElementCollection col = TryFindCoClassConstructors(objectCreate, interfaceType, arguments);
				if (col != null && col.Count > 0) {
					result.AddRange(col);
					return result;
				}
			}
			// Interfaces without a usable coclass also reach this constructor lookup.
			IElementCollection constructors = FindConstructorsInType(objectCreate, element, arguments);
			if (constructors != null && constructors.Count > 0)
				return constructors;

			if (CanUseContstructorWithoutArguments(element))
				if (arguments == null || arguments.Count == 0) {
					result.Add(element);
					return result;
				}
			return null;
		}
		/// <summary>
		/// The element's runtime kind selects the lookup. Method calls, method references,
		/// constructor initializers and object creations are tested before the general IExpression
		/// branch so that each gets its own lookup.
		/// </summary>
		public IElementCollection FindElementDeclarations(IElement element) {
			// Markup elements are resolved as XAML properties first; failing that, the result
			// holds at most the declaration FindIfXamlFile returns, and may be empty but is not
			// null.
			if(element is IHtmlElement) {
				IElementCollection results = FindDeclarationForXamlProperty(element);
				if((results != null) && (results.Count > 0))
					return results;
				results = new IElementCollection();
				IElement sourceFileDeclaration = FindIfXamlFile(element);
				if(sourceFileDeclaration != null)
					results.Add(sourceFileDeclaration);
				return results;
			}
			// A call statement whose source is a method reference is resolved with the statement's
			// own arguments. If the delegate path finds nothing, control continues to the checks
			// below.
			if (element is IMethodCallStatement) {
				IMethodCallStatement call = element as IMethodCallStatement;
				if (call.Source is IMethodReferenceExpression) {
					IExpressionCollection arguments = call.Arguments;
					return FindMethodDeclarations((IMethodReferenceExpression)call.Source, arguments);
				}
				else
					if (call.Source != null) {
						//this is a call to a delegate
						IElement declaration = ResolveDelegateMethodCallType(call.Source);
						if (declaration != null) {
							IElementCollection coll = new IElementCollection();
							coll.Add(declaration);
							return coll;
						}
					}
			}
			if (element is IMethodReferenceExpression) {
				// When no method matches, the general expression lookup is accepted only if it
				// yields exactly one type, constructor, property or event; anything else returns
				// null.
				IExpressionCollection arguments = GetArguments((IMethodReferenceExpression)element);
				IElementCollection methodDeclarations = FindMethodDeclarations((IMethodReferenceExpression)element, arguments);
				if (methodDeclarations != null && methodDeclarations.Count > 0)
					return methodDeclarations;

				methodDeclarations = FindDeclarationForExpression((IMethodReferenceExpression)element);
				if (methodDeclarations != null && methodDeclarations.Count == 1) {
					// Method declaration found
					IElement decl = methodDeclarations[0];
					if (decl is ITypeElement || ElementFilters.IsConstructor(decl))
						// and decl is type or constructor
						return methodDeclarations;
					if (decl is IPropertyElement)
						// and decl is property - get accessor via parenless call
						return methodDeclarations;
					if (decl is IEventElement)
						// and decl is event - add or remove accessor via parenless call
						return methodDeclarations;
				}
				return null;
			}
			if (element is IConstructorInitializerElement) {
				IConstructorInitializerElement ci = (IConstructorInitializerElement)element;
				IElementCollection declarations = FindConstructors(ci, ci.Arguments);
				return declarations;
			}
			if (element is IObjectCreationExpression)
				return FindElementDeclarations((IObjectCreationExpression)element);
			IElementCollection result = new IElementCollection();
			if (element is IExpression) {
				IExpression expression = (IExpression)element;
				return FindDeclarationForExpression(expression);
			}
			else if (element is IAttributeElement) {
				return FindDeclaration(element, ((IAttributeElement)element).Arguments);
			}
			else if(element is IHtmlAttribute) {
				// Try find declaration for xaml element
				IElementCollection results = FindDeclarationForXamlProperty(element);
				if(results != null)
					return results;

				// Try resolve not xaml value
				return FindHtmlAttributeValueDeclaration((IHtmlAttribute)element);
			}
			else if (DeclarationTester.DeclarationIsValid(element))
				result.Add(element);

			return result;
		}

		/// <summary>
		/// Returns the local declaration the element names, or null when the found declaration is
		/// not a local or is not suitable for this reference. In JavaScript the suitability test is
		/// waived, so an unsuitable declaration is still returned.
		/// </summary>
		public IElement FindLocalDeclaration(IElement element) {
			if (element == null)
				return null;
			IElement result = FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
			if (!(result is ILocalDeclaration))
				return null;
			ILocalDeclaration declaration = (ILocalDeclaration)result;
			if (!DeclarationTester.IsSuitableForLocalReference(declaration, element) && !LiteModelUtils.InJavaScript(element))
				return null;
			return declaration;
		}
		/// <summary>
		/// True when start lies inside the translation expression of its enclosing query
		/// expression; false when there is no query or the query has no translation.
		/// </summary>
		bool IsInsideQueryTranslation(IElement start) {
			IQueryExpression query = start.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if (query == null)
				return false;
			IExpression translation = query.Translation;
			if (translation == null)
				return false;
			return start.IsParentedBy(translation);
		}
		bool IsInsideLambdaExpression(IElement start) {
			// The nearest ancestor that is either a lambda or a method invocation is taken, and
			// only a lambda counts, so a start inside an invocation within a lambda is not treated
			// as inside the lambda.
			ILambdaExpression lambdaExpression = start.GetParent(LanguageElementType.LambdaExpression, LanguageElementType.MethodInvokeExpression) as ILambdaExpression;
			return lambdaExpression != null;
		}
		/// <summary>
		/// The locals cache is bypassed for languages with prototypes and implementations, inside
		/// query translations and inside lambdas; a null start allows it.
		/// </summary>
		bool CanUseLocalsCache(IElement start) {
			if (start == null)
				return true;
			// prototype declarations should be cached separately!
			if (ParserServices.SupportsPrototypesAndImplementations(start))
				return false;
			if (IsInsideQueryTranslation(start))
				return false;
			return !IsInsideLambdaExpression(start);
		}
		/// <summary>
		/// Tries the locals cache when one exists and CanUseLocalsCache allows it, and otherwise
		/// searches the tree through LiteModelUtils, passing the resolving cache's SiblingHelper
		/// when there is one. A cache miss also falls back to the tree search.
		/// </summary>
		public IElement FindLocalDeclaration(IElement start, string name) {
			LocalDeclarationCache localsCache = GetLocalDeclarationCache(start);
			SiblingHelper sibling = null;
			IResolvingCache cache = GetResolvingCache();
			if (cache != null)
				sibling = cache.GetSiblingHelper(start);
			if (localsCache == null)
				return LiteModelUtils.FindLocalDeclaration(start, name, sibling);
			if (CanUseLocalsCache(start)) {
				IElement result = localsCache.FindDeclaration(start, name);
				if (result != null)
					return result;
			}
			return LiteModelUtils.FindLocalDeclaration(start, name, sibling);
		}
		public IElement FindFieldDeclaration(IElement element) {
			return LiteModelUtils.FindFieldDeclaration(element);
		}
		/// <summary>
		/// The shorter overloads default filterByArguments and resolveMethodGroup to true and
		/// discard sourceType.
		/// </summary>
		public IElementCollection FindDeclarationForExpression(IExpression expression) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, out sourceType);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType, true);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, bool resolveMethodGroup) {
			IElement sourceType;
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType, resolveMethodGroup);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType) {
			return FindDeclarationForExpression(expression, true, out sourceType, true);
		}
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType) {
			return FindDeclarationForExpression(expression, filterByArguments, out sourceType, true);
		}
		/// <summary>
		/// Element and method references get a qualified lookup with their arguments, then
		/// extension methods; the sourceType set by the qualified lookup decides whether an element
		/// reference may also be tried as an extension method. Other kinds go to type, this/base,
		/// call, indexer and member-initializer branches; unmatched kinds return null.
		/// </summary>
		public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType, bool resolveMethodGroup) {
			sourceType = null;
			IElementCollection elements = new IElementCollection();
			if (expression is IElementReferenceExpression || expression is IMethodReferenceExpression) {
				IExpressionCollection arguments = GetArguments(expression);
				IElementCollection results = FindDeclarationForQualifiedExpression(expression, arguments, out sourceType, filterByArguments, resolveMethodGroup);
				if (results != null && results.Count > 0)
					return results;
				if (expression is IMethodReferenceExpression || (expression is IElementReferenceExpression && sourceType != null)) {
					//If expression is a method reference and can't be found in the current context
					//try to locate it from extension methods
					results = FindExtensionMethodDeclarations(expression, arguments, filterByArguments, true);
					if (results != null && results.Count > 0)
						return results;
					// This second extension lookup passes no arguments, so a method group or
					// parenless call can match regardless of parameters. When neither condition
					// holds, results keeps the earlier empty value and the method falls through to
					// return null.
					if (resolveMethodGroup || ParserServices.SupportsParenslessCalls(expression))
						results = FindExtensionMethodDeclarations(expression, null, true, resolveMethodGroup);
					if (results != null && results.Count > 0)
						return results;
				}
			}
			else if (expression is ITypeReferenceExpression) {
				// Type references are looked up without arguments and without argument filtering.
				return FindDeclarationForQualifiedExpression(expression, (IExpressionCollection)null, false, false);
			}
			else if (expression is IThisReferenceExpression || expression is IBaseReferenceExpression) {
				// Returns a collection here, empty when the reference cannot be resolved.
				IElement reference = FindThisOrBaseReference(expression);
				elements = new IElementCollection();
				if (reference != null)
					elements.Add(reference);
				return elements;
			}
			else if (expression is IMethodCallExpression) {
				// Something like dlg(...)
				IMethodCallExpression methodCall = (IMethodCallExpression)expression;
				// Only calls whose source is a method reference are resolved; other sources give
				// an empty collection. Method declarations are tried first, then the qualified
				// lookup without argument filtering.
				IMethodReferenceExpression method = methodCall.Source as IMethodReferenceExpression;
				if (method == null)
					return elements;
				IElementCollection results = FindMethodDeclarations(method, methodCall.Arguments, false, filterByArguments);
				if (results != null && results.Count > 0)
					return results;
				return FindDeclarationForQualifiedExpression(method, methodCall.Arguments, out sourceType, false);
			}
			else if (expression is IIndexerExpression) {
				IIndexerExpression indexer = (IIndexerExpression)expression;
				IElement element = FindIndexerDeclaration(indexer);
				if (element != null)
					elements.Add(element);
				return elements;
			}
			else if (expression is IMemberInitializerExpression) {
				// An initializer member is looked up by its signature in the type made by the
				// nearest enclosing object or array creation expression.
				IExpression parent = expression.GetParent(LanguageElementType.ObjectCreationExpression, LanguageElementType.ArrayCreationExpression) as IExpression;
				if (parent == null)
					return null;
				IElement element = ResolveExpression(parent);
				if (element == null)
					return null;
				string signature = LiteModelUtils.GetSignaturePart(expression);
				return FindDeclarationsInContext(element, expression, null, signature);
			}
			return null;
		}
		public IElementCollection FindAllPartialDeclarations(IElement element) {
			// Returns a collection holding only the element itself, or an empty collection for
			// null.
			if (element == null)
				return IElementCollection.Empty;
			// Find all partial declarations for element
			IElementCollection result = new IElementCollection();
			IProjectElement project = GetProject(element);
			// NOTE: CodeSense does't provide a method to determine whether a type is partial or not 
			result.Add(element);
			return result;
		}
		/// <summary>
		/// Null when the lookup yields null or nothing; otherwise the first declaration in the
		/// lookup's order.
		/// </summary>
		public IElement FindFirstDeclaration(IExpression expression) {
			IElementCollection declarations = FindDeclarationForExpression(expression);
			if (declarations == null || declarations.Count == 0)
				return null;
			return declarations[0];
		}
		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments) {
			return FindMethodDeclarations(element, arguments, false);
		}
		public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			// The cast selects the IExpression overload; without it this call would bind to this
			// same method and recurse without end.
			return FindMethodDeclarations((IExpression)element, arguments, searchOnlyInCurrentClass);
		}
		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
			return FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
		}
		/// <summary>
		/// A method call supplies its source and arguments with argument filtering on; any other
		/// expression is looked up with no arguments and filtering off.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass) {
			if (element is IMethodCallExpression)
				return FindMethodDeclarations(((IMethodCallExpression)element).Source, ((IMethodCallExpression)element).Arguments, searchOnlyInCurrentClass, true);
			return FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
		}
		/// <summary>
		/// Appends only elements not yet in keys and records each one, so repeated calls with the
		/// same Hashtable build one collection without duplicates across calls. Any null parameter
		/// makes it do nothing.
		/// </summary>
		void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements) {
			if (coll == null || keys == null || elements == null) return;
			int len = elements.Count;
			for (int i = 0; i < len; i++) {
				IElement elem = elements[i];
				if (!keys.ContainsKey(elem)) {
					keys.Add(elem, null);
					coll.Add(elem);
				}
			}
		}
		/// <summary>
		/// Members from FindInstanceMemberDeclarations take priority, then extension methods
		/// matched with the arguments, then, only for languages that allow parenless calls,
		/// extension methods looked up without arguments. The last attempt's result is returned
		/// even if empty or null.
		/// </summary>
		public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments) {
			if (element == null)
				return null;
			IElementCollection results = FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
			if (results != null && results.Count > 0)
				return results;
			results = FindExtensionMethodDeclarations(element, arguments, filterByArguments, false);
			if (results != null && results.Count > 0)
				return results;
			if (ParserServices.SupportsParenslessCalls(element))
				results = FindExtensionMethodDeclarations(element, null, filterByArguments, false);
			return results;
		}
		public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments) {
			if(element == null)
				return null;
			IElementCollection elements = FindDeclarationForExpression(element);
			return FindMethodOrDelegateDeclarations(element, elements, arguments);
		}
		/// <summary>
		/// Replaces, in place, each non-method entry whose resolved type is a delegate with that
		/// delegate's declaration, so the caller's collection changes too; for example a field
		/// typed with a delegate becomes the delegate before FilterMembers matches the arguments.
		/// </summary>
		public IElementCollection FindMethodOrDelegateDeclarations(IElement start, IElementCollection elements, IExpressionCollection arguments) {
			if (elements == null) return null;
			IElementCollection result = elements;
			if (result == null || result.Count == 0)
				return null;
			for (int i = 0; i < result.Count; i++) {
				IElement element = result[i];
				if (!(element is IMethodElement)) {
					IElement elementType = ResolveElementType(element);
					if (elementType != null && (elementType is IDelegateElement))
						result[i] = elementType;
				}
			}
			return FilterMembers(start, result, arguments);
		}
		/// <summary>
		/// Resolves the created type and filters its constructors; null when the expression or its
		/// type is missing.
		/// </summary>
		public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments) {
			if(element == null) return null;
			IElement type = ResolveExpression(element);
			if (type == null) return null;
			return FindConstructorsInType(element, type, arguments);
		}
		public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments) {
			return FindConstructors(null, type, arguments);
		}
		/// <summary>
		/// Constructor lookup for base or this initializers. The active project, when the
		/// initializer has one, and the case sensitivity are switched to the initializer's for the
		/// duration, and the finally block restores the caller's values even if an exception is
		/// thrown.
		/// </summary>
		public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments) {
			if (element == null)
				return null;
			WeakReference oldWeakReference = _ActiveProject;
			bool? oldCaseSensitive = _IsCaseSensitiveLanguage;
			IProjectElement project = element.Project;
			if (project != null)
				_ActiveProject = new WeakReference(project);
			_IsCaseSensitiveLanguage = LanguageService.IsLanguageCaseSensitive(element);
			try {
				ITypeElement type = null;
				switch (element.Target) {
					case InitializerTarget.Base:
						type = FindBaseType(element) as ITypeElement;
						break;
					case InitializerTarget.This:
						type = FindThisType(element) as ITypeElement;
						break;
				}
				if (type == null)
					return null;
				IElementCollection constructors = LiteModelUtils.GetConstructorsFromType(this, type);
				// Only for a base initializer, a type with no constructors in the model passes the
				// search to its ancestor, one level at a time, until constructors appear or the
				// ancestry ends.
				while ((constructors == null || constructors.Count == 0) && element.Target == InitializerTarget.Base) {
					type = ResolveTypeAncestor(type) as ITypeElement;
					if (type == null)
						break;
					constructors = LiteModelUtils.GetConstructorsFromType(this, type);
				}
				if (constructors != null)
					constructors = FilterMembers(element, constructors, arguments);
				if (constructors != null && constructors.Count > 0)
					return constructors;
				//Handle the case of default constructor, that doesn't exist in model
				//which means that we did not find any constructors in this scope and arguments.Count is zero
				if (type is IStructElement || type is IEnumerationElement)
					if (arguments == null || arguments.Count == 0) {
					IElementCollection res = new IElementCollection();
					res.Add(type);
					return res;
				}
				return null;
			} finally {
				_ActiveProject = oldWeakReference;
				_IsCaseSensitiveLanguage = oldCaseSensitive;
			}
		}
		public IElementCollection FindConstructors(IElement start, ITypeElement type, IExpressionCollection arguments) {
			return FindConstructorsInType(start, type, arguments);
		}
		/// <summary>
		/// With no arguments and no constructors in the model, the type's default constructor is
		/// used, and null is returned when there is none. Expression starts are filtered through
		/// ActivateAndFilterByArguments, other starts, null included, through FilterMembers.
		/// </summary>
		IElementCollection FindConstructorsInType(IElement start, IElement type, IExpressionCollection arguments) {
			if (type == null)
				return null;
			IElementCollection constructors = LiteModelUtils.GetConstructorsFromType(this, type);
			//Handle the case of default constructor, that doesn't exist in model
			//which means that we did not find any constructors in this scope and arguments.Count is zero
			if (arguments == null || arguments.Count == 0) {
				if (constructors == null || constructors.Count == 0) {
					IElement defaultCtor = LiteModelUtils.GetDefaultConstructor(this, type);
					if (defaultCtor == null)
						return null;
					constructors = new IElementCollection();
					constructors.Add(defaultCtor);
				}
			}
			IExpression expr = start as IExpression;
			if (expr == null)
				return FilterMembers(start, constructors, arguments, true);
			return ActivateAndFilterByArguments(constructors, expr, arguments, true, true);
		}
		/// <summary>
		/// The reference's type comes from FindTypeOrNamespace; a namespace or an unresolved name
		/// gives null.
		/// </summary>
		public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments) {
			if (reference == null)
				return null;
			ITypeElement type = FindTypeOrNamespace(reference) as ITypeElement;
			if (type == null)
				return null;
			IElementCollection constructors = LiteModelUtils.GetConstructorsFromType(this, type);
			return FilterMembers(reference, constructors, arguments);
		}
		/// <summary>
		/// True when target is a member of a type descending from declaration's type and both
		/// members lead to base members that match. Null or non-member input, missing or unrelated
		/// parent types, or a member for which GetBaseMember gives null all return false.
		/// </summary>
		public bool IsDeclarationOverriden(IElement declaration, IElement target) {
			if (declaration == null || target == null)
				return false;
			if (!ElementFilters.IsMember(declaration))
				return false;
			IMemberElement memberDeclaration = declaration as IMemberElement;
			if (memberDeclaration == null)
				return false;
			IMemberElement memberTarget = target as IMemberElement;
			if (memberTarget == null)
				return false;
			ITypeElement parentDeclaration = declaration.ParentType;
			ITypeElement parentTarget = target.ParentType;
			if (parentDeclaration == null || parentTarget == null)
				return false;
			if (!parentTarget.DescendsFrom(parentDeclaration))
				return false;
			IMemberElement decl = GetBaseMember(memberDeclaration);
			IMemberElement tar = GetBaseMember(memberTarget);
			if (decl == null || tar == null)
				return false;
			return LiteModelUtils.DeclarationsMatch(this, decl, tar, false);
		}
		/// <summary>
		/// Abstract members and members passing CheckBaseMemberVirtualModifier are returned as
		/// their own base, and a member for which IsNewMember holds gives null; these checks run in
		/// that order. Otherwise the search continues through the two-argument overload with the
		/// parent type, and a member without a parent type is returned as is.
		/// </summary>
		public IMemberElement GetBaseMember(IMemberElement target) {
			IMemberElement result = target;
			if (target == null)
				return result;
			if (target.IsAbstract || CheckBaseMemberVirtualModifier(target))
				return result;
			if (IsNewMember(target))
				return null;
			ITypeElement typeElement = GetParentType(target);
			if (typeElement == null)
				return result;
			return GetBaseMember(typeElement, target);
		}
		/// <summary>
		/// Matches without the option the three-argument overload receives as its last parameter,
		/// which is passed as false here.
		/// </summary>
		public IElement FindMatchingMember(IElementCollection members, IMemberElement member) {
			return FindMatchingMember(members, member, false);
		}
	}
}
