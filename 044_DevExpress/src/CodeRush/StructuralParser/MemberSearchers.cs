/*
 * Finds references to member declarations in the source tree: each searcher checks one candidate
 * element at a time and decides whether it refers to a target declaration. The declaration kinds
 * are methods, constructors, method prototypes and their implementations, overridden methods and
 * properties, parameters, preprocessor macros and properties. MemberWithParametersSearcher does
 * the shared work. It takes the expression that names the member and the call's arguments, asks
 * the resolver for candidate declarations, narrows overloads by argument list or by the expected
 * delegate type, and compares each survivor with the target, treating method prototypes as
 * equivalent to their methods. Every concrete searcher overrides Supports to reject declarations
 * inside JavaScript and to accept only its own declaration kind. PreprocessorDirectiveSearcher
 * does not check elements one by one; it overrides PerformFar and builds synthetic reference
 * expressions from each file's recorded macro usages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
	// Base Searcher class for all searchers of methods, object creations, properties and constructors
	public abstract class MemberWithParametersSearcher : SearcherBase {
		public MemberWithParametersSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		bool CompareDeclarations(IMemberElement first, IMemberElement second) {
			return CompareDeclarations(first, second, true);
		}
		/// <summary>
		/// Compares the target with a resolved candidate, normalising prototypes first. When
		/// exactly one side is a method prototype, the other side is replaced by its prototype from
		/// Resolver.FindPrototype, so prototypes are compared with prototypes. If no prototype is
		/// found, the raw pair is compared at the end. A null on either side yields false.
		/// </summary>
		bool CompareDeclarations(IMemberElement first, IMemberElement second, bool checkOverriden) {
				if (first == null || second == null)
					return false;

				// both are prototypes
				if (first is IMethodPrototypeElement && second is IMethodPrototypeElement)
					return DeclarationsMatch(first, second, checkOverriden);

				// first is prototype
				if (first is IMethodPrototypeElement) {
					IMethodPrototypeElement secondPrototype = Resolver.FindPrototype(second as IMethodElement);
					if (secondPrototype != null) {
						return DeclarationsMatch(first, secondPrototype, checkOverriden);
					}
				}

				// second is prototype
				if (second is IMethodPrototypeElement) {
					IMethodPrototypeElement firstPrototype = Resolver.FindPrototype((IMethodElement)first);
					if (firstPrototype != null) {
						return DeclarationsMatch(firstPrototype, second, checkOverriden);
					}
				}
				// Reached when neither side is a prototype, or when the non-prototype side has no
				// prototype.
				return DeclarationsMatch(first, second, checkOverriden);
		}
		/// <summary>
		/// Called only for generic declarations, from IsValidReference. It picks the NamesMatch
		/// overload according to whether the reference is a generic expression whose IsGeneric is
		/// set; other references use the overload called with false.
		/// </summary>
		bool IsValidGenericReference(IMemberElement element, IExpression reference) {
				if (element == null || reference == null) {
					return false;
				}
				IGenericExpression genericReference = reference as IGenericExpression;
				if (genericReference != null && genericReference.IsGeneric) {
					return NamesMatch(element, reference);
				}
				return NamesMatch(element, reference, false);
		}

		/// <summary>
		/// The cast is unchecked, so declaration must implement IMemberElement or an
		/// InvalidCastException is thrown. CheckElement passes the result to
		/// FindMethodDeclarations.
		/// </summary>
		bool IsPrivate(IElement declaration) {
			return ((IMemberElement)declaration).Visibility == MemberVisibility.Private;
		}
		/// <summary>
		/// Without a language service, parens-less calls are reported as unsupported instead of
		/// querying a missing service.
		/// </summary>
		bool SupportsParenslessCalls(IElement start) {
			if(ParserServices.LanguageService == null)
				return false;
			return ParserServices.SupportsParenslessCalls(start);
		}
		bool InAspTag(IExpression expression) {
			return expression.Parent is LiteAspxFieldElement;
		}
		/// <summary>
		/// Decides whether FindMethodDeclarations should narrow overloads by the call's arguments.
		/// It returns false for a null expression, a language without types, an implicit variable
		/// reference, the direct operand of an address-of expression, a direct argument of an
		/// object creation, and a bare name reference where parens-less calls are unsupported or
		/// which sits in an ASP field. When this returns false, CheckElement narrows by delegate or
		/// event context instead.
		/// </summary>
		bool NeedToFilterByArguments(IExpression expression, IExpressionCollection arguments) {
			if (expression == null)
				return false;
			string language = ParserServices.LanguageService.GetLanguageID(expression);
			if (!ParserServices.LanguageService.SupportsTypes(language, true))
				return false;
			if (Resolver.IsImplicitVariableReference(expression))
				return false;
			// GetParent finds any enclosing address-of, so the identity check limits this exit to
			// the case where the expression is its direct operand; such a method group is matched
			// to an overload through the expected delegate type.
			IAddressOfExpression addressOfExpression = expression.GetParent(LanguageElementType.AddressOfExpression) as IAddressOfExpression;
			if (addressOfExpression != null && addressOfExpression.Expression == expression)
				return false;

			// IndexOf >= 0 means the expression is itself one of the creation's arguments, as when
			// a method name is passed to a delegate constructor, so the overload is chosen by
			// context rather than by arguments.
			IObjectCreationExpression objectCreation = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
			if(objectCreation != null && objectCreation.Arguments.IndexOf(expression) >= 0)
				return false;

			// A bare name counts as a call only in languages that allow calls without parentheses;
			// elsewhere, and inside ASP fields, it has no argument list to filter by.
			if(expression is IElementReferenceExpression) {
				if(!SupportsParenslessCalls(expression) || InAspTag(expression))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Name check between the target declaration and the extracted naming expression; generic
		/// declarations are routed through IsValidGenericReference. Null on either side yields
		/// false. PropertySearcher overrides this to add XAML, indexer and backing-field cases.
		/// </summary>
		protected virtual bool IsValidReference(IMemberElement element, IExpression reference) {
				if (element == null || reference == null) {
					return false;
				}
				IGenericElement genericElement = element as IGenericElement;
				if (genericElement != null && genericElement.IsGeneric) {
					return IsValidGenericReference(element, reference);
				}
				return NamesMatch(element, reference);
		}
		/// <summary>
		/// Kind filter for candidate elements: calls, bare element references and member
		/// initializers always pass. An object creation passes only when the language service
		/// reports that the element's language supports object creation from a method.
		/// </summary>
		protected virtual bool IsValidReference(IElement element) {
			if (element is IMethodCallStatement
				|| element is IMethodCallExpression
				|| element is IElementReferenceExpression
				|| element is IMemberInitializerExpression)
				return true;
			if (element is IObjectCreationExpression) {
				IObjectCreationExpression objectCreation = (IObjectCreationExpression)element;
				string language = ParserServices.LanguageService.GetLanguageID(element);
				return ParserServices.LanguageService.SupportsObjectCreationFromMethod(language, true);
			}
			return false;
		}

		/// <summary>
		/// True only when the element is on the right-hand side of an enclosing XAML property
		/// initializer, which is where a method name can appear as a value.
		/// </summary>
		private bool IsPossiblyXamlMethodReference(IElement element) {
			IElement initializer = XamlResolvingHelper.GetParentXamlPropertyInitializer(element);
			if (initializer != null && XamlResolvingHelper.IsXamlPropertyInitializerRightSide(initializer, element as IReferenceExpression)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Extracts the expression that names the member. A reference or member initializer is used
		/// as is, a method call or indexer contributes its Source (the callee part) and an object
		/// creation contributes its ObjectType. Any other kind, a null input or a failed name check
		/// gives null. declaration must implement IMemberElement because of the unchecked cast.
		/// </summary>
		protected IExpression GetElementReference(IElement element, IElement declaration) {
			if (element == null || declaration == null) {
				return null;
			}
			IExpression reference = null;
			IMemberElement memberDeclaration = (IMemberElement)declaration;
			if (element is IElementReferenceExpression) {
				reference = (IElementReferenceExpression)element;
			} else if (element is IMemberInitializerExpression) {
				reference = (IMemberInitializerExpression)element;
			} else if (element is IMethodCallStatement ||
				element is IMethodCallExpression || element is IIndexerExpression) {
				reference = ((IWithSource)element).Source;
			} else if (element is IObjectCreationExpression) {
				reference = ((IObjectCreationExpression)element).ObjectType;
			}
			if (reference == null) {
				return null;
			}
			if (IsValidReference(memberDeclaration, reference))
				return reference;
			return null;
		}
		/// <summary>
		/// Only method calls yield arguments; every other element kind, and null, gives null, which
		/// callers pass on as the argument list.
		/// </summary>
		protected IExpressionCollection GetArguments(IElement element) {
				if (element == null) {
					return null;
				}
				if (element is IMethodCallStatement) {
					return ((IMethodCallStatement)element).Arguments;
				}
				if (element is IMethodCallExpression) {
					return ((IMethodCallExpression)element).Arguments;
				}
				return null;
		}
		/// <summary>
		/// Order of checks: kind filter (XAML right-hand side, or IsValidReference), then the
		/// naming expression, resolution of candidate declarations (filtered by arguments when
		/// NeedToFilterByArguments allows), removal of explicit declarations where the resolver
		/// deems it needed, and context filtering. The element is a reference if any remaining
		/// candidate compares equal to the target.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (LiteModelUtils.IsXamlElementReference(element)) {
				if (!IsPossiblyXamlMethodReference(element)) {
					return false;
				}
			} else if (!IsValidReference(element)) {
				return false;
			}

			IExpression reference = GetElementReference(element, declaration);
			if (reference == null) {
				return false;
			}
			IExpressionCollection arguments = GetArguments(element);

			bool filterByArgs = NeedToFilterByArguments(reference, arguments);
			IElementCollection elements = Resolver.FindMethodDeclarations(reference, arguments, IsPrivate(declaration), filterByArgs);
			elements = Resolver.FilterExplicitDeclarationsIfNeeded(elements, reference);
			// Context filtering runs only for real overload ambiguity, meaning more than one
			// candidate, and only when arguments were not used, for example a method group whose
			// overload is fixed by the expected delegate type.
			if (elements != null && elements.Count > 1 && !filterByArgs)
				elements = FilterByContext(Resolver, reference, elements);
			if ((elements == null) || (elements.Count == 0))
				return false;
			// Returns on the first candidate that matches, so the candidate order does not change
			// the result.
			for (int i = 0; i < elements.Count; i++) {
				if (CompareDeclarations(declaration as IMemberElement, elements[i] as IMemberElement, CheckOverriden))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Keeps only method candidates whose parameters match the event's parameters according to
		/// SignatureHelper.DelegateParametersMatch; non-method candidates are dropped. A null event
		/// gives null rather than an empty collection.
		/// </summary>
		static IElementCollection FilterByEventContext(ISourceTreeResolver resolver, IElement start, IEventElement eventElement, IElementCollection elements) {
			if (eventElement == null) {
				return null;
			}
			IElementCollection matched = new IElementCollection();
			foreach (IElement element in elements) {
				IMethodElement method = element as IMethodElement;
				if (method != null && SignatureHelper.DelegateParametersMatch(resolver, start, method.Parameters, eventElement.Parameters))
					matched.Add(method);
			}
			return matched;
		}

		/// <summary>
		/// Tries progressively looser delegate matches. The first pass uses the filter's default
		/// conversion mode, the second uses Normal, and the third uses StrictOff, which runs only
		/// when the strict option is off at start. The first non-empty result wins. If every
		/// attempt fails, the result of the last attempt made is returned, which may be empty or
		/// null.
		/// </summary>
		private static IElementCollection FilterByDelegateContext(ISourceTreeResolver resolver, IDelegateElement delegateElement, IElement start, IElementCollection elements) {
				if (resolver == null || delegateElement == null || elements == null) {
					return null;
				}
				MatchDelegateFilter filter = new MatchDelegateFilter(resolver, delegateElement, start);
				IElementCollection filtered = filter.Apply(elements);
				if (filtered != null && filtered.Count != 0) {
					return filtered;
				}
				filter = new MatchDelegateFilter(resolver, delegateElement, start, TypeConversionMode.Normal);
				filtered = filter.Apply(elements);
				if (filtered != null && filtered.Count != 0) {
					return filtered;
				}
				if (SourceModelUtils.IsStrictOptionOff(start)) {
					filter = new MatchDelegateFilter(resolver, delegateElement, start, TypeConversionMode.StrictOff);
					filtered = filter.Apply(elements);
				}
				return filtered;
		}
		/// <summary>
		/// Same as the resolver overload below, using the global ParserServices.SourceTreeResolver.
		/// </summary>
		public static IElementCollection FilterByContext(IExpression start, IElementCollection elements) {
			return FilterByContext(ParserServices.SourceTreeResolver, start, elements);
		}
		///<summary>Select appropriate method from overloadeds using delegates and events</summary>
		public static IElementCollection FilterByContext(ISourceTreeResolver resolver, IExpression start, IElementCollection elements) {
				// A null start or null elements returns elements unchanged, so callers can pass
				// results straight through.
				if (start == null || elements == null) {
					return elements;
				}

				// Don't filter explicit implementations
				if (LiteModelUtils.IsExplicitImplementer(start))
					return resolver.FilterExplicitDeclarationsIfNeeded(elements, start);

				IElement delegateOrEvent = FindDelegateInContext(resolver, start);
				// Null here means "no delegate context", which differs from the empty collection
				// returned when a context exists but nothing matches it. Without a context the
				// candidates are returned unfiltered.
				if (delegateOrEvent == null) {
					return elements;
				}
				// matched starts empty, so when a context exists but no overload fits it, the
				// result is an empty collection and CheckElement reports no reference.
				IElementCollection matched = new IElementCollection();

				IDelegateElement delegateElement = delegateOrEvent as IDelegateElement;
				if (delegateElement != null) {
					matched.AddRange(FilterByDelegateContext(resolver, delegateElement, start, elements));
				}

				IEventElement eventElement = delegateOrEvent as IEventElement;
				if (eventElement != null) {
					IElementCollection matchedResult = FilterByEventContext(resolver, start, eventElement, elements);
					if ((matchedResult == null || matchedResult.Count == 0) && SourceModelUtils.IsStrictOptionOff(start)) {
						matchedResult = FilterByEventContext(resolver, start, eventElement, elements);
					}
					matched.AddRange(matchedResult);
				}
				return matched;
		}
		/// <summary>
		/// Finds the delegate type expected at start. For the operand of an address-of expression,
		/// the enclosing address-of expression is used instead, because the expected type applies
		/// to the whole expression. The type is inferred from the surrounding context by
		/// LambdaExpressionInference and mapped to a delegate by TypeInferenceHelper. The result is
		/// null when no type can be inferred or either input is null.
		/// </summary>
		public static IDelegateElement FindDelegateInContext(ISourceTreeResolver resolver, IExpression start) {
			if (resolver == null || start == null) {
				return null;
			}
			IExpression expression = start;

			if (start.Parent is IAddressOfExpression) {
				expression = start.Parent as IExpression;
			}

			LambdaExpressionInference inference = new LambdaExpressionInference(resolver);
			ITypeReferenceExpression type = inference.GetTypeFromExpressionContext(expression);
			if (type == null) {
				return null;
			}
			return TypeInferenceHelper.GetLambdaDelegate(resolver, type);
		}
		/// <summary>
		/// Wraps FindDelegateInContext in a collection with zero or one element for callers that
		/// expect a collection.
		/// </summary>
		[Obsolete("Use FindDelegateInContext")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IElementCollection FindAllDelegatesInContext(ISourceTreeResolver resolver, IExpression start) {
			IElementCollection result = new IElementCollection();
			IDelegateElement delegateElement = FindDelegateInContext(resolver, start);
			if (delegateElement != null) {
				result.Add(delegateElement);
			}
			return result;
		}
	}
	// Searcher of reference for method's declarations
	public class MethodCallSearcher : MemberWithParametersSearcher {
		public MethodCallSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Constructors are excluded here; ObjectCreationSearcher handles them.
		/// </summary>
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return ((declaration is IMethodElement) && !((IMethodElement)declaration).IsConstructor);
		}
	}
	// Searcher of reference for method's impelementation
	public class MethodImplementationSearcher : SearcherBase {
		public MethodImplementationSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Finds method bodies that implement a prototype declaration. The candidate must be a
		/// non-prototype method whose signature-part name matches and which has at least one
		/// prototype. Its owning type must match the declaration's parent type. That owning type is
		/// the type named by its NameQualifier when that resolves, and otherwise its parent type.
		/// Only then are the target and the candidate's prototypes compared.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
				if ((element == null) || (declaration == null)) {
					return false;
				}
				if (!(element is IMethodElement)) {
					return false;
				}
				if (element is IMethodPrototypeElement) {
					return false;
				}
				string signature = LiteModelUtils.GetSignaturePart(element, true, false);
				if (!NamesMatch(declaration, signature)) {
					return false;
				}
				IMethodPrototypeElement[] prototypes = Resolver.FindPrototypes((IMethodElement)element);
				if (prototypes == null || prototypes.Length == 0) {
					return false;
				}
				ITypeElement reference = null;
				IMemberElement memberElement = element as IMemberElement;
				if (memberElement != null && memberElement.NameQualifier != null) {
					reference = Resolver.FindFirstDeclaration(memberElement.NameQualifier) as ITypeElement;
				}
				if (reference == null) {
					reference = element.ParentType;
				}
				// With no owning type the type check cannot run, so the candidate is accepted on
				// its name and on having prototypes.
				if (reference == null) {
					return true;
				}
				if (!LiteModelUtils.DeclarationsMatch(Resolver, reference, declaration.ParentType)) {
					return false;
				}
				return DeclarationsMatch(declaration, prototypes);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return (declaration is IMethodPrototypeElement);
		}
	}
	// Searcher of reference for instance's creation
	public class ObjectCreationSearcher : MemberWithParametersSearcher {
		public ObjectCreationSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Accepts constructor-shaped candidates: object creations, constructor initializers, any
		/// kind the base IsValidReference accepts, and method references that may be constructor
		/// calls without new. The declaration must be a method.
		/// </summary>
		bool CheckElementType(IElement element, IElement declaration) {
				return ((declaration is IMethodElement) &&
					 (element is IObjectCreationExpression ||
						element is IConstructorInitializerElement ||
						IsValidReference(element) ||
						IsConstructorCallWithoutNew(element)
						));
		}
		/// <summary>
		/// In a language that supports root members, a method reference may be a constructor call
		/// written without new.
		/// </summary>
		bool IsConstructorCallWithoutNew(IElement element) {
			if(element == null)
				return false;
			return ParserServices.SupportsRootMembers(element) && element is IMethodReferenceExpression;
		}
		/// <summary>
		/// True if any resolved constructor matches the target; a null or empty collection yields
		/// false.
		/// </summary>
		bool CheckDeclarations(IElement declaration, IElementCollection declarations) {
				if ((declarations == null) || (declarations.Count == 0))
					return false;
				for (int i = 0; i < declarations.Count; i++) {
					if (DeclarationsMatch(declaration, declarations[i]))
						return true;
				}
				return false;
		}
		/// <summary>
		/// Accepts only initializers that target this or base. Others are rejected, as are those
		/// whose expression is a plain element reference.
		/// </summary>
		bool IsThisOrBaseInitializer(IConstructorInitializerElement initializer) {
				if (initializer == null || (initializer.Target != InitializerTarget.This && initializer.Target != InitializerTarget.Base)) {
					return false;
				}
				// explicit call of type's constructor.
				return !(initializer.Expression is IElementReferenceExpression);
		}
		/// <summary>
		/// Matching order: an object creation resolves its constructors with its arguments. A this
		/// or base initializer resolves the constructor it calls. Otherwise a valid reference kind
		/// falls back to the base overload search, and anything else leaves elements null and
		/// yields false. SearchInAssemblies is switched off during the lookup, including the base
		/// call, and the finally block restores the previous value even when the base path returns
		/// early or resolution throws.
		/// </summary>
		bool CheckObjectCreationOrConstructorInitializer(IElement element, IElement declaration) {
				IObjectCreationExpression objectCreation = element as IObjectCreationExpression;
				IConstructorInitializerElement constructorInitializer = element as IConstructorInitializerElement;
				IExpressionCollection arguments = null;
				if (objectCreation != null) {
					arguments = objectCreation.Arguments;
				} else if (constructorInitializer != null) {
					arguments = constructorInitializer.Arguments;
				}
				bool prevSearchInAssemblies = Resolver.Options.SearchInAssemblies;
				Resolver.Options.SearchInAssemblies = false;
				try {
					IElementCollection elements = null;
					if (objectCreation != null) {
						elements = Resolver.FindConstructors(objectCreation, arguments);
					} else if (constructorInitializer != null && IsThisOrBaseInitializer(constructorInitializer)) {
						// call of "this" or "base" constructor.
						elements = Resolver.FindConstructors(constructorInitializer, arguments);
					} else if (IsValidReference(element)) {
						return base.CheckElement(element, declaration);
					}
					return CheckDeclarations(declaration, elements);
				} finally {
					Resolver.Options.SearchInAssemblies = prevSearchInAssemblies;
				}
		}
		/// <summary>
		/// Handles a method reference whose parent is a method call, taking the arguments from that
		/// call; any other parent yields false.
		/// </summary>
		bool CheckConstructorCallWithoutNew(IElement element, IElement declaration) {
			if(element == null)
				return false;
			if(!IsConstructorCallWithoutNew(element))
				return false;
			IMethodReferenceExpression methodReference = element as IMethodReferenceExpression;
			if(methodReference == null)
				return false;
			IMethodCallExpression methodCall = methodReference.Parent as IMethodCallExpression;
			if(methodCall == null)
				return false;
			IElementCollection constructors = Resolver.FindConstructors(methodReference, methodCall.Arguments);
			return CheckDeclarations(declaration, constructors);
		}
		bool IsShortInitialize(IElement element, IElement declaration) {
			return element is IShortInitializeExpression && ElementFilters.IsConstructor(declaration);
		}
		/// <summary>
		/// Resolves the type declared by the initializer's IHasType parent. The target
		/// constructor's owning type must match that type before constructors are looked up with
		/// the initializer's arguments. A missing parent, type or resolution yields false.
		/// </summary>
		bool CheckShortInitialize(IElement element, IElement declaration) {
			IShortInitializeExpression init = element as IShortInitializeExpression;
			if(init == null)
				return false;
			IHasType reference = init.Parent as IHasType;
			if(reference == null || reference.Type == null)
				return false;
			ITypeReferenceExpression typeReference = reference.Type;
			ITypeElement elem = Resolver.ResolveType(typeReference) as ITypeElement;
			if(elem == null)
				return false;
			if(!DeclarationsMatch(declaration.ParentType, elem))
				return false;
			IElementCollection constructors = Resolver.FindConstructors(element, elem, init.Arguments);
		  return CheckDeclarations(declaration, constructors);
		}
		#region SearcherBase members
		/// <summary>
		/// Short initializers are handled first because they skip the kind filter. Past
		/// CheckElementType, the declaration is known to be an IMethodElement, so the as-cast below
		/// cannot give null. Non-constructors are rejected. Creation and initializer matching comes
		/// next, and constructor calls without new are the fallback.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
			if (IsShortInitialize(element, declaration)) {
				return CheckShortInitialize(element, declaration);
			}
			if (!CheckElementType(element, declaration)) {
				return false;
			}
			IMethodElement constructor = declaration as IMethodElement;
			if (!constructor.IsConstructor) {
				return false;
			}
			if(CheckObjectCreationOrConstructorInitializer(element, declaration))
				return true;
			return CheckConstructorCallWithoutNew(element, declaration);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return DeclarationTester.IsConstructor(declaration);
		}
		#endregion
	}
	//Searcher of overriden method
	public class OverridenMethodSearcher : SearcherBase {
		public OverridenMethodSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// A candidate counts when it is a method with the same name as the target and the
		/// resolver's IsDeclarationOverriden(declaration, element) holds.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
				if ((element == null) || (declaration == null)) {
					return false;
				}
				if (!((element is IMethodElement))) {
					return false;
				}
				if (!NamesMatch(element, declaration)) {
					return false;
				}
				return Resolver.IsDeclarationOverriden(declaration, element);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return (declaration is IMethodElement && !((IMethodElement)declaration).IsConstructor);
		}
	}
	//Searcher of overriden property
	public class OverridenPropertySearcher : SearcherBase {
		public OverridenPropertySearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Same check as the overridden-method searcher, restricted to property candidates.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
				if ((element == null) || (declaration == null)) {
					return false;
				}
				if (!((element is IPropertyElement))) {
					return false;
				}
				if (!NamesMatch(element, declaration)) {
					return false;
				}
				return Resolver.IsDeclarationOverriden(declaration, element);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return (declaration is IPropertyElement);
		}
	}
	//Searcher of reference of parameter
	public class ParamSearcher : SearcherBase {
		public ParamSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		
		/// <summary>
		/// True when the element is the direct child of an attribute variable initializer.
		/// </summary>
		bool InAttributeVariableInitializer(IElement element) {
			return element != null && element.Parent is IAttributeVariableInitializer;
		}

		protected bool IsValidReference(IElement element) {
			return element is IElementReferenceExpression;
		}

		/// <summary>
		/// Two resolution paths. Inside an attribute variable initializer the reference name is
		/// resolved with FindFirstDeclaration. Otherwise the element must lie within the
		/// parameter's parent and satisfy IsSuitableForLocalReference before local resolution.
		/// Elements in neither place leave first null and yield false. The cast to
		/// ILocalDeclaration requires parameter declarations to implement that interface.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
				// A usage is an expression; the parameter itself is none, nor is its type's name
				// (p As P in Visual Basic, whose names ignore case).
				if ((declaration == null) || !(element is IExpression) || element is ITypeReferenceExpression) {
					return false;
				}
				IElement first = null;
				if (InAttributeVariableInitializer(element)) {
					IElementReferenceExpression reference = element as IElementReferenceExpression;
					if(reference == null)
						return false;
					if (!NamesMatch(element, declaration)) {
						return false;
					}
					first = Resolver.FindFirstDeclaration(reference);
				} else if (element.IsParentedBy(SourceModelUtils.GetParent(declaration))) {
					// variable should be defined before using
					if (!DeclarationTester.IsSuitableForLocalReference((ILocalDeclaration)declaration, element)) {
						return false;
					}
					if (!NamesMatch(element, declaration)) {
						return false;
					}
					first = Resolver.FindLocalDeclaration(element);
				}
				if (first == null) {
					return false;
				}
				return DeclarationsMatch(declaration, first);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return (declaration != null && declaration is IParameterElement);
		}
	}
	// Searcher of references for preprocessor directives
	public class PreprocessorDirectiveSearcher : SearcherBase {
		public PreprocessorDirectiveSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// The definition file path is compared case-insensitively (ignoreCase true); the
		/// definition name range must be equal exactly.
		/// </summary>
		bool IsSameMacroInfo(string path, SourceRange nameRange, MacroInfo dst) {
				return string.Compare(dst.MacroDefinitionFilePath, path, true) == 0
					&& dst.MacroDefinitionNameRange == nameRange;
		}
		/// <summary>
		/// For each macro usage recorded in the file whose definition lies at path and nameRange,
		/// this creates a synthetic ElementReferenceExpression at the usage's range, parented to
		/// the file, so results look like ordinary references. With filterByRange, only usages
		/// inside scopeRange are kept. A null input or an empty name range adds nothing.
		/// </summary>
		void GetMacroRanges(IElementCollection references, string path, SourceRange nameRange, string name, SourceFile fileNode, SourceRange scopeRange, bool filterByRange) {
				if (references == null || path == null || nameRange.IsEmpty || fileNode == null) {
					return;
				}
				MacroInfoCollection macroInfoCollection = fileNode.MacroRanges;
				foreach (MacroInfo macroInfo in macroInfoCollection.Values) {
					if (IsSameMacroInfo(path, nameRange, macroInfo)) {
						if (filterByRange == false || scopeRange.Contains(macroInfo.MacroNameRange)) {
							ElementReferenceExpression directive = new ElementReferenceExpression(name, macroInfo.MacroNameRange);
							directive.SetParent(fileNode);
							references.Add(directive);
						}
					}
				}
		}
		/// <summary>
		/// Only ProjectElement instances contribute, and only their files that are SourceFile
		/// nodes; others are skipped silently.
		/// </summary>
		void CollectFilesFromProject(LiteSourceFileCollection files, IProjectElement proj) {
				if (files == null || proj == null) {
					return;
				}
				ProjectElement project = proj as ProjectElement;
				if (project == null)
					return;
				for (int i = 0; i < project.AllFilesCount; i++) {
					SourceFile file = project.AllFiles[i] as SourceFile;
					if (file != null) {
						files.Add(file);
					}
				}
		}
		ISourceFileCollection GetFilesFromProject(IProjectElement proj) {
				if (proj == null) {
					return null;
				}
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				CollectFilesFromProject(files, proj);
				return files;
		}
		ISourceFileCollection GetFilesFromSolution(ISolutionElement s) {
				if (s == null) {
					return null;
				}
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				foreach (IProjectElement proj in s.Projects) {
					CollectFilesFromProject(files, proj);
				}
				return files;
		}
		/// <summary>
		/// Expands a scope into files. A solution gives the files of every project, a project gives
		/// its own files, a single source file gives itself, and any other element gives its own
		/// Files.
		/// </summary>
		ISourceFileCollection GetFilesForElement(IElement e) {
				if (e == null)
					return null;
				if (e is ISolutionElement)
					return GetFilesFromSolution(e as ISolutionElement);
				if (e is IProjectElement)
					return GetFilesFromProject(e as IProjectElement);
				if (e is ISourceFile) {
					LiteSourceFileCollection result = new LiteSourceFileCollection();
					result.Add(e as ISourceFile);
					return result;
				}
				return e.Files;
		}
    /// <summary>
    /// Solution, project and file scopes take every matching usage. Narrower scopes are limited by
    /// range: the i-th file is paired with the i-th entry of the scope's Ranges. The definition is
    /// identified by the directive's file name and name range.
    /// </summary>
    void GetMacroRanges(IElementCollection references, IElement scope, PreprocessorDirective directive) {
      ISourceFileCollection files = GetFilesForElement(scope);
			if (files == null || files.Count == 0)
				return;
      ITextRangeCollection ranges = scope.Ranges;
			bool filterByRange = !((scope is ISolutionElement) || (scope is IProjectElement) || (scope is ISourceFile));
      for (int i = 0; i < files.Count; ++i) {
        SourceFile fileNode = files[i] as SourceFile;
        if(fileNode != null) {
          SourceRange scopeRange = SourceRange.Empty;
          if(filterByRange)
            scopeRange = (SourceRange)scope.Ranges[i];
          GetMacroRanges(references, directive.FileNode.Name, directive.NameRange, directive.Name, fileNode, scopeRange, filterByRange);
        }
      }
    }
    #region SearcherBase members
    /// <summary>
    /// Always false, because this searcher produces its results in PerformFar rather than by
    /// checking elements one at a time.
    /// </summary>
    protected override bool CheckElement(IElement element, IElement declaration) {
      return false;
    }
    public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return declaration is PreprocessorDirective;
		}
    /// <summary>
    /// Gathers macro references across all scopes into one collection. An unsupported declaration,
    /// a non-directive or null scopes give an empty collection rather than null.
    /// </summary>
    protected override IElementCollection PerformFar(IElementCollection scopes, IElement declaration, int count) {
				IElementCollection collection = new IElementCollection();
				if (!Supports(declaration)) {
					return collection;
				}
				PreprocessorDirective directive = declaration as PreprocessorDirective;
				if (scopes == null || directive == null) {
					return collection;
				}
				for (int i = 0; i < scopes.Count; ++i) {
					GetMacroRanges(collection, scopes[i], directive);
				}
				return collection;
		}
    #endregion SearcherBase members
  }

	// Searcher of reference for property's declaration
	public class PropertySearcher : MemberWithParametersSearcher {
		/// <summary>
		/// Concrete resolver for the XAML helpers, which take SourceTreeResolver; it is null when
		/// the resolver is another ISourceTreeResolver implementation.
		/// </summary>
		SourceTreeResolver _Resolver;
		public PropertySearcher(ISourceTreeResolver resolver)
			: base(resolver) {
			_Resolver = resolver as SourceTreeResolver;
		}

		#region XAML

		/// <summary>
		/// A reference directly under a XAML property initializer, on its left side, is accepted at
		/// once. Otherwise the enclosing markup entity is resolved, which also replaces element
		/// through the out parameter. Binding, x:Static, TemplateBinding, Trigger and Setter
		/// entities then check the active context against their member's full name, with different
		/// flag pairs for the first three and the last two. Any other entity yields false.
		/// </summary>
		private bool IsPossiblyXamlPropertyReference(IElement element) {
			IElement initializer = XamlResolvingHelper.GetParentXamlPropertyInitializer(element);
			if (XamlResolvingHelper.IsXamlPropertyInitializerLeftSide(initializer, element as IReferenceExpression)
					&& element.Parent == initializer) {
				return true;
			}

			XamlEntityResolvigResult xamlEntityStatus = XamlResolvingHelper.ResolveParentXamlEntity(_Resolver, element, out element);
			if (xamlEntityStatus == null) {
				return false;
			}
			XamlContextHelper contextHelper = new XamlContextHelper(_Resolver);
			if (xamlEntityStatus.IsBinding()) {
				return contextHelper.CheckActiveContextIfNeed(element, xamlEntityStatus, "System.Windows.Data.Binding.Path", false, true);
			}
			if (xamlEntityStatus.IsXStatic()) {
				return contextHelper.CheckActiveContextIfNeed(element, xamlEntityStatus, "System.Windows.Markup.StaticExtension.Member", false, true);
			}
			if (xamlEntityStatus.IsTemplateBinding()) {
				return contextHelper.CheckActiveContextIfNeed(element, xamlEntityStatus, "System.Windows.TemplateBindingExtension.Property", false, true);
			}
			if (xamlEntityStatus.IsTrigger()) {
				return contextHelper.CheckActiveContextIfNeed(element, xamlEntityStatus, "System.Windows.Trigger.Property", true, false);
			}
			if (xamlEntityStatus.IsSetter()) {
				return contextHelper.CheckActiveContextIfNeed(element, xamlEntityStatus, "System.Windows.Setter.Property", true, false);
			}
			return false;
		}

		#endregion XAML

		/// <summary>
		/// Extends the name check. XAML references use only the XAML rules. Otherwise the base name
		/// check applies, and any reference is accepted for indexed properties because indexers are
		/// not used by name. Finally, a reference counts when it matches the field name that
		/// CanAccessFieldForAutoImplementedProperty reports for the property.
		/// </summary>
		protected override bool IsValidReference(IMemberElement element, IExpression reference) {
			if (LiteModelUtils.IsXamlElementReference(reference)) {
				return IsPossiblyXamlPropertyReference(reference);
			}

			// within a type
			if (base.IsValidReference(element, reference)) {
				return true;
			}
			// indexers
			IPropertyElement propertyElement = element as IPropertyElement;
			if (propertyElement != null && propertyElement.IsIndexed) {
				return true;
			}

			string fieldName;
			if (CanAccessFieldForAutoImplementedProperty(element, out fieldName) && NamesMatch(reference, fieldName)) {
				return true;
			}

			return false;
		}
		/// <summary>
		/// Adds indexer expressions to the base kinds so that element access can match indexed
		/// properties.
		/// </summary>
		protected override bool IsValidReference(IElement element) {
			if (element is IIndexerExpression) {
				return true;
			}
			return base.IsValidReference(element);
		}
		/// <summary>
		/// When the expression is an indexer, its own arguments replace the passed ones. The
		/// indexer declaration is found on the expression's resolved value and compared with the
		/// property.
		/// </summary>
		bool IsIndexerDeclaration(IExpression expression, IPropertyElement property, IExpressionCollection arguments) {
				IIndexerExpression indexerExpression = expression as IndexerExpression;
				if (indexerExpression != null) {
					arguments = indexerExpression.Arguments;
				}
				IElement declaration = Resolver.FindIndexerDeclaration(expression, Resolver.ResolveExpression(expression), arguments);
				return DeclarationsMatch(property, declaration);
		}
		/// <summary>
		/// Order: kind filter and naming expression come first. Indexed properties then try indexer
		/// resolution, and references with call arguments go through the base overload search.
		/// Everything else resolves the element itself to its first declaration and compares it
		/// with the target, rejecting the match when the resolver says the reference names a type.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
				if (!IsValidReference(element)) {
					return false;
				}
				IExpression reference = GetElementReference(element, declaration);
				if (reference == null) {
					return false;
				}
				IExpressionCollection arguments = GetArguments(element);
				IPropertyElement property = declaration as IPropertyElement;
				if (property != null && property.IsIndexed) {
					if (IsIndexerDeclaration(reference, property, arguments))
						return true;
				}
				if (arguments != null && arguments.Count > 0) {
					return base.CheckElement(element, declaration);
				}
				// The element itself, not the extracted naming expression, is resolved from here
				// on.
				reference = element as IExpression;
				if (reference == null) {
					return false;
				}
				IElement elementDeclaration = Resolver.FindFirstDeclaration(reference);
				if (elementDeclaration == null) {
					return false;
				}
				if (Resolver.IsTypeReference(elementDeclaration, reference)) {
					return false;
				}

				return DeclarationsMatch(declaration, elementDeclaration);
		}
		public override bool Supports(IElement declaration) {
				if (LiteModelUtils.InJavaScript(declaration))
					return false;
				return (ElementFilters.IsProperty(declaration));
		}
	}
}
