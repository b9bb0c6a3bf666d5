/*
 * Decides whether a candidate element in the source tree is a usage of a given declaration, for
 * CSS selectors, base-type references, events, fields, field prototypes, JavaScript identifiers
 * and locals, and separately collects the members that a member implements or overrides. Most
 * classes derive from a searcher base and override Supports, which filters declarations, and
 * CheckElement, which tests one candidate against the declaration. Some also override
 * CheckChildren to limit how far the tree is walked. JavaScriptSearcher keeps per-search fields
 * that OnStart fills and that CheckElement and CheckChildren then read. ImplementedMemberSearcher
 * stands alone: it keeps caches and a task queue across calls until Clear, and drains the queue
 * after its first search step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Matches an HTML attribute to a CSS selector in three steps. The id or class value must match
	/// the selector name, and an optional element-name part must match the attribute's parent tag.
	/// The selector must then sit in the attribute's own file or in a style sheet included by its
	/// page or that page's master-page chain.
	/// </summary>
	public class CssStyleSearcher : SimpleSearcher {
		public CssStyleSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Returns an empty string rather than null when the element is missing or its first file
		/// is not a SourceFile, so IsEqualFilePaths treats it as a non-match.
		/// </summary>
		private string GetElementFilePath(IElement element) {
			if(element == null)
				return string.Empty;
			SourceFile file = element.FirstFile as SourceFile;
			if(file == null)
				return string.Empty;
			return file.FilePath;
		}
		/// <summary>
		/// Returns null only when file is not an ASP file; an ASP page without style sheets yields
		/// an empty collection. Paths from every visited page are gathered in visit order,
		/// duplicates kept, with null or empty entries dropped.
		/// </summary>
		private StringCollection GetIncludedStyleSheetFiles(ISourceFile file) {
			IAspSourceFile aspFile = file as IAspSourceFile;
			if(aspFile == null)
				return null;
			List<IAspSourceFile> files = new List<IAspSourceFile>();
			// The chain ends at a null master page, a non-ASP master page, or a page already
			// visited, so a cycle such as A's master being B and B's master being A stops after
			// two pages.
			while(aspFile != null && !files.Contains(aspFile)) {
				files.Add(aspFile);
				file = LiteModelUtils.GetMasterPageFile(file);
				if(file == null)
					aspFile = null;
				else
					aspFile = file as IAspSourceFile;
			}
			StringCollection result = new StringCollection();
			foreach(IAspSourceFile item in files) {
				if(item != null && item.IncludedStyleSheetFiles != null) {
					foreach(string path in item.IncludedStyleSheetFiles) {
						if(!string.IsNullOrEmpty(path))
							result.Add(path);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Compares paths ignoring case, so "C:\Site\a.css" equals "c:\site\A.CSS". An empty or
		/// null path on either side never matches, so two elements that both lack a file path do
		/// not count as sharing a file.
		/// </summary>
		private bool IsEqualFilePaths(string firstFilePath, string secondFilePath) {
			if(string.IsNullOrEmpty(firstFilePath) || string.IsNullOrEmpty(secondFilePath))
				return false;
			return string.Compare(firstFilePath, secondFilePath, true) == 0;
		}
		/// <summary>
		/// An id attribute matches only when its value exactly equals the selector's hash name. A
		/// class attribute is split into class names and matches if any one equals the selector's
		/// class name, so class="btn primary" matches a selector whose class name is "primary". Any
		/// other attribute kind returns false.
		/// </summary>
		private bool IsCorrectAttributeValue(IHtmlAttribute attribute, string attributeValue, ICssSelector selector) {
			if(attribute == null || selector == null || string.IsNullOrEmpty(attributeValue))
				return false;
			if (LiteModelUtils.IsIdHtmlAttribute(attribute))
				return attributeValue == LiteModelUtils.GetCssHashSelectorName(selector);
			if (LiteModelUtils.IsCssClassHtmlAttribute(attribute)) {
				string[] attributeCssClasses = LiteModelUtils.GetCssClassNamesFromAttributeValue(attributeValue);
				string cssClassSelectorName = LiteModelUtils.GetCssClassSelectorName(selector);
				if (string.IsNullOrEmpty(cssClassSelectorName) || attributeCssClasses == null || attributeCssClasses.Length == 0)
					return false;
				foreach(string cssClassName in attributeCssClasses) {
					if(cssClassName == cssClassSelectorName)
						return true;
				}
			}
			return false;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			IHtmlAttribute attribute = element as IHtmlAttribute;
			ICssSelector selector = declaration as ICssSelector;
			if(attribute == null || selector == null)
				return false;
			string value = attribute.Value;
			if(string.IsNullOrEmpty(value))
				return false;
			if(!IsCorrectAttributeValue(attribute, value, selector))
				return false;
			// When the selector names an element, the attribute's parent must be an HTML element
			// with exactly that name, so a selector naming "div" rejects an attribute on a span.
			string cssNameSelectorName = LiteModelUtils.GetCssNameSelectorName(selector);
			if(!string.IsNullOrEmpty(cssNameSelectorName)) {
				IHtmlElement parentHtml = attribute.Parent as IHtmlElement;
				if(parentHtml == null || parentHtml.Name != cssNameSelectorName)
					return false;
			}
			string selectorFilePath = GetElementFilePath(selector);
			string attributeFilePath = GetElementFilePath(attribute);
			// Same file: the selector is defined in the page that holds the attribute.
			if(IsEqualFilePaths(selectorFilePath, attributeFilePath))
				return true;
			ISourceFile attributeSourceFile = attribute.FirstFile;
			if(attributeSourceFile == null)
				return false;
			// Otherwise the selector's file must be one of the style sheets reachable from the
			// attribute's page; null here means that page is not an ASP file.
			StringCollection styleSheetFiles = GetIncludedStyleSheetFiles(attributeSourceFile);
			if(styleSheetFiles == null)
				return false;
			foreach(string styleSheetFile in styleSheetFiles) {
				if(IsEqualFilePaths(selectorFilePath, styleSheetFile))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Selectors that lie in JavaScript are refused.
		/// </summary>
		public override bool Supports(IElement declaration) {
			if(LiteModelUtils.InJavaScript(declaration))
				return false;
			return declaration is ICssSelector;
		}
	}
	/// <summary>
	/// Narrows the type search to references that stand in a type's ancestor list, as its primary
	/// ancestor or one of its secondary ancestors, before the base TypeSearcher check runs.
	/// </summary>
	public class DescendantReferencesSearcher : TypeSearcher {
		public DescendantReferencesSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Uses the type that contains the element, so an element outside any type has no parent
		/// type and is rejected.
		/// </summary>
		private bool IsUsedAsBaseType(IElement element) {
			return IsUsedAsBaseType(element.ParentType, element);
		}
		/// <summary>
		/// Compares by reference: the element must be the very object held as PrimaryAncestor or in
		/// SecondaryAncestors, not just a reference with the same name.
		/// </summary>
		private bool IsUsedAsBaseType(ITypeElement type, IElement element) {
			if(type == null || element == null)
				return false;
			if(type.PrimaryAncestor == element)
				return true;
			ITypeReferenceExpressionCollection secondaryAncestors = type.SecondaryAncestors;
			if(secondaryAncestors == null || secondaryAncestors.Count == 0)
				return false;
			int count = secondaryAncestors.Count;
			for(int i = 0; i < count; i++) {
				if(secondaryAncestors[i] == element)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Only solutions, projects, types and namespaces are walked into. Ancestor references
		/// belong to type declarations, so member bodies are not searched.
		/// </summary>
		protected override bool CheckChildren(IElement declaration) {
			if(declaration is ISolutionElement || declaration is IProjectElement)
				return true;
			return ElementFilters.IsTypeOrNamespace(declaration);
		}
		/// <summary>
		/// The cheap ancestor-position test runs first; only elements that pass it reach the base
		/// TypeSearcher comparison.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			if(!IsUsedAsBaseType(element))
				return false;
			return base.CheckElement(element, declaration);
		}
	}
	public class EventSearcher : SimpleSearcher {
		public EventSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// Expressions that the language service does not report as basic event expressions go
		/// through the base checks unchanged. For those it does report, the event name it extracts
		/// is compared with the declaration instead of the expression's own name, after
		/// IsValidElement has accepted the element.
		/// </summary>
		protected override bool CheckPreConditions(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			if(!ParserServices.LanguageService.IsBasicEventExpression(element as IExpression))
				return base.CheckPreConditions(element, declaration);
			if(!IsValidElement(element))
				return false;
			if(!(element is IExpression))
				return false;
			string eventName = ParserServices.LanguageService.GetBasicEventName(element as IExpression);
			if(!NamesMatch(declaration, eventName))
				return false;
			return true;
		}
		public override bool Supports(IElement declaration) {
			if(LiteModelUtils.InJavaScript(declaration))
				return false;
			return ElementFilters.IsEvent(declaration);
		}
	}
	/// <summary>
	/// Accepts a variable when the declaration's name matches the variable's signature part. The
	/// resolver must also find prototype fields for it, and DeclarationsMatch must accept the
	/// declaration against that prototype list.
	/// </summary>
	public class FieldImplementationSearcher : SearcherBase {
		public FieldImplementationSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return false;
			IBaseVariable variable = element as IBaseVariable;
			if(variable == null)
				return false;
			string signature = LiteModelUtils.GetSignaturePart(element, true, false);
			if(!NamesMatch(declaration, signature))
				return false;
			// No prototypes, either null or an empty array, means the variable cannot be tied to
			// the field declaration.
			IFieldElement[] prototypes = Resolver.FindPrototypes(variable);
			if(prototypes == null || prototypes.Length == 0)
				return false;
			return DeclarationsMatch(declaration, prototypes);
		}
		public override bool Supports(IElement declaration) {
			if(LiteModelUtils.InJavaScript(declaration))
				return false;
			return declaration is IFieldElement;
		}
	}
	/// <summary>
	/// Finds usages of fields and enum elements. It maps extern field prototypes to their
	/// definitions, and it treats dependency members as named both by their registered name and
	/// their declared name.
	/// </summary>
	public class FieldSearcher : SimpleSearcher {
		public FieldSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// An extern field is treated as a prototype of a field defined elsewhere.
		/// </summary>
		bool IsFieldPrototype(IElement element) {
			IFieldElement field = element as IFieldElement;
			return field != null && field.IsExtern;
		}
		/// <summary>
		/// When exactly one side is an extern prototype, the other side is first mapped to its
		/// prototype through the resolver, so usages resolved to either the prototype or the
		/// definition match. If the resolver finds no prototype, a direct comparison follows. The
		/// casts require the non-prototype side to be an IBaseVariable.
		/// </summary>
		private bool CompareDeclarations(IElement first, IElement second) {
			if(first == null || second == null)
				return false;
			if(IsFieldPrototype(first) && IsFieldPrototype(second))
				return DeclarationsMatch(first, second);
			if(IsFieldPrototype(first)) {
				IFieldElement field = Resolver.FindPrototype((IBaseVariable)second);
				if(field != null)
					return DeclarationsMatch(first, field);
			}
			if(IsFieldPrototype(second)) {
				IFieldElement field = Resolver.FindPrototype((IBaseVariable)first);
				if(field != null)
					return DeclarationsMatch(field, second);
			}
			return DeclarationsMatch(first, second);
		}
		protected override bool IsValidElement(IElement element) {
			return DeclarationTester.IsSuitableForFieldReference(element);
		}
		/// <summary>
		/// For a dependency member, a usage's name is compared with RegisteredName, so a usage
		/// named after the registered name matches even when the member's declared Name differs.
		/// </summary>
		protected override bool NamesMatch(IElement element, IElement declaration) {
			IDependencyMember member = declaration as IDependencyMember;
			if(member == null)
				return base.NamesMatch(element, declaration);
			return LiteModelUtils.NamesMatch(element, member.RegisteredName);
		}
		/// <summary>
		/// Reuses SimpleSearcher's shared checking routine but supplies CompareDeclarations as the
		/// comparison, so prototype mapping applies to every candidate.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
			return CheckSimpleElement(element, declaration, new SimpleSearcher.CheckElementHandler(CompareDeclarations));
		}
		/// <summary>
		/// A dependency member yields its registered name first and its declared name second, so
		/// both count as names of the declaration.
		/// </summary>
		protected override string[] GetDeclarationName(IElement declaration) {
			IDependencyMember member = declaration as IDependencyMember;
			if(member != null)
				return new string[] { member.RegisteredName, member.Name };
			return base.GetDeclarationName(declaration);
		}
		public override bool Supports(IElement declaration) {
			if(LiteModelUtils.InJavaScript(declaration))
				return false;
			if(declaration is IBaseVariable) {
				IBaseVariable variable = (IBaseVariable)declaration;
				// Locals, parameters and typedef variables are excluded, so only member-level
				// variables count as fields; enum elements are accepted separately below.
				bool isField = !variable.IsLocal && !variable.IsParameter && !variable.IsTypeDef;
				if(isField)
					return true;
			}
			return declaration is IEnumElement;
		}
	}
	/// <summary>
	/// Collects the members that a member implements or overrides. These include matching members
	/// up its base-class chain, members of its base interfaces, targets listed in its Implements
	/// entries and, for interface members, matching members in the interface's descendants. Caches
	/// and the task queue persist across calls until Clear.
	/// </summary>
	class ImplementedMemberSearcher {
		/// <summary>
		/// Records (interface, starting type) pairs already examined; it is created on first use
		/// through Cache.
		/// </summary>
		TypesCache _Cache = null;
		/// <summary>
		/// Maps an interface to the descendant array found for it, stored even when that array is
		/// null or empty, so GetDescendants runs once per interface.
		/// </summary>
		Hashtable _DescendantsCache;
		/// <summary>
		/// Maps a type to its resolved base types, so each type's bases are resolved once.
		/// </summary>
		Hashtable _BaseTypesCache;
		ISourceTreeResolver _Resolver;
		/// <summary>
		/// When set, this element replaces the derived scope in GetScope. The scope overloads set
		/// it, and it stays set until Clear.
		/// </summary>
		LanguageElement _Scope = null;
		/// <summary>
		/// Queue of pending (type, member) searches. It is only emptied by Clear, so the duplicate
		/// check in GetFromTypes also sees pairs queued by earlier calls.
		/// </summary>
		ArrayList _Tasks;
		/// <summary>
		/// When true, a match found in a referenced assembly ends the current step early, and base
		/// interfaces are no longer followed into their descendants.
		/// </summary>
		bool _CheckReferencedAssembly;
		public ImplementedMemberSearcher(ISourceTreeResolver resolver) {
			_Resolver = resolver;
			_DescendantsCache = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_BaseTypesCache = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			_Tasks = new ArrayList();
		}
		public ImplementedMemberSearcher(ISourceTreeResolver resolver, bool checkReferencedAssembly) : this(resolver) {
			_CheckReferencedAssembly = checkReferencedAssembly;
		}
		/// <summary>
		/// Clear sets the pair cache to null; this property then creates a fresh one on next
		/// access.
		/// </summary>
		TypesCache Cache {
			get {
				if(_Cache == null) _Cache = new TypesCache();
				return _Cache;
			}
		}
		/// <summary>
		/// A set of pairs whose key is element.FullName directly followed by startType.FullName;
		/// the values are unused nulls.
		/// </summary>
		class TypesCache {
			Hashtable _Members;
			public TypesCache() {
				_Members = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
			}
			public void Add(ITypeElement element, ITypeElement startType) {
				// Hashtable.Add throws on a duplicate key, so the membership test keeps Add
				// idempotent.
				if(IsContain(element, startType))
					return;
				_Members.Add(element.FullName + startType.FullName, null);
			}
			public bool IsContain(ITypeElement element, ITypeElement startType) {
				return _Members.Contains(element.FullName + startType.FullName);
			}
			public void Clear() {
				_Members.Clear();
			}
		}
		/// <summary>
		/// One queued unit of work that GetImplementedMembers later passes to GetFromType.
		/// </summary>
		class ImplementedSearchTask {
			public ITypeElement Type;
			public IMemberElement Member;
			public ImplementedSearchTask(ITypeElement type, IMemberElement member) {
				this.Type = type;
				this.Member = member;
			}
		};
		IElementCollection FindMatchingMembers(ISourceTreeResolver resolver, IMemberElementCollection members, IMemberElement active) {
			IElementCollection collection = new IElementCollection();
			collection.AddRange(members);
			return resolver.FindMatchingMembers(collection, active, true, true);
		}
		/// <summary>
		/// Walks from startType up the GetBaseType chain and stops at the first type with any
		/// match. One match is returned directly. With several, an explicit interface member wins
		/// if active's full name equals its name or ends with "." plus its name, as "IFoo.Bar" ends
		/// with ".Bar"; otherwise the first non-explicit match wins. If no type matches, the last
		/// empty result leads to null.
		/// </summary>
		IMemberElement FindMatchingMember(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			if(resolver == null || startType == null || active == null)
				return null;
			IElementCollection matchedMembers = null;
			for(ITypeElement type = startType; type != null; type = type.GetBaseType()) {
				IMemberElementCollection allMembers = type.Members;
				matchedMembers = FindMatchingMembers(resolver, allMembers, active);
				if(matchedMembers != null && matchedMembers.Count > 0)
					break;
			}
			if(matchedMembers == null)
				return null;
			if(matchedMembers.Count == 1)
				return matchedMembers[0] as IMemberElement;
			foreach(IMemberElement currentMember in matchedMembers) {
				if(currentMember.IsExplicitInterfaceMember)
					if(active.FullName.EndsWith("." + currentMember.Name) || currentMember.Name == active.FullName)
						return currentMember;
			}
			foreach(IMemberElement currentMember in matchedMembers) {
				if(!currentMember.IsExplicitInterfaceMember)
					return currentMember;
			}
			return null;
		}
		/// <summary>
		/// Copies only keys not already present, so existing entries win and Add never meets a
		/// duplicate.
		/// </summary>
		private void HashtableAddRange(Hashtable destination, Hashtable source) {
			if(destination == null || source == null)
				return;
			IDictionaryEnumerator enumerator = source.GetEnumerator();
			while(enumerator.MoveNext()) {
				if(!destination.Contains(enumerator.Key))
					destination.Add(enumerator.Key, enumerator.Value);
			}
		}
		/// <summary>
		/// The members are the table's keys; the values are ignored.
		/// </summary>
		private IMemberElementCollection HashtableToMemberElementCollection(Hashtable table) {
			MemberElementCollection collection = new MemberElementCollection();
			if(table == null)
				return collection;
			collection.AddRange(table.Keys);
			return collection;
		}
		/// <summary>
		/// Scope is chosen in this order: the explicit _Scope, then the element's solution, its
		/// project, and finally its first file. The result is null when none of these exists.
		/// </summary>
		IElement GetScope(IElement element) {
			if(_Scope != null)
				return _Scope;
			if(element == null)
				return null;
			IElement scope = element.Solution;
			if(scope != null) return scope;
			scope = element.Project;
			if(scope != null) return scope;
			if ((element.Files == null) || (element.Files.Count == 0))
				return null;
			return element.Files[0];
		}
		/// <summary>
		/// Works only on interfaces that belong to a project. The returned table is always empty:
		/// the descendants are only queued by GetFromTypes, and their members are found when
		/// GetImplementedMembers drains the queue.
		/// </summary>
		Hashtable GetImplementedMembersFromDescendants(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(startType == null || resolver == null || active == null || startType.Project == null || !(startType is IInterfaceElement))
				return result;
			ITypeElement[] descendants = null;
			if(_DescendantsCache.Contains(startType))
				descendants = _DescendantsCache[startType] as ITypeElement[];
			else {
				IElement scope = GetScope(startType);
				if(scope == null)
					return result;
				descendants = startType.GetDescendants(scope);
				_DescendantsCache.Add(startType, descendants);
			}
			if(descendants == null || descendants.Length == 0)
				return result;
			return GetFromTypes(resolver, descendants, active);
		}
		/// <summary>
		/// A member counts as new when it hides rather than implements or overrides. That is the
		/// case when it is marked new, or when the base member is virtual and this one is neither
		/// virtual, abstract nor override. Interface members never count as new.
		/// </summary>
		bool IsNewMember(IMemberElement target) {
			if(target == null)
				return false;
			bool insideInterface = target.Parent is IInterfaceElement;
			if(insideInterface)
				return false;
			if(target.IsNew)
				return true;
			bool virtualBase = ParserServices.CheckBaseMemberVirtualModifier(target);
			return virtualBase && !target.IsVirtual && !target.IsAbstract && !target.IsOverride;
		}
		/// <summary>
		/// For each base interface not yet examined with startType, looks for a member matching
		/// forSearch. When none is found and forSearch belongs to an interface, that interface's
		/// descendants are queued. A found member counts only if startType's own match for it is
		/// absent or is current itself, so no other member of startType claims it.
		/// </summary>
		Hashtable GetFromBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement current, IMemberElement forSearch) {
			Hashtable result = new Hashtable();
			if(resolver == null || startType == null || result == null || current == null || forSearch == null)
				return result;
			ITypeElement[] baseInterfaces = GetBaseInterfaces(resolver, startType);
			if(baseInterfaces == null)
				return result;
			foreach(ITypeElement currentInterface in baseInterfaces) {
				if(!Cache.IsContain(currentInterface, startType)) {
					// The pair is recorded before searching; GetAllBaseInterfaces also skips
					// recorded pairs, so repeated calls do not examine the same interface for the
					// same type twice.
					Cache.Add(currentInterface, startType);
					IMemberElement matchedMember = FindMatchingMember(resolver, currentInterface, forSearch);
					if(matchedMember == null) {
						if(!_CheckReferencedAssembly)
							if(forSearch.Parent != null && forSearch.Parent is IInterfaceElement)
								HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, currentInterface, forSearch));
					}
					else {
						IMemberElement baseMember = FindMatchingMember(resolver, startType, matchedMember);
						if(baseMember == null || baseMember == current) {
							if(!IsNewMember(matchedMember)) {
								if(!result.Contains(matchedMember))
									result.Add(matchedMember, null);
								// In referenced-assembly mode, the first qualifying match from a
								// referenced assembly ends the search with the result found so
								// far.
								if(_CheckReferencedAssembly && matchedMember.InReferencedAssembly)
									return result;
							}
							if(!IsNewMember(matchedMember) && !_CheckReferencedAssembly)
								HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, currentInterface, matchedMember));
						}
					}
				}
			}
			return result;
		}
		Hashtable GetFromTypes(ISourceTreeResolver resolver, ITypeElement[] types, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(resolver == null || types == null || active == null)
				return result;
			foreach(ITypeElement type in types) {
				// Breadth-first work list: rather than recursing into descendants here, each
				// (type, member) pair is queued and the caller drains the queue. If the same pair
				// is already queued, that type is skipped and the remaining types are still
				// queued, so a cycle between interfaces and their descendants can never recurse
				// forever.
				bool queued = false;
				foreach(ImplementedSearchTask task in _Tasks) {
					// Both the member and the type are compared by reference, so a pair counts as
					// queued only when both are the same objects.
					if(task.Member == active && task.Type == type) {
						queued = true;
						break;
					}
				}
				if(!queued)
					_Tasks.Add(new ImplementedSearchTask(type, active));
			}
			return result;
		}
		/// <summary>
		/// Finds and records the member that active matches in startType or its base classes. For
		/// an interface start type it also queues the interface's descendants, using the found
		/// member as the search key. It then follows either that member's explicit implementations
		/// or the start type's base interfaces.
		/// </summary>
		Hashtable GetFromType(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(resolver == null || startType == null || active == null)
				return result;
			IMemberElement baseMember = FindMatchingMember(resolver, startType, active);
			IMemberElement forSearch = active;
			bool findOne = false;
			if(baseMember != null) {
				if(!result.Contains(baseMember)) {
					result.Add(baseMember, null);
					findOne = true;
				}
				if(_CheckReferencedAssembly && baseMember.InReferencedAssembly)
					return result;
			}
			if(startType is IInterfaceElement) {
				if(baseMember != null)
					forSearch = baseMember;
				// The result starts empty, so findOne is true whenever baseMember was found; every
				// interface start type that gets this far therefore queues its descendants.
				if(baseMember != null && findOne || baseMember == null)
					HashtableAddRange(result, GetImplementedMembersFromDescendants(resolver, startType, forSearch));
			}
			// An explicit interface member already names its targets through Implements, so those
			// are followed instead of scanning base interfaces.
			if(baseMember != null && baseMember.IsExplicitInterfaceMember)
				HashtableAddRange(result, GetExplicitlyImplementedMembers(resolver, baseMember));
			else
				HashtableAddRange(result, GetFromBaseInterfaces(resolver, startType, baseMember, forSearch));
			return result;
		}
		/// <summary>
		/// Returns an empty array for null inputs but null when no base interface is found;
		/// GetFromBaseInterfaces treats null as nothing to visit.
		/// </summary>
		ITypeElement[] GetBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType) {
			if(resolver == null || startType == null)
				return new ITypeElement[] { };
			Hashtable baseInterfacesTable = GetAllBaseInterfaces(resolver, startType);
			if(baseInterfacesTable.Count == 0)
				return null;
			ArrayList result = new ArrayList();
			result.AddRange(baseInterfacesTable.Keys);
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}
		Hashtable GetAllBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType) {
			Hashtable result = new Hashtable();
			return GetAllBaseInterfaces(resolver, startType, result);
		}
		/// <summary>
		/// Collects interfaces reachable through resolved base types, recursing only into entries
		/// that are interfaces. An interface already in result, or recorded in Cache against the
		/// type being expanded, is skipped; the result check stops a cycle such as IA deriving from
		/// IB and IB from IA. For example, C implementing IA, with IA deriving from IB, yields IA
		/// and IB.
		/// </summary>
		Hashtable GetAllBaseInterfaces(ISourceTreeResolver resolver, ITypeElement startType, Hashtable result) {
			ITypeElement[] baseTypes = null;
			if(_BaseTypesCache.Contains(startType)) {
				baseTypes = _BaseTypesCache[startType] as ITypeElement[];
			}
			else {
				baseTypes = resolver.ResolveBaseTypes(startType);
				_BaseTypesCache.Add(startType, baseTypes);
			}
			foreach(ITypeElement currentType in baseTypes) {
				if(currentType is IInterfaceElement && !Cache.IsContain(currentType, startType) && !result.ContainsKey(currentType) ) {
					result.Add(currentType, null);
					HashtableAddRange(result, GetAllBaseInterfaces(resolver, currentType, result));
				}
			}
			return result;
		}
		/// <summary>
		/// A linear scan in collection order: the first member that matches both name and
		/// parameters is returned.
		/// </summary>
		IMemberElement FindMatchingMember(ISourceTreeResolver resolver, IMemberElementCollection members, string name, IParameterElementCollection parameters) {
			if(members == null || name == null || name.Length == 0)
				return null;
			int count = members.Count;
			for(int index = 0; index < count; ++index)
				if(IsMatchingMember(resolver, members[index], name, parameters))
					return members[index];
			return null;
		}
		/// <summary>
		/// The names must be equal exactly. If neither side has a parameter list they match on name
		/// alone; otherwise SignatureHelper.ParametersMatch decides, including when only one side
		/// has parameters.
		/// </summary>
		bool IsMatchingMember(ISourceTreeResolver resolver, IMemberElement member, string name, IParameterElementCollection parameters) {
			if(member == null || name == null || name.Length == 0)
				return false;
			if(member.Name != name)
				return false;
			IWithParameters withParameters = member as IWithParameters;
			IParameterElementCollection memberParameters = withParameters == null ? null : withParameters.Parameters;
			if(memberParameters == null && parameters == null)
				return true;
			return SignatureHelper.ParametersMatch(resolver, memberParameters, parameters);
		}
		/// <summary>
		/// Each Implements entry that is a reference with a source, such as "IFoo.Bar", has its
		/// source resolved to an interface. The member named by the reference is then found there
		/// using active's parameters. Each found member is added, and unless it is marked new,
		/// GetFromType continues from that interface to collect what the found member implements in
		/// turn.
		/// </summary>
		Hashtable GetExplicitlyImplementedMembers(ISourceTreeResolver resolver, IMemberElement active) {
			Hashtable result = new Hashtable();
			if(resolver == null || active == null)
				return result;
			IExpressionCollection implementsCollection = active.Implements;
			int count = implementsCollection.Count;
			for(int i = 0; i < count; i++) {
				IReferenceExpression reference = implementsCollection[i] as IReferenceExpression;
				if(reference != null) {
					IExpression source = reference.Source;
					if(source != null) {
						IInterfaceElement implementedInterface = resolver.ResolveExpression(source) as IInterfaceElement;
						if(implementedInterface != null) {
							IWithParameters activeWithParameters = active as IWithParameters;
							IParameterElementCollection activeParameters = activeWithParameters == null ? null : activeWithParameters.Parameters;
							IMemberElement baseMember = FindMatchingMember(resolver, implementedInterface.Members, reference.Name, activeParameters);
							if(baseMember != null) {
								if(!result.Contains(baseMember))
									result.Add(baseMember, null);
								if(!baseMember.IsNew)
									HashtableAddRange(result, GetFromType(resolver, implementedInterface, baseMember));
							}
						}
					}
				}
			}
			return result;
		}
		IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, ITypeElement startType, IMemberElement active) {
			if(resolver == null || startType == null || active == null)
				return null;
			Hashtable result = new Hashtable();
			// Only tasks added from this point on are drained by this call. The loop re-reads
			// Count on each pass, so tasks queued while draining are processed too, giving the
			// breadth-first order described in GetFromTypes.
			int taskIndex = _Tasks.Count;
			IExpressionCollection implementsCollection = active.Implements;
			// A member with Implements entries takes the explicit path; any other member is
			// matched against its type, base classes and base interfaces.
			if(implementsCollection != null && implementsCollection.Count > 0)
				result = GetExplicitlyImplementedMembers(resolver, active);
			else
				result = GetFromType(resolver, startType, active);
			while(taskIndex < _Tasks.Count) {
				ImplementedSearchTask task = _Tasks[taskIndex] as ImplementedSearchTask;
				HashtableAddRange(result, GetFromType(resolver, task.Type, task.Member));
				taskIndex++;
			}
			return HashtableToMemberElementCollection(result);
		}
		public IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, IMemberElement active) {
			if(resolver == null || active == null)
				return null;
			// The search starts at the type that contains the member.
			ITypeElement startType = active.ParentType;
			return GetImplementedMembers(resolver, startType, active);
		}
		public IMemberElementCollection GetImplementedMembers(ISourceTreeResolver resolver, IMemberElement active, LanguageElement scope) {
			if(resolver == null || active == null)
				return null;
			// The scope is kept after this call returns and affects later calls until Clear.
			_Scope = scope;
			return GetImplementedMembers(resolver, active);
		}
		/// <summary>
		/// Falls back to ParserServices.SourceTreeResolver when no resolver was given or after
		/// Clear. BeginResolve and EndResolve bracket the whole search, and EndResolve runs even
		/// when the search throws.
		/// </summary>
		public IMemberElementCollection GetImplementedMembers(IMemberElement target) {
			if(_Resolver == null)
				_Resolver = ParserServices.SourceTreeResolver;
			_Resolver.BeginResolve();
			try {
				return GetImplementedMembers(_Resolver, target);
			}
			finally {
				_Resolver.EndResolve();
			}
		}
		public IMemberElementCollection GetImplementedMembers(IMemberElement target, LanguageElement scope) {
			// A null target yields an empty collection, whereas the resolver-taking overloads
			// return null.
			if(target == null)
				return new MemberElementCollection();
			_Scope = scope;
			return GetImplementedMembers(target);
		}
		/// <summary>
		/// Drops the caches, the task queue, the scope and the resolver. The Cache property creates
		/// a new pair cache on its next use.
		/// </summary>
		public void Clear() {
			if(_Cache != null) {
				_Cache.Clear();
				_Cache = null;
			}
			if(_BaseTypesCache != null) {
				_BaseTypesCache.Clear();
				_BaseTypesCache = null;
			}
			if(_DescendantsCache != null) {
				_DescendantsCache.Clear();
				_DescendantsCache = null;
			}
			if(_Tasks != null) {
				_Tasks.Clear();
				_Tasks = null;
			}
			_Scope = null;
			_Resolver = null;
		}
	}
	/// <summary>
	/// Matches JavaScript usages by name and by the local declaration that each usage resolves to.
	/// Lookup results are mapped into the snapshot structure so that elements from the same
	/// structure are compared.
	/// </summary>
	public class JavaScriptSearcher : SearcherBase {
		/// <summary>
		/// The scope holding the declaration's nearest local declaration; OnStart sets it.
		/// </summary>
		private IElement _Scope;
		/// <summary>
		/// The nearest local declaration for the searched declaration, or null when the name is not
		/// local.
		/// </summary>
		private IElement _Local;
		/// <summary>
		/// The name every usage must have; OnStart sets it.
		/// </summary>
		private string _UsageName;
		public JavaScriptSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		/// <summary>
		/// A script definition uses its code range, the code inside the block. Other elements use
		/// their first range, or their first name range when that range is empty.
		/// </summary>
		private SourceRange GetRange(IElement element) {
			IHtmlScriptDefinition script = element as IHtmlScriptDefinition;
			if(script != null)
				return script.CodeRange;
			SourceRange range = element.FirstRange;
			if(range.IsEmpty)
				range = element.FirstNameRange;
			return range;
		}
		/// <summary>
		/// Returns true when the scope, either file or the scope range is unknown or empty.
		/// Otherwise the element must be in a file with the same name and its range must lie inside
		/// the scope's range.
		/// </summary>
		private bool IsInScope(IElement element) {
			if(element == null)
				return false;
			if(_Scope == null || _Scope.FirstFile == null || element.FirstFile == null)
				return true;
			SourceRange scopeRange = GetRange(_Scope);
			if(scopeRange.IsEmpty)
				return true;
			if(_Scope.FirstFile.Name != element.FirstFile.Name)
				return false;
			SourceRange elementRange = GetRange(element);
			return scopeRange.Contains(elementRange);
		}
		/// <summary>
		/// True when the element encloses the scope, so containers that lead down to the scope are
		/// still walked.
		/// </summary>
		private bool IsParentScope(IElement element) {
			if(element == null)
				return false;
			if(_Scope == null || _Scope.FirstRange.IsEmpty || _Scope.FirstFile == null || element.FirstFile == null)
				return true;
			if(_Scope.FirstFile.Name != element.FirstFile.Name)
				return false;
			return _Scope.IsParentedBy(element);
		}
		/// <summary>
		/// Two usages agree when neither has a local declaration (both global), or when both have
		/// one and their scopes match, with two null scopes counting as a match. A global x and a
		/// function-local x therefore never match.
		/// </summary>
		private bool HasEqualDeclarations(IElement firstScope, IElement firstLocal, IElement secondScope, IElement secondLocal) {
			if(firstLocal == null && secondLocal == null)
				return true;
			if(firstLocal == null || secondLocal == null)
				return false;
			if(firstScope == null && secondScope == null)
				return true;
			if(firstScope == null || secondScope == null)
				return false;
			return DeclarationsMatch(firstScope, secondScope);
		}
		/// <summary>
		/// Method call statements and expressions are not counted as usages.
		/// </summary>
		private bool IsValidElement(IElement element) {
			if(element == null || element is IMethodCallStatement || element is IMethodCallExpression)
				return false;
			return true;
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			// The declaration is never reported as its own usage.
			if(declaration == null || element == null || element == declaration)
				return false;
			if(!ScriptScopeModel.IsSuitableUsage(element))
				return false;
			if(!IsValidElement(element))
				return false;
			if(!NamesMatch(element, _UsageName))
				return false;
			if(!IsInScope(element))
				return false;
			IElement scope;
			// Each candidate's own nearest local declaration is looked up and compared, so a
			// same-named variable declared in another function is excluded.
			IElement local = ScriptScopeModel.Instance.GetNearestLocalDeclaration(element, out scope);
			scope = LiteModelUtils.FindElementInSnapshotStructure(scope);
			return HasEqualDeclarations(_Scope, _Local, scope, local);
		}
		protected override bool CheckChildren(IElement declaration) {
			// Subtrees that neither lie inside the scope nor enclose it are skipped.
			if(!IsInScope(declaration) && !IsParentScope(declaration))
				return false;
			return base.CheckChildren(declaration);
		}
		protected override void OnStart(IElement declaration) {
			base.OnStart(declaration);
			if(declaration == null)
				return;
			// Fills _Scope through the out parameter at the same time as _Local.
			_Local = ScriptScopeModel.Instance.GetNearestLocalDeclaration(declaration, out _Scope);
			if(_Local != null) {
				IElement snapshotElement = LiteModelUtils.FindElementInSnapshotStructure(_Local);
				if(snapshotElement != null) {
					_Local = snapshotElement;
				}
			}
			if(_Scope != null) {
				IElement snapshotElement = LiteModelUtils.FindElementInSnapshotStructure(_Scope);
				if(snapshotElement != null) {
					_Scope = snapshotElement;
				}
			}
			// Reset on every start so a name from a previous search does not carry over.
			_UsageName = string.Empty;
			if(_Local != null)
				_UsageName = _Local.Name;
			else {
				// With no local declaration, the name comes from the element that
				// GetValuableElement returns for the declaration.
				declaration = ScriptScopeModel.GetValuableElement(declaration);
				if(declaration != null)
					_UsageName = declaration.Name;
			}
		}
		public override bool Supports(IElement declaration) {
			// The same GetValuableElement mapping as OnStart is applied before the suitability
			// test.
			declaration = ScriptScopeModel.GetValuableElement(declaration);
			return ScriptScopeModel.IsSuitableUsage(declaration);
		}
	}
	public class LocalSearcher : SearcherBase {
		public LocalSearcher(ISourceTreeResolver resolver)
			: base(resolver) {
		}
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(declaration == null || element == null)
				return false;
			// A usage is an expression; the declaration itself (or its lite twin) is none.
			if(!(element is IExpression))
				return false;
			if(!DeclarationTester.IsSuitableForLocalReference((ILocalDeclaration)declaration, element))
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			// Query identifiers are tested by resolving the usage's first declaration. It must
			// have the same name and lie in a query expression at the same location as the
			// declaration's query expression.
			if(declaration is IQueryIdent) {
				IElement relevantDeclaration = Resolver.FindFirstDeclaration(element as IExpression);
				return relevantDeclaration != null && NamesMatch(declaration, relevantDeclaration) && 
					LiteModelUtils.LocationsAreEqual(declaration.GetParent(LanguageElementType.QueryExpression), relevantDeclaration.GetParent(LanguageElementType.QueryExpression));
			}
			IForStatement forStatement = declaration.Parent as IForStatement;
			// A for-statement's implicit variable matches only when the usage resolves to a
			// same-named declaration at the very same location.
			if(forStatement != null && forStatement.ImplicitVariable == declaration) {
				IElement relevantDeclaration = Resolver.FindFirstDeclaration(element as IExpression);
				return relevantDeclaration != null && NamesMatch(declaration, relevantDeclaration) &&
					LiteModelUtils.LocationsAreEqual(declaration, relevantDeclaration);
			}
			// The usage must lie inside the declaration's parent, and the resolver's local
			// declaration for the usage must match. A same-named local elsewhere fails the first
			// test, and a shadowing inner one fails the second.
			if(!element.IsParentedBy(SourceModelUtils.GetParent(declaration)))
				return false;
			IElement localDeclaration = Resolver.FindLocalDeclaration(element);
			return DeclarationsMatch(declaration, localDeclaration);
		}
		public override bool Supports(IElement declaration) {
			if(LiteModelUtils.InJavaScript(declaration))
				return false;
			IBaseVariable variable = declaration as IBaseVariable;
			if(variable == null)
				return false;
			return variable.IsLocal;
		}
	}
}
