/*
 * Resolves code-model expressions and XAML references to the elements that declare them.
 * ResolveExpression and ResolveMethodGroup run under a lock. They read and fill the resolving
 * cache, seeding each entry with null before doing the real work. XAML lookups go in a fixed
 * order: an xmlns alias first, then the left side of a property initializer as a member of the
 * owning control type, then the right side as a value typed by that member, and last the control
 * or markup-extension type. Control and markup-extension lookups each try the plain name and then
 * the name plus "Extension". The per-call fields _IsCaseSensitiveLanguage, _IsInVisualBasic and
 * _IsXamlReference are saved and restored around each resolve, so nested calls do not leak their
 * settings to outer calls.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {

		/// <summary>
		/// Public entry point for resolving an expression. It sets the language flags for the
		/// duration of the call, then either resolves directly or goes through the resolving cache.
		/// A null expression returns null before any lock or profiling work is done.
		/// </summary>
		public IElement ResolveExpression(IExpression expression, bool resolveMethodGroup) {
			if (expression == null)
				return null;
			// The task name is built only when resolve profiling is on, so expression.ToString()
			// costs nothing otherwise; EndTask in the outer finally closes the task on every exit
			// path.
			IProfilingTask profilingTask = null;
			if (ParserServices.ProfilingService.NeedProfileResolving) {
				string expressionName	= expression.Name;
				string expressionStr	= expression.ToString();
				profilingTask			= ParserServices.ProfilingService.StartTask(("Resolving: " + expressionName + " " + expressionStr));
			}
			// The same instance lock is taken again below; Monitor locks are reentrant, so the
			// inner lock(this) on the same thread does not block.
			lock (this) {
			// The outer call's language flags are saved so that a nested ResolveExpression on
			// another expression restores them in the finally block instead of leaving them set to
			// the inner expression's language.
			bool? previousCaseSensitiveLanguage = _IsCaseSensitiveLanguage;
			bool? previousInVisualBasic			= _IsInVisualBasic;
			
			// Calculate once
			_IsCaseSensitiveLanguage			= LanguageService.IsLanguageCaseSensitive(expression);
			_IsInVisualBasic					= LanguageService.IsInVisualBasic(expression);

			// Expressions that cannot be method group references are always resolved as if
			// resolveMethodGroup were true, so the caller's false only matters for possible method
			// group references.
			resolveMethodGroup = resolveMethodGroup || !CanBeMethodGroupReference(expression);

			try {
				// An explicitly set cache takes precedence over the shared one. Expressions that
				// implement IHasResolvePoint never touch the cache and are always resolved
				// directly.
				IResolvingCache cache			= GetResolvingCache();
				if (cache == null || expression is IHasResolvePoint)
					return ResolveExpressionWithoutCache(expression, resolveMethodGroup);

				// cacheInfo and resolveMethodGroup are both passed to the lookup and to both
				// writes, so the same expression resolved with different settings is kept under
				// separate cache keys.
				ExpressionCacheInfo cacheInfo	= ExpressionCacheInfo.GetMetaDataTypeRef(expression);
				IElement resolvedElement;
				if (TryGetResolvedElement(cache, expression, resolveMethodGroup, cacheInfo, out resolvedElement))
					return resolvedElement;
				
				lock (this) {
					bool previousIsXamlReference	= _IsXamlReference;
					IElement resolvedElementCore	= null;
					try {
						// _IsXamlReference is set only on this cached path.
						// GetDependencyMemberType reads it during the resolve below, and the
						// finally block restores the previous value.
						_IsXamlReference			= LiteModelUtils.IsXamlElementReference(expression);
						// A null entry is stored before resolving. If TryGetResolvedElement
						// reports it when resolution re-enters for the same expression, the nested
						// call gets null instead of recursing without end. The finally block then
						// overwrites it with the real result, or with null if resolution threw.
						AddResolvedElement(cache, expression, resolveMethodGroup, cacheInfo, resolvedElementCore);
						resolvedElementCore			= ResolveExpressionWithoutCache(expression, resolveMethodGroup);
					}
					finally {
						_IsXamlReference			= previousIsXamlReference;
						AddResolvedElement(cache, expression, resolveMethodGroup, cacheInfo, resolvedElementCore);
					}
					return resolvedElementCore;
				}
			}
			finally {
				_IsCaseSensitiveLanguage = previousCaseSensitiveLanguage;
				_IsInVisualBasic = previousInVisualBasic;
				if (profilingTask != null)
					ParserServices.ProfilingService.EndTask(profilingTask);
			}
			}
		}

		/// <summary>
		/// Builds a method group element from every declaration of the referenced method name. It
		/// returns null unless every found declaration is a method. For example, three declarations
		/// of which two are methods yield null rather than a group of two.
		/// </summary>
		private IElement ResolveMethodGroupCore(IExpression expression) {
			if (expression == null)
				return null;
			
			IExpression method	= LiteModelUtils.GetMethodGroupReference(expression);
			if (method == null)
				return null;

			IElementCollection declaration		= FindDeclarationForExpression(method, false);
			if (declaration == null || declaration.Count == 0)
				return null;

			IElementCollection methods		= ElementFilters.Method.Apply(declaration);
			if (methods == null || methods.Count == 0 || methods.Count != declaration.Count)
				return null;

			LiteMethodGroupElement result	= new LiteMethodGroupElement();
			result.AddElements(methods);
			return result;
		}

		/// <summary>
		/// Caching wrapper around ResolveMethodGroupCore. It uses the same
		/// seed-with-null-then-overwrite pattern as ResolveExpression: a re-entrant request for the
		/// same expression sees ContainsResolvedMethodGroup true and gets the null placeholder.
		/// </summary>
		public IElement ResolveMethodGroup(IExpression expression) {
			if (expression == null)
				return null;

			IResolvingCache cache		= GetResolvingCache();
			if (cache == null)
				return ResolveMethodGroupCore(expression);

			if (cache.ContainsResolvedMethodGroup(expression))
				return cache.GetResolvedMethodGroup(expression);

			IElement resolutionResult	= null;
			cache.AddResolvedMethodGroup(expression, resolutionResult);
			try {
				resolutionResult		= ResolveMethodGroupCore(expression);
			}
			finally {
				cache.AddResolvedMethodGroup(expression, resolutionResult);				
			}
			return resolutionResult;
		}

		/// <summary>
		/// Only type references flagged IsNullable are handled. For int? the base type int becomes
		/// the single type argument, and the result is System.Nullable activated with it.
		/// </summary>
		public IElement ResolveNullable(ITypeReferenceExpression typeRef) {
			if (typeRef == null || !typeRef.IsNullable)
				return null;

			ITypeElement systemNullable	= ResolveSystemNullable(typeRef);
			if (systemNullable == null) // Is possible if System.dll is absent
				return null;

			ITypeReferenceExpressionCollection actualTypes	= new ITypeReferenceExpressionCollectionImpl{ typeRef.BaseType };
			return GenericElementActivator.ActivateGenericElementIfNeeded(systemNullable, actualTypes);
		}

		/// <summary>
		/// Returns null for a missing project, source model, symbol table or empty name, but
		/// returns an empty list when nothing matches. Matching is a plain ordinal suffix test on
		/// the symbol key, so "Foo" matches both "Ns.Foo" and "Ns.BarFoo".
		/// </summary>
		public List<ITypeElement> FindTypesByPartialName(ProjectElement project, string typeName) {
			if (project == null || project.SourceModel == null || string.IsNullOrEmpty(typeName))
				return null;

			List<ITypeElement> types			= new List<ITypeElement>();
			ProjectSourceModelCache projectCache= project.SourceModel;
			if (projectCache.ProjectSymbols == null)
				return null;
			foreach (System.Collections.DictionaryEntry entry in projectCache.ProjectSymbols) {
				string symbol		= entry.Key as string;
				ITypeElement type	= entry.Value as ITypeElement;
				// Entries whose value is not an ITypeElement are skipped.
				if (type != null && symbol.EndsWith(typeName))
					types.Add(type);
			}
			return types;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element) {
			return FormAttributeName(element, AttributeSyffixAppendOptions.AppendIfAbsent);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static string FormAttributeName(IAttributeElement element, AttributeSyffixAppendOptions options) {
			if (element == null)
				return string.Empty;
			string name	= element.Name;
			if (name == null || name.Length == 0)
				return null;

			// Names prefixed with "@" or wrapped starting with "[" are passed through CleanUpName
			// before the suffix check, so the suffix test sees the bare identifier.
			if (name.StartsWith("@"))	// fix for includes
				name	= SourceModelUtils.CleanUpName(name);
			else if (name.StartsWith("["))	// fix for VB
				name	= SourceModelUtils.CleanUpName(name);
			switch (options) {
			// The suffix test is case-insensitive: "Obsolete" becomes "ObsoleteAttribute", while
			// "MyAttribute" and "Myattribute" are left unchanged. Options other than the two
			// handled here return the cleaned name with no suffix.
			case AttributeSyffixAppendOptions.AppendIfAbsent :
				if (!name.ToLower().EndsWith("attribute"))
					name += "Attribute";
				break;
			case AttributeSyffixAppendOptions.Always :
				name += "Attribute";
				break;
			}
			
			return name;
		}

		/// <summary>
		/// An explicitly set cache wins over the shared one from LiteModelUtils until it is
		/// replaced; passing null falls back to the shared cache.
		/// </summary>
		public void SetResolvingCache(IResolvingCache cache) {
			_ResolvingCache = cache;
		}

		public IResolvingCache GetResolvingCache() {
			if (_ResolvingCache != null)
				return _ResolvingCache;

			return LiteModelUtils.GetResolvingCache();
		}


		/// <summary>
		/// Namespaces are resolved by name. For other elements the first declaration found is used.
		/// If that declaration is a member reached through a type reference, and is neither a
		/// typedef nor a type itself, the element is resolved again as a type, unless it is a XAML
		/// element reference.
		/// </summary>
		public IElement GetDeclaration(IElement element) {
			if (element == null)
				return null;
			string name			= element.Name;
			if (element is INamespaceElement)
				return ResolveFirst(element, name);

			IElement declaration= FindFirstElementDeclaration(element);
			if (ElementFilters.IsMember(declaration) && IsTypeReference(declaration, element) && !IsTypeDefDeclaration(declaration) && !(declaration is ITypeElement))
				if (!LiteModelUtils.IsXamlElementReference(element))
					declaration = ResolveType(element, name);
			return declaration;
		}

		public void SetActiveProject(IProjectElement project) {
			// Only a weak reference is kept, so the resolver does not keep the project object
			// alive by itself.
			_ActiveProject		= new WeakReference(project);
		}

		/// <summary>
		/// Created lazily on first access and then reused for every later read.
		/// </summary>
		private IElement DynamicTypeElement {
			get {
				if (_DynamicTypeElement == null)
					_DynamicTypeElement = new LiteDynamicTypeElement();
				return _DynamicTypeElement;
			}
		}

		public SourceTreeResolverOptions Options {
			get { return _Options; }
		}

		public ISourceModelService SourceModelService {
			get { return _SourceModelService; }
		}

		public ILanguageService LanguageService {
			get { return _LanguageService; }
		}


		/// <summary>
		/// Finds the result type of an await. The awaited expression must resolve to one of the
		/// four task-like types compared below. The result is the resolution of the first type
		/// argument, so awaiting a Task&lt;int&gt; resolves to int.
		/// </summary>
		public IElement Resolve(IAwaitExpression expression) {
			if (expression == null)
				return null;
			IExpression resolveExpression	= expression.SourceExpression;
			if (resolveExpression == null)
				return null;
			ITypeElement resolvedExpression	= ResolveExpression(resolveExpression) as ITypeElement; // generic type
			if (resolvedExpression == null)
				return null;

			string resolvedExpressionFullName	= resolvedExpression.FullName;
			if (resolvedExpressionFullName != STR_SystemThreadingTasksTask &&
				resolvedExpressionFullName != STR_SystemRuntimeCompilerServicesConfiguredTaskAwaitable &&
				resolvedExpressionFullName != STR_WindowsFoundationIAsyncOperation &&
				resolvedExpressionFullName != STR_WindowsFoundationIAsyncOperationWithProgress)
					return null;

			ITypeParameterCollection typeParamerter		= resolvedExpression.TypeParameters;
			// A task-like type with no type parameters has no result type, and null is returned.
			if (typeParamerter == null || typeParamerter.Count < 1)
				return null;

			ITypeReferenceExpression typeParameterExpression	= typeParamerter[0].ActivatedType;
			if (typeParameterExpression == null)
				return null;
			return ResolveExpression(typeParameterExpression);
		}

		public IElement Resolve(IEmptyArgumentExpression expression) {
			return null;
		}

		/// <summary>
		/// Walks all expressions, starting with the first one's type as the candidate. When the
		/// comparer reports a conversion for (candidate, current), the current type becomes the
		/// candidate. Otherwise the reverse check must pass to keep the candidate. Any unresolvable
		/// element or any pair that converts in neither direction makes the whole result null.
		/// </summary>
		public ITypeReferenceExpression GetBestCommonType(IExpressionCollection expressions) {
			if (expressions == null || expressions.Count == 0)
				return null;
			IElement baseType			= ResolveExpression(expressions[0]);
			if (baseType == null)
				return null;
			// The loop starts again at index 0, so the first pass compares the first type with
			// itself.
			foreach (IExpression curExpression in expressions) {
				IElement curType		= ResolveExpression(curExpression);
				if (curType == null)
					return null;
				if (TypeComparer.HasImplicitConversion(this, baseType, curExpression, curType))
					baseType			= curType;
				else {
					bool conversionFromBaseToCurrent = TypeComparer.HasImplicitConversion(this, curType, curExpression, baseType);
					if (!conversionFromBaseToCurrent)
						return null;
				}
			}
			return TypeInferenceHelper.ConvertToTypeReference(baseType);
		}

		

		/// <summary>
		/// Searches depth-first: first the XAML dependency helper, then, for metadata types only, a
		/// direct scan of the members, then each base type recursively. The first match wins, so a
		/// member declared closer to scope hides one with the same registered name in a base type.
		/// </summary>
		private IElement FindDependencyMember(ITypeElement scope, Predicate<IDependencyMember> predicate) {
			if (scope == null || scope.Members == null || predicate == null)
				return null;
			IDependencyMember dependencyMember = XamlDependencyHelper.FindDependencyMember(scope, predicate);
			if (dependencyMember != null)
				return dependencyMember as IElement;

			if (scope is IMetaDataElement) {
				foreach (IElement member in scope.Members) {
					dependencyMember = member as IDependencyMember;
					if (dependencyMember != null && predicate(dependencyMember))
						return member;
				}
			}

			ITypeElement[] baseTypes	= scope.GetBaseTypes();
			if (baseTypes == null)
				return null;
			foreach (ITypeElement baseType in baseTypes) {
				// A base type equal to scope itself is skipped so the recursion does not call
				// itself with the same type.
				if (baseType != scope) {
					IElement result		= FindDependencyMember(baseType, predicate);
					if (result != null)
						return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Dependency members matched by registered name take priority. Only when none is found
		/// does an ordinary member lookup by name run, and its first result is returned.
		/// </summary>
		internal IElement SearchXamlProperty(ITypeElement type, string propertyName) {
			if (type == null || string.IsNullOrEmpty(propertyName))
				return null;

			Predicate<IDependencyMember> dependencyMemberFilter	= delegate(IDependencyMember property) {
				return property.RegisteredName == propertyName;
			};

			IElement dependencyMember = FindDependencyMember(type, dependencyMemberFilter);

			if (dependencyMember != null)
				return dependencyMember;

			IMemberElementCollection members = LiteModelUtils.FindMembers(this, type, propertyName, new MemberFilter(), true);
			if (members != null && members.Count > 0)
				return members[0];

			return null;
		}

		/// <summary>
		/// Assumes reference is not null, since its Name is read without a check. A non-null result
		/// always holds exactly one element.
		/// </summary>
		private IElementCollection SearchXamlProperty(IElementCollection contexts, IElement reference) {
			IElement elementFromContext = SearchXamlProperty(contexts, reference.Name);
			if (elementFromContext == null)
				return null;
			return new IElementCollection { elementFromContext };
		}

		/// <summary>
		/// Contexts that are not type elements become null through the as cast and are rejected by
		/// the null check in SearchXamlProperty. The first context that yields a member wins.
		/// </summary>
		private IElement SearchXamlProperty(IElementCollection contexts, string propertyName) {
			if (contexts == null || string.IsNullOrEmpty(propertyName))
				return null;
			foreach (IElement context in contexts) {
				IElement elementFromContext = SearchXamlProperty(context as ITypeElement, propertyName);
				if (elementFromContext != null)
					return elementFromContext;
			}

			return null;
		}

		private IElement GetXamlPropertyDeclaration(IElement propertyInitializer) {
			IElement propertyReference	= XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(propertyInitializer);
			IElement propertyDeclaration= propertyReference != null ? propertyReference.GetDeclaration(false) : null;
			return propertyDeclaration;
		}

		/// <summary>
		/// Only HTML attributes and elements are handled. The declaration comes from the left side
		/// of the enclosing property initializer, wrapped as a one-element collection.
		/// </summary>
		private IElementCollection FindDeclarationForXamlProperty(IElement element) {
			if (!(element is IHtmlAttribute) && !(element is IHtmlElement))
				return null;
			IElement propertyInitializer = XamlResolvingHelper.FindXamlPropertyInitializer(element);
			if (propertyInitializer == null)
				return null;
			IElement propertyDeclaration = GetXamlPropertyDeclaration(propertyInitializer);
			if (propertyDeclaration == null)
				return null;
			return new IElementCollection { propertyDeclaration };
		}

		/// <summary>
		/// When resolving a XAML reference, the member's declared MemberType is used. Otherwise the
		/// type comes from the element itself if it is a field, or from the backing field of a
		/// dependency property or routed event. Any other member kind yields null.
		/// </summary>
		private ITypeReferenceExpression GetDependencyMemberType(IDependencyMember member) {
			if (_IsXamlReference)
				return member.MemberType;
			if (member is IFieldElement)
				return ((IFieldElement)member).Type;
			IHasType hasType				= null;
			LiteDependencyPropertyElement propertyElement = member as LiteDependencyPropertyElement;
			if (propertyElement != null)
				hasType						= propertyElement.Field as IHasType;
			if (hasType == null) {
				LiteRoutedEventElement eventElement = member as LiteRoutedEventElement;
				if (eventElement != null)
					hasType					= eventElement.Field as IHasType;
			}
			return hasType == null ? null : hasType.Type;
		}

		private IUsingDeclarationStatement GetXmlnsAliasDeclaration(IReferenceExpression reference, ISourceFile file) {
			if (file == null)
				return null;

			if (reference != null && reference is IQualifiedElementReferenceExpression && reference.NameQualifier != null)
				// Ex: <xctk:BusyIndicator.ProgressBarStyle>
				return null;

			// A null reference matches only the alias whose key is empty, which is the default
			// xmlns declaration. A non-null reference matches the alias whose prefix equals its
			// name. The first match in enumeration order is returned.
			foreach (KeyValuePair<string, IUsingDeclarationStatement> namespaceAlias in XamlNamespaceHelper.GetNamespaceAliasDeclaratilonForElement(file)) {
				if (reference == null) { // (considerding case when element name is empty)
					if (!string.IsNullOrEmpty(namespaceAlias.Key))
						continue;
					return namespaceAlias.Value;
				}
				if (namespaceAlias.Key == reference.Name)
				    return namespaceAlias.Value;
			}
			return null;
		}

		private IEnumerable<NamespaceInfo> ResolveXmlnsAlias(IReferenceExpression qualifier, ISourceFile file) {
			IUsingDeclarationStatement useStatement = GetXmlnsAliasDeclaration(qualifier, file);
			if (useStatement == null)
				return null;
			return XamlNamespaceHelper.GetNamespacesFromContext(useStatement);
		}

		/// <summary>
		/// Convenience overload with no contexts, so namespaces come from the reference's own xmlns
		/// prefix. It returns the first declaration or null.
		/// </summary>
		internal IElement FindXamlControlDeclaration(IReferenceExpression reference) {
			IElementCollection result = FindXamlControlDeclaration(null, reference);
			return result == null || result.Count <= 0 ? null : result[0];
		}

		internal IElementCollection FindXamlControlDeclaration(IElementCollection contexts, IElement element) {
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null)
				return null;
			// The plain name is tried first and then the name with "Extension" appended, so a tag
			// named Binding can also resolve to a BindingExtension type.
			IEnumerable<NamespaceInfo> namespaces = GetXamlNamespaces(contexts, reference);
			IElement declaration		= FindDeclarationInsideNamespaces(namespaces, reference, reference.Name);
			if (declaration != null)
				return new IElementCollection { declaration };

			declaration					= FindDeclarationInsideNamespaces(namespaces, reference, reference.Name + "Extension");
			if (declaration != null)
				return new IElementCollection { declaration };

			return null;
		}

		/// <summary>
		/// The order of checks matters. A name that is an xmlns alias resolves to its declaration
		/// first. Then the left side of a property initializer resolves to a property, and the
		/// right side to a value declaration typed by that property. Only a reference that is none
		/// of these is looked up as a control type.
		/// </summary>
		internal IElement FindXamlReferenceDeclaration(IReferenceExpression reference) {
			if (reference == null)
				return null;

			IElement xmlnsAliasDeclaration	= GetXmlnsAliasDeclaration(reference, reference.FirstFile);
			if (xmlnsAliasDeclaration != null)
				return xmlnsAliasDeclaration;

			IElement propertyInitializer	= XamlResolvingHelper.GetParentXamlPropertyInitializer(reference);
			if (XamlResolvingHelper.IsXamlPropertyInitializerLeftSide(propertyInitializer, reference)) {
				XamlEntityResolvigResult resolvingResult;
				IElementCollection properties	= FindXamlPropertyDeclaration(propertyInitializer, reference, out resolvingResult);
				return properties == null || properties.Count <= 0 ? null : properties[0];
			}

			if (XamlResolvingHelper.IsXamlPropertyInitializerRightSide(propertyInitializer, reference)) {
				// For a value, the property on the left side is resolved first, and its first
				// declaration supplies the type that the value is resolved against.
				IReferenceExpression initializerReference	= XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(propertyInitializer) as IReferenceExpression;
				XamlEntityResolvigResult controlCreationResolvingResult;
				IElementCollection initializerDeclarations	= FindXamlPropertyDeclaration(propertyInitializer, initializerReference, out controlCreationResolvingResult);
				if (initializerDeclarations != null && initializerDeclarations.Count > 0)
					return FindDeclarationForXamlPropertyValue(controlCreationResolvingResult, propertyInitializer, initializerDeclarations[0], reference);
				return null;
			}

			IElement controlDeclaration = FindXamlControlDeclaration(reference);
			if (controlDeclaration != null)
				return controlDeclaration;
			return null;
		}

		/// <summary>
		/// Scans only the direct children of the method. It returns the type assigned to the first
		/// assignment whose left side has the directive name and is qualified by a known xmlns
		/// alias. Candidates with an unqualified left side or an unknown prefix are skipped.
		/// </summary>
		internal ITypeReferenceExpression ExtractTypeRefFromXDirective(IMethodElement initializeComponentMethod, string directiveName) {
			foreach (IElement statement in initializeComponentMethod.Children) {
				IAssignmentStatement assignment		= statement as IAssignmentStatement;
				IReferenceExpression leftSide		= assignment == null ? null : assignment.LeftSide as IReferenceExpression;
				if (leftSide == null || leftSide.Name != directiveName)
					continue;
				IReferenceExpression qualifier		= leftSide.Source as IReferenceExpression;
				if (qualifier == null)
					continue;
				IUsingDeclarationStatement xmlnsAliasDeclaration	= GetXmlnsAliasDeclaration(qualifier, leftSide.FirstFile);
				if (xmlnsAliasDeclaration == null)
					continue;
				ITypeReferenceExpression typeRef	= assignment.Expression as ITypeReferenceExpression;
				if (typeRef != null)
					return typeRef;
			}
			return null;
		}

		/// <summary>
		/// Finds the type that owns a property initializer. A qualified left side such as
		/// Owner.Property gives the owner. An assignment inside an object creation gives the
		/// created type. An assignment statement in a method gives the Subclass directive's type
		/// or, failing that, the Class directive's type. An attribute initializer inside a markup
		/// extension gives that extension's source. resolvingResult is filled only by the creation,
		/// Class and markup cases.
		/// </summary>
		private IReferenceExpression GetXamlTypeFromPropertyInitializer(IElement propertyInitializer, out XamlEntityResolvigResult resolvingResult) {
			resolvingResult						= null;
			// (considering case when the element inside expression is value of the IAssignmentStatement)
			IReferenceExpression initializerLeftSide= XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(propertyInitializer) as IReferenceExpression;
			if (initializerLeftSide != null && initializerLeftSide.Source != null)
				return initializerLeftSide.Source as IReferenceExpression;
			
			if (propertyInitializer is IAssignmentExpression) {
				IObjectCreationExpression creation	= propertyInitializer.GetParent<IObjectCreationExpression>();
				resolvingResult						= ResolveXamlControlCreation(creation);
				if (creation == null)
					return null;
				return creation.ObjectType;
			}

			if (propertyInitializer is IAssignmentStatement) {
				IMethodElement method				= propertyInitializer.GetParent<IMethodElement>();
				if (method == null)
					return null;
				// The Subclass directive is preferred. When it is present, resolvingResult stays
				// null and the caller falls back to FindIfXamlFile.
				ITypeReferenceExpression type		= ExtractTypeRefFromXDirective(method, "Subclass");
				if (type != null)
					return type;
				type								= ExtractTypeRefFromXDirective(method, "Class");
				resolvingResult						= ResolveXamlRootControl(type as IReferenceExpression);
				if (type != null)
					return type;
			}

			if (propertyInitializer is IAttributeVariableInitializer) {
				IMarkupExtensionExpression markup	= propertyInitializer.GetParent<IMarkupExtensionExpression>();
				resolvingResult						= ResolveMarkupExtension(markup);
				if (markup != null)
					return markup.Source as IReferenceExpression;
			}
			return null;
		}

		/// <summary>
		/// When a resolving result exists and the reference is unqualified, the result's own
		/// initializer declarations are consulted first by name. Otherwise the control type comes
		/// from the resolving result or from FindIfXamlFile, and the property is searched on that
		/// type.
		/// </summary>
		private IElementCollection FindXamlPropertyDeclaration(IElement propertyInitializer, IReferenceExpression reference, out XamlEntityResolvigResult resolvingResult) {
			resolvingResult						= null;
			if (propertyInitializer == null || reference == null)
				return null;
			IReferenceExpression type			= GetXamlTypeFromPropertyInitializer(propertyInitializer, out resolvingResult);
			if (resolvingResult != null && reference.Source == null) {
				IElement initializerDeclaration	= resolvingResult.GetInitializerDeclaration(reference.Name);
				if (initializerDeclaration != null)
					return new IElementCollection{ initializerDeclaration };
			}
			ITypeElement controlType			= resolvingResult != null ? resolvingResult.EntityType : FindIfXamlFile(type) as ITypeElement;
			if (controlType == null)
				return null;
			string name							= reference.Name;
			if (string.IsNullOrEmpty(name))
				return null;
			IElement element					= SearchXamlProperty(controlType, name);
			return element == null ? null : new IElementCollection { element };
		}

		/// <summary>
		/// The reference is prepared first, and its name is then looked up in the context resolved
		/// from it and the resolving result. A match becomes a one-element collection.
		/// </summary>
		private IElementCollection FindXamlReferenceDeclarationContextDependent(IReferenceExpression reference, XamlEntityResolvigResult resolvingResult) {
			reference							= XamlNamespaceHelper.PrepareXamlReferenceIfNeed(reference);
			XamlContextHelper contextHelper		= new XamlContextHelper(this);
			IEnumerable<IElement> context		= contextHelper.ResolveContext(reference, resolvingResult);
			IElement element					= contextHelper.FindInContext(context, reference.Name);
			return element == null ? null : new IElementCollection { element };
		}

		/// <summary>
		/// initializerReference is filled from the left side even when the method returns false, as
		/// long as both inputs are non-null.
		/// </summary>
		private bool IsXamlControlInitializerValue(IElement propertyInitializer, IReferenceExpression reference, out IReferenceExpression initializerReference) {
			initializerReference				= null;
			if (reference == null || propertyInitializer == null)
				return false;
			initializerReference				= XamlResolvingHelper.GetXamlPropertyInitializerLeftSide(propertyInitializer) as IReferenceExpression;
			return XamlResolvingHelper.IsXamlPropertyInitializerRightSide(propertyInitializer, reference);
		}

		/// <summary>
		/// The value's expected type is taken, in this order, from a property's Type, from a
		/// dependency member's MemberType, and from an event's Type. The first one that resolves to
		/// a type element wins. A null type is still passed on to the value lookup.
		/// </summary>
		private IElement FindDeclarationForXamlPropertyValue(XamlEntityResolvigResult controlCreationResolvingResult, IElement propertyInitializer, IElement initializerDeclaration, IReferenceExpression reference) {
			IReferenceExpression initializerReference;
			if (!IsXamlControlInitializerValue(propertyInitializer, reference, out initializerReference))
				return null;
			if (initializerReference == null)
				return null;

			ITypeElement initializerType		= null;
			if (initializerDeclaration is IPropertyElement)
				initializerType					= ResolveExpression(((IPropertyElement)initializerDeclaration).Type) as ITypeElement;
			if (initializerType == null && initializerDeclaration is IDependencyMember) {
				initializerType					= ResolveExpression(((IDependencyMember)initializerDeclaration).MemberType) as ITypeElement;
			}
			if (initializerType == null && initializerDeclaration is IEventElement)
				initializerType					= ResolveExpression(((IEventElement)initializerDeclaration).Type) as ITypeElement;

			IElementCollection elements			= FindXamlInitializerValueDeclaration(null, controlCreationResolvingResult, initializerType, reference);
			return elements == null || elements.Count <= 0 ? null : elements[0];
		}

		/// <summary>
		/// Returns the first event in the sequence and ignores the remaining members.
		/// </summary>
		private IEventElement GetEventFromXamlTag(IEnumerable<IElement> members) {
			foreach (IElement member in members) {
				IEventElement eventElement = member as IEventElement;
				if (eventElement != null)
					return eventElement;
			}
			return null;
		}

		/// <summary>
		/// Only attached dependency properties whose registered name equals the reference name
		/// match. The first context that yields one returns a single-element collection. If no
		/// context matches, the result is null rather than an empty collection.
		/// </summary>
		private IElementCollection FindXamlAttachedPropertyDeclaration(IElementCollection contexts, IElement reference) {
			if (contexts == null)
				return null;
			Predicate<IDependencyMember> dependencyMemberFilter	= delegate(IDependencyMember member) {
				IDependencyPropertyElement property = member as IDependencyPropertyElement;
				return property != null && property.IsAttached && property.RegisteredName == reference.Name;
			};
			IElementCollection result	= new IElementCollection();
			foreach (IElement context in contexts) {
				IElement member			= FindDependencyMember(context as ITypeElement, dependencyMemberFilter);
				if (member != null) {
					result.Add(member);
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// True only when the element is the Source of its enclosing markup extension, that is, the
		/// extension name itself, such as Binding in {Binding Path=Name}.
		/// </summary>
		private bool IsXamlMarkupExtensionQualifier(IElement element) {
			if (element == null)
				return false;
			IMarkupExtensionExpression markup	= element.GetParent<IMarkupExtensionExpression>();
			return markup != null && markup.Source == element;
		}

		/// <summary>
		/// True when the type is System.Windows.Markup.MarkupExtension or derives from it through
		/// any chain of base types. A null or non-type element gives false.
		/// </summary>
		private bool IsXamlMarkupExtensionDeclaration(IElement element) {
			ITypeElement type					= element as ITypeElement;
			if (type == null)
				return false;
			if (type.FullName == "System.Windows.Markup.MarkupExtension")
				return true;
			ITypeElement[] baseTypes			= type.GetBaseTypes(this);
			foreach (ITypeElement baseType in baseTypes)
				if (IsXamlMarkupExtensionDeclaration(baseType))
					return true;
			return false;
		}

		/// <summary>
		/// index is the position of the initializer within the markup extension's Initializers, or
		/// -1 when it is absent or the list is null.
		/// </summary>
		private bool IsXamlMarkupExtensionInitializer(IMarkupExtensionExpression markupExtension, IExpression propertyInitializer, out int index) {
			index = -1;
			if (markupExtension == null || propertyInitializer == null)
				return false;
			index								= markupExtension.Initializers == null ? -1 : markupExtension.Initializers.IndexOf(propertyInitializer);
			return index >= 0;
		}

		private IElement FindMarkupExtensionDeclaration(IElement element) {
			IElementCollection declarations = FindMarkupExtensionDeclaration(null, element);
			return declarations == null || declarations.Count <= 0 ? null : declarations[0];
		}

		/// <summary>
		/// Given contexts, namespaces are taken from them. Otherwise the reference's qualifier is
		/// looked up as an xmlns prefix. If that fails, the qualifier's full signature is used
		/// directly as a namespace name. With no qualifier and no alias, the result is null.
		/// </summary>
		private IEnumerable<NamespaceInfo> GetXamlNamespaces(IElementCollection contexts, IReferenceExpression reference) {
			IEnumerable<NamespaceInfo> namespaces;
			if (contexts != null)
				namespaces						= new List<NamespaceInfo>(XamlNamespaceHelper.GetNamespacesFromContexts(contexts));
			else {
				IReferenceExpression qualifier	= reference.Source as IReferenceExpression;
				namespaces						= ResolveXmlnsAlias(qualifier, reference.FirstFile);
				if (namespaces == null)
					namespaces					= qualifier == null ? null : new List<NamespaceInfo> { new NamespaceInfo(qualifier.FullSignature, null) };
			}
			return namespaces;
		}

		/// <summary>
		/// Only the name at the head of a markup extension is accepted. Like control lookup, it
		/// tries the name and then the name plus "Extension", but a candidate is accepted only if
		/// it derives from MarkupExtension.
		/// </summary>
		private IElementCollection FindMarkupExtensionDeclaration(IElementCollection contexts, IElement element) {
			if (!IsXamlMarkupExtensionQualifier(element))
				return null;
			IReferenceExpression reference	= element as IReferenceExpression;
			if (reference == null)
				return null;

			IEnumerable<NamespaceInfo> namespaces	= GetXamlNamespaces(contexts, reference);

			IElement markupDeclaration		= FindDeclarationInsideNamespaces(namespaces, reference, reference.Name);
			if (IsXamlMarkupExtensionDeclaration(markupDeclaration))
				return new IElementCollection { markupDeclaration };
			
			markupDeclaration				= FindDeclarationInsideNamespaces(namespaces, reference, reference.Name + "Extension");
			if (IsXamlMarkupExtensionDeclaration(markupDeclaration))
				return new IElementCollection { markupDeclaration };

			return null;
		}

		private IElementCollection FindMarkupExtensionDetailDeclaration(IElement element) {
			return FindMarkupExtensionDetailDeclaration(null, element);
		}

		/// <summary>
		/// Tries three interpretations in order and returns the first non-empty one: an initializer
		/// name, an initializer value, then an argument of the markup extension.
		/// </summary>
		private IElementCollection FindMarkupExtensionDetailDeclaration(IElementCollection lContexts, IElement element) {
			if (!LiteModelUtils.IsXamlElementReference(element))
				return null;

			IElementCollection detailDeclaration= FindMarkupExtensionInitializerDeclaration(element);
			if (detailDeclaration != null && detailDeclaration.Count != 0)
				return detailDeclaration;

			detailDeclaration				= FindMarkupExtensionInitializerValueDeclaration(lContexts, element);
			if (detailDeclaration != null && detailDeclaration.Count != 0)
				return detailDeclaration;
			
			detailDeclaration				= FindMarkupExtensionArgumentDeclaration(lContexts, element);
			if (detailDeclaration != null && detailDeclaration.Count != 0)
				return detailDeclaration;

			return null;
		}

		/// <summary>
		/// Handles the left side of a named initializer inside a markup extension, such as Path in
		/// {Binding Path=Name}. The name is looked up as a member of the markup extension's type,
		/// which is resolved without contexts.
		/// </summary>
		private IElementCollection FindMarkupExtensionInitializerDeclaration(IElement element) {
			IElement initializer			= XamlResolvingHelper.GetParentXamlPropertyInitializer(element);
			if (!XamlResolvingHelper.IsXamlPropertyInitializerLeftSide(initializer, element as IReferenceExpression))
				return null;
			IMarkupExtensionExpression markupExtension	= element.GetParent<IMarkupExtensionExpression>();
			int index;
			if (!IsXamlMarkupExtensionInitializer(markupExtension, initializer as IExpression, out index))
				return null;
			IElement markupExpression		= markupExtension.Source as IReferenceExpression;
			ITypeElement controlType		= FindMarkupExtensionDeclaration(markupExpression) as ITypeElement;
			
			IMemberElementCollection members= LiteModelUtils.FindMembers(this, controlType, element.Name, new MemberFilter(), true);
			return members == null || members.Count == 0 ? null : new IElementCollection { members[0] as IElement };
		}

		private IElementCollection FindMarkupExtensionInitializerValueDeclaration(IElementCollection lContexts, IElement element) {
			IElement initializer	= XamlResolvingHelper.GetParentXamlPropertyInitializer(element);
			IMarkupExtensionExpression markupExtension	= element.GetParent<IMarkupExtensionExpression>();
			int index;
			if (!IsXamlMarkupExtensionInitializer(markupExtension, initializer as IExpression, out index))
				return null;
			if (!XamlResolvingHelper.IsXamlPropertyInitializerRightSide(initializer, element as IReferenceExpression))
				return null;
			// The initializer's position, not its name, selects its declaration from the markup
			// resolving result.
			XamlEntityResolvigResult markupResolvingResult	= ResolveMarkupExtension(markupExtension);
			if (markupResolvingResult == null)
				return null;
			ITypeElement valueType	= null;
			IElement initializerDeclaration	= markupResolvingResult.GetInitializerDeclaration(index);
			// A value type is derived only when the initializer declares a property. For other
			// declaration kinds valueType stays null and the value lookup runs without a type.
			if (initializerDeclaration is IPropertyElement) {
				IPropertyElement property = (IPropertyElement)initializerDeclaration;
				valueType			= property.Type.GetDeclaration() as ITypeElement;
			}
			return FindXamlInitializerValueDeclaration(lContexts, markupResolvingResult, valueType, element as IReferenceExpression);
		}
	}
}
