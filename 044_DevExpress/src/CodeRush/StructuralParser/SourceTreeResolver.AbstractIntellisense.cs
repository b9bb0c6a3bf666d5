/*
 * Resolves a simple or dotted name in the source tree to the declarations it refers to.
 * SearchForDeclarations handles unqualified names by trying a fixed chain of lookups and returning
 * the first that yields anything. FindDeclarations wraps it under a lock on the resolver and can
 * synthesize an implicit late-bound local. FindQualifiedExpressionDeclaration first resolves the
 * qualifier of a dotted expression into one or more context elements, then
 * FindDeclarationsInContext searches each context's namespace, type or hierarchy for the simple
 * name. While it runs, the qualified path overrides the resolver's cached active project and
 * language flags and restores them in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.ZenmeRix.Common;

namespace DevExpress.CodeRush.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {

        /// <summary>
        /// Returns true when the expression is used like a method: either a method reference whose
        /// parent carries arguments, or the direct operand of an AddressOf expression.
        /// SearchForDeclarations uses this to step past a function's implicit return-value
        /// variable, so the name binds to the function instead.
        /// </summary>
        private bool CheckImplicitVariableReferenceForPossibleMethod(IExpression expr) {
			if(expr == null)
				return false;
			// Example: `Foo(1)` written inside a function named Foo has an argument-bearing
			// parent, so it is read as a call rather than as the return variable.
			if(expr is IMethodReferenceExpression && expr.Parent is IWithArguments)
				return true;
			IAddressOfExpression addrOfExpr = expr.Parent as IAddressOfExpression;
			// Only the operand itself counts, because the AddressOf node's Expression must be this
			// exact expression; a deeper descendant does not match.
			if(addrOfExpr != null && addrOfExpr.Expression == expr)
				return true;
			return false;
		}

        /// <summary>
        /// Module members are searched in three tiers: modules in parent namespaces, then members
        /// of imported types, then modules in referenced namespaces. The first tier that finds
        /// anything is activated, filtered and returned, even if filtering leaves it empty, and
        /// later tiers are not tried. Returns null when all three tiers find nothing.
        /// </summary>
        private IElementCollection FindModuleMembers(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByParameters, bool resolveMethodGroup) {
            IElementCollection ret = FindModuleMembersInParentNamespaces(start, name);
            if(ret != null && ret.Count != 0) {
                return ActivateAndFilterByArguments(ret, expr, arguments, filterByParameters, resolveMethodGroup);
			}
			ret = FindMembersInImportedTypes(start, expr, arguments, name, filterByParameters, resolveMethodGroup);
			if(ret != null && ret.Count != 0) {
				return ActivateAndFilterByArguments(ret, expr, arguments, filterByParameters, resolveMethodGroup);
			}
            ret = FindModuleMembersInReferencedNamespaces(start, name);
            if(ret != null && ret.Count != 0) {
                return ActivateAndFilterByArguments(ret, expr, arguments, filterByParameters, resolveMethodGroup);
            }
            return null;
        }

		/// <summary>
		/// Treats each imported namespace string of the file as a possible type full name, which is
		/// how a static import appears. For each import that resolves to a type, it looks for
		/// constant or static members named `name`, drops nested types, then activates and filters
		/// the rest by arguments. The first non-empty result is returned.
		/// </summary>
		private IElementCollection FindMembersInStaticUsings(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup) {
			// Null start, empty name, or a missing file or project yields null. A file without
			// imports yields an empty collection instead.
			if(start == null || string.IsNullOrEmpty(name))
				return null;
			ISourceFile file = start.FirstFile;
			if(file == null)
				return null;
			IProjectElement proj = GetProject(start);
			if(proj == null)
				return null;
			StringCollection importedNamespaces = GetFileImportedNamespaces(proj, file);
			if(importedNamespaces == null || importedNamespaces.Count == 0)
				return IElementCollection.Empty;
			// Case sensitivity follows the language of start, so in a case-insensitive language an
			// import matches a type name regardless of letter case.
			bool caseSensitive = IsLanguageCaseSensitive(start);
			for(int i = 0; i < importedNamespaces.Count; i++){
				string iNamespace = importedNamespaces[i];
				ITypeElement typeDeclaration = FindElementByFullName(proj, iNamespace, caseSensitive) as ITypeElement;
				if(typeDeclaration != null) {
					IElementCollection importMembers = FindConstStaticMembersOrTypes(typeDeclaration, expr, arguments, name);
					if(importMembers != null && importMembers.Count != 0) {
						// The inverted type filter keeps only non-type members, so a nested type
						// of the imported class is never returned from here.
						importMembers = new InversionFilter(ElementFilters.Type).Apply(importMembers);
						if(importMembers != null && importMembers.Count != 0) {
							importMembers = ActivateAndFilterByArguments(importMembers, expr, arguments, filterByArguments, resolveMethodGroup);
							if(importMembers != null && importMembers.Count != 0)
								return importMembers;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Core lookup for an unqualified name. Each step returns its hit at once, usually as a
		/// one-element collection. The priority order decides shadowing: locals and parameters beat
		/// type members, which beat modules, module members and static imports, which beat types
		/// and namespaces. Returns null for a null start or an empty name; otherwise returns ret,
		/// which stays empty when nothing matches.
		/// </summary>
		private IElementCollection SearchForDeclarations(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool isNamespace, bool filterByParameters, bool resolveMethodGroup) {
			if(start == null || name == null || name == string.Empty) return null;
			IElementCollection ret = new IElementCollection();
			IElement element = null;
			// At file level or under a namespace reference there are no locals or members to
			// consider, so the name is resolved directly as an alias, type or namespace.
			if (start.Parent is ISourceFile || start.Parent is INamespaceReference) {
				element = FindAliasOrTypeOrNamespace(start, name);
				if (element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
					ret.Add(element);
					return ret;
				}
			}
			// this and base references are identified from the expression alone and resolved
			// before any name-based lookup.
			element = FindThisOrBaseReference(expr);
			if (element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}
			// A named argument such as `x` in `Foo(x: 1)` must not bind to a local called x, so
			// the local search is skipped for it. The `element != start` test stops a declaration
			// from resolving to itself.
			element = (IsReferenceOnNamedParam(expr)) ? null : FindLocalDeclaration(start, name);
			if(element != null && element != start) {
				IVariableDeclarationStatement varDecl = element as IVariableDeclarationStatement;
				// A local is accepted unless it is a function's implicit return variable and the
				// expression is used like a method. In that case the search continues so that the
				// name reaches the function.
				if(varDecl == null || !varDecl.IsReturnedValue || !CheckImplicitVariableReferenceForPossibleMethod(expr)) {
					GenericElementActivator.ActivateGenericElementIfNeeded(element, expr);
					ret.Add(element);
					return ret;
				}
			}
			element = FindParameterForAttributeVariableInitializer(expr);
			if(element != null) {
				GenericElementActivator.ActivateGenericElementIfNeeded(element, expr);
				ret.Add(element);
				return ret;
			}
			element = FindInUsingDeclaration(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}
			element = FindTypeParameter(start, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}
			element = FindMasterDeclaration(expr, name);
			if (element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}

			IElementCollection expressionMembers = null;
			// Member search runs only for expression kinds that CanSearchMembers allows. The
			// search type is the expression itself when it is a type element; otherwise it is the
			// type enclosing start.
			bool findMembers = CanSearchMembers(expr);

			if(findMembers) {
				ITypeElement currentType = expr as ITypeElement;
				if(currentType == null) {
					currentType = GetParentType(start);
				}
				// XAML element references resolve only through XAML declarations. A miss returns
				// null and does not fall through to the language lookups below.
				if (LiteModelUtils.IsXamlElementReference(expr)) {
					IElement xamlDeclaration = FindXamlReferenceDeclaration(expr as IReferenceExpression);
					if (xamlDeclaration != null) {
						expressionMembers = new IElementCollection();
						expressionMembers.Add(xamlDeclaration);
						return expressionMembers;
					}
					else {
						return null;
					}
				}
				expressionMembers = FindAllMembers(currentType, expr, arguments, name, filterByParameters, resolveMethodGroup);
				if(expressionMembers != null && expressionMembers.Count != 0) {
					IElement firstMember = expressionMembers[0];
					// For a type reference, member hits count only if the first one is a type,
					// namespace or typedef. Example: a property named Color that is in scope does
					// not satisfy `Color` used as a type, so the search goes on to the type lookup
					// further down.
					if(expr is ITypeReferenceExpression) {
						if(ElementFilters.IsTypeOrNamespace(firstMember) || IsTypeDefDeclaration(firstMember))
							return expressionMembers;
					}
					else {
						return expressionMembers;
					}
				}
			}

			bool supportsPrototypesAndImplementations = ParserServices.SupportsPrototypesAndImplementations(start);
			// c++ resolution of namespace declaration parts ending with functions
			if(!isNamespace && supportsPrototypesAndImplementations) {
				expressionMembers = FindMembersInNamespaces(start, expr, arguments, name, supportsPrototypesAndImplementations, filterByParameters);
				if(expressionMembers != null && expressionMembers.Count != 0) {
					return expressionMembers;
				}
			}

			// see if it's within a module
			bool searchForModules = CanSearchModules(expr);
			// When the caller asks for a namespace, the module, module-member and static-import
			// searches below are all skipped.
			if(!isNamespace && searchForModules) {
				IElementCollection namespaceModules = FindModulesInParentNamespaces(start, name);
				if(namespaceModules != null && namespaceModules.Count != 0) {
					return namespaceModules;
				}
			}

            // module-level members
			bool canSearchModuleMembers = CanSearchModuleMembers(expr);
            if(!isNamespace && canSearchModuleMembers) {
				IElementCollection moduleMembers = FindModuleMembers(start, expr, arguments, name, filterByParameters, resolveMethodGroup);
				if (moduleMembers != null && moduleMembers.Count != 0) {
					return moduleMembers;
                }				
			}

			// members from static 'using' declarations (C#)
			bool searchInStaticUsings = CanSearchMembersInStaticUsings(expr);
			if(!isNamespace && searchInStaticUsings) {
				IElementCollection importMembers = FindMembersInStaticUsings(start, expr, arguments, name, filterByParameters, resolveMethodGroup);
				if(importMembers != null && importMembers.Count != 0) {
					return importMembers;
				}
			}

			// A for-loop implicit variable is tried only after the member and import searches, and
			// only for references without arguments.
			IElement forLoopImplicitVariable = FindForLoopImplicitVariable(start, arguments, name);
			if(forLoopImplicitVariable != null) {
				ret.Add(forLoopImplicitVariable);
				return ret;
			}

			// Types and namespaces are tried late, so any local, member or module with the same
			// name wins. For a namespace hit in Visual Basic, ResolveAllNamespacesForContext may
			// return every match for the full signature instead of the single element.
			element = FindAliasOrTypeOrNamespace(start, name);
			if (element != null) {
				IElementCollection ca = ResolveAllNamespacesForContext(expr as IReferenceExpression, element);
				if(ca != null && ca.Count > 0)
					return ca;
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}

			// Namespaced module at a different level
			if(!isNamespace && searchForModules) {
				IElementCollection referencedModules = FindModulesInReferencedNamespaces(start, name);
				if(referencedModules != null && referencedModules.Count != 0) {
					return referencedModules;
				}
			}

			element = FindInsideIncludedFiles(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}

			element = FindInFileLevelUsingDeclaration(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				ret.Add(element);
				return ret;
			}

			// In JavaScript the script scope model supplies the nearest enclosing local
			// declaration. Its out value is discarded.
			if(ParserServices.IsInJavaScript(expr)) {
				element = ScriptScopeModel.Instance.GetNearestLocalDeclaration(expr, out _);
			}

			if(element != null) {
				ret.Add(element);
				return ret;
			}

			if(ret == null || ret.Count == 0) {
				// If the expression has a counterpart in the query translation, the search
				// restarts from that counterpart, and its result is returned whatever it is.
				IExpression expressionInQueryTransltion = FindElementInQueryTranslation(expr) as IExpression;
				if(expressionInQueryTransltion != null) {
					return FindDeclarationForExpression(expressionInQueryTransltion);
				}
			}

			// nameof is recognised only after every real lookup has failed, and only as a method
			// reference. In a case-insensitive language, NameOf and NAMEOF match too.
			StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
			if(IsLanguageCaseSensitive(expr)) {
				comparison = StringComparison.InvariantCulture;
			}
			if(string.Equals(name, "nameof", comparison) && expr is IMethodReferenceExpression) {
				LiteElementCollection nameOfMethodCollection = new LiteElementCollection();
				nameOfMethodCollection.Add(FakeNameOfDeclaration);
				return nameOfMethodCollection;
			}

			return ret;
		}

		/// <summary>
		/// Lazily created fake function named nameof with a return type of `string`. It is static,
		/// so every resolver instance returns the same object.
		/// </summary>
		private static LiteFunctionElement FakeNameOfDeclaration {
			get {
				if(_FakeNameOfDeclaration == null) {
					_FakeNameOfDeclaration = new LiteFunctionElement("nameof", new LiteSimpleTypeReferenceExpression("string"));
				}
				return _FakeNameOfDeclaration;
			}
		}

		/// <summary>
		/// Walks outward through each enclosing for statement, innermost first, and returns the
		/// first implicit loop variable whose name matches. In nested loops the inner variable
		/// therefore shadows the outer one. Any arguments make the reference a call, so it returns
		/// null.
		/// </summary>
		IElement FindForLoopImplicitVariable(IElement start, IExpressionCollection arguments, string name) {
			if(start == null || (arguments != null && arguments.Count != 0))
				return null;
			IForStatement forLoop = start.GetParent<IForStatement>();
			while(forLoop != null) {
				IElement implicitVar = forLoop.ImplicitVariable;
				if(implicitVar != null && LiteModelUtils.NamesMatch(implicitVar, name))
					return implicitVar;
				forLoop = forLoop.GetParent<IForStatement>();
			}
			return null;
		}

		/// <summary>
		/// Default form: not a namespace, filter by arguments, resolve method groups.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, IExpressionCollection arguments, string name) {
			return FindDeclarations(start, expr, arguments, name, false, true, true);
		}

		/// <summary>
		/// In this overload filterByArguments comes before name in the parameter list, unlike the
		/// other overloads.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, IExpressionCollection arguments, bool filterByArguments, string name, bool resolveMethodGroup) {
			return FindDeclarations(start, expr, arguments, name, false, filterByArguments, resolveMethodGroup);
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool isNamespace) {
			return FindDeclarations(start, expr, arguments, name, isNamespace, true, true);
		}

		/// <summary>
		/// Serialises all lookups on the resolver through lock(this). When an expression is given
		/// and the search fails, a late-bound local may be synthesized. This happens only when the
		/// option allows it, explicit declaration is off at start, and the expression is an
		/// unqualified element reference inside a method, property or event. Without an expression
		/// there is no such fallback.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool isNamespace, bool filterByArgumens, bool resolveMethodGroup) {
			lock(this) {
				if(expr != null) {
					IElementCollection result = SearchForDeclarations(start, expr, arguments, name, isNamespace, filterByArgumens, resolveMethodGroup);
					if(result != null && result.Count != 0)
						return result;
					if(!Options.CanCreateLateBindingVariableDeclaration) return null;
					// Example: in Visual Basic with Option Explicit Off, `x = 5` where x was never
					// declared resolves to a made-up `x As Object` local.
					if(SourceModelUtils.IsExplicitOptionOff(start)) {
						IElementReferenceExpression elementRef = expr as IElementReferenceExpression;
						if(elementRef == null) return null;
						IHasQualifier qualified = elementRef as IHasQualifier;
						// A qualified reference such as `a.x` cannot be implicitly declared; only
						// a bare name can.
						if(qualified != null && qualified.Qualifier != null) return null;
						LiteTypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(ResolveSystemObject(start)) as LiteTypeReferenceExpression;
						LiteVariableDeclarationStatement localDeclaration = new LiteVariableDeclarationStatement(elementRef.Name, typeRef);
						IElement parent = expr.ParentMethodOrPropertyOrEvent;
						if(parent == null) return null;
						localDeclaration.SetParent(parent);
						// The synthesized local has no text of its own, so it gets an empty range
						// placed at the start of the parent member's first range.
						TextPoint p = parent.FirstRange.Start;
						TextRange r = new TextRange(p, p);
						localDeclaration.AddLocation(parent.FirstFile as SourceFile, r, r);
						LocalDeclarationCache locals = GetLocalDeclarationCache(start);
						// When no local declaration cache exists for start, the new local is still
						// returned but is not stored.
						if(locals != null) {
							locals.AddLocal(localDeclaration);
						}
						IElementCollection collection = new IElementCollection();
						collection.Add(localDeclaration);
						return collection;
					}
					return null;
				}
				return SearchForDeclarations(start, expr, arguments, name, isNamespace, filterByArgumens, resolveMethodGroup);
			}
		}

		/// <summary>
		/// Unwraps a type reference. A reference with an element type resolves that element type,
		/// and a nullable reference is passed to ResolveNullable. Any other element, including a
		/// non-reference, is returned unchanged, and null gives null.
		/// </summary>
		IElement ResolveTypeReferenceElementType(IElement type) {
			if(type == null)
				return null;
			ITypeReferenceExpression typeReference = type as ITypeReferenceExpression;
			if(typeReference == null)
				return type;
			if(typeReference.HasElementType) {
				ITypeReferenceExpression elementType = typeReference.GetElementType();
				return ResolveElementType(elementType);
			}
			if(typeReference.IsNullable)
				return ResolveNullable(typeReference);
			return type;
		}

		/// <summary>
		/// Visual Basic only: returns true when the name is "new", ignoring case, which marks a
		/// constructor reference. Example: `obj.New(...)` counts as a constructor reference, while
		/// `obj.[New]` names an ordinary member.
		/// </summary>
		bool IsConstructorReference(IExpression expression, string name) {
			if(name == null || name.Length == 0)
				return false;
			if(!IsInVisualBasic(expression))
				return false;
			string nameInBrackets = GetKeywordIdName(name);
			string expressionName = GetExpressionName(expression);
			if(string.Compare(expressionName, nameInBrackets, true) == 0) //Name like [New] is not required
				return false;
			return string.Compare(name, "new", true) == 0;
		}

		/// <summary>
		/// Never returns null; a missing expression or an empty name gives an empty string.
		/// </summary>
		string GetExpressionName(IExpression expression) {
			if(expression == null || string.IsNullOrEmpty(expression.Name))
				return string.Empty;
			return expression.Name;
		}

		/// <summary>
		/// Example: "New" becomes "[New]".
		/// </summary>
		string GetKeywordIdName(string name) {
			return string.Format("[{0}]", name);
		}

		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, IExpressionCollection arguments, string name) {
			return FindDeclarationsInContext(context, expr, arguments, name, true, true);
		}

		/// <summary>
		/// Searches every query identifier inside the query for one whose name matches the member
		/// declaration and whose first name range is the same text span. The first such identifier
		/// is returned, or null if there is none.
		/// </summary>
		IElement FindQueryIdent(IQueryExpression query, IElement memberDeclaration) {
			if(query == null || memberDeclaration == null) return null;
			IEnumerable<IElement> queryIdents = SourceModelUtils.GetElementEnumerator(query, new ElementTypeFilter(typeof(IQueryIdent)));
			if(queryIdents == null) return null;
			foreach(IElement element in queryIdents) {
				if(element == null) continue;
				if(LiteModelUtils.NamesMatch(element, memberDeclaration)) {
					// check if the ranges are the same
					if(element.FirstNameRange == memberDeclaration.FirstNameRange)
						return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Climbs from the anonymous type to the nearest enclosing query expression and maps each
		/// member declaration to its query identifier. Members without a match are dropped, so the
		/// result can be empty. Returns null when there is no enclosing query.
		/// </summary>
		IElementCollection FindQueryIdents(IAnonymousTypeElement anonymousType, IElementCollection memberDeclarations) {
			if(anonymousType == null || memberDeclarations == null || memberDeclarations.Count == 0) return null;
			IElement parent = anonymousType.Parent;
			if(parent == null) return null;
			IQueryExpression query = null;
			// The loop starts at the parent, so the anonymous type itself is never tested as a
			// query.
			while(parent != null && query == null) {
				query = parent as IQueryExpression;
				parent = parent.Parent;
			}
			if(query == null) return null;
			IElementCollection queryIdentDeclarations = new IElementCollection();
			foreach(IElement element in memberDeclarations) {
				IElement queryIdent = FindQueryIdent(query, element);
				if(queryIdent != null) {
					queryIdentDeclarations.Add(queryIdent);
				}
			}
			return queryIdentDeclarations;
		}

		/// <summary>
		/// Looks up `name` as a member of one context element. A namespace context yields a child
		/// type or namespace, then a module member, then a namespace global. A dynamic context
		/// yields the shared dynamic type. Any other context is resolved to its type and searched
		/// as a constructor reference, a type member, a member of the type hierarchy, an Object
		/// member for interfaces, and finally a My.Forms property.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup) {
			IElementCollection ret = new IElementCollection();
			if(context == null)
				return ret;
			CompleteElementIfNeeded(context);
			// Namespace
			if(context is INamespaceElement) {
				INamespaceElement namespaceDeclaration = (INamespaceElement)context;
				bool isCaseSensitive = IsLanguageCaseSensitive(expr);
				IProjectElement project = GetProject(expr);
				IElement namespaceElement = LiteModelUtils.FindTypeOrNamespace(namespaceDeclaration, name, false, isCaseSensitive);
				// The child lookup may fail, or may find something not visible through the
				// project's imports. The full name is tried next. Example: context System with
				// name IO looks up "System.IO".
				if(namespaceElement == null || !IsVisibleFromImports(project, namespaceElement)) {
					namespaceElement = FindElementByFullName(context, GetFullName(context.FullName, name), isCaseSensitive, project);
				}
				if(namespaceElement != null && IsVisibleFromImports(project, namespaceElement)) {
					CompleteElementIfNeeded(namespaceElement);
					namespaceElement = GenericElementActivator.ActivateGenericElementIfNeeded(this, namespaceElement, expr);
					ret.Add(namespaceElement);
					return ret;
				}

				// A non-null module-member result ends the search even when it is empty.
				IElementCollection moduleMembers = FindModuleMembers(expr, context, name, isCaseSensitive);
				if(moduleMembers != null) {
					ret.AddRange(moduleMembers);
					return ret;
				}
                // The namespace-globals result replaces ret and may be null.
                ret = FindNamespaceGlobals(namespaceDeclaration.Children, name);
				if(ret != null)
					CompleteElementsIfNeeded(ret.ToArray(typeof(IElement)) as IElement[]);
                return ret;
			}

			if (context is IDynamicTypeElement) {
				ret.Add(DynamicTypeElement);
				return ret;
			}

			IElement contextType = ResolveElementType(context);
			if(contextType == null) return ret;
			contextType = ResolveTypeReferenceElementType(contextType);
			// For a Visual Basic `.New` reference, constructor arguments are taken from the method
			// reference when there is one, and left null otherwise.
			if(expr is IReferenceExpression && IsConstructorReference(expr, name)) {
				IExpressionCollection constructorArguments = null;
				IMethodReferenceExpression methodReferenceExpression = expr as IMethodReferenceExpression;
				if(methodReferenceExpression != null) {
					constructorArguments = GetArguments(methodReferenceExpression);
				}
				return FindConstructors(contextType as ITypeElement, constructorArguments);
			}

			IElementCollection typeMembers = FindMembersInTheCurrentType(contextType, expr, arguments, name, filterByArguments, resolveMethodGroup);
			if (typeMembers != null && typeMembers.Count != 0) {
				// For an anonymous type created in a query, the matching query identifiers are
				// returned in place of the members whenever any are found.
				IAnonymousTypeElement anonymousType = contextType as IAnonymousTypeElement;
				if(anonymousType != null) {
                    IElementCollection queryIdentDeclarations = FindQueryIdents(anonymousType, typeMembers);
					if(queryIdentDeclarations != null && queryIdentDeclarations.Count > 0) {
                        return queryIdentDeclarations;
                    }
				}
                return typeMembers;
			}

			IElementCollection membersInHierarchy = FindMembersInHierarchy(contextType, expr, arguments, name, filterByArguments, resolveMethodGroup);
			if(membersInHierarchy != null && membersInHierarchy.Count != 0)
				return membersInHierarchy;

            // When an interface context finds nothing, System.Object's members are searched, so a
            // call like `iface.ToString()` still resolves.
            if(contextType is IInterfaceElement) {
                ITypeElement systemObject = ResolveSystemObject(expr);
                ret = FindMembersInTheCurrentType(systemObject, expr, arguments, name, filterByArguments, resolveMethodGroup);
                if(ret != null && ret.Count != 0)
                    return ret;
            }

            // As a last resort, the name is resolved as a My.Forms property of the context type.
            if(ret == null || ret.Count == 0) {
                ret = MyFormsResolver.ResolveMyFormsProperty(this, contextType, name);
				if(ret != null && ret.Count != 0)
					return ret;
			}

			// Elements are completed before they are returned. ret may be an empty collection
			// here.
			if(ret != null)
				CompleteElementsIfNeeded(ret.ToArray(typeof(IElement)) as IElement[]);

			return ret;
		}

		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, IExpressionCollection arguments, string name) {
			return FindDeclarationsInContext(contexts, expr, arguments, name, true, true);
		}

		/// <summary>
		/// Joins the results for every context in order, without removing duplicates. An empty name
		/// or no contexts gives an empty collection; a null name is not checked here.
		/// </summary>
		IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup) {
			IElementCollection ret = new IElementCollection();
			if(name == string.Empty || contexts == null || contexts.Count == 0)
				return ret;
			for(int i = 0; i < contexts.Count; i++) {
				IElementCollection elements = FindDeclarationsInContext(contexts[i], expr, arguments, name, filterByArguments, resolveMethodGroup);
				if(elements != null) {
					ret.AddRange(elements);
				}
			}
			return ret;
		}

		/// <summary>
		/// Only an array type reference resolves, through ResolveSystemArray; any other expression
		/// gives null.
		/// </summary>
		IElement ResolveSystemArrayType(IExpression expression) {
			if(!(expression is ITypeReferenceExpression))
				return null;
			ITypeReferenceExpression typeReference = (ITypeReferenceExpression)expression;
			if(!typeReference.IsArrayType)
				return null;
			return ResolveSystemArray(typeReference);
		}

		/// <summary>
		/// A complex pointer is any type reference whose TypeReferenceType is neither None nor
		/// Array.
		/// </summary>
		bool IsComplexPointer(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression typeReference = (ITypeReferenceExpression)element;
			return (typeReference.TypeReferenceType != TypeReferenceType.None) && (typeReference.TypeReferenceType != TypeReferenceType.Array);
		}
		bool IsArray(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression typeReference = (ITypeReferenceExpression)element;
			return typeReference.TypeReferenceType == TypeReferenceType.Array;
		}
		bool IsNullable(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression typeReference = (ITypeReferenceExpression)element;
			return typeReference.IsNullable;
		}

		/// <summary>
		/// Guards against null before handing off to ResolveExpression.
		/// </summary>
		IElement ResolveSource(IExpression source) {
			if(source == null)
				return null;
			return ResolveExpression(source);
		}

		/// <summary>
		/// Resolves an expression qualified by an alias. The global alias resolves the signature by
		/// full name. An extern alias searches each referenced assembly: the first non-namespace
		/// match is returned alone, while namespace matches are merged into one alias namespace
		/// element, which is returned when nothing else is found. Returns null when the alias is
		/// not an extern alias or has no references.
		/// </summary>
		IElementCollection FindExpressionDeclarationInAlias(IQualifiedAliasExpression alias, IExpression expression) {
			if(alias == null || expression == null)
				return null;
			IElement element = null;
			IElementCollection declarations = null;
			string signature = LiteModelUtils.GetSignaturePart(expression);
			if(alias.IsGlobal) {
				element = FindElementByFullName(expression, signature);
				if(element == null)
					return null;
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				declarations = new IElementCollection();
				declarations.Add(element);
				return declarations;
			}

			ExternAliasDeclaration queryAlias = FindAlias(expression, alias.Name) as ExternAliasDeclaration;
			if(queryAlias == null) {
				return null;
			}
			IElementCollection references = queryAlias.References;
			if(references == null || references.Count == 0) {
				return null;
			}
			// Example: if the signature names a namespace found in two referenced assemblies, both
			// parts are added to this single alias namespace. Later member lookups then see the
			// contents of both.
			LiteAliasNamespaceElement fakeAliasNamespace = new LiteAliasNamespaceElement(alias.Name);
			foreach(IElement reference in references) {
				AssemblyReference assemblyReference = reference as AssemblyReference;
				if(assemblyReference != null) {
					// Case sensitivity follows the language of the expression being resolved.
					bool isCaseSensitive = IsLanguageCaseSensitive(expression);
					element = assemblyReference.FindElementByFullName(signature, true, isCaseSensitive);
					if(element != null) {
						element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
						if(element is INamespaceElement) {
							fakeAliasNamespace.AddNamespace((INamespaceElement)element);
						}
						else {
							declarations = new IElementCollection();
							declarations.Add(element);
							return declarations;
						}
					}
				}
			}
			declarations = new IElementCollection();
			declarations.Add(fakeAliasNamespace);
			return declarations;
		}
		/// <summary>
		/// True only for elements inside an ASP file's method named "fictivemethod" (compared
		/// ignoring case) whose first range equals the file's first range.
		/// </summary>
		bool InAspFictiveMethod(IElement element) {
			if(element == null)
				return false;
			SourceFile file = element.FirstFile as SourceFile;
			if(file == null || !file.IsAspFile)
				return false;
			IMethodElement method = element.ParentMethod;
			if(method == null || string.Compare(method.Name, "fictivemethod", true) != 0)
				return false;
			return method.FirstRange == file.FirstRange;
		}

		/// <summary>
		/// Only for a Visual Basic reference whose context is a namespace, and only when the
		/// settings service does not report a version older than the one checked. Returns
		/// ResolveTypes' matches for the reference's full signature instead of the single
		/// namespace.
		/// </summary>
		IElementCollection ResolveAllNamespacesForContext(IReferenceExpression reference, IElement context) {
			if(reference == null || !(context is INamespaceElement))
				return null;
			if(!ParserServices.IsInVisualBasic(reference))
				return null;
			if(ParserServices.VSSettingsService.VersionLessThan(VisualStudioVersion.VS2008))
				return null;
			return ResolveTypes(reference, reference.FullSignature, false);
		}
        /// <summary>
        /// Resolves a dotted expression under the resolver lock. Only expressions with a source
        /// take part; any other expression returns an empty collection and leaves sourceType null.
        /// The qualifier becomes a set of contexts: a resolved element, its element type,
        /// System.Array, or expanded namespaces, plus any queryable aliases. The simple name is
        /// then searched in those contexts.
        /// </summary>
        private IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, IExpressionCollection arguments, out IElement sourceType, bool filterByArguments, bool resolveMethodGroup) {
			lock(this) {
				sourceType = null;
				IElementCollection ret = new IElementCollection();
				if(expression == null) return ret;

				// The cached values are restored in finally, even on early returns. Because the
				// lock is reentrant, nested resolutions on the same thread can change these
				// fields, and the outer call's context comes back afterwards.
				WeakReference activeProjectReference = _ActiveProject;
				bool? isCaseSensitiveLanguageValue = _IsCaseSensitiveLanguage;
				bool? isInVisualBasicValue = _IsInVisualBasic;
				IProjectElement project = expression.Project;
				// A null project keeps the earlier active project instead of clearing it.
				if (project != null) {
					_ActiveProject = new WeakReference(project);
				}
				_IsCaseSensitiveLanguage = LanguageService.IsLanguageCaseSensitive(expression);
				_IsInVisualBasic = LanguageService.IsInVisualBasic(expression);
				try {
					if(expression is IWithSource) {
						IExpression source = ((IWithSource)expression).Source;
						// Without a qualifier, the expression is resolved as a simple name.
						if(source == null) {
                            return FindDeclaration(expression, arguments, filterByArguments, resolveMethodGroup);
						}
						// A `this` qualifier inside the ASP fictive method is treated as if the
						// expression were unqualified.
						if(source is IThisReferenceExpression && InAspFictiveMethod(expression)) {
                            return FindDeclaration(expression, arguments, filterByArguments, resolveMethodGroup);
						}

						IQualifiedAliasExpression exprAlias = source as IQualifiedAliasExpression;
						if(exprAlias != null) {
							IElementCollection aliasExpressionDeclaration = FindExpressionDeclarationInAlias(exprAlias, expression);
							if(aliasExpressionDeclaration != null && aliasExpressionDeclaration.Count > 0) {
								return aliasExpressionDeclaration;
							}
						}

						IReferenceExpression referenceExpression = expression as IReferenceExpression;
						// When a NameQualifier is present, it replaces Source as the element to
						// resolve.
						if(referenceExpression != null && referenceExpression.NameQualifier != null) {
							source = referenceExpression.NameQualifier;
						}

						IReferenceExpression sourceReference = source as IReferenceExpression;
						// A global-qualified reference resolves its whole signature part by full
						// name and gives an empty collection if nothing is found. sourceType stays
						// null on this path.
						if(SourceModelUtils.IsGlobalReferenceExpression(sourceReference)) {
							string signature = LiteModelUtils.GetSignaturePart(expression);
							IElement element = FindElementByFullName(expression, signature);
							IElementCollection declarations = new IElementCollection();
							if(element == null) {
								return declarations;
							}
							declarations.Add(element);
							return declarations;
						}
						// A multiplication-operator reference is resolved as an unqualified lookup
						// of its signature part, without filtering by arguments.
						if(referenceExpression != null && referenceExpression.IsMulOperator) {
							string signature = LiteModelUtils.GetSignaturePart(expression);
							return FindDeclarations(expression, expression, arguments, false, signature, resolveMethodGroup);
						}
						IElement sourceElement = ResolveSource(source);
						if(sourceElement == null) {
							return ret;
						}
						// sourceType reports the resolved qualifier to the caller even when the
						// member lookup later fails.
						sourceType = sourceElement;
						IElement resolvedSourceElementType = null;
						// For a qualifier whose type reference is of a non-array kind, its element
						// type is resolved and used as the context instead.
						if(IsComplexPointer(sourceElement)) {
							ITypeReferenceExpression elementTypeReference = ((ITypeReferenceExpression)sourceElement).GetElementType();
							if(elementTypeReference != null) {
								resolvedSourceElementType = ResolveType(elementTypeReference);
							}
						}
						if(resolvedSourceElementType != null) {
							ret.Add(resolvedSourceElementType);
						}
						else if(sourceElement is IArrayTypeElement) {
							IElement systemArrayOrDerived = ResolveSystemArray(expression);
							if(systemArrayOrDerived != null) {
								ret.Add(systemArrayOrDerived);
							}
						}
						else {
							// Otherwise, an array-typed qualifier gives System.Array. Failing
							// that, if the expression itself is an array type, that result returns
							// at once and queryable aliases are skipped. Otherwise the qualifier's
							// namespaces are expanded, or the element itself is used.
							IElement systemArrayOrDerived = ResolveSystemArrayType(sourceElement as IExpression);
							if(systemArrayOrDerived != null) {
								ret.Add(systemArrayOrDerived);
							}
							else {
								if(sourceElement != null) {
									systemArrayOrDerived = ResolveSystemArrayType(expression);
									if(systemArrayOrDerived != null) {
										ret.Add(systemArrayOrDerived);
										return ret;
									}
									IElementCollection namespaces = ResolveAllNamespacesForContext(source as IReferenceExpression, sourceElement);
									if(namespaces != null && namespaces.Count != 0) {
										ret.AddRange(namespaces);
									}
									else {
										ret.Add(sourceElement);
									}
								}
							}
						}
						// For a queryable collection reference, each additional alias expression
						// that resolves is added as another context, so members of any alias can
						// match.
						IQueryableCollectionReferenceExpression queryable = GetQueryableCollectionReference(source);
						if(queryable != null) {
							IExpressionCollection aliases = queryable.AdditionalExpressions;
							if(aliases != null) {
								foreach(IExpression sourceAlias in aliases) {
									if(sourceAlias != null) {
										IElement aliasElement = ResolveExpression(sourceAlias);
										if(aliasElement != null) {
											ret.Add(aliasElement);
										}
									}
								}
							}
						}
						// No context could be built from the qualifier, so the result is empty.
						if(ret.Count == 0) {
							return ret;
						}
						// For XAML references, four specialised lookups run in order: property,
						// markup extension, markup extension detail, control. The first non-null
						// result is returned.
						if(LiteModelUtils.IsXamlElementReference(expression)) {
							IElementCollection xamlPropertyDeclaration = SearchXamlProperty(ret, expression);
							if(xamlPropertyDeclaration != null) {
								return xamlPropertyDeclaration;
							}
							xamlPropertyDeclaration = FindMarkupExtensionDeclaration(ret, expression);
							if(xamlPropertyDeclaration != null) {
								return xamlPropertyDeclaration;
							}
							xamlPropertyDeclaration = FindMarkupExtensionDetailDeclaration(ret, expression);
							if(xamlPropertyDeclaration != null) {
								return xamlPropertyDeclaration;
							}
							xamlPropertyDeclaration = FindXamlControlDeclaration(ret, expression);
							if(xamlPropertyDeclaration != null) {
								return xamlPropertyDeclaration;
							}
						}
						// Example: for `System.Text` the context is the System namespace, and
						// FindDeclarationsInContext finds its child Text. If the simple-name
						// lookup fails, namespace contexts are retried by full name.
						string simpleName = GetSimpleName(expression);
                        IElementCollection localDeclarations = FindDeclarationsInContext(ret, expression, arguments, simpleName, filterByArguments, resolveMethodGroup);
						if(localDeclarations != null && localDeclarations.Count > 0) {
							return localDeclarations;
						}
						localDeclarations = FindDeclarationsInContextByFullName(ret, expression, simpleName);
						if(localDeclarations != null && localDeclarations.Count > 0) {
							return localDeclarations;
						}
						// localDeclarations is never null here, since the full-name lookup always
						// returns a collection. For a late-bound reference, System.Object becomes
						// the only result.
						if(LiteModelUtils.IsLateBindingReference(this, expression)) {
							localDeclarations.Add(ResolveSystemObject(expression));
						}
						return localDeclarations;
					}
				} finally {
					_ActiveProject = activeProjectReference;
					_IsCaseSensitiveLanguage = isCaseSensitiveLanguageValue;
					_IsInVisualBasic = isInVisualBasicValue;
				}
				return ret;
			}
		}

		/// <summary>
		/// Only namespace contexts are considered. Each contributes at most one declaration, found
		/// by the full name "Namespace.name".
		/// </summary>
		IElementCollection FindDeclarationsInContextByFullName(IElementCollection contexts, IElement expression, string name) {
			IElementCollection ret = new IElementCollection();
			if(expression == null || string.IsNullOrEmpty(name) || contexts == null || contexts.Count == 0)
				return ret;
			foreach(IElement element in contexts) {
				INamespaceElement namespaceElement = element as INamespaceElement;
				if(namespaceElement == null) continue;
				IElement declaration = FindElementByFullName(expression, GetFullName(namespaceElement.FullName, name));
				if(declaration != null) {
					ret.Add(declaration);
					continue;
				}
			}
			return ret;
		}

        /// <summary>
        /// Convenience overloads: the first discards sourceType, and the second always filters by
        /// arguments.
        /// </summary>
        IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup) {
            IElement sourceType;
            return FindDeclarationForQualifiedExpression(expression, arguments, out sourceType, filterByArguments, resolveMethodGroup);
        }
        IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, IExpressionCollection arguments, out IElement sourceType, bool resolveMethodGroup) {
            return FindDeclarationForQualifiedExpression(expression, arguments, out sourceType, true, resolveMethodGroup);
        }
    }
}
