/*
 * Resolves declarations and types for code-model elements on the shared resolver. It matches
 * members by signature, walks base types and ancestors, and resolves dotted names one segment at a
 * time. It looks up core types in the project's core assembly, falling back to the project, and
 * maps many expression kinds to the element that is their type. Member matching first activates
 * the searched member against each candidate's type parameters, then compares signatures, retrying
 * under other names for explicit interface members. Most public methods answer null or an empty
 * collection on null or empty input instead of throwing. IsTypeReference briefly replaces the
 * resolver's active project and language flags under a lock and restores them on exit.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Returns the first element of members, in collection order, whose signature matches
		/// member once member is activated against that candidate's generics. Returns null when
		/// member or members is null, when members is empty, or when nothing matches.
		/// </summary>
		public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			if(member == null || members == null || members.Count == 0)
				return null;
			foreach(IMemberElement target in members) {
				if(target == null)
					continue;
				// A null activation result means member cannot be compared with this candidate, so
				// the candidate is skipped instead of ending the search.
				IMemberElement activeResult = GetActivatedMember(member, target);
				if(activeResult == null)
					continue;
				// The candidate goes first and the activated member second, the same order
				// FindMatchingMembers uses for its direct comparison.
				if(SignatureHelper.SignaturesMatch(this, target as IWithParameters, activeResult as IWithParameters, ignoreInterfaceName))
					return target;
			}
			return null;
		}
		/// <summary>
		/// This overload chain supplies the defaults: interface names are compared, explicit
		/// members get no rename retry, and no implemented member name is tried.
		/// </summary>
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member) {
			return FindMatchingMembers(members, member, false);
		}
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
			return FindMatchingMembers(members, member, ignoreInterfaceName, false);
		}
		/// <summary>
		/// True only when active is declared in an interface, target is an explicit interface
		/// member with at least one Implements entry, and the two names differ ignoring case. Only
		/// then is the rename retry in FindMatchingMembers worth running.
		/// </summary>
		private bool CanCompareSignaturesWithDifferentNames(IMemberElement active, IMemberElement target) {
			if(active == null || target == null)
				return false;
			if(!(active.Parent is IInterfaceElement))
				return false;
			if(!target.IsExplicitInterfaceMember || target.Implements == null || target.Implements.Count == 0)
				return false;
			return String.Compare(active.Name, target.Name, true) != 0;
		}
		/// <summary>
		/// Compares firstMember with a clone of secondMember renamed to newName, so the original
		/// element is never renamed. Returns false when the clone cannot be modified or when either
		/// side has no parameter list.
		/// </summary>
		private bool SignatureMatchWithNewName(IMemberElement firstMember, IMemberElement secondMember, string newName, bool ignoreInterfaceName) {
			if(firstMember == null || secondMember == null)
				return false;
			IElement clonedObject = secondMember.Clone() as IMemberElement;
			if(clonedObject == null)
				return false;
			IElementModifier clonedElement = clonedObject as IElementModifier;
			if(clonedElement == null)
				return false;
			// The clone is given the original's parent so that its comparison runs in the same
			// surrounding declaration as secondMember.
			clonedElement.SetParent(secondMember.Parent);
			clonedElement.SetName(newName);
			IWithParameters firstMemberWithParameters = firstMember as IWithParameters;
			IWithParameters secondMemberWithParameters = clonedObject as IWithParameters;
			if(firstMemberWithParameters == null || secondMemberWithParameters == null)
				return false;
			return SignatureHelper.SignaturesMatch(this, firstMemberWithParameters, secondMemberWithParameters, ignoreInterfaceName);
		}
		/// <summary>
		/// Returns member unchanged when either argument is null, when element is not generic, or
		/// when element has no type parameters. Otherwise each type parameter of element becomes a
		/// type argument, and member is activated with that list.
		/// </summary>
		private IMemberElement GetActivatedMember(IMemberElement member, IMemberElement element) {
			if(member == null || element == null)
				return member;
			IGenericElement generic = element as IGenericElement;
			if(generic == null)
				return member;

			ITypeParameterCollection typeParams = generic.TypeParameters;
			if(typeParams == null || typeParams.Count == 0)
				return member;

			ITypeReferenceExpressionCollectionImpl args = new ITypeReferenceExpressionCollectionImpl();
			foreach(ITypeParameter typeParam in typeParams) {
				ITypeReferenceExpression typeRef = TypeInferenceHelper.CreateTypeReference(typeParam);
				// Type parameters that yield no reference are left out, which shortens the
				// argument list passed to the activator.
				if(typeRef != null)
					args.Add(typeRef);
			}
			return GenericElementActivator.ActivateMemberIfNeeded(this, member, null, args, null);
		}
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName, bool checkExplicitMembers) {
			return FindMatchingMembers(members, member, null, ignoreInterfaceName, checkExplicitMembers);
		}
		/// <summary>
		/// Returns null for null or empty members, but otherwise a new collection that may be
		/// empty. A null member gives an empty result, because activation then returns null for
		/// every candidate. Candidates with parameter lists can match in three ways, tried in
		/// order: a direct signature match, an explicit interface rename, and a rename of the
		/// activated member to implementedMemberName. Candidates without parameter lists are
		/// compared by signature text.
		/// </summary>
		public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, string implementedMemberName, bool ignoreInterfaceName, bool checkExplicitMembers) {
			if(members == null || members.Count == 0)
				return null;
			IElementCollection result = new IElementCollection();
			for(int i = 0, count = members.Count; i < count; i++) {
				IMemberElement target = members[i] as IMemberElement;
				if(target == null)
					continue;
				IMemberElement activeResult = GetActivatedMember(member, target);
				if(activeResult == null)
					continue;
				IWithParameters activeMemberParameters = target as IWithParameters;
				IWithParameters activeResultParameters = activeResult as IWithParameters;
				if(activeMemberParameters != null && activeResultParameters != null) {
					// A direct match adds the candidate and skips the retries below.
					if(SignatureHelper.SignaturesMatch(this, activeMemberParameters, activeResultParameters, ignoreInterfaceName)) {
						result.Add(target);
						continue;
					}
					else if(checkExplicitMembers && CanCompareSignaturesWithDifferentNames(activeResult, target)) {
						foreach(IExpression interfaceRef in target.Implements) {
							string interfaceName = interfaceRef.Name;
							if(SignatureMatchWithNewName(activeResult, target, interfaceName, ignoreInterfaceName)) {
								result.Add(target);
								break;
							}
						}
						continue;
					}
					else if(!String.IsNullOrEmpty(implementedMemberName) && SignatureMatchWithNewName(target, activeResult, implementedMemberName, ignoreInterfaceName)) {
						result.Add(target);
						continue;
					}
					// A candidate with parameters that failed all three tests never reaches the
					// text comparison below.
					continue;
				}
				// Uses the original member rather than the activated one. Case is ignored when the
				// candidate's language is not case sensitive, so "Value" and "value" match there
				// but not in a case-sensitive language.
				string targetSignaturePart = LiteModelUtils.GetSignaturePart(target);
				string activeSignaturePart = LiteModelUtils.GetSignaturePart(member);
				if(String.Compare(targetSignaturePart, activeSignaturePart, !IsLanguageCaseSensitive(target)) == 0)
					result.Add(target);
			}
			return result;
		}
		/// <summary>
		/// Resolves element to its declaration. It answers true only for a property that has a
		/// setter and a parent type, where the setter passes the visibility filter built from that
		/// parent type for element's location.
		/// </summary>
		public bool IsAvailablePropertySetMethod(IElement element) {
			if(element == null)
				return false;
			IPropertyElement property = GetDeclaration(element) as IPropertyElement;
			if(property == null || property.SetMethod == null || property.ParentType == null)
				return false;
			IElementFilter visibilityFilter = GetMemberVisibilityFilter(property.ParentType, element);
			return visibilityFilter.Apply(property.SetMethod);
		}
		/// <summary>
		/// Keeps only the interfaces from ResolveBaseTypes, in the order it returns them. The
		/// result is an empty list, never null, for a null type or when no base types resolve.
		/// </summary>
		public ArrayList ResolveAncestorInterfaces(ITypeElement type) {
			ArrayList result = new ArrayList();
			if(type == null)
				return result;
			ITypeElement[] types = ResolveBaseTypes(type);
			if(types == null)
				return result;
			for(int i = 0, count = types.Length; i < count; i++) {
				if(types[i] is IInterfaceElement)
					result.Add(types[i]);
			}
			return result;
		}
		/// <summary>
		/// The primary ancestor wins only if it resolves to a class or struct. Otherwise, for
		/// example when the first listed base is an interface, the secondary ancestors are
		/// searched, and System.Object from the core assembly is the last fallback.
		/// </summary>
		public IElement ResolveTypeAncestor(ITypeElement type) {
			if(type == null)
				return null;
			IElement ret = null;
			ITypeReferenceExpression typeRef = type.PrimaryAncestor;
			if(typeRef != null)
				ret = ResolveExpression(typeRef);
			if(IsClassOrStruct(ret))
				return ret;
			ret = FindAncestorClassOrStruct(type, type.SecondaryAncestors);
			if(ret != null)
				return ret;
			return ResolveSystemObject(type);
		}
		/// <summary>
		/// Results are computed only on a cache miss and are then stored under type, so later calls
		/// return what the first resolution produced.
		/// </summary>
		public ITypeElement[] ResolveBaseTypes(ITypeElement type) {
			ITypeElement[] arr = GetBaseTypesFromCache(type);
			if(arr != null)
				return arr;
			arr = ResolveBaseTypesInternal(type);
			AddToBaseTypesCache(type, arr);
			return arr;
		}
		/// <summary>
		/// The starting type, or its parent type as GetParentOrCurrentType picks, is recorded in
		/// history by full name before the recursive overload runs. Because history is keyed by
		/// full name, the start type is already known as visited. A null type gives an empty array.
		/// </summary>
		public ITypeElement[] ResolveAllBaseTypes(ITypeElement type) {
			type = GetParentOrCurrentType(type);
			if(type == null)
				return new ITypeElement[0];
			ArrayList result = new ArrayList();
			Hashtable history = new Hashtable();
			history.Add(type.FullName, type);
			ResolveAllBaseTypes(result, history, type);
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}
		/// <summary>
		/// Each non-empty name is resolved from element, keeping only its first declaration. Names
		/// that resolve to nothing are dropped, so a position in the result need not match a
		/// position in simpleNames.
		/// </summary>
		public ArrayList ResolveList(IElement element, StringCollection simpleNames) {
			ArrayList res = new ArrayList();
			if(element == null || simpleNames == null || simpleNames.Count == 0)
				return res;
			for(int i = 0; i < simpleNames.Count; i++) {
				string simpleName = simpleNames[i];
				if(simpleName == null || simpleName.Length == 0)
					continue;
				IElement element2 = ResolveFirst(element, simpleName);
				if(element2 != null)
					res.Add(element2);
			}
			return res;
		}
		public IElement ResolveFirst(IElement start, string fullName) {
			return ResolveFirst(start, fullName, false);
		}
		/// <summary>
		/// Takes the first declaration that Resolve finds, or null when the list is null or empty.
		/// </summary>
		public IElement ResolveFirst(IElement start, string fullName, bool isNamespace) {
			ArrayList list = Resolve(start, fullName, isNamespace);
			if(list == null || list.Count == 0)
				return null;
			return (IElement)list[0];
		}
		/// <summary>
		/// Type declarations, namespaces and xmlns alias declarations are returned as their own
		/// type. Every other element goes to ResolveElementTypeInternal.
		/// </summary>
		public IElement ResolveElementType(IElement element) {
			if(element == null)
				return null;
			if(LiteModelUtils.IsTypeDeclaration(element))
				return element;
			if(LiteModelUtils.IsNamespace(element))
				return element;
			if(XamlNamespaceHelper.IsXmlnsAliasDeclaration(element))
				return element;
			return ResolveElementTypeInternal(element);
		}
		/// <summary>
		/// True when start is a reference whose qualifier is itself a reference declared as a type
		/// or namespace. For example, in System.Text the qualifier System resolves to a namespace.
		/// </summary>
		private bool HasNamespaceOrTypeReferenceSource(IElement start) {
			if(start == null)
				return false;
			IReferenceExpression reference = start as IReferenceExpression;
			if(reference == null)
				return false;
			IReferenceExpression source = reference.Source as IReferenceExpression;
			if(source == null)
				return false;
			IElement sourceDeclaration = FindFirstElementDeclaration(source);
			return ElementFilters.IsTypeOrNamespace(sourceDeclaration);
		}
		/// <summary>
		/// Decides whether the name at start refers to type itself rather than to a member or
		/// variable of the same name. The three shared fields are saved, set from start for the
		/// check, and restored in the finally block on every return or exception. The lock keeps
		/// other code that locks this resolver from running in between.
		/// </summary>
		public bool IsTypeReference(IElement type, IElement start) {
			if(type == null || start == null)
				return false;
			lock(this) {
				WeakReference oldProject = _ActiveProject;
				bool? isCaseSensitive = _IsCaseSensitiveLanguage;
				bool? isInVB = _IsInVisualBasic;
				try {
					IProjectElement activeProject = start.Project;
					// When start has no project, the previously active project stays in effect for
					// the check.
					if(activeProject != null)
						_ActiveProject = new WeakReference(activeProject);
					_IsCaseSensitiveLanguage = LanguageService.IsLanguageCaseSensitive(start);
					_IsInVisualBasic = LanguageService.IsInVisualBasic(start);
					if(start is ITypeReferenceExpression)
						return true;
					if(!(start is IReferenceExpression))
						return false;
					if(ElementFilters.IsLocal(type))
						return false;
					string typeName = LiteModelUtils.GetSignaturePart(type);
					// For a type: a type or namespace qualifier settles it. If no non-constructor
					// member of that name is visible from start, the name can only mean the type.
					// If a nested type is among those members, the answer is also true. If not, a
					// member whose return type is this type must exist before the parent reference
					// is checked.
					if(ElementFilters.IsType(type)) {
						if(HasNamespaceOrTypeReferenceSource(start))
							return true;
						IElementCollection coll = FindAllMembersExceptConstructors(start, start as IExpression, typeName);
						if(coll == null || coll.Count == 0)
							return true;
						// ElementFilters.Type keeps the type elements among the found members;
						// finding any of them makes the answer true.
						IElementCollection constructors = ElementFilters.Type.Apply(coll);
						if(constructors != null && constructors.Count > 0)
							return true;
						IElement found = FindMemberByReturnType(coll, type);
						if(found == null)
							return false;
					}
					else {
						// For a variable or other non-type element, its resolved type must carry
						// the same name as the reference, compared with the case rule of start's
						// language.
						type = ResolveElementType(type);
						if(type == null)
							return false;
						bool caseSensitive = LiteModelUtils.IsCaseSensitive(start);
						if(!LiteModelUtils.NamesMatch(type, typeName, caseSensitive))
							return false;
					}
					// The reference must qualify a parent reference with a non-empty name. That
					// name is looked up as a member of type with the parent's arguments, and
					// ContainsTypeAccessedElement decides the result from the members found.
					IReferenceExpression parent = GetParentReferenceExpression(start);
					if(parent == null)
						return false;
					string parentSignature = LiteModelUtils.GetSignaturePart(parent);
					if(String.IsNullOrEmpty(parentSignature))
						return false;
					IElementCollection materials = FindAllMembers(type, parent, GetArguments(parent), parentSignature, true, true);
					return ContainsTypeAccessedElement(materials);
				}
				finally {
					_ActiveProject = oldProject;
					_IsCaseSensitiveLanguage = isCaseSensitive;
					_IsInVisualBasic = isInVB;
				}
			}
		}
		/// <summary>
		/// Case sensitivity comes from start's language, and start must belong to a ProjectElement
		/// with a source model. The core assembly is searched first and the whole project second.
		/// Without a core assembly, only the project is searched. A match that is not a type
		/// element becomes null.
		/// </summary>
		public ITypeElement ResolveCoreType(IElement start, string typeName) {
			if(start == null)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			ProjectElement project = GetProject(start) as ProjectElement;
			if(project == null || project.SourceModel == null)
				return null;
			AssemblyReference core = project.SourceModel.CoreAssembly;
			if(core == null)
				return project.FindElementByFullName(typeName, true, Options.CacheElementsFromAssemblies, isCaseSensitive) as ITypeElement;
			ITypeElement type = core.FindElementByFullName(typeName, true, isCaseSensitive) as ITypeElement;
			if(type != null)
				return type;
			return project.FindElementByFullName(typeName, true, Options.CacheElementsFromAssemblies, isCaseSensitive) as ITypeElement;
		}
		public ITypeElement ResolveSystemObject(IElement start) {
			return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object));
		}
		public ITypeElement ResolveSystemString(IElement start) {
			return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String));
		}
		public ITypeElement ResolveSystemArray(IElement start) {
			return ResolveCoreType(start, "System.Array");
		}
		public ITypeElement ResolveSystemValueType(IElement start) {
			return ResolveCoreType(start, "System.ValueType");
		}
		public ITypeElement ResolveSystemEnumType(IElement start) {
			return ResolveCoreType(start, "System.Enum");
		}
		public ITypeElement ResolveSystemDelegateType(IElement start) {
			return ResolveCoreType(start, "System.Delegate");
		}
		public ITypeElement ResolveSystemMultiCastDelegateType(IElement start) {
			return ResolveCoreType(start, "System.MulticastDelegate");
		}
		/// <summary>
		/// The backtick suffix is the metadata form of a generic type's arity, so this name denotes
		/// Nullable&lt;T&gt; with one type parameter.
		/// </summary>
		public ITypeElement ResolveSystemNullable(IElement start) {
			return ResolveCoreType(start, "System.Nullable`1");
		}
		public ITypeElement ResolveSystemGenericIEnumerable(IElement start) {
			return ResolveCoreType(start, "System.Collections.Generic.IEnumerable`1");
		}
		public IElement ResolveType(ITypeReferenceExpression typeRef) {
			return ResolveExpression(typeRef);
		}
		/// <summary>
		/// Asks ResolveTypes to stop at the first hit and returns it, or null when there is none.
		/// </summary>
		public IElement ResolveType(IElement start, string typeName) {
			IElementCollection reslt = ResolveTypes(start, typeName, true);
			if(reslt != null && reslt.Count > 0)
				return reslt[0];
			return null;
		}
		/// <summary>
		/// Always returns a collection, empty for a null start or an empty name. A type declaration
		/// asked for its own name gets an empty result. The name is first converted by
		/// LanguageService for start's language. Primitive names are looked up as core types, but
		/// only when start has a project; any other name goes to the alias, type and namespace
		/// search.
		/// </summary>
		public IElementCollection ResolveTypes(IElement start, string typeName, bool breakOnFirstFound) {
			IElementCollection result = new IElementCollection();
			if(start == null || String.IsNullOrEmpty(typeName))
				return result;
			bool caseSensitive = IsLanguageCaseSensitive(start);
			if(LiteModelUtils.IsTypeDeclaration(start))
				if(LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, caseSensitive))
					return result;
			IProjectElement project = GetProject(start);

			IElement reslt = null;
			string languageID = LanguageService.GetLanguageID(start);
			string fullTypeName = LanguageService.GetFullTypeName(typeName, languageID);
			if(project != null) {
				if(PrimitiveTypeUtils.IsPrimitiveType(fullTypeName))
					reslt = ResolveCoreType(start, fullTypeName);
				else {
					IElementCollection coll = FindAliasesOrTypesOrNamespaces(start, fullTypeName, breakOnFirstFound);
					if(coll != null)
						result.AddRange(coll);
				}
			}
			else {
				IElementCollection coll = FindAliasesOrTypesOrNamespaces(start, fullTypeName, breakOnFirstFound);
				if(coll != null)
					result.AddRange(coll);
			}
			// The core-type result is appended after any search results, though both paths never
			// run for the same call.
			if(reslt != null)
				result.Add(reslt);
			return result;
		}
		/// <summary>
		/// Resolves each non-empty name as a type from element. Names that resolve to nothing, or
		/// to something that is not a type element, are dropped.
		/// </summary>
		public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames) {
			ArrayList list = new ArrayList();
			if(element == null || simpleNames == null || simpleNames.Count == 0)
				return list;
			for(int i = 0; i < simpleNames.Count; i++) {
				string simpleName = simpleNames[i];
				if(simpleName == null || simpleName.Length == 0)
					continue;
				ITypeElement ret = ResolveType(element, simpleName) as ITypeElement;
				if(ret != null)
					list.Add(ret);
			}
			return list;
		}
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases) {
			return ResolveBaseTypes(element, bases);
		}
		/// <summary>
		/// Takes IEnumerable so both the array and collection overloads share it. Entries that are
		/// not type references, and references that resolve to nothing, are skipped. element is
		/// only checked for null.
		/// </summary>
		private ArrayList ResolveBaseTypes(IElement element, IEnumerable bases) {
			ArrayList list = new ArrayList();
			if(element == null || bases == null)
				return list;
			foreach(object typeRef in bases) {
				ITypeReferenceExpression typeReference = typeRef as ITypeReferenceExpression;
				if(typeReference == null)
					continue;
				IElement ret = ResolveExpression(typeReference);
				if(ret != null)
					list.Add(ret);
			}
			return list;
		}
		public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases) {
			return ResolveBaseTypes(element, bases);
		}
		/// <summary>
		/// Continues only when the expression resolves as a method group. It then asks
		/// MemberWithParametersSearcher for the delegate found in the expression's context, which
		/// may be null.
		/// </summary>
		private IElement TryResolveMethodGroupType(IExpression expression) {
			if(expression == null)
				return null;
			IElement methodKeeper = ResolveMethodGroup(expression);
			if(methodKeeper == null)
				return null;
			return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
		}
		public IElement Resolve(IElementReferenceExpression expression) {
			return Resolve(expression, true);
		}
		/// <summary>
		/// The delegate type of a method group is tried first. Next comes a qualified declaration
		/// lookup, then extension methods, then the arglist special case; the first declaration
		/// found is reduced to its type. Extension methods are searched only when no declaration
		/// was found, the lookup reached a last member expression, and either method groups are
		/// wanted or the language allows calls without parentheses.
		/// </summary>
		public IElement Resolve(IElementReferenceExpression expression, bool resolveMethodGroup) {
			if(expression == null)
				return null;
			if(resolveMethodGroup) {
				IElement delegateType = TryResolveMethodGroupType(expression);
				if(delegateType != null)
					return delegateType;
			}
			IElement lastMemberExpression;
			IElementCollection result = FindDeclarationForQualifiedExpression(expression, null, out lastMemberExpression, resolveMethodGroup);
			if(result == null || result.Count == 0)
				if(lastMemberExpression != null)
					if(resolveMethodGroup || ParserServices.SupportsParenslessCalls(expression))
						result = FindExtensionMethodDeclarations(expression, null, true, resolveMethodGroup);
			if(result == null || result.Count == 0) {
				if(SourceModelUtils.IsArglistExpression(expression))
					return ResolveArglistExpression(expression);
				return null;
			}
			IElement element = result[0];
			// A method group with no delegate in its context (an event not declared yet) has no
			// type of its own: it resolves to its method.
			if(resolveMethodGroup && element is IMethodElement && LiteModelUtils.GetMethodGroupReference(expression) != null)
				return element;
			return ResolveElementType(element);
		}
		public ArrayList Resolve(IElement start, string fullName) {
			return Resolve(start, fullName, false);
		}
		/// <summary>
		/// Returns null for a null or empty name. Access operators are rewritten before splitting
		/// on dots. For "A.B.C", A is found from start and B inside A's results, then C inside B's,
		/// and isNamespace applies only to A. If the chain ends empty, the whole name is tried
		/// through ResolveUsingFullName.
		/// </summary>
		public ArrayList Resolve(IElement start, string fullName, bool isNamespace) {
			if(fullName == null || fullName == string.Empty)
				return null;
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
			IElementCollection col = new IElementCollection();
			string[] names = fullName.Split('.');
			string code = string.Empty;
			for(int i = 0; i < names.Length; i++) {
				code = names[i];
				if(i == 0) {
					col = FindDeclarations(start, start as IExpression, null, code, isNamespace);
					continue;
				}
				col = FindDeclarationsInContext(col, start as IExpression, null, code);
			}
			ArrayList list = null;
			if(col != null)
				list = new ArrayList(col);
			if(list == null || list.Count == 0)
				list = ResolveUsingFullName(start, fullName);
			return list;
		}
		public IMethodElement FindRealization(IMethodPrototypeElement prototype) {
			return null;
		}
		/// <summary>
		/// An unqualified attribute name is searched from the attribute itself; a qualified one is
		/// searched within the qualifier's declarations.
		/// </summary>
		private ITypeElement FindAttributeDeclaration(IAttributeElement attribute, string name, IExpression qualifier, IElementCollection context) {
			IElementCollection col = null;
			if(qualifier == null)
				col = FindDeclarations(attribute, null, null, name);
			else
				col = FindDeclarationsInContext(context, qualifier, null, name);
			if(col == null || col.Count == 0)
				return null;
			return GetAttributeDeclaration(col);
		}
		private IElementCollection GetAttributeContext(IExpression qualifier) {
			IReferenceExpression expr = qualifier as IReferenceExpression;
			if(expr == null)
				return null;
			return FindElementDeclarations(expr);
		}
		/// <summary>
		/// Only the first candidate is checked. It must be a type deriving from System.Attribute,
		/// or the answer is null even if later candidates would qualify.
		/// </summary>
		private ITypeElement GetAttributeDeclaration(IElementCollection coll) {
			if(coll == null || coll.Count == 0)
				return null;
			ITypeElement ret = coll[0] as ITypeElement;
			if(ret == null || !ret.Is(this, "System.Attribute"))
				return null;
			return ret;
		}
		/// <summary>
		/// Tries three spellings from FormAttributeName in order: the name as written, the suffix
		/// appended if absent, and the suffix always appended. The second lookup is skipped when
		/// appending changed nothing. The third is skipped only when it equals the name as written,
		/// so it can repeat the second spelling.
		/// </summary>
		public IElement FindAttributeDeclaration(IElement element) {
			IAttributeElement attr = element as IAttributeElement;
			if(attr == null)
				return null;
			IExpression qualifier = attr.Qualifier;
			IElementCollection context = GetAttributeContext(qualifier);
			string nm1 = FormAttributeName(attr, AttributeSyffixAppendOptions.DoNotAppend);
			ITypeElement ret1 = FindAttributeDeclaration(attr, nm1, qualifier, context);
			if(ret1 != null)
				return ret1;

			string nm2 = FormAttributeName(attr, AttributeSyffixAppendOptions.AppendIfAbsent);
			if(nm2 != nm1) {
				ret1 = FindAttributeDeclaration(attr, nm2, qualifier, context);
				if(ret1 != null)
					return ret1;
			}
			string nm = FormAttributeName(attr, AttributeSyffixAppendOptions.Always);
			if(nm == nm1)
				return null;
			return FindAttributeDeclaration(attr, nm, qualifier, context);
		}
		/// <summary>
		/// These overloads pass a null start and then true for the last flag of the full
		/// FilterMembers.
		/// </summary>
		public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments) {
			return FilterMembers(null, members, arguments);
		}
		public IElementCollection FilterMembers(IElement start, IElementCollection members, IExpressionCollection arguments) {
			return FilterMembers(start, members, arguments, true);
		}
		/// <summary>
		/// When the language has no implicit pointers, the operand's type is wrapped in a pointer
		/// type reference. That reference takes const and volatile from the operand's variable
		/// declaration. Otherwise only value types are wrapped, and any other type is returned as
		/// it is.
		/// </summary>
		public IElement Resolve(IAddressOfExpression expression) {
			if(expression == null)
				return null;
			IExpression innerExpression = expression.Expression;
			if(innerExpression == null)
				return null;
			IElement element = ResolveExpression(innerExpression);
			if(!ParserServices.SupportsImplicitPointers(expression)) {
				ITypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(element, true, false);
				SetConstVolatileProperties(typeRef as LitePointerTypeReferenceExpression, innerExpression);
				return typeRef;
			}
			if(DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(element as ITypeElement))
				return LiteModelUtils.CreateTypeReferenceExpression(element, true, false);
			return element;
		}
		/// <summary>
		/// Does nothing unless the operand's declaration is a BaseVariable.
		/// </summary>
		private void SetConstVolatileProperties(LitePointerTypeReferenceExpression pointerExp, IExpression innerExpression) {
			if(pointerExp == null || innerExpression == null)
				return;
			BaseVariable declaration = GetDeclaration(innerExpression) as BaseVariable;
			if(declaration == null)
				return;
			// The combined flag is checked first, so a const volatile declaration keeps both.
			if(declaration.IsConstVolatile) {
				pointerExp.IsConst = true;
				pointerExp.IsVolatile = true;
				return;
			}
			if(declaration.IsConst) {
				pointerExp.IsConst = true;
				return;
			}
			if(declaration.IsVolatile) {
				pointerExp.IsVolatile = true;
			}
		}
		/// <summary>
		/// An array type with an element type but no base type is written without its element type,
		/// as in new[] { 1, 2 }.
		/// </summary>
		private bool IsImplicitArrayType(ITypeReferenceExpression typeRef) {
			if(typeRef == null)
				return false;
			return typeRef.HasElementType && typeRef.BaseType == null;
		}
		/// <summary>
		/// The element type is the best common type of the initializer values. When there is no
		/// initializer, the result is null.
		/// </summary>
		private IElement ResolveImplicitArrayType(IArrayCreateExpression expression) {
			if(expression == null)
				return null;
			IArrayInitializerExpression initializerExpression = expression.Initializer;
			if(initializerExpression == null)
				return null;
			IExpressionCollection initializers = initializerExpression.Initializers;
			TypeInference inference = new TypeInference();
			ITypeReferenceExpression bestCommonType = GetBestCommonType(initializers);
			return CreateArrayTypeRef(expression, bestCommonType);
		}
		/// <summary>
		/// The rank is the number of dimension expressions, or 1 when there are none. For example,
		/// new int[2, 3] has two dimensions and gives rank 2. The base type reference is cloned so
		/// that the array type wraps its own copy, which is then given the creation expression as
		/// parent.
		/// </summary>
		private IElement CreateArrayTypeRef(IArrayCreateExpression expression, IElement baseType) {
			if(expression == null || baseType == null)
				return null;
			ushort rank = 1;
			IExpressionCollection dimensions = expression.Dimensions;
			if(dimensions != null && dimensions.Count > 0)
				rank = System.Convert.ToUInt16(dimensions.Count);
			LiteTypeReferenceExpression generatedTypeRef = LiteModelUtils.CreateTypeReferenceExpression(baseType) as LiteTypeReferenceExpression;
			if(generatedTypeRef == null)
				return null;
			generatedTypeRef = generatedTypeRef.Clone() as LiteTypeReferenceExpression;
			if(generatedTypeRef == null)
				return null;
			LiteArrayTypeReferenceExpression result = new LiteArrayTypeReferenceExpression(generatedTypeRef, rank);
			if(result != null)
				result.SetParent(expression);
			return result;
		}
		/// <summary>
		/// A base type that already has an element type or is nullable is either inferred from the
		/// initializer or, when no dimensions are given, returned as the result. Every other base
		/// type is wrapped in a new array type reference.
		/// </summary>
		public IElement Resolve(IArrayCreateExpression expression) {
			if(expression == null)
				return null;
			IExpression baseType = expression.BaseType;
			if(baseType == null)
				return null;
			if(baseType is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)baseType;
				if(typeRef.HasElementType || typeRef.IsNullable) {
					if(IsImplicitArrayType(typeRef))
						return ResolveImplicitArrayType(expression);
					if(expression.Dimensions == null || expression.Dimensions.Count == 0)
						return typeRef;
				}
			}
			return CreateArrayTypeRef(expression, baseType);
		}
		/// <summary>
		/// A ref or out argument has the type of its operand.
		/// </summary>
		public IElement Resolve(IArgumentDirectionExpression expression) {
			if(expression == null)
				return null;
			IExpression operand = expression.Expression;
			if(operand == null)
				return null;
			return ResolveExpression(operand);
		}
		/// <summary>
		/// An assignment has the type of its left side.
		/// </summary>
		public IElement Resolve(IAssignmentExpression expression) {
			if(expression == null)
				return null;
			IExpression operand = expression.LeftSide;
			if(operand == null)
				return null;
			return ResolveExpression(operand);
		}
		public IElement Resolve(ICheckedExpression expression) {
			if(expression == null)
				return null;
			IExpression operand = expression.Expression;
			if(operand == null)
				return null;
			return ResolveExpression(operand);
		}
		/// <summary>
		/// default(T) has the type T.
		/// </summary>
		public IElement Resolve(IDefaultValueExpression expression) {
			if(expression == null)
				return null;
			ITypeReferenceExpression typeRef = expression.TypeReference;
			if(typeRef == null)
				return null;
			return ResolveExpression(typeRef);
		}
		public IElement Resolve(IArrayInitializerExpression expression) {
			return ResolveArrayInitializer(expression);
		}
		public IElement Resolve(IAnonymousMethodExpression expression) {
			return ResolveLambdaType(expression);
		}
		public IElement Resolve(ILambdaExpression expression) {
			return ResolveLambdaType(expression);
		}
		/// <summary>
		/// When one branch has no type, the other branch's type is used. When the true branch
		/// converts implicitly to the false branch's type, that type wins. For example, c ? 1 : 2.5
		/// gives the type of 2.5, since an int converts implicitly to a double. Otherwise the true
		/// branch's type is returned.
		/// </summary>
		public IElement Resolve(IConditionalExpression expression) {
			if(expression == null)
				return null;
			IExpression first = expression.TrueExpression;
			IElement firstType = null;
			if(first != null)
				firstType = ResolveExpression(first);
			IExpression second = expression.FalseExpression;
			IElement secondType = null;
			if(second != null)
				secondType = ResolveExpression(second);
			if(firstType == null)
				return secondType;
			if(secondType == null)
				return firstType;
			if(TypeComparer.HasImplicitConversion(this, firstType, first, secondType))
				return secondType;
			else
				TypeComparer.HasImplicitConversion(this, secondType, second, firstType);
			return firstType;
		}
		public IElement Resolve(IUncheckedExpression expression) {
			if(expression == null)
				return null;
			IExpression operand = expression.Expression;
			if(operand == null)
				return null;
			return ResolveExpression(operand);
		}
		/// <summary>
		/// A user-defined operator result comes first. Without one, the result is the operand's
		/// type, or Boolean when there is no operand.
		/// </summary>
		public IElement Resolve(ILogicalInversionExpression expression) {
			if(expression == null)
				return null;
			IElement reslt = ResolveUnaryOperatorExpression(expression);
			if(reslt != null)
				return reslt;
			IExpression operand = expression.Expression;
			if(operand == null)
				return Resolve(expression, PrimitiveType.Boolean);
			return ResolveExpression(operand);
		}
		/// <summary>
		/// An overloaded operator's result comes first. Without one, the result is the left side's
		/// type, or Boolean when the left side is missing.
		/// </summary>
		public IElement Resolve(ILogicalOperationExpression expression) {
			if(expression == null)
				return null;
			IElement reslt = ResolveBinaryOperatorExpression(expression);
			if(reslt != null)
				return reslt;
			IExpression left = expression.LeftSide;
			if(left == null)
				return Resolve(expression, PrimitiveType.Boolean);
			return ResolveExpression(left);
		}
		/// <summary>
		/// A relational operation is Boolean unless an overloaded operator supplies another type.
		/// </summary>
		public IElement Resolve(IRelationalOperationExpression expression) {
			if(expression == null)
				return null;
			IElement reslt = ResolveBinaryOperatorExpression(expression);
			if(reslt != null)
				return reslt;
			return Resolve(expression, PrimitiveType.Boolean);
		}
		/// <summary>
		/// The inner expression's result is reduced through ResolveElementType, so a declaration
		/// inside the parentheses yields its type.
		/// </summary>
		public IElement Resolve(IParenthesizedExpression expression) {
			if(expression == null)
				return null;
			IExpression operand = expression.Expression;
			if(operand == null)
				return null;
			IElement element = ResolveExpression(operand);
			return ResolveElementType(element);
		}
		/// <summary>
		/// Builds a public property for one member of an anonymous type. The property is named
		/// after the expression, and its type comes from the initializer's value for Name = value,
		/// or from the expression itself for a projection such as x.Name. The resolved type is
		/// stored on the wrapper, and the expression's location is copied so the property points
		/// back to the source.
		/// </summary>
		private LiteMemberElement GetAnonymousTypeMember(IExpression expression) {
			if(expression == null)
				return null;
			string name = expression.Name;
			IElement valueType = null;
			IMemberInitializerExpression initializer = expression as IMemberInitializerExpression;
			if(initializer != null) {
				IExpression memberValue = initializer.Value;
				if(memberValue != null)
					valueType = ResolveExpression(memberValue);
			}
			else
				valueType = ResolveExpression(expression);
			LiteTypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(valueType) as LiteTypeReferenceExpression;
			LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(typeRef);
			wrapper.ResolvedType = valueType;
			LitePropertyElement result = new LitePropertyElement(name, wrapper);
			result.Visibility = MemberVisibility.Public;
			result.AddLocation(expression.FirstFile as SourceFile, expression.FirstRange, expression.FirstNameRange);
			return result;
		}
		/// <summary>
		/// Returns the nearest enclosing object creation expression, or the initializer itself when
		/// there is none.
		/// </summary>
		private IElement GetParentForObjectInitializer(IObjectInitializerExpression init) {
			if(init == null)
				return null;
			IElement result = init.GetParent(LanguageElementType.ObjectCreateExpression);
			if(result != null)
				return result;
			return init;
		}
	}
}
