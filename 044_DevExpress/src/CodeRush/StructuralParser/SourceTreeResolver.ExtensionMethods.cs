/*
 * Part of the source tree resolver that finds instance members and extension methods, computes the
 * result types of operators and array initializers, and manages the caches used while resolving.
 * Extension methods are searched in a fixed order: the expression's enclosing namespaces from
 * innermost outward, then the project root namespace, then a lookup with no namespace name, then
 * the file's imported namespaces. Each candidate set is checked against the receiver plus the
 * call's arguments. Instance member lookup can fall back to a depth-first walk of base types that
 * skips types already visited. BeginResolve and EndResolve must be called in pairs, because the
 * outermost BeginResolve creates the shared caches and the matching EndResolve clears them.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		#region Helpers

		/// <summary>
		/// Tells whether member can be indexed with arguments through the type it returns. Members
		/// that take parameters are rejected here, so only parameterless members such as fields or
		/// parameterless properties qualify.
		/// </summary>
		private bool IsMemberWithIndexerType(IElement start, IElement member, IExpressionCollection arguments)
		{
			if (member == null)
				return false;
			var withParameters = member as IWithParameters;
			if (withParameters != null && withParameters.Parameters != null && withParameters.Parameters.Count > 0)
				return false;
			IElement memberType = ResolveElementType(member);
			if (memberType == null)
				return false;
			// When the strict option is off for start, a member typed as System.Object is accepted
			// without looking for an indexer, since indexing it is allowed in that mode.
			if (SourceModelUtils.IsStrictOptionOff(start) && LiteModelUtils.IsSystemObject(memberType))
				return true;
			IElement indexerType = FindIndexerDeclaration(start, memberType, arguments);
			return indexerType != null;
		}

		/// <summary>
		/// Keeps, in their original order, only the members that pass IsMemberWithIndexerType; a
		/// null or empty input gives the shared empty collection rather than a new one.
		/// </summary>
		private IElementCollection FilterMembersWithIndexersType(IElement start, IElementCollection members, IExpressionCollection arguments)
		{
			if (members == null || members.Count == 0)
				return IElementCollection.Empty;
			IElementCollection result = new IElementCollection();
			foreach (IElement member in members)
			{
				if (IsMemberWithIndexerType(start, member, arguments))
					result.Add(member);
			}
			return result;
		}

		/// <summary>
		/// Walks the BaseType chain for as long as each link is still an array reference and
		/// returns the last array link reached. A non-array or null reference gives null, and a
		/// single-level array returns itself.
		/// </summary>
		private ITypeReferenceExpression GetTopArrayTypeReferenceExpression(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null || !typeRef.IsArrayType)
				return null;
			ITypeReferenceExpression baseType = typeRef.BaseType;
			ITypeReferenceExpression result = typeRef;
			while (baseType != null && baseType.IsArrayType)
			{
				result = baseType;
				baseType = baseType.BaseType;
			}
			return result;
		}

		/// <summary>
		/// An indexing is treated as array access only when the argument count equals the rank of
		/// the array reference found by GetTopArrayTypeReferenceExpression. Every argument must
		/// also convert to System.Int32 by a widening reference conversion. For a rank-2 array, two
		/// int arguments pass, but one argument or a string argument fails.
		/// </summary>
		private bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments)
		{
			ITypeReferenceExpression topTypeRef = GetTopArrayTypeReferenceExpression(typeRef);
			if (topTypeRef == null)
				return false;
			if (arguments == null || arguments.Count != topTypeRef.Rank)
				return false;
			foreach (IExpression argument in arguments)
			{
				IElement argumentType = ResolveType(argument);
				// System.Int32 is resolved for each argument in turn, in the argument's own
				// context.
				IElement int32Type = ResolveCoreType(argument, "System.Int32");
				bool weOk = TypeComparer.HasConversion(this, int32Type, argumentType, argument, TypeConversionMode.WideningReference);
				if (!weOk)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true as soon as any element is not an interface; null or empty lists count as
		/// having none.
		/// </summary>
		private bool ContainsNonInterfaceTypes(List<ITypeElement> types)
		{
			if (types == null || types.Count == 0)
				return false;
			int count = types.Count;
			for (int i = 0; i < count; i++)
			{
				if (!(types[i] is IInterfaceElement))
					return true;
			}
			return false;
		}

		private ITypeElement GetParentType(IElement element)
		{
			return FindParentType(element);
		}

		/// <summary>
		/// True only when expression is itself the left side of its nearest attribute variable
		/// initializer and also lies inside an attribute, as with a named value set in an
		/// attribute's argument list.
		/// </summary>
		private bool IsAttributeInitializerLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			var attributeInitializer = expression.GetParent(LanguageElementType.AttributeVariableInitializer) as IAttributeVariableInitializer;
			if (attributeInitializer == null)
				return false;
			if (attributeInitializer.LeftSide != expression)
				return false;
			return expression.GetParent(LanguageElementType.Attribute) != null;
		}

		/// <summary>
		/// Same test as IsAttributeInitializerLeft, but for the nearest assignment expression, so a
		/// named value written as an assignment inside an attribute is also recognized.
		/// </summary>
		private bool IsAttributeAssignmentLeft(IExpression expression)
		{
			if (expression == null)
				return false;
			var assignment = expression.GetParent(LanguageElementType.AssignmentExpresion) as IAssignmentExpression;
			if (assignment == null)
				return false;
			if (assignment.LeftSide != expression)
				return false;
			return expression.GetParent(LanguageElementType.Attribute) != null;
		}

		/// <summary>
		/// If the source resolves to a delegate declaration, the delegate's own Type is resolved
		/// and returned. Any other result gives null so the caller can try other strategies.
		/// </summary>
		private IElement ResolveDelegateMethodCallType(IExpression source)
		{
			if (source == null)
				return null;
			IElement element = ResolveExpression(source);
			var reference = element as IDelegateElement;
			if (reference != null)
				return ResolveType(reference.Type);
			return null; // not processed
		}

		/// <summary>
		/// Collects locals depth-first into result. A method's implicit variable is added before
		/// its children, and each local child is added before its own subtree is searched, so
		/// declarations come out in pre-order. Nested methods reached by the recursion contribute
		/// their implicit variables too.
		/// </summary>
		private void GetLocalDeclarations(IElement element, IElementCollection result)
		{
			if (element == null)
				return;
			if (element is IMethodElement)
			{
				IMethodElement method = (IMethodElement)element;
				if (method.HasImplicitVariable)
					result.Add(method.ImplicitVariable);
			}
			IEnumerable<IElement> allChildren = element.AllChildren;
			if (allChildren == null)
				return;
			foreach (IElement child in allChildren)
			{
				if (ElementFilters.IsLocal(child))
					result.Add(child);
				GetLocalDeclarations(child, result);
			}
		}

		/// <summary>
		/// Builds the cache from every local declaration under key, using key's language case
		/// sensitivity for name matching.
		/// </summary>
		private LocalDeclarationCache CreateLocalDeclarationCache(IElement key)
		{
			if (key == null)
				return null;
			IElementCollection localDeclarations = new IElementCollection();
			GetLocalDeclarations(key, localDeclarations);
			return new LocalDeclarationCache(localDeclarations, IsLanguageCaseSensitive(key));
		}

		/// <summary>
		/// The nearest HtmlAttribute ancestor wins outright. Otherwise the variable ancestors are
		/// walked outward, and the first one that is an ASPX tag is returned, or null if none is.
		/// </summary>
		private IElement GetParentAspxVariableOrHtmlAttribute(IElement start)
		{
			if (start == null)
				return null;
			var htmlAttribute = start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if (htmlAttribute != null)
				return htmlAttribute;
			IBaseVariable variable = start.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			while (variable != null)
			{
				if (variable.IsAspxTag)
					return variable;
				variable = variable.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			}
			return null;
		}

		/// <summary>
		/// Returns the local declaration cache for the scope that owns start, created on first
		/// request and then reused. The scope is chosen in order: parent property, parent method,
		/// parent event, then an ASPX variable or HTML attribute. The whole lookup runs under the
		/// instance lock so two threads cannot create and add the same key twice.
		/// </summary>
		private LocalDeclarationCache GetLocalDeclarationCache(IElement start)
		{
			lock (this)
			{
				if (start == null)
					return null;
				IElement parent = start.ParentProperty;
				if (parent == null)
					parent = start.ParentMethod;
				if (parent == null)
					parent = start.ParentEvent;
				if (parent == null)
				{
					IElement aspxVariableOrHtmlAttribute = GetParentAspxVariableOrHtmlAttribute(start);
					if (aspxVariableOrHtmlAttribute != null)
						parent = aspxVariableOrHtmlAttribute;
				}
				if (parent == null)
					return null;
				// Create Cache for it
				if (_LocalDeclarationCaches == null)
					return null;
				LocalDeclarationCache cache = null;
				if (!_LocalDeclarationCaches.ContainsKey(parent))
				{
					cache = CreateLocalDeclarationCache(parent);
					_LocalDeclarationCaches.Add(parent, cache);
				}
				return (LocalDeclarationCache)_LocalDeclarationCaches[parent];
			}
		}

		/// <summary>
		/// Looks up the declarations of a qualified member access. A plain variable result is
		/// returned unchanged unless it is an implicit returned-value declaration. For other
		/// results, prototypes are added where needed and the list is reduced to members with
		/// parameters plus members reached through implicit variables. If that list is empty and
		/// the search may leave the current class, base types are searched with a fresh visited
		/// table.
		/// </summary>
		private IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments)
		{
			IElementCollection elements = FindDeclarationForQualifiedExpression(element, arguments, filterByArguments, false);
			if (elements == null || elements.Count == 0)
				return null;
			IElement first = elements[0];
			// The name and declaring type come only from the first declaration; they drive the
			// base-type search if the local lists come up empty.
			string methodName = first.Name;
			ITypeElement type = first.ParentType;
			if (first is IBaseVariable)
			{
				var implicitVariable = first as IVariableDeclarationStatement;
				if (implicitVariable == null || !implicitVariable.IsReturnedValue)
					return elements;
			}
			elements = AddPrototypesIfNeeded(element, elements);
			IElementCollection list = GetMemberDeclarationsList(elements);
			if (list != null && list.Count > 0)
				return list;
			if (searchOnlyInCurrentClass == false)
			{
				Hashtable searchPath = new Hashtable();
				bool canCheckInterfaces = CanCheckInterfaces(type);
				return FindMethodDeclarationsInBaseTypes(searchPath, element, type, methodName, arguments, filterByArguments, canCheckInterfaces);
			}
			return null; // not found
		}

		/// <summary>
		/// When the language separates prototypes from implementations, each method is replaced by
		/// its prototypes if any are found and kept as is otherwise. Non-methods pass through, and
		/// the original order is preserved.
		/// </summary>
		private IElementCollection AddPrototypesIfNeeded(IElement start, IElementCollection declarations)
		{
			if (declarations == null)
				return null;
			if (!ParserServices.SupportsPrototypesAndImplementations(start))
				return declarations;
			IElementCollection result = new IElementCollection();
			foreach (IElement member in declarations)
			{
				var method = member as IMethodElement;
				if (method != null)
				{
					var prototypes = FindPrototypes(method);
					if (prototypes != null)
						result.AddRange(prototypes);
					else
						result.Add(method);
				}
				else
				{
					result.Add(member);
				}
			}
			return result;
		}

		/// <summary>
		/// Null-guarded entry point that hands off to FindExtensionMethods.
		/// </summary>
		private IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup)
		{
			if (element == null)
				return null;
			return FindExtensionMethods(element, arguments, filterByArguments, resolveMethodGroup);
		}

		private IElementCollection FindExtensionMethodsInNamespace(IExpression expression, IProjectElement project, string namespaceFullName, string name, IExpressionCollection arguments, bool isCaseSensitive, bool filterByArguments, bool resolveMethodGroup)
		{
			if (project == null)
				return null;
			// The project is asked for candidates matching the signature part name in one
			// namespace. Arguments are only checked afterwards by FilterExtensionMethods, so a
			// name match alone is not enough.
			IElementCollection extensionMethods = project.FindExtensionMethods(this, namespaceFullName, name, isCaseSensitive);
			if (extensionMethods == null || extensionMethods.Count == 0)
				return null;

			return FilterExtensionMethods(extensionMethods, expression, arguments, filterByArguments, resolveMethodGroup); 
		}

		/// <summary>
		/// Searches for extension methods by widening scope and stops at the first level that
		/// yields a non-empty filtered result.
		/// </summary>
		private IElementCollection FindExtensionMethods(IExpression expression, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup)
		{
			if (expression == null)
				return null;
			// The active project and language flags are instance state read by other resolver
			// code, so they are saved, replaced for this expression, and restored in finally even
			// when a level returns early. The instance lock keeps another thread from seeing the
			// temporary values. When no project is found the method returns before any field is
			// changed.
			lock (this)
			{
				WeakReference oldActiveProject = _ActiveProject;
				bool? oldIsCaseSensitiveLanguage = _IsCaseSensitiveLanguage;
				bool? oldIsInVisualBasic = _IsInVisualBasic;
				IProjectElement project = GetProject(expression);
				if (project == null)
					return null;
				_ActiveProject = new WeakReference(project);
				_IsCaseSensitiveLanguage = LanguageService.IsLanguageCaseSensitive(expression);
				_IsInVisualBasic = LanguageService.IsInVisualBasic(expression);
				try
				{
					IElementCollection extensionMethods = null;
					bool isCaseSensitive = IsLanguageCaseSensitive(expression);
					INamespaceElement ns = GetParentNamespace(expression);
					string name = LiteModelUtils.GetSignaturePart(expression);
					// Enclosing namespaces are tried from the innermost outward; for code in A.B,
					// namespace A.B is searched before A.
					while (ns != null)
					{
						extensionMethods = FindExtensionMethodsInNamespace(expression, project, ns.FullName, name, arguments, isCaseSensitive, filterByArguments, resolveMethodGroup);
						if (extensionMethods != null && extensionMethods.Count > 0)
							return extensionMethods;
						ns = GetParentNamespace(ns);
					}
					if (project.SupportsRootNamespace)
					{
						extensionMethods = FindExtensionMethodsInNamespace(expression, project, project.RootNamespace, name, arguments, isCaseSensitive, filterByArguments, resolveMethodGroup);
						if (extensionMethods != null && extensionMethods.Count > 0)
							return extensionMethods;
					}
					// A final project lookup with a null namespace name, made after all named
					// scopes and before imported namespaces.
					extensionMethods = FindExtensionMethodsInNamespace(expression, project, null, name, arguments, isCaseSensitive, filterByArguments, resolveMethodGroup);
					if (extensionMethods != null && extensionMethods.Count > 0)
						return extensionMethods;
					extensionMethods = FindExtensionMethodsInReferencedNamespaces(project, expression, arguments, filterByArguments, isCaseSensitive, resolveMethodGroup);
					if (extensionMethods != null && extensionMethods.Count > 0)
						return extensionMethods;
					return null;
				}
				finally
				{
					_ActiveProject = oldActiveProject;
					_IsCaseSensitiveLanguage = oldIsCaseSensitiveLanguage;
					_IsInVisualBasic = oldIsInVisualBasic;
				}
			}
		}

		/// <summary>
		/// Single lookup by element.Name in the project root namespace, or with a null namespace
		/// name when the project has no root namespace, followed by argument filtering.
		/// </summary>
		private IElementCollection FindExtensionMethodsInRootNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool filterByArguments, bool isCaseSensitive, bool resolveMethodGroup)
		{
			if (activeProject == null || element == null)
				return null;
			string rootNamespace = null;
			if (activeProject.SupportsRootNamespace)
				rootNamespace = activeProject.RootNamespace;
			IElementCollection extensionMethods = activeProject.FindExtensionMethods(this, rootNamespace, element.Name, isCaseSensitive);
			if (extensionMethods == null || extensionMethods.Count == 0)
				return null;
			return FilterExtensionMethods(extensionMethods, element, arguments, filterByArguments, resolveMethodGroup);
		}

		/// <summary>
		/// Tries the import as written relative to each enclosing namespace, joining each
		/// namespace's full name with the import through GetFullName, innermost first, and returns
		/// the first non-empty match.
		/// </summary>
		private IElementCollection FindExtensionMethodsInParentReferencedNamespaces(IProjectElement project, IExpression element, IExpressionCollection arguments, bool filterByArguments, string import, string name, bool isCaseSensitive, bool resolveMethodGroup)
		{
			for (INamespaceElement ns = GetParentNamespace(element); ns != null; ns = GetParentNamespace(ns))
			{
				string fullNamespaceName = GetFullName(ns.FullName, import);
				IElementCollection implicitReferencedExtensionMethods = FindExtensionMethodsInNamespace(element, project, fullNamespaceName, name, arguments, isCaseSensitive, filterByArguments, resolveMethodGroup);
				if (implicitReferencedExtensionMethods != null && implicitReferencedExtensionMethods.Count > 0)
					return implicitReferencedExtensionMethods;
			}
			return null;
		}

		/// <summary>
		/// Walks the file's imported namespaces in order. For each import, the import as written is
		/// tried first, then the import relative to the enclosing namespaces. The first import that
		/// gives a non-empty result ends the search, and a file with no imports gives null.
		/// </summary>
		private IElementCollection FindExtensionMethodsInReferencedNamespaces(IProjectElement activeProject, 
			IExpression element, IExpressionCollection arguments, bool filterByArguments, bool isCaseSensitive, bool resolveMethodGroup)
		{
			if (element == null)
				return null;
			if (activeProject == null)
				return null;
			ISourceFile sourceFile = element.FirstFile;
			if (activeProject == null || sourceFile == null)
				return null;
			StringCollection namespaces = GetFileImportedNamespaces(activeProject, sourceFile);
			if (namespaces == null || namespaces.Count == 0)
				return null;
			IElementCollection result = null;
			string name = LiteModelUtils.GetSignaturePart(element);
			foreach (string import in namespaces)
			{
				result = FindExtensionMethodsInNamespace(element, activeProject, import, name, arguments, isCaseSensitive, filterByArguments, resolveMethodGroup);
				if (result != null && result.Count != 0)
					return result;
				result = FindExtensionMethodsInParentReferencedNamespaces(
					activeProject, element, arguments, filterByArguments, import, name, isCaseSensitive, resolveMethodGroup);
				if (result != null && result.Count > 0)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Strips any number of enclosing parentheses to reach a LINQ queryable collection
		/// reference, such as ((query)); any other expression gives null.
		/// </summary>
		private IQueryableCollectionReferenceExpression GetQueryableCollectionReference(IExpression expression)
		{
			IQueryableCollectionReferenceExpression linqExpression = expression as IQueryableCollectionReferenceExpression;
			if (linqExpression != null)
				return linqExpression;
			IParenthesizedExpression parenthesized = expression as IParenthesizedExpression;
			if (parenthesized != null)
				return GetQueryableCollectionReference(parenthesized.Expression);
			return null;
		}

		/// <summary>
		/// Narrows candidate extension methods to those that accept the receiver followed by the
		/// call's arguments. The receiver is the expression's Source, or an implicit this reference
		/// when the call has no explicit source. Expressions without a source property give null.
		/// </summary>
		private IElementCollection FilterExtensionMethods(IElementCollection methods, IExpression expression, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup)
		{
			if (methods == null || methods.Count == 0 || expression == null)
				return null;
			IWithSource parentExpression = expression as IWithSource;
			if (parentExpression == null)
				return null;
			IExpression parent = parentExpression.Source;
			if (parent == null)
				parent = ArgumentsHelper.GetBasicThisReferenceForExtensionMethod(expression);
			// The receiver expression is placed in front of the explicit arguments, matching the
			// extension method's first parameter.
			IExpressionCollection methodArguments = ArgumentsHelper.GetExtensionMethodArguments(parent, arguments);

			IElementCollection implicitReferenceExtensionMethods = ActivateAndFilterByArguments(methods, expression, methodArguments, filterByArguments, resolveMethodGroup);
			if (implicitReferenceExtensionMethods != null && implicitReferenceExtensionMethods.Count != 0)
				return implicitReferenceExtensionMethods;

			// When the first attempt matched nothing and the receiver is a LINQ collection
			// reference, each of its additional expressions that resolves is tried in turn as the
			// receiver instead, and the first match wins.
			IQueryableCollectionReferenceExpression linqExpression = GetQueryableCollectionReference(parent);
			if (linqExpression != null)
			{
				IExpressionCollection additionalExpressions = linqExpression.AdditionalExpressions;
				if (additionalExpressions != null)
				{
					foreach (IExpression additionalExpression in additionalExpressions)
					{
						IElement resolvedAdditionalExpressions = ResolveExpression(additionalExpression);
						if (resolvedAdditionalExpressions != null)
						{
							methodArguments = ArgumentsHelper.GetExtensionMethodArguments(additionalExpression, arguments);
							implicitReferenceExtensionMethods = ActivateAndFilterByArguments(methods, expression, methodArguments, filterByArguments, resolveMethodGroup);
							if (implicitReferenceExtensionMethods != null && implicitReferenceExtensionMethods.Count != 0)
								return implicitReferenceExtensionMethods;
						}
					}
				}
			}
			// Returns the result of the last filtering attempt, which may be null or an empty
			// collection.
			return implicitReferenceExtensionMethods;
		}

		/// <summary>
		/// Depth-first search through base types that returns the first non-empty filtered set of
		/// members named name. A base type's own members are checked before its bases, and its
		/// bases before the next sibling. The shared types table marks visited types, so a type
		/// reachable by several paths is searched only once. Interfaces are skipped entirely when
		/// canCheckInterfaces is false.
		/// </summary>
		private IElementCollection FindMethodDeclarationsInBaseTypes(Hashtable types, IExpression element, ITypeElement type, string name, IExpressionCollection arguments, bool filterByArguments, bool canCheckInterfaces)
		{
			if (type == null || name == null)
				return null;
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if (baseTypes == null)
				return null;
			int count = baseTypes.Length;
			for (int i = 0; i < count; i++)
			{
				ITypeElement baseType = baseTypes[i];
				if (!canCheckInterfaces && (baseType is IInterfaceElement))
					continue;
				if (!types.ContainsKey(baseType))
				{
					types.Add(baseType, baseType);
					IElementCollection elements = FindMembers(baseType, element, arguments, name, false);
					if (elements != null && elements.Count > 0)
					{
						IElementCollection list = GetMemberDeclarationsList(elements);
						IElementCollection filteredList = FilterMembers(element, list, arguments, filterByArguments);
						if (filteredList != null && filteredList.Count > 0)
							return filteredList;
					}
					IElementCollection result = FindMethodDeclarationsInBaseTypes(types, element, baseType, name, arguments, filterByArguments, canCheckInterfaces);
					if (result != null && result.Count > 0)
					{
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only CSS class and id attributes on an HTML element are resolved. Each is looked up
		/// among the project's CSS styles by the attribute's value and the element's name, and any
		/// other attribute gives null.
		/// </summary>
		private IElementCollection FindHtmlAttributeValueDeclaration(IHtmlAttribute attribute)
		{
			if (attribute == null)
				return null;
			IProjectElement projectElement = GetProject(attribute);
			if (projectElement == null)
				return null;
			IHtmlElement htmlElement = attribute.Parent as IHtmlElement;
			if (htmlElement == null)
				return null;
			if (LiteModelUtils.IsCssClassHtmlAttribute(attribute))
				return projectElement.FindCssStylesByClassName(attribute.FirstFile, attribute.Value, htmlElement.Name);
			if (LiteModelUtils.IsIdHtmlAttribute(attribute))
				return projectElement.FindCssStylesById(attribute.FirstFile, attribute.Value, htmlElement.Name);
			return null;
		}

		/// <summary>
		/// Members reached through implicit variables come first, followed by the declarations that
		/// have parameters. Both groups are added through AddRange with the same hash table.
		/// </summary>
		private IElementCollection GetMemberDeclarationsList(IElementCollection elements)
		{
			IElementCollection res = new IElementCollection();
			Hashtable hash = new Hashtable();
			IElementCollection implicitVariableMembers = GetMembersFromImplicitVariables(elements);
			if (implicitVariableMembers != null)
				AddRange(res, hash, implicitVariableMembers);
			ElementTypeFilter filter = new ElementTypeFilter(typeof(IWithParameters));
			IElementCollection methodAndPropertyDeclarations = filter.Apply(elements);
			AddRange(res, hash, methodAndPropertyDeclarations);
			return res;
		}

		/// <summary>
		/// Runs a fresh lambda inference and resolves the inferred lambda type;
		/// ResolveLambdaExpression returns the whole inference result instead.
		/// </summary>
		private IElement ResolveLambdaType(IAnonymousMethodExpression expression)
		{
			LambdaExpressionInference inference = new LambdaExpressionInference(this);
			LambdaInferenceResult result = inference.Resolve(expression);
			return ResolveType(result.LambdaType);
		}

		private LambdaInferenceResult ResolveLambdaExpression(IAnonymousMethodExpression expression)
		{
			LambdaExpressionInference inference = new LambdaExpressionInference(this);
			return inference.Resolve(expression);
		}

		/// <summary>
		/// Resolves the common element type of an initializer. Any null or unresolvable element, at
		/// any depth, makes the whole result null. When every element is itself a nested
		/// initializer, their own dominant types are combined. Otherwise the dominant type is taken
		/// over all the resolved elements.
		/// </summary>
		private IElement GetArrayInitializerDominantType(IArrayInitializerExpression arrayInitializer)
		{
			if (arrayInitializer == null)
				return null;
			IExpressionCollection initializers = arrayInitializer.Initializers;
			if (initializers == null)
				return null;
			IElementCollection arrayInitializerTypes = new IElementCollection();
			IElementCollection resolvedArguments = new IElementCollection();
			foreach (IExpression argument in initializers)
			{
				if (argument == null)
					return null;
				IElement resolvedArgument = ResolveExpression(argument);
				if (resolvedArgument == null)
					return null;
				resolvedArguments.Add(resolvedArgument);
				if (argument is IArrayInitializerExpression)
				{
					IElement argumentType = GetArrayInitializerDominantType((IArrayInitializerExpression)argument);
					if (argumentType == null)
						return null;
					arrayInitializerTypes.Add(argumentType);
				}
			}
			if (initializers.Count != arrayInitializerTypes.Count)
				return TypeInferenceHelper.GetDominantType(this, resolvedArguments);
			return TypeInferenceHelper.GetDominantType(this, arrayInitializerTypes);
		}

		/// <summary>
		/// Rank is one plus the smallest rank among nested initializers, and any non-initializer
		/// element makes the level rank 1. Example: {{1,2},{3}} gives inner ranks 1 and 1, so 2;
		/// {{{1}},{2}} gives min(2,1)+1 = 2; {{1},2} gives 1; an empty {} gives 1.
		/// </summary>
		private int GetArrayInitializerRank(IArrayInitializerExpression arrayInitializer)
		{
			if (arrayInitializer == null)
				return 1;
			IExpressionCollection initializers = arrayInitializer.Initializers;
			if (initializers == null || initializers.Count == 0)
				return 1;
			int maxRank = 0;
			foreach (IExpression initializer in initializers)
			{
				IArrayInitializerExpression initializerArray = initializer as IArrayInitializerExpression;
				if (initializerArray == null)
					return 1;
				// maxRank starts at 0 as a marker for no rank yet, so the first nested rank is
				// taken as is and later ones can only lower it.
				maxRank = maxRank == 0 ? GetArrayInitializerRank(initializerArray) : Math.Min(maxRank, GetArrayInitializerRank(initializerArray));
			}
			return maxRank + 1;
		}

		/// <summary>
		/// Builds an array type reference from the initializer's rank and dominant element type,
		/// using System.Object when no dominant type can be found. Languages that do not support
		/// initial array values get null.
		/// </summary>
		private IElement ResolveArrayInitializer(IArrayInitializerExpression arrayInitializer)
		{
			if (arrayInitializer == null)
				return null;
			if (!LanguageService.SupportsPopulatingAnArrayWithInitialValues(arrayInitializer))
				return null;
			int rank = GetArrayInitializerRank(arrayInitializer);
			IElement dominantType = GetArrayInitializerDominantType(arrayInitializer);
			if (dominantType == null)
				dominantType = ResolveSystemObject(arrayInitializer);
			LiteTypeReferenceExpression elementTypeReference = LiteModelUtils.CreateTypeReferenceExpression(dominantType) as LiteTypeReferenceExpression;
			return new LiteArrayTypeReferenceExpression(elementTypeReference, (ushort)rank);
		}

		/// <summary>
		/// Is and InstanceOf are never treated as boolean here. For bitwise and, or and exclusive
		/// or, the result is boolean when either side is boolean, as in true &amp; x. Any other
		/// operator is boolean only for relational or logical operation expressions.
		/// </summary>
		private bool IsBooleanBinaryOperatorExpression(IBinaryOperatorExpression expression, bool leftSideTypeIsBoolean, bool rightSideTypeIsBoolean)
		{
			BinaryOperatorType type = expression.BinaryOperator;
			if (type == BinaryOperatorType.InstanceOf)
				return false;
			if (type == BinaryOperatorType.Is)
				return false;
			if (type == BinaryOperatorType.BitwiseAnd || type == BinaryOperatorType.BitwiseOr || type == BinaryOperatorType.ExclusiveOr)
				return (leftSideTypeIsBoolean || rightSideTypeIsBoolean);
			return (expression is IRelationalOperationExpression) || (expression is ILogicalOperationExpression);
		}

		private bool IsPrimitiveExpression(IExpression expr)
		{
			return (expr as IPrimitiveExpression) != null;
		}

		/// <summary>
		/// Both sides must be primitive expressions, since the casts are unchecked. The result type
		/// is chosen in order: boolean, then string if either value is a string, then char if
		/// either value is a char, then the language's integer result type. Example: "a" + 1 gives
		/// String and 1 &lt; 2 gives Boolean. Any other pair gives null so the caller falls back to
		/// general resolution.
		/// </summary>
		private IElement ResolvePrimitivesBinaryOperator(IBinaryOperatorExpression expression, IExpression left, IExpression right)
		{
			IPrimitiveExpression primitiveLeft = (IPrimitiveExpression)left;
			IPrimitiveExpression primitiveRight = (IPrimitiveExpression)right;
			if (IsBooleanBinaryOperatorExpression(expression, primitiveLeft.PrimitiveType == PrimitiveType.Boolean, primitiveRight.PrimitiveType == PrimitiveType.Boolean))
				return Resolve(expression, PrimitiveType.Boolean);
			if (primitiveLeft.Value is string || primitiveRight.Value is string)
				return Resolve(expression, PrimitiveType.String);
			if (primitiveLeft.Value is char || primitiveRight.Value is char)
				return Resolve(expression, PrimitiveType.Char);
			if (PrimitiveTypeUtils.IsIntegerType(primitiveLeft.PrimitiveType) && PrimitiveTypeUtils.IsIntegerType(primitiveRight.PrimitiveType))
			{
				PrimitiveType type = PrimitiveType.Any;
				if (LanguageService != null) // Non-CodeRush scenario when LanguageService is null
					type = ParserServices.GetBinaryOperatorType(expression, primitiveLeft.PrimitiveType, primitiveRight.PrimitiveType);
				// A generic Integer result is narrowed to Int32, and without a language service
				// the type stays Any.
				if (type == PrimitiveType.Integer)
					type = PrimitiveType.Int32;
				return Resolve(expression, type);
			}
			return null;
		}

		private bool IsTypeDefDeclaration(IElement declaration)
		{
			IBaseVariable variable = declaration as IBaseVariable;
			return variable != null && variable.IsTypeDef;
		}

		/// <summary>
		/// Resolves a binary expression's type in stages, each returning as soon as it produces a
		/// result. The stages are the primitive literal shortcut, operator resolution,
		/// null-coalescing rules, boolean operators, string concatenation, same-type bitwise
		/// operators, enum operands, and the two implicit conversion choosers. If nothing applies,
		/// the left side's type is returned.
		/// </summary>
		private IElement ResolveBinaryOperatorExpression(IBinaryOperatorExpression expression)
		{
			if (expression == null)
				return null;
			IExpression left = expression.LeftSide;
			IExpression right = expression.RightSide;
			bool primitiveLeft = IsPrimitiveExpression(left);
			bool primitiveRight = IsPrimitiveExpression(right);
			if (primitiveLeft && primitiveRight)
			{
				IElement result = ResolvePrimitivesBinaryOperator(expression, left, right);
				if (result != null)
					return result;
			}
			IElement rightType = ResolveExpression(right, false);
			// For an attribute variable initializer the type is that of the right side, and the
			// left side is never resolved.
			if (expression is IAttributeVariableInitializer)
				return rightType;
			IElement leftType = ResolveExpression(left);
			OperatorResolver resolver = new OperatorResolver(this);
			IElement element = resolver.ResolveBinaryOperator(expression, leftType, rightType);
			if (element != null)
				return element;
			// For x ?? y with a nullable left side, the underlying type is returned when y widens
			// to it; for example, int? ?? 0 gives int. If either side has no known primitive type,
			// the result is Any.
			if (expression is INullCoalescingExpression)
			{
				IElement nullableElementType = LiteModelUtils.GetNullableElementType(this, leftType);
				if (nullableElementType != null)
				{
					IElement resolvedNullableElementType = ResolveType(nullableElementType);
					if (ArgumentsHelper.HasParamConversion(this, nullableElementType, rightType, right, TypeConversionMode.Widening))
						return resolvedNullableElementType;
				}
				var leftPrimitive = PrimitiveTypeUtils.ToPrimitiveType(leftType);
				var rightPrimitive = PrimitiveTypeUtils.ToPrimitiveType(rightType);
				if (leftPrimitive == PrimitiveType.Any || rightPrimitive == PrimitiveType.Any)
					return Resolve(expression, PrimitiveType.Any);
			}
			ITypeElement boolType = Resolve(expression, PrimitiveType.Boolean) as ITypeElement;
			if (IsBooleanBinaryOperatorExpression(expression, leftType == boolType, rightType == boolType))
				return boolType;
			BinaryOperatorType operatorType = expression.BinaryOperator;
			if (operatorType == BinaryOperatorType.Add || operatorType == BinaryOperatorType.Concatenation)
			{
				IElement stringType = ResolveSystemString(expression);
				if (leftType == stringType || rightType == stringType)
					return stringType;
			}
			if (operatorType == BinaryOperatorType.BitwiseAnd || operatorType == BinaryOperatorType.BitwiseOr)
			{
				if (TypeComparer.TypesAreEqual(this, leftType, rightType))
					return leftType;
			}
			if (leftType is IEnumerationElement || rightType is IEnumerationElement)
				return TypeComparer.ResolveBinaryOperatorWithEnumsType(this, operatorType, left, right);
			IElement implicitCastedType = ChooseAppropriateType(expression, leftType, rightType);
			if (implicitCastedType != null)
				return implicitCastedType;
			implicitCastedType = ChooseAppropriateImplicitType(expression, leftType, rightType);
			if (implicitCastedType != null)
				return implicitCastedType;
			return leftType;
		}

		/// <summary>
		/// The operand is resolved and reduced to its element type before the operator is looked
		/// up.
		/// </summary>
		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression)
		{
			IElement type = ResolveExpression(expression.Expression);
			IElement baseType = ResolveElementType(type);
			return ResolveUnaryOperatorExpression(expression, baseType);
		}

		private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression, IElement type)
		{
			OperatorResolver resolver = new OperatorResolver(this);
			return resolver.ResolveUnaryOperator(expression, type);
		}

		/// <summary>
		/// Applies only when the language has no implicit pointers and the value resolved to
		/// System.String. Projects with native compile options get a char type reference built with
		/// the flag set to true, and others get the string reference rebuilt with that flag; all
		/// other values are returned unchanged.
		/// </summary>
		private IElement ResolveLanguagePointerType(IExpression expression, IElement resolved)
		{
			IProjectElement project = GetProject(expression);
			if (!ParserServices.SupportsImplicitPointers(expression) && LiteModelUtils.IsSystemString(resolved))
			{
				if (project != null && project.HasNativeCompileOptions)
					return LiteModelUtils.CreateTypeReferenceExpression(expression, STR_Char, true);
				return LiteModelUtils.CreateTypeReferenceExpression(resolved, true);
			}
			return resolved;
		}

		/// <summary>
		/// True only for local declarations marked as an implicit returned value.
		/// </summary>
		private bool IsImplicitVariable(IElement element)
		{
			if (element == null)
				return false;
			var variable = element as ILocalDeclaration;
			if (variable == null)
				return false;
			return variable.IsReturnedValue;
		}

		/// <summary>
		/// True only when the language's parser services accept the check for target and target is
		/// virtual.
		/// </summary>
		private bool CheckBaseMemberVirtualModifier(IMemberElement target)
		{
			bool supportsDeclaration = ParserServices.CheckBaseMemberVirtualModifier(target);
			return supportsDeclaration && target.IsVirtual;
		}
		#endregion

		#region Helper Functions

		/// <summary>
		/// Starts a resolve session. Calls nest, and only the outermost call creates the caches and
		/// clears the active project and language flags, so inner calls reuse the caches in use.
		/// </summary>
		public void BeginResolve()
		{
			lock (this)
			{
				++_ResolveCounter;
				if (_ResolveCounter == 1)
				{
					_BaseTypesCache = new Hashtable();
					_ImplicitElements = new Hashtable();
					_NamedArgumentsCache = new Hashtable();
					_LocalDeclarationCaches = new Hashtable();
					_DeclarationsCache = new ResolverDeclarationsCache();
					_ActiveProject = null;
					_IsCaseSensitiveLanguage = null;
					_IsInVisualBasic = null;
					// The full-name cache has its own lock object, separate from the instance
					// lock.
					lock (_FullNameCacheLock)
						_FullNameCache = new Hashtable();
				}
			}
		}

		/// <summary>
		/// Ends one level of nesting. When the count reaches zero the caches are cleared and
		/// dropped and the active project and language flags are reset. The count is clamped at
		/// zero, so an unmatched extra call leaves it at zero instead of negative.
		/// </summary>
		public void EndResolve()
		{
			lock (this)
			{
				--_ResolveCounter;
				if (_ResolveCounter <= 0)
				{
					_ResolveCounter = 0;
					_ActiveProject = null;
					_IsCaseSensitiveLanguage = null;
					_IsInVisualBasic = null;
					if (_BaseTypesCache != null)
						_BaseTypesCache.Clear();
					_BaseTypesCache = null;
					if (_LocalDeclarationCaches != null)
						_LocalDeclarationCaches.Clear();
					_LocalDeclarationCaches = null;
					if (_DeclarationsCache != null)
						_DeclarationsCache.Clear();
					_DeclarationsCache = null;
					if (_ImplicitElements != null)
						_ImplicitElements.Clear();
					_ImplicitElements = null;
					if (_NamedArgumentsCache != null)
						_NamedArgumentsCache.Clear();
					_NamedArgumentsCache = null;
					lock (_FullNameCacheLock)
					{
						if (_FullNameCache != null)
							_FullNameCache.Clear();
						_FullNameCache = null;
					}
				}
			}
		}

		/// <summary>
		/// Uses the element's signature part as the name to look up.
		/// </summary>
		public IElement FindTypeOrNamespace(IElement element)
		{
			if (element == null)
				return null;
			return FindTypeOrNamespace(element, LiteModelUtils.GetSignaturePart(element));
		}

		/// <summary>
		/// Finds the type that contains element. When LiteModelUtils.IsAncestorForType holds for
		/// that type and the element, the search moves up and returns that type's own parent type.
		/// Lite elements and activated generics are returned as found. Other types are looked up
		/// again by full name, falling back to the type first found if that lookup gives nothing.
		/// </summary>
		public ITypeElement FindParentType(IElement element)
		{
			if (element == null)
				return null;
			ITypeElement parentType = GetParentTypeForElement(element);
			if (parentType == null)
				return null;
			if (LiteModelUtils.IsAncestorForType(parentType, element))
				return FindParentType(parentType);
			if (parentType is LiteElement || parentType.IsActivatedGeneric)
				return parentType;
			ITypeElement realParentType = FindElementByFullName(element, parentType.FullName) as ITypeElement;
			if (realParentType == null)
				return parentType;
			return realParentType;
		}

		/// <summary>
		/// Returns the first prototype of the variable when it is a field, and null when there is
		/// no prototype or the first one is not a field.
		/// </summary>
		public IFieldElement FindPrototype(IBaseVariable variable)
		{
			if (variable == null)
				return null;
			IBaseVariable[] elements = FindPrototypes(variable);
			if (elements == null || elements.Length == 0)
				return null;
			return elements[0] as IFieldElement;
		}
		#endregion
	}
}
