/*
 * Given a member, collects the members linked to it through inheritance: members it overrides or
 * that override it, interface members and their implementations, and explicit implementations.
 * Each collected member carries SearchTarget flags saying for which purposes it is related.
 * FindAllMembers registers a SearchTask for the starting member, and ProcessTasks runs the queue.
 * Each task records its member in _Members and asks FindDependentTypesWithRelatedMembers for
 * linked (type, member) pairs, which RegisterTask turns into new queued tasks. _TaskMap keeps one
 * task per generic-template type and member, so a repeated hit only ORs new flags into the
 * existing task. All of this state lives for one FindAllMembers call, inside a
 * BeginResolve/EndResolve bracket, and is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using VSLangProj;
using System.Xml.Serialization;
using System.Xml.Schema; 
using VSLangProj80;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	public class CascadeMemberSearcher {
		SourceTreeResolver _Resolver;
		CacheDescendantsSearcher _DescendantSearcher;
		/// <summary>
		/// Tasks by type, then by member, so an already registered pair is found and reused instead
		/// of queued again.
		/// </summary>
		Dictionary<ITypeElement, Dictionary<IMemberElement, SearchTask>> _TaskMap;
		/// <summary>
		/// Queue of tasks in registration order; it grows while it is being processed.
		/// </summary>
		List<SearchTask> _TaskList;
		/// <summary>
		/// Result map from each related member to the OR of all flags it was reached with.
		/// </summary>
		Dictionary<IMemberElement, SearchTarget> _Members;
		/// <summary>
		/// Per-search memo of descendant lookups; null results are stored too, so a type with no
		/// descendants is not searched twice.
		/// </summary>
		Dictionary<ITypeElement, ITypeElement[]> _DescendantsCashe;
		/// <summary>
		/// Flags of the task currently executing, set by ProcessTasks and read by the dependency
		/// lookups. Navigation until the first task runs.
		/// </summary>
		SearchTarget _Target;
		public CascadeMemberSearcher() : this(new SourceTreeResolver(new SourceTreeResolverOptions())) { }
		public CascadeMemberSearcher(SourceTreeResolver resolver) {
			if(resolver == null)
				throw new ArgumentNullException("resolver", "resolver is null.");
			_Target = SearchTarget.Navigation;
			_Resolver = resolver;
			_DescendantSearcher = new CacheDescendantsSearcher(_Resolver);
			_TaskMap = new Dictionary<ITypeElement, Dictionary<IMemberElement, SearchTask>>();
			_TaskList = new List<SearchTask>();
			_Members = new Dictionary<IMemberElement, SearchTarget>();
			_DescendantsCashe = new Dictionary<ITypeElement, ITypeElement[]>();
		}
		/// <summary>
		/// Iterates by index and re-reads Count on each pass, because executing a task can append
		/// tasks; the loop ends once no task adds any.
		/// </summary>
		void ProcessTasks() {
			for (int i = 0; i < _TaskList.Count; i++) {
				SearchTask task = _TaskList[i];
				_Target = task.TaskTarget;
				task.Execute();
			}
		}
		/// <summary>
		/// Maps a constructed generic type to its template so tasks and results are keyed by the
		/// template. Returns null if the template is not an ITypeElement.
		/// </summary>
		static ITypeElement TakeGenericTemplate(ITypeElement type) {
			if (type != null && type.GenericTemplate != null)
				return type.GenericTemplate as ITypeElement;
			return type;
		}
		/// <summary>
		/// Takes the member at the same index in the template's member list, which relies on the
		/// constructed type and its template listing members in the same order; for example, index
		/// 2 in a constructed type maps to Members[2] of the template. An index out of range keeps
		/// the original member.
		/// </summary>
		static IMemberElement TakeGenericTemplate(IMemberElement member) {
			if (member == null)
				return member;
			ITypeElement type = member.Parent as ITypeElement;
			if (type == null || type.GenericTemplate == null)
				return member;
			ITypeElement tmpl = type.GenericTemplate as ITypeElement;
			if (tmpl == null)
				return member;
			int index = type.Members.IndexOf(member);
			if (index < 0 || index > tmpl.Members.Count - 1)
				return member;
			return tmpl.Members[index];
		}
		IMemberElement FindMatchingMember(ITypeElement type, IMemberElement member, bool checkExplicitMembers) {
			return FindMatchingMember(type, null, member, null, checkExplicitMembers);
		}
		/// <summary>
		/// Copies the type's members into a fresh collection for the resolver's matcher, then lets
		/// SelectMatchingMember choose among the candidates it returns.
		/// </summary>
		IMemberElement FindMatchingMember(ITypeElement type, ITypeElement targetType, IMemberElement member, string implementedMemberName, bool checkExplicitMembers) {
			if (type == null)
				return null;
			IElementCollection members = new IElementCollection();
			members.AddRange(type.Members);
			IElementCollection matchingMembers = Resolver.FindMatchingMembers(members, member, implementedMemberName, true, checkExplicitMembers);
			return SelectMatchingMember(matchingMembers, targetType, member, checkExplicitMembers);
		}
		/// <summary>
		/// Prefers the first candidate that is not an explicit interface member. With
		/// checkExplicitMembers false, only the first non-null candidate is examined, so an
		/// explicit one yields null. With it true, an explicit member implementing the interface
		/// (targetType, or else the member's own interface) wins and ends the scan. For example,
		/// candidates [Foo(), IFoo.Foo()] with iface IFoo give IFoo.Foo.
		/// </summary>
		IMemberElement SelectMatchingMember(IElementCollection matchingMembers, ITypeElement targetType, IMemberElement member, bool checkExplicitMembers) {
			IInterfaceElement iface = targetType as IInterfaceElement;
			if (iface == null)
				iface = member.Parent as IInterfaceElement;
			IMemberElement matchingMember = null;
			if (matchingMembers != null && matchingMembers.Count > 0) {
				for (int i = 0; i < matchingMembers.Count; i++) {
					IMemberElement item = matchingMembers[i] as IMemberElement;
					if (item != null) {
						if (matchingMember == null && !item.IsExplicitInterfaceMember)
							matchingMember = item;
						if (!checkExplicitMembers)
							break;
						if (item.IsExplicitInterfaceMember &&
							iface != null && ImplementsInterfaceExplicitly(iface, item)) {
							matchingMember = item;
							break;
						}
					}
				}
			}
			return matchingMember;
		}
		/// <summary>
		/// Breadth-first walk over the type and its resolved base types, nearest first. nameList,
		/// keyed by FullName, keeps a type reached along two paths from being visited twice. Base
		/// types are still queued after a match unless stopAfterFirst is set.
		/// </summary>
		IMemberElement[] FindAllMatchingMembersInHierarchy(ITypeElement type, IMemberElement member, bool checkExplicitMembers, bool stopAfterFirst) {
			List<IMemberElement> list = new List<IMemberElement>();
			if (type == null)
				return list.ToArray();
			List<ITypeElement> baseList = new List<ITypeElement>();
			baseList.Add(type);
			Dictionary<string, ITypeElement> nameList = new Dictionary<string, ITypeElement>();
			nameList.Add(type.FullName, type);
			for (int i = 0; i < baseList.Count; i++) {
				ITypeElement target = baseList[i];
				IMemberElement item = FindMatchingMember(target, member, checkExplicitMembers);
				if (item != null) {
					list.Add(item);
					if (stopAfterFirst)
						break;
				}
				ITypeElement[] baseTypes = Resolver.ResolveBaseTypes(target);
				if (baseTypes != null) {
					foreach (ITypeElement nextTarget in baseTypes) {
						if (nextTarget == null)
							continue;
						string name = nextTarget.FullName;
						if (!nameList.ContainsKey(name)) {
							baseList.Add(nextTarget);
							nameList.Add(name, nextTarget);
						}
					}
				}
			}
			return list.ToArray();
		}
		IMemberElement FindFirstMatchingMemberInHierarchy(ITypeElement type, IMemberElement member, bool checkExplicitMembers) {
			IMemberElement[] list = FindAllMatchingMembersInHierarchy(type, member, checkExplicitMembers, true);
			if (list == null || list.Length == 0)
				return null;
			return list[0];
		}
		/// <summary>
		/// An Implements entry is either a type reference, taken as is, or a member reference such
		/// as IFoo.Bar, whose Source holds the type expression; either way the expression is
		/// resolved to a type.
		/// </summary>
		ITypeElement GetTypeFromImplemet(IExpression expr) {
			IExpression source = null;
			if (expr is ITypeReferenceExpression)
				source = expr;
			else {
				IReferenceExpression reference = expr as IReferenceExpression;
				if (reference != null)
					source = reference.Source;
			}
			if (source == null)
				return null;
			return Resolver.ResolveExpression(source) as ITypeElement;
		}
		/// <summary>
		/// Only a qualified member reference is accepted; it resolves to the declaration it points
		/// at.
		/// </summary>
		IMemberElement GetMemberFromImplemet(IExpression expr) {
			IReferenceExpression reference = expr as IReferenceExpression;
			if (reference == null)
				return null;
			IExpression source = reference.Source;
			if (source == null)
				return null;
			return Resolver.GetDeclaration(reference) as IMemberElement;
		}
		ITypeElement[] GetTypesFromImplements(IEnumerable<IExpression> list) {
			if (list == null)
				return new ITypeElement[0];
			List<ITypeElement> types = new List<ITypeElement>();
			foreach (IExpression item in list) {
				ITypeElement target = GetTypeFromImplemet(item);
				if (target != null)
					types.Add(target);
			}
			return types.ToArray();
		}
		IMemberElement[] GetMembersFromImplements(IEnumerable<IExpression> list) {
			if (list == null)
				return new IMemberElement[0];
			List<IMemberElement> members = new List<IMemberElement>();
			foreach (IExpression item in list) {
				IMemberElement member = GetMemberFromImplemet(item);
				if (member != null)
					members.Add(member);
			}
			return members.ToArray();
		}
		ITypeElement[] GetTypesFromImplements(IMemberElement member) {
			if (member == null)
				return new ITypeElement[0];
			IEnumerable<IExpression> list = GetImplemets(member);
			return GetTypesFromImplements(list);
		}
		/// <summary>
		/// Yields an empty array for a null member and otherwise the resolved members its
		/// Implements entries point at.
		/// </summary>
		IMemberElement[] GetMembersFromImplements(IMemberElement member) {
			if (member == null)
				return new ITypeElement[0];
			IEnumerable<IExpression> list = GetImplemets(member);
			return GetMembersFromImplements(list);
		}
		IExpression FindImplementerInList(IEnumerable<IExpression> list, ITypeElement typeToFind, out ITypeElement activatedType) {
			return FindImplementerInList(list, typeToFind, true, out activatedType);
		}
		/// <summary>
		/// Returns the first entry whose type matches typeToFind or, when canBeDescendant is set,
		/// descends from it. activatedType receives that entry's resolved type; both outputs are
		/// null when nothing matches.
		/// </summary>
		IExpression FindImplementerInList(IEnumerable<IExpression> list, ITypeElement typeToFind, bool canBeDescendant, out ITypeElement activatedType) {
			activatedType = null;
			if (list == null || typeToFind == null)
				return null;
			foreach (IExpression expr in list) {
				ITypeElement item = GetTypeFromImplemet(expr);
				if (item != null) {
					if (LiteModelUtils.DeclarationsMatch(Resolver, typeToFind, item) ||
						canBeDescendant && item.DescendsFrom(Resolver, typeToFind)) {
						activatedType = item;
						return expr;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Yields nothing when the member or its Implements list is null, so callers can enumerate
		/// without null checks.
		/// </summary>
		IEnumerable<IExpression> GetImplemets(IMemberElement member) {
			if(member != null && member.Implements != null)
				foreach(IExpression expr in member.Implements)
					yield return expr;
		}
		/// <summary>
		/// Only an Implements entry naming exactly this interface counts; entries for derived
		/// interfaces do not.
		/// </summary>
		bool ImplementsInterfaceExplicitly(IInterfaceElement interfaceElement, IMemberElement member) {
			ITypeElement activatedType;
			IExpression expr = FindImplementerInList(GetImplemets(member), interfaceElement, false, out activatedType);
			return expr != null;
		}
		bool TypeContainsMember(ITypeElement type, IMemberElement member) {
			if (type == null || member == null)
				return false;
			ITypeElement memberType = member.Parent as ITypeElement;
			return memberType != null && LiteModelUtils.DeclarationsMatch(Resolver, memberType, type);
		}
		/// <summary>
		/// Links a class member upward to a base class only when neither type is an interface, and
		/// only if the member is not declared in the type itself or is an override. A non-override
		/// member declared in the type therefore starts a new chain.
		/// </summary>
		bool CanRegisterAsMemberInBaseClass(ITypeElement type, ITypeElement baseType, IMemberElement member) {
			if (member == null)
				return false;
			bool isCorrectInheritance = !(baseType is IInterfaceElement) &&
				!(type is IInterfaceElement);
			if (!isCorrectInheritance)
				return false;
			bool containsMember = TypeContainsMember(type, member);
			return !containsMember || member.IsOverride;
		}
		/// <summary>
		/// The result depends only on baseType: any interface base qualifies.
		/// </summary>
		bool CanRegisterAsMemberInBaseInterface(ITypeElement type, ITypeElement baseType, IMemberElement member) {
			IInterfaceElement iface = baseType as IInterfaceElement;
			if (iface == null)
				return false;
			return true;
		}
		/// <summary>
		/// This check and the next one split descendants into non-interface and interface types.
		/// </summary>
		bool CanRegisterAsMemberInDerivedClass(ITypeElement type, ITypeElement derivedType, IMemberElement member) {
			if (derivedType is IInterfaceElement)
				return false;
			return true;
		}
		bool CanRegisterAsMemberInDerivedInterface(ITypeElement type, ITypeElement derivedType, IMemberElement member) {
			if (!(derivedType is IInterfaceElement))
				return false;
			return true;
		}
		/// <summary>
		/// Yields the primary ancestor first, then the secondary ones; the primary may be null,
		/// which FindImplementerInList skips.
		/// </summary>
		IEnumerable<IExpression> GetAncestors(ITypeElement type) {
			if (type != null) {
				yield return type.PrimaryAncestor;
				foreach (IExpression expr in type.SecondaryAncestors)
					yield return expr;
			}
		}
		/// <summary>
		/// Walking down from a generic parent type, finds the type's ancestor entry for that exact
		/// parent and returns the member at the same index in the constructed ancestor, so
		/// signatures are compared with substituted type arguments. The member is unchanged when
		/// its parent is not generic or no such ancestor exists.
		/// </summary>
		IMemberElement ActivateMemberIfNeeded(ITypeElement type, IMemberElement member) {
			if (type == null || member == null)
				return member;
			ITypeElement parentType = GetParentType(member);
			if (parentType == null || !parentType.IsGeneric)
				return member;
			if (type == null)
				return member;
			ITypeElement activatedType;
			IExpression listItem = FindImplementerInList(GetAncestors(type), parentType, false, out activatedType);
			if (listItem == null)
				return member;
			int index = parentType.Members.IndexOf(member);
			if (index < 0 || index > activatedType.Members.Count - 1)
				return member;
			return activatedType.Members[index];
		}
		/// <summary>
		/// Walking up into a generic base, finds in the member's parent ancestors the entry that is
		/// or descends from that base and returns its constructed type; for class D : G&lt;int&gt;
		/// and base G&lt;T&gt;, that is G&lt;int&gt;.
		/// </summary>
		ITypeElement ActivateTypeIfNeeded(ITypeElement type, IMemberElement member) {
			if (type == null || member == null)
				return type;
			if (!type.IsGeneric)
				return type;
			ITypeElement parentType = GetParentType(member);
			if (parentType == null)
				return type;
			ITypeElement activatedType;
			IExpression listItem = FindImplementerInList(GetAncestors(parentType), type, out activatedType);
			if (listItem == null)
				return type;
			return activatedType;
		}
		/// <summary>
		/// Decides whether member in memberType hides baseMember instead of continuing it. The
		/// result is false if member is not declared in memberType. An interface member always
		/// counts as new. A class member of an interface base is not new. Otherwise it is new
		/// unless it is an override: override M under virtual M gives false, while a plain or new M
		/// gives true.
		/// </summary>
		bool IsNew(ITypeElement baseMemberType, IMemberElement baseMember, ITypeElement memberType, IMemberElement member) {
			if (member == null || baseMember == null)
				return false;
			if (!TypeContainsMember(memberType, member))
				return false;
			if (baseMemberType == null || memberType == null)
				return false;
			if (memberType is IInterfaceElement)
				return true;
			if (baseMemberType is IInterfaceElement)
				return false;
			return !member.IsOverride;
		}
		enum CheckDirection { Up, Down }
		/// <summary>
		/// Up: with no direct match, the base type's hierarchy is searched and the match's parent
		/// type is used. The match is dropped when member hides it, unless both types are
		/// interfaces, or when a non-explicit class member faces an interface member that the class
		/// implements explicitly. Down: with no match, the original member itself is used when the
		/// descendant is an interface or its visibility is not _default, and also when the
		/// descendant's match hides it. Either way, an existing task for the template pair absorbs
		/// the target and null is returned.
		/// </summary>
		IMemberElement CorrectMatchingMember(CheckDirection checkDirection, ITypeElement memberType, IMemberElement member,
											 ITypeElement matchingMemberType, IMemberElement matchingMember,
											  SearchTarget target) {
			if (memberType == null || member == null || matchingMemberType == null)
				return member;
			switch (checkDirection) {
				case CheckDirection.Up:
					if (matchingMember == null) {
						matchingMember = FindFirstMatchingMemberInHierarchy(matchingMemberType, member, false);
						if (matchingMember != null) {
							matchingMemberType = GetParentType(matchingMember);
						}
					}
					if (matchingMember != null) {
						if (IsNew(matchingMemberType, matchingMember, memberType, member)) {
							if (!(matchingMemberType is IInterfaceElement) || !(memberType is IInterfaceElement)) {
								matchingMember = null;
							}
						} else if (!member.IsExplicitInterfaceMember &&
							!(memberType is IInterfaceElement) && (matchingMemberType is IInterfaceElement)) {
							IMemberElement activeMember = FindMatchingMember(memberType, matchingMember, true);
							if (activeMember != null && activeMember.IsExplicitInterfaceMember) {
								matchingMember = null;
							}
						}
					}
					break;
				case CheckDirection.Down:
					if (matchingMember == null) {
						if ((matchingMemberType is IInterfaceElement) || member.Visibility != MemberVisibility._default)
							matchingMember = member;
					} else if (IsNew(memberType, member, matchingMemberType, matchingMember)) {
						matchingMember = member;
					}
					break;
			}
			if (matchingMember != null) {
				ITypeElement correctType = TakeGenericTemplate(matchingMemberType);
				IMemberElement correctMember = TakeGenericTemplate(matchingMember);
				SearchTask task = GetTask(correctType, correctMember);
				if (task != null) {
					task.AddSearchTarget(target);
					return null;
				}
			}
			return matchingMember;
		}
		/// <summary>
		/// Asks the language service, by the element's language ID, whether renaming reaches
		/// implicit interface implementations.
		/// </summary>
		bool SupportsImplicitImplementationRename(IElement element) {
			if (element == null)
				return false;
			string languageID = ParserServices.LanguageService.GetLanguageID(element);
			return ParserServices.LanguageService.SupportsImplicitImplementationRename(languageID);
		}
		/// <summary>
		/// Tests a flag bit, so combined targets also pass; the same holds for the next method.
		/// </summary>
		bool IsRenaming(SearchTarget target) {
			return (target & SearchTarget.Renaming) != 0;
		}
		bool IsDeclarationChange(SearchTarget target) {
			return (target & SearchTarget.DeclarationChange) != 0;
		}
		/// <summary>
		/// Up activates the target type, Down activates the member, before matching. For a
		/// declaration change in a language without implicit implementation rename, memberType
		/// becomes the interface against which explicit candidates are checked; otherwise the
		/// member's own parent is used.
		/// </summary>
		void RegisterMatchingMember(TypesHash list, CheckDirection checkDirection, ITypeElement memberType, IMemberElement member, ITypeElement type, string implementedMemberName, bool checkExplicitMembers, SearchTarget target) {
			if (memberType == null || type == null || member == null)
				return;
			// A member matched in a descendant type is one of the descendants' members.
			if (checkDirection == CheckDirection.Down)
				target |= SearchTarget.DescendantClasses;
			IMemberElement activatedMember = member;
			ITypeElement activatedType = type;
			switch (checkDirection) {
				case CheckDirection.Up:
					activatedType = ActivateTypeIfNeeded(type, member);
					break;
				case CheckDirection.Down:
					activatedMember = ActivateMemberIfNeeded(type, member);
					break;
			}
			if (IsDeclarationChange(target) && !SupportsImplicitImplementationRename(member)) {
				RegisterMatchingMember(list, checkDirection, memberType, implementedMemberName, checkExplicitMembers,
									   activatedMember, activatedType, memberType, target);
			} else
				RegisterMatchingMember(list, checkDirection, memberType, implementedMemberName, checkExplicitMembers,
											activatedMember, activatedType, null, target);
		}
		/// <summary>
		/// Matches the member in the activated type, applies the direction rules, maps the type and
		/// member to their generic templates, and records the pair in list. A pair already present
		/// gets the new flags ORed in.
		/// </summary>
		void RegisterMatchingMember(TypesHash list, CheckDirection checkDirection, ITypeElement memberType, string implementedMemberName, bool checkExplicitMembers,
			IMemberElement activatedMember, ITypeElement activatedType, ITypeElement targetType, SearchTarget target) {
			IMemberElement matchingMember =
				FindMatchingMember(activatedType, targetType, activatedMember, implementedMemberName, checkExplicitMembers);
			matchingMember = CorrectMatchingMember(checkDirection, memberType, activatedMember, activatedType, matchingMember, target);
			if (matchingMember == null)
				return;
			ITypeElement resultType = TakeGenericTemplate(activatedType);
			IMemberElement resultMember = TakeGenericTemplate(matchingMember);
			if (resultType == null || resultMember == null)
				return;
			Dictionary<IMemberElement, SearchTarget> map;
			if (list.TryGetValue(resultType, out map)) {
				SearchTarget oldTarget = target;
				if (map.TryGetValue(resultMember, out oldTarget)) {
					map[resultMember] = oldTarget | target;
					return;
				}
				map[resultMember] = target;
				return;
			}
			map = new Dictionary<IMemberElement, SearchTarget>();
			map[resultMember] = target;
			list[resultType] = map;
		}
		/// <summary>
		/// An explicit member links upward only to the interfaces named in its Implements list.
		/// Returns null when there is no such list. For declaration changes, the referenced member
		/// name (for example Bar in IFoo.Bar) is passed to the matcher; renaming passes no name.
		/// </summary>
		TypesHash GetExplicitInterfacesWithDepengingMembers(ITypeElement type, IMemberElement member, SearchTarget target) {
			IExpressionCollection implements = member.Implements;
			if (implements == null)
				return null;
			TypesHash list = new TypesHash();
			for (int i = 0, length = implements.Count; i < length; i++) {
				IReferenceExpression reference = implements[i] as IReferenceExpression;
				if (reference == null)
					continue;
				IExpression source = reference.Source;
				if (source == null)
					continue;
				IInterfaceElement target_interface = Resolver.ResolveExpression(source) as IInterfaceElement;
				if (target_interface != null && CanRegisterAsMemberInBaseInterface(type, target_interface, member)) {
					if (IsDeclarationChange(target))
						RegisterMatchingMember(list, CheckDirection.Up, type, member, target_interface, reference.Name, false, SearchTarget.DeclarationChange);
					if (IsRenaming(target))
						RegisterMatchingMember(list, CheckDirection.Up, type, member, target_interface, null, false, SearchTarget.Renaming);
				}
			}
			return list;
		}
		/// <summary>
		/// Returns the element's solution, else its project, else its first file, and null when it
		/// has none of these.
		/// </summary>
		IElement GetScope(IElement element) {
			if (element == null)
				return null;
			IElement result = element.Solution;
			if (result != null)
				return result;
			result = element.Project;
			if (result != null)
				return result;
			if (element.Files == null || element.Files.Count == 0)
				return null;
			return element.Files[0];
		}
		/// <summary>
		/// Memoized per search. The descendant searcher returns only types naming the type as a
		/// direct ancestor; deeper descendants are reached later through the tasks registered for
		/// those types.
		/// </summary>
		ITypeElement[] GetDescendants(ITypeElement type) {
			if (type == null)
				return null;
			ITypeElement[] descendants;
			if (_DescendantsCashe.TryGetValue(type, out descendants))
				return descendants;
			descendants = _DescendantSearcher.GetDescendants(type);
			_DescendantsCashe.Add(type, descendants);
			return descendants;
		}
		/// <summary>
		/// For an explicit member, finds the other explicit members of the same type that the
		/// matcher pairs with the interface members it implements, by name. The member itself is
		/// excluded, and a non-explicit member yields an empty array.
		/// </summary>
		IMemberElement[] GetRelatedExplicitMembers(ITypeElement type, IMemberElement member) {
			if (member == null || !member.IsExplicitInterfaceMember)
				return new IMemberElement[0];
			IMemberElement[] memberImplements = GetMembersFromImplements(member);
			if (memberImplements == null)
				return new IMemberElement[0];
			IElementCollection allTypeMembers = new IElementCollection();
			allTypeMembers.AddRange(type.Members);
			List<IMemberElement> members = new List<IMemberElement>();
			foreach (IMemberElement item in memberImplements) {
				IElementCollection implements = Resolver.FindMatchingMembers(allTypeMembers, item, item.Name, true, true);
				if (implements != null)
					foreach (IMemberElement impl in implements)
						if (impl != null && impl.IsExplicitInterfaceMember &&
							!LiteModelUtils.DeclarationsMatch(_Resolver, member, impl)) {
							members.Add(impl);
						}
			}
			return members.ToArray();
		}
		/// <summary>
		/// Applies only to an explicit member declared in type itself. The check against Renaming
		/// is an equality test, so a combined target such as Renaming plus Navigation still
		/// proceeds. The sibling explicit members are linked for DeclarationChange only.
		/// </summary>
		Dictionary<ITypeElement, KeyValuePair<IMemberElement[], SearchTarget>> GetActiveTypeWithDepengingMembers(ITypeElement type, IMemberElement member) {
			Dictionary<ITypeElement, KeyValuePair<IMemberElement[], SearchTarget>> list = new Dictionary<ITypeElement, KeyValuePair<IMemberElement[], SearchTarget>>();
			if (type == null || member == null)
				return list;
			if (!member.IsExplicitInterfaceMember)
				return list;
			ITypeElement parentType = member.Parent as ITypeElement;
			if (parentType == null)
				return list;
			if (!LiteModelUtils.DeclarationsMatch(_Resolver, type, parentType, false))
				return list;
			if (_Target == SearchTarget.Renaming)
				return list;
			IMemberElement[] members = GetRelatedExplicitMembers(type, member);
			if (members != null)
				list.Add(type, new KeyValuePair<IMemberElement[], SearchTarget>(members, SearchTarget.DeclarationChange));
			return list;
		}
		/// <summary>
		/// An explicit member follows its Implements list; when renaming in a language without
		/// implicit implementation rename, those interface links are recorded for DeclarationChange
		/// only. Any other member is matched in each base type that passes the class or interface
		/// rule. Returns null when the base types cannot be resolved.
		/// </summary>
		TypesHash GetBaseTypesWithDepengingMembers(ITypeElement type, IMemberElement member) {
			if (type == null || member == null)
				return null;
			if (member.IsExplicitInterfaceMember) {
				if (IsRenaming(_Target) && !SupportsImplicitImplementationRename(member))
					return GetExplicitInterfacesWithDepengingMembers(type, member, SearchTarget.DeclarationChange);
				return GetExplicitInterfacesWithDepengingMembers(type, member, _Target);
			}
			ITypeElement[] baseTypes = Resolver.ResolveBaseTypes(type);
			if (baseTypes == null)
				return null;
			TypesHash list = new TypesHash();
			foreach (ITypeElement target in baseTypes) {
				if (CanRegisterAsMemberInBaseClass(type, target, member) || CanRegisterAsMemberInBaseInterface(type, target, member)) {
					RegisterMatchingMember(list, CheckDirection.Up, type, member, target, null, false, _Target);
				}
			}
			return list;
		}
		/// <summary>
		/// Explicit members have no derived links. For non-interface descendants, explicit
		/// candidates are considered when the type is a class or the language supports implicit
		/// implementation rename. Otherwise a pure Renaming search matches without them, and any
		/// other search matches with them but records DeclarationChange only.
		/// </summary>
		TypesHash GetDerivedTypesWithDepengingMembers(ITypeElement type, IMemberElement member) {
			if (type == null || member == null || member.IsExplicitInterfaceMember)
				return null;
			ITypeElement[] descendants = GetDescendants(type);
			if (descendants == null)
				return null;
			TypesHash list = new TypesHash();
			foreach (ITypeElement target in descendants) {
				if (CanRegisterAsMemberInDerivedClass(type, target, member)) {
					bool checkExplicitMembers = !(type is IInterfaceElement) ||
						SupportsImplicitImplementationRename(member);
					if (checkExplicitMembers) {
						RegisterMatchingMember(list, CheckDirection.Down, type, member, target, null, checkExplicitMembers, _Target);
					} else if (_Target != SearchTarget.Renaming) {
						RegisterMatchingMember(list, CheckDirection.Down, type, member, target, null, true, SearchTarget.DeclarationChange);
					} else {
						RegisterMatchingMember(list, CheckDirection.Down, type, member, target, null, false, _Target);
					}
				} else if (CanRegisterAsMemberInDerivedInterface(type, target, member)) {
					RegisterMatchingMember(list, CheckDirection.Down, type, member, target, null, false, _Target);
				}
			}
			return list;
		}
		/// <summary>
		/// Looks up by the given type first, then by its snapshot counterpart, since task maps are
		/// keyed by snapshot types.
		/// </summary>
		Dictionary<IMemberElement, SearchTask> GetAnalyzedMembers(ITypeElement type) {
			if (type == null)
				return null;
			Dictionary<IMemberElement, SearchTask> tasks;
			if (_TaskMap.TryGetValue(type, out tasks))
				return tasks;
			var targetType = LiteModelUtils.FindElementInSnapshotStructure(type) as ITypeElement;
			if (targetType != null && _TaskMap.TryGetValue(targetType, out tasks))
				return tasks;
			return null;
		}
		SearchTask GetTaskForMember(Dictionary<IMemberElement, SearchTask> tasks, IMemberElement member) {
			if (tasks == null || member == null)
				return null;
			SearchTask tsk;
			if (tasks.TryGetValue(member, out tsk))
				return tsk;
			IMemberElement target = TakeMemberFromCache(member);
			if (target != null && tasks.TryGetValue(target, out tsk))
				return tsk;
			return null;
		}
		/// <summary>
		/// Returns the snapshot counterpart when one exists, else the member itself; the next
		/// method does the same for types.
		/// </summary>
		IMemberElement TakeMemberFromCache(IMemberElement member) {
			if (member == null)
				return null;
			IMemberElement target = LiteModelUtils.FindElementInSnapshotStructure(member) as IMemberElement;
			if (target != null)
				return target;
			return member;
		}
		IElement TakeTypeFromCache(IElement element) {
			if (element == null)
				return null;
			ITypeElement target = LiteModelUtils.FindElementInSnapshotStructure(element) as ITypeElement;
			if (target != null)
				element = target;
			return element;
		}
		Dictionary<IMemberElement, SearchTask> RegisterTaskList(ITypeElement type) {
			type = TakeTypeFromCache(type) as ITypeElement;
			if (type == null)
				return null;
			Dictionary<IMemberElement, SearchTask> list;
			if (!_TaskMap.TryGetValue(type, out list)) {
				list = new Dictionary<IMemberElement, SearchTask>();
				_TaskMap.Add(type, list);
			}
			return list;
		}
		/// <summary>
		/// Returns null when a task for the member already exists, so callers queue only new tasks.
		/// </summary>
		SearchTask RegisterTask(Dictionary<IMemberElement, SearchTask> tasks, ITypeElement type, IMemberElement member, SearchTarget target) {
			type = TakeTypeFromCache(type) as ITypeElement;
			member = TakeMemberFromCache(member);
			if (tasks == null || type == null || member == null)
				return null;
			if (tasks.ContainsKey(member))
				return null;
			SearchTask task = new SearchTask(this, type, member, target);
			tasks.Add(member, task);
			return task;
		}
		SearchTask GetTask(ITypeElement type, IMemberElement member) {
			Dictionary<IMemberElement, SearchTask> tasks = GetAnalyzedMembers(type);
			return GetTaskForMember(tasks, member);
		}
		/// <summary>
		/// Uses Add, so the member must not already be in that type's map.
		/// </summary>
		void MergeMember(TypesHash list, ITypeElement type, IMemberElement member, SearchTarget target) {
			if (list == null || type == null || member == null)
				return;
			Dictionary<IMemberElement, SearchTarget> map;
			if (!list.TryGetValue(type, out map)) {
				map = new Dictionary<IMemberElement, SearchTarget>();
				list.Add(type, map);
			}
			map.Add(member, target);
		}
		/// <summary>
		/// ORs flags into existing entries and adds the rest, so merging never loses a purpose.
		/// </summary>
		void MergeMember(TypesHash list, ITypeElement type, Dictionary<IMemberElement, SearchTarget> additional) {
			if (list == null || type == null)
				return;
			Dictionary<IMemberElement, SearchTarget> map;
			if (!list.TryGetValue(type, out map)) {
				map = new Dictionary<IMemberElement, SearchTarget>();
				list.Add(type, map);
			}
			foreach (var item in additional) {
				SearchTarget target = item.Value;
				if (map.TryGetValue(item.Key, out target)) {
					target |= item.Value;
				} else
					target = item.Value;
				map[item.Key] = target;
			}
		}
		void MergeCollections(TypesHash main, TypesHash additional) {
			if (additional == null)
				return;
			foreach (var item in additional) {
				MergeMember(main, item.Key, item.Value);
			}
		}
		void MergeCollections(TypesHash main, Dictionary<ITypeElement, KeyValuePair<IMemberElement[], SearchTarget>> additional) {
			if (main == null || additional == null)
				return;
			foreach (var item in additional) {
				ITypeElement type = item.Key;
				IMemberElement[] members = item.Value.Key;
				if (members != null) {
					SearchTarget target = item.Value.Value;
					foreach (var member in members) {
						MergeMember(main, type, member, target);
					}
				}
			}
		}
		/// <summary>
		/// Results are keyed by snapshot members; this rekeys the starting member's entry to the
		/// caller's object so the caller finds its own member in the result. The entry defaults to
		/// Navigation when none was recorded.
		/// </summary>
		void ReplaceLiteDeclaration(IMemberElement member, IMemberElement liteMember) {
			if (member == null)
				return;
			if (_Members.ContainsKey(member))
				return;
			SearchTarget target = SearchTarget.Navigation;
			if (_Members.TryGetValue(liteMember, out target)) {
				_Members.Remove(liteMember);
			} else
				target = SearchTarget.Navigation;
			_Members[member] = target;
		}
		/// <summary>
		/// Called after every search so that state from one query never leaks into the next.
		/// </summary>
		void ClearData() {
			_TaskMap.Clear();
			_TaskList.Clear();
			_Members.Clear();
			_DescendantsCashe.Clear();
			_DescendantSearcher.Clear();
		}
		/// <summary>
		/// Falls back to resolving the name qualifier when no parent type is set, and returns null
		/// when neither is available.
		/// </summary>
		ITypeElement GetParentType(IMemberElement member) {
			if (member == null)
				return null;
			if (member.ParentType != null)
				return member.ParentType;
			if (member.NameQualifier != null)
				return Resolver.FindFirstDeclaration(member.NameQualifier) as ITypeElement;
			return null;
		}
		/// <summary>
		/// Merges the explicit-sibling, base-type and derived-type links, in that order. Flags from
		/// the base and derived lookups are ORed when a pair repeats.
		/// </summary>
		internal TypesHash FindDependentTypesWithRelatedMembers(ITypeElement type, IMemberElement member) {
			TypesHash list = new TypesHash();
			if (type == null || member == null)
				return list;
			Dictionary<ITypeElement, KeyValuePair<IMemberElement[], SearchTarget>> activeTypeList = GetActiveTypeWithDepengingMembers(type, member);
			MergeCollections(list, activeTypeList);
			TypesHash baseTypeList = GetBaseTypesWithDepengingMembers(type, member);
			MergeCollections(list, baseTypeList);
			TypesHash descendantTypeList = GetDerivedTypesWithDepengingMembers(type, member);
			MergeCollections(list, descendantTypeList);
			return list;
		}
		/// <summary>
		/// Keys the task by the generic template of the type. An existing task absorbs the target
		/// and null is returned; only a new task is appended to the queue.
		/// </summary>
		internal SearchTask RegisterTask(ITypeElement type, IMemberElement member, SearchTarget target) {
			if (type == null || member == null)
				return null;
			type = TakeGenericTemplate(type);
			if (type == null)
				return null;
			SearchTask task = GetTask(type, member);
			if (task != null) {
				task.AddSearchTarget(target);
				return null;
			}
			Dictionary<IMemberElement, SearchTask> tasks = RegisterTaskList(type);
			if (tasks == null)
				return null;
			SearchTask newTask = RegisterTask(tasks, type, member, target);
			if (newTask != null)
				_TaskList.Add(newTask);
			return newTask;
		}
		/// <summary>
		/// ORs flags into an entry under the member as given or under its snapshot counterpart; a
		/// new entry is stored under the snapshot counterpart.
		/// </summary>
		internal void RegisterMember(IMemberElement member, SearchTarget target) {
			if (member == null)
				return;
			SearchTarget tmp;
			if (_Members.TryGetValue(member, out tmp)) {
				_Members[member] = tmp | target;
				return;
			}
			IMemberElement targetMember = TakeMemberFromCache(member);
			if (targetMember != null)
				member = targetMember;
			if (_Members.TryGetValue(member, out tmp)) {
				_Members[member] = tmp | target;
				return;
			}
			_Members.Add(member, target);
		}
		/// <summary>
		/// Keeps the members sharing at least one flag with target; for example, an entry with
		/// Navigation and Renaming passes a Renaming filter.
		/// </summary>
		public static IMemberElement[] FilterByTarget(IEnumerable<KeyValuePair<IMemberElement, SearchTarget>> members, SearchTarget target) {
			if (members == null)
				return new IMemberElement[0];
			List<IMemberElement> list = new List<IMemberElement>();
			foreach (var item in members) {
				if ((item.Value & target) != 0)
					list.Add(item.Key);
			}
			return list.ToArray();
		}
		/// <summary>
		/// These overloads default the scope to null and the target to Renaming.
		/// </summary>
		public IMemberElement[] FindMembers(IMemberElement member) {
			return FindMembers(member, SearchTarget.Renaming);
		}
		public IMemberElement[] FindMembers(IMemberElement member, SearchTarget target) {
			return FindMembers(member, null, target);
		}
		public IMemberElement[] FindMembers(IMemberElement member, LanguageElement scope) {
			return FindMembers(member, scope, SearchTarget.Renaming);
		}
		public IMemberElement[] FindMembers(IMemberElement member, LanguageElement scope, SearchTarget target) {
			return FindMembers(member, false, scope, target);
		}
		public IMemberElement[] FindMembers(IMemberElement member, bool checkReferencedAssembly, LanguageElement scope) {
			return FindMembers(member, checkReferencedAssembly, scope, SearchTarget.Renaming);
		}
		public IMemberElement[] FindMembers(IMemberElement member, bool checkReferencedAssembly, LanguageElement scope, SearchTarget target) {
			var list = FindAllMembers(member, checkReferencedAssembly, scope);
			return FilterByTarget(list, target);
		}
		public Dictionary<IMemberElement, SearchTarget> FindAllMembers(IMemberElement member, LanguageElement scope) {
			return FindAllMembers(member, false, scope);
		}
		/// <summary>
		/// Returns null for a null member. The starting task carries only Navigation, and the other
		/// flags come from the dependency rules. A copy of _Members is returned because the finally
		/// block clears it.
		/// </summary>
		public Dictionary<IMemberElement, SearchTarget> FindAllMembers(IMemberElement member, bool checkReferencedAssembly, LanguageElement scope) {
			if (member == null)
				return null;
			Resolver.BeginResolve();
			try {
				IMemberElement targetMember = TakeMemberFromCache(member);
				ITypeElement parentType = GetParentType(targetMember);
				RegisterTask(parentType, targetMember, SearchTarget.Navigation);
				ProcessTasks();
				ReplaceLiteDeclaration(member, targetMember);
				return new Dictionary<IMemberElement, SearchTarget>(_Members);
			} finally {
				Resolver.EndResolve();
				ClearData();
			}
		}
		/// <summary>
		/// True when any related member, the starting one included, lives in a referenced assembly.
		/// </summary>
		public bool InReferencedAssembly(IMemberElement target, LanguageElement scope) {
			if (target == null)
				return false;
			var list = FindAllMembers(target, true, scope);
			if (list == null || list.Count == 0)
				return false;
			foreach (IMemberElement member in list.Keys) {
				if (member.InReferencedAssembly)
					return true;
			}
			return false;
		}
		public bool InReferencedAssembly(IMemberElement target) {
			return InReferencedAssembly(target, null);
		}
		internal SourceTreeResolver Resolver { get { return _Resolver; } }
	}
}
