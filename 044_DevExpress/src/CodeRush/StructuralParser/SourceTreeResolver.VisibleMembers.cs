/*
 * Resolves a name used in source to the declarations it can refer to, and decides which members of
 * a type are visible from a given reference point. The search routines are tried one after
 * another, and the first one that returns a non-empty collection ends the search: the current
 * type, then base types depth-first, then enclosing types, Visual Basic modules, aliases, and
 * finally lookups by full name. GetMemberVisibilityFilter supplies the access rules that most of
 * these searches apply before matching names. Generic matches are activated against the
 * referencing expression and its arguments before they are returned. Module-member lookups share a
 * resolving cache when one is available.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
 
namespace DevExpress.CodeRush.StructuralParser
{
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        /// <summary>
        /// Looks up const or static members and nested types named name in type. If the first
        /// search finds nothing, the same filter object is switched to NonPrivate and the search is
        /// repeated with the last argument set to true. The result returns null when type, expr or
        /// name is missing; otherwise it is a new collection of generic-activated matches.
        /// </summary>
        private IElementCollection FindConstStaticMembersOrTypes(ITypeElement type, IExpression expr, IExpressionCollection arguments, string name)
        {
            if (type == null || expr == null || string.IsNullOrEmpty(name))
                return null;
            ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
            IMemberElementCollection staticMembers = LiteModelUtils.FindMembers(this, type, name, filter, false);
            // DevDiv2 157231 [Value] argument for [EditorBrowsable(Never)]
            if (staticMembers == null || staticMembers.Count == 0)
            {
                // The filter instance is reused, so the retry keeps every setting from the first
                // pass and adds only NonPrivate.
                filter.NonPrivate = true;
                staticMembers = LiteModelUtils.FindMembers(this, type, name, filter, true);
            }
            IElementCollection typesAndMembers = new IElementCollection();
            foreach (IElement staticMemberOrType in staticMembers)
            {
                // In Visual Basic the operand of an AddressOf expression must name a procedure, so
                // a type with the same name is skipped there. Members are still kept.
                if (staticMemberOrType is ITypeElement && expr.Parent is IAddressOfExpression && IsInVisualBasic(expr))
                    continue;
                typesAndMembers.Add(staticMemberOrType);
            }
            // Activation uses expr and arguments, so generic matches come back in their
            // constructed form rather than as templates.
            return GenericElementActivator.ActivateGenericElements(this, typesAndMembers, expr, arguments);
        }
        /// <summary>
        /// Decides whether project is one of the friend assemblies by comparing its AssemblyName
        /// with each listed name, ignoring case. For example, the friend name "Core.Tests" and the
        /// assembly name "core.tests" match. A null or empty friend list, a null project or an
        /// empty assembly name all give false.
        /// </summary>
        private static bool IsFriendProject(string[] friendAssemblies, IProjectElement project)
        {
            if (friendAssemblies == null || friendAssemblies.Length == 0 || project == null)
                return false;
            string projectName = project.AssemblyName;
            if (string.IsNullOrEmpty(projectName))
                return false;
            for (int i = 0; i < friendAssemblies.Length; i++)
            {
                if (string.Compare(projectName, friendAssemblies[i], true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Grants internal visibility from active to project. If both refer to the same object, the
        /// result is true without any name check. Otherwise the friend list declared by active
        /// decides, so the direction matters: project must be listed by active, not the other way
        /// round.
        /// </summary>
        private static bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project)
        {
            if (active == null || project == null)
                return false;
            if (active == project)
                return true;
            string[] friendAssemblies = active.FriendAssemblyNames;
            return IsFriendProject(friendAssemblies, project);
        }
        /// <summary>
        /// Source elements defer to the project that contains them. Elements loaded from a
        /// referenced assembly use the friend names stored in that assembly's model, and a missing
        /// model gives false.
        /// </summary>
        private static bool InternalsAreVisibleToProject(IElement element, IProjectElement project)
        {
            if (element == null || project == null)
                return false;
            if (!element.InReferencedAssembly)
                return InternalsAreVisibleToProject(element.Project, project);

            IAssemblyModel assemblyModel = element.AssemblyModel;
            if (assemblyModel == null)
                return false;

            string[] friendAssemblies = assemblyModel.FriendAssemblyNames;
            return IsFriendProject(friendAssemblies, project);
        }

        /// <summary>
        /// Builds the list of visibilities to exclude for members of element seen from start, then
        /// wraps the list in an inversion. Private is always excluded. Protected is excluded unless
        /// start is a base access or sits inside a type equal to, or derived from, element.
        /// Internal is excluded unless element's internals are visible to start's project. For
        /// example, code in another project, in an unrelated class and without friend access,
        /// excludes Private, Protected, Internal and ProtectedInternal, which leaves public
        /// members.
        /// </summary>
        private IElementFilter GetMemberVisibilityFilter(IElement element, IElement start)
        {
            List<MemberVisibility> visibilities = new List<MemberVisibility>();
            visibilities.Add(MemberVisibility.Private);

            bool isAccessible = false;
            bool isAssociated = true;

            // A base-reference source (base.X, MyBase.X) means the access comes from a derived
            // type. Protected members are kept without walking the enclosing types.
            IWithSource instance = start as IWithSource;
            if (instance != null && instance.Source is IBaseReferenceExpression)
            {
                // derived cases
                isAccessible = true;
            }
            else
            {
                // An activated generic is replaced by its template, so that enclosing or derived
                // types declared against the template compare equal to it. For example, a
                // reference to List<int> is compared as List<T>.
                IGenericElement genericElement = element as IGenericElement;
                if (genericElement != null)
                {
                    if (genericElement.IsActivatedGeneric)
                        element = genericElement.GenericTemplate;
                }
                // accessible cases
                for (ITypeElement type = GetParentType(start); type != null; type = GetParentType(type))
                {
                    // Every enclosing type of start is checked, so a class nested inside a derived
                    // type also gets protected access. A match does not stop the loop, but once
                    // isAccessible is set it stays true.
                    if (TypeComparer.TypesAreEqual(this, type, element))
                    {
                        isAccessible = true;
                    }
                    else if (TypeComparer.TypeIsDerivedFrom(this, type, element))
                    {
                        isAccessible = true;
                    }
                }
            }

            // associativity cases
            if (start == null || !InternalsAreVisibleToProject(element, start.Project))
                isAssociated = false;

            if (!isAccessible)
                visibilities.Add(MemberVisibility.Protected);

            if (!isAssociated)
                visibilities.Add(MemberVisibility.Internal);

            // Protected internal members are reachable through either the inheritance route or the
            // assembly route, so they are removed only when both routes fail.
            if (!isAccessible && !isAssociated)
                visibilities.Add(MemberVisibility.ProtectedInternal);

            MemberVisibilityFilter filter = new MemberVisibilityFilter(visibilities);
            // The visibilities collected above name what must be removed, so the visibility filter
            // is inverted: members whose visibility is not in the list pass. Private is always in
            // the list, so private members are never kept by this filter.
            return new InversionFilter(filter);
        }
        /// <summary>
        /// Returns null for anything that is not a type. Only the members declared on the type
        /// itself are filtered here; inherited members are reached separately through
        /// FindMembersInHierarchy.
        /// </summary>
        private IElementCollection GetVisibleMembers(IElement element, IElementFilter filter)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return null;

            IMemberElementCollection members = type.Members;
            return ElementCollector.Filter(members, filter);
        }
        /// <summary>
        /// Searches the members of type that pass the visibility filter. The first attempt matches
        /// name, or get/set accessor methods, and then activates generics, drops mismatched generic
        /// constructors and filters by parameters. If that finds nothing, a second attempt matches
        /// only get/set methods; its hits are activated but not filtered by arguments. When neither
        /// attempt matches, the result is null.
        /// </summary>
        private IElementCollection FindNonPrivateMembers(IElement type, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            if (type == null || name == null || name == string.Empty)
                return null;
            // Case sensitivity follows the language of the referencing expression, not the
            // language of the declaring type. A Visual Basic reference into a C# type therefore
            // matches names without regard to case.
            bool isRequestedNameCaseSensitive = IsLanguageCaseSensitive(expr); // from requestor's angle
            IElementFilter filter = GetMemberVisibilityFilter(type, expr);
            bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);

            IElementCollection members = GetVisibleMembers(type, filter);
            IElementCollection resolvedMembers = FindMembersOrGetSetMethods(expr, members, name, isRequestedNameCaseSensitive, hasGenericNameSeparator);
            if (resolvedMembers != null && resolvedMembers.Count > 0)
            {
                resolvedMembers = GenericElementActivator.ActivateGenericElements(this, resolvedMembers, expr, arguments);
                // The constructor filter runs before parameter filtering, so overload selection
                // only sees constructors whose generic shape matches the reference.
                resolvedMembers = FilterGenericConstructors(resolvedMembers, expr);
                resolvedMembers = FilterMembersByParameters(resolvedMembers, expr, arguments, filterByArguments, resolveMethodGroup);
                return resolvedMembers;
            }
            if (members != null && members.Count > 0)
            {
                resolvedMembers = FindGetSetMethods(members.GetEnumerable(), name, isRequestedNameCaseSensitive, hasGenericNameSeparator);
                if (resolvedMembers != null && resolvedMembers.Count > 0)
                    return GenericElementActivator.ActivateGenericElements(this, resolvedMembers, expr, arguments);
            }
            return null;
        }
        /// <summary>
        /// When expr is an element reference, constructors are removed if their declaring type's
        /// IsGeneric flag differs from the reference's IsGeneric flag. For example, a reference
        /// written as Box&lt;int&gt; drops the constructor of a non-generic Box. Other members are
        /// always kept in their original order, and a new collection is returned.
        /// </summary>
        private IElementCollection FilterGenericConstructors(IElementCollection members, IExpression expr)
        {
            IElementReferenceExpression typeExpr = expr as IElementReferenceExpression;
            if (members == null || typeExpr == null)
                return members;
            IElementCollection filteredMembers = new IElementCollection();
            foreach (IElement member in members)
            {
                IMethodElement method = member as IMethodElement;
                if (method != null && method.IsConstructor)
                {
                    ITypeElement parentType = method.ParentType;
                    if (parentType != null && parentType.IsGeneric != typeExpr.IsGeneric)
                        continue;
                }
                filteredMembers.Add(member);
            }
            return filteredMembers;
        }
        /// <summary>
        /// Returns the type unchanged when it is an activated generic, comes from an assembly
        /// model, or is a LiteElement. Any other type is looked up again by its full name, and the
        /// result is null if that lookup does not yield a type.
        /// </summary>
        private ITypeElement GetTypeElementDeclaration(ITypeElement type)
        {
            if (type == null)
                return null;
            if (type.IsActivatedGeneric)
                return type;
            if (type.AssemblyModel != null)
                return type;
            if (type is LiteElement)
                return type;
            return FindElementByFullName(type, type.FullName) as ITypeElement;
        }
        /// <summary>
        /// A type resolves to its declaration form; any other element resolves to its enclosing
        /// type.
        /// </summary>
        internal ITypeElement GetParentOrCurrentType(IElement element)
        {
            if (element == null)
                return null;
            if (element is ITypeElement)
                return GetTypeElementDeclaration((ITypeElement)element);
            return GetParentType(element);
        }
        /// <summary>
        /// True only for type elements whose name is null or empty. Every other kind of member
        /// gives false.
        /// </summary>
        private bool IsNamelessType(IMemberElement member)
        {
            ITypeElement type = member as ITypeElement;
            if (type == null)
                return false;
            string name = type.Name;
            if (name == null || name.Length == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Searches depth-first through the nameless nested types of element for fields named name.
        /// At each nameless type, its own fields are tried before the types nested within it, and
        /// the first non-empty result wins. Named nested types are skipped entirely. Results from
        /// the recursive call are already activated, so they are returned as they are.
        /// </summary>
        private IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, IExpressionCollection arguments, string name)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return null;
            bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);
            bool isLanguageCaseSensitive = IsLanguageCaseSensitive(expr);
            IMemberElementCollection members = type.Members;
            foreach (IMemberElement member in members)
            {
                if (IsNamelessType(member))
                {
                    ITypeElement nestedType = member as ITypeElement;
                    IElementCollection fields = LiteModelUtils.FindFields(nestedType, name, isLanguageCaseSensitive, hasGenericNameSeparator);
                    if (fields != null && fields.Count > 0)
                        return GenericElementActivator.ActivateGenericElements(this, fields, expr, arguments);
                    fields = FindFieldsInNestedTypes(nestedType, expr, arguments, name);
                    if (fields != null && fields.Count > 0)
                        return fields;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches name against the methods the delegate element exposes through DelegateMethods.
        /// The matches are then activated and filtered by arguments in the same way as ordinary
        /// member results, and the result is null when the delegate has no such methods or nothing
        /// matches.
        /// </summary>
        private IElementCollection FindDelegateMembers(IDelegateElement delegateElement, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            if (delegateElement == null)
                return null;
            IElementCollection delegateMethods = delegateElement.DelegateMethods;
            if (delegateMethods == null)
                return null;
            IElementCollection members = LiteModelUtils.FindElements(delegateMethods, name);
            if (members == null)
                return null;
            return ActivateAndFilterByArguments(members, expr, arguments, filterByArguments, resolveMethodGroup);
        }
        /// <summary>
        /// Tells whether start lies inside type, either directly or through nested types. Callers
        /// use this to include private members. An activated generic is replaced by its template
        /// first, and a template that is not a type element gives false. The comparison is by
        /// reference against each enclosing type, from the innermost outward.
        /// </summary>
        private bool IsParentOrOuterType(IElement start, IElement type)
        {
            if (start == null)
                return false;
            IGenericElement genericType = type as IGenericElement;
            if (genericType != null)
            {
                if (genericType.IsActivatedGeneric)
                    type = genericType.GenericTemplate as ITypeElement;
            }
            if (type == null)
                return false;
            for (ITypeElement parentType = GetParentType(start); parentType != null; parentType = GetParentType(parentType))
            {
                if (parentType == type)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Resolves name as seen from the type that is, or encloses, start. The steps are tried in
        /// order, and the first non-empty result is returned: the type's members, the delegate's
        /// methods, fields of nameless nested types, Visual Basic module members, and a
        /// late-binding fallback. If no step matches, the result is null.
        /// </summary>
        private IElementCollection FindMembersInTheCurrentType(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            if (start == null || name == null || name == string.Empty)
                return null;
            IElement type = GetParentOrCurrentType(start);
            if (type == null)
                return null;
            IElementCollection members = null;
            // Include private members
            if (IsParentOrOuterType(expr, type))
                members = FindMembers(type, expr, arguments, name, filterByArguments, resolveMethodGroup);
            // Ignore private members
            else
                members = FindNonPrivateMembers(type, expr, arguments, name, filterByArguments, resolveMethodGroup);
            if (members != null && members.Count > 0)
                return members;
            // Reached only when no ordinary member matched, so a delegate's own declared members
            // take precedence over its delegate methods.
            IDelegateElement delegateElement = type as IDelegateElement;
            if (delegateElement != null)
            {
                members = FindDelegateMembers(delegateElement, expr, arguments, name, filterByArguments, resolveMethodGroup);
                if (members != null && members.Count > 0)
                    return members;
            }

            // Nameless nested types are searched only when the parser reports that the language
            // supports root members.
            if (ParserServices.SupportsRootMembers(start))
            {
                members = FindFieldsInNestedTypes(type, expr, arguments, name);
                if (members != null && members.Count > 0)
                    return members;
            }
            // FindModuleMembers returns null outside Visual Basic, so for other languages this
            // step falls through at no cost.
            members = FindModuleMembers(expr, type, name, IsLanguageCaseSensitive(expr));
            if (members != null && members.Count > 0)
                return members;
            // DevDiv2 86229 [LDEV] Call to Universal late binding/weak typed API causes .NET 4.5 exception
            if (LiteModelUtils.IsLateBindingReference(this, expr))
            {
                // For a late-bound reference, the result is a single element produced by
                // ResolveSystemObject rather than null, so the name counts as resolved even though
                // no declaration was found.
                members = new IElementCollection();
                members.Add(ResolveSystemObject(expr));
                return members;
            }
            return null;
        }
        private bool IsTypeParameterType(IElement element)
        {
            ITypeElement aType = element as ITypeElement;
            return aType != null && aType.IsTypeParameter;
        }
        /// <summary>
        /// Interface bases are searched only when the starting type is an interface or a type
        /// parameter; for classes and structs, interface entries in the base list are skipped
        /// throughout the walk.
        /// </summary>
        private bool CanCheckInterfaces(IElement current)
        {
            if (current is IInterfaceElement)
                return true;
            return IsTypeParameterType(current);
        }
        /// <summary>
        /// Seeds the visited table with the starting type's full name, so a base list that leads
        /// back to the starting type is not searched again.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            ITypeElement current = GetParentOrCurrentType(start);
            if (current == null)
                return null;
            bool canCheckInterfaces = CanCheckInterfaces(current);
            Hashtable types = new Hashtable();
            types.Add(current.FullName, current);
            return FindMembersInHierarchy(types, current, expr, arguments, name, canCheckInterfaces, filterByArguments, resolveMethodGroup);
        }
        /// <summary>
        /// Walks the base types depth-first in the order ResolveBaseTypes returns them. Each base's
        /// own members are searched first, then that base's own bases, before the next sibling is
        /// tried. For example, with class C : B and B : A, the order is B and then A. The first
        /// non-empty result is returned. When nothing is found, the result is
        /// IElementCollection.Empty; it is null only for a missing type or name.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(Hashtable types, ITypeElement type, IExpression expr, IExpressionCollection arguments, string name, bool canCheckInterfaces, bool filterByArguments, bool resolveMethodGroup)
        {
            if (type == null || name == null || name == string.Empty)
                return null;
            IElementCollection members;
            ITypeElement[] baseTypes = ResolveBaseTypes(type);
            for (int i = 0, count = baseTypes.Length; i < count; i++)
            {
                ITypeElement baseType = baseTypes[i];
                if (baseType == null)
                    continue;
                if (!canCheckInterfaces && baseType is IInterfaceElement)
                    continue;

                string baseTypeName = baseType.FullName;
                // Types are keyed by full name, so a base reached along two paths is searched
                // once. For example, if I3 extends I1 and I2, and both extend I0, then I0 is
                // searched only once.
                if (types.ContainsKey(baseTypeName))
                    continue;
                types.Add(baseTypeName, baseType);

                // Include private members
                if (IsParentOrOuterType(expr, baseType))
                    members = FindMembers(baseType, expr, arguments, name, filterByArguments, resolveMethodGroup);
                // Ignore private members
                else
                    members = FindNonPrivateMembers(baseType, expr, arguments, name, filterByArguments, resolveMethodGroup);
                if (members != null && members.Count > 0)
                    return members;
                members = FindMembersInHierarchy(types, baseType, expr, arguments, name, canCheckInterfaces, filterByArguments, resolveMethodGroup);
                if (members != null && members.Count > 0)
                    return members;
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Walks the enclosing types of start from the innermost outward. At each level it tries
        /// const or static members and nested types first, then Visual Basic module members, and
        /// returns the first non-empty result. Case sensitivity here comes from start rather than
        /// expr.
        /// </summary>
        private IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, IExpressionCollection arguments, string name)
        {
            if (start == null || expr == null || string.IsNullOrEmpty(name))
                return null;
            bool isLanguageCaseSensitive = IsLanguageCaseSensitive(start);
            for (ITypeElement type = GetParentType(start); type != null; type = GetParentType(type))
            {
                IElementCollection members = FindConstStaticMembersOrTypes(type, expr, arguments, name);
                if (members != null && members.Count > 0)
                    return members;
                members = FindModuleMembers(expr, type, name, isLanguageCaseSensitive);
                if (members != null && members.Count > 0)
                    return members;
            }
            return null;
        }
        /// <summary>
        /// Looks up every type or namespace whose full name equals parent's full name and ignores
        /// matches that are not namespaces. For each namespace, it searches that namespace's
        /// modules through a visibility filter built for start, and it stops at the first namespace
        /// that yields members. The return value is whatever the last search produced, which may be
        /// an empty collection.
        /// </summary>
        private IElementCollection FindModuleMembersInternal(IElement start, IElement parent, string name, bool caseSensitive)
        {
            if (parent == null || string.IsNullOrEmpty(name))
                return null;
            IElementCollection members = FindTypesOrNamespaces(start, parent.FullName, false);
            if (members == null || members.Count == 0)
                return null;
            IElementCollection memberElements = null;
            foreach (IElement element in members)
            {
                INamespaceElement ns = element as INamespaceElement;
                if (ns != null)
                {
                    IElementCollection modules = GetModules(ns);
                    IElementFilter filter = GetMemberVisibilityFilter(ns, start);
                    memberElements = FindMembersInModules(modules, name, caseSensitive, filter);
                    if (memberElements != null && memberElements.Count > 0)
                        break;
                }
            }
            return memberElements;
        }
        /// <summary>
        /// Module members exist only in Visual Basic, so any other language returns null
        /// immediately. When a resolving cache is present, a cache hit returns the stored
        /// collection. A miss computes the result and stores it, even when it is null or empty, so
        /// repeated lookups of the same parent and name skip the namespace and module search.
        /// </summary>
        private IElementCollection FindModuleMembers(IElement start, IElement parent, string name, bool caseSensitive)
        {
            if (parent == null || string.IsNullOrEmpty(name))
                return null;
            if (!IsInVisualBasic(start))
                return null;
            IResolvingCache resolvingCache = GetResolvingCache();
            if (resolvingCache == null)
                return FindModuleMembersInternal(start, parent, name, caseSensitive);
            else
            {   // Optimisation used here as recursive GetMembers much expensive
                if (resolvingCache.ContainsModuleMembers(parent, name, caseSensitive))
                    return resolvingCache.GetModuleMembers(parent, name, caseSensitive);
                IElementCollection moduleMembers = FindModuleMembersInternal(start, parent, name, caseSensitive);
                resolvingCache.AddModuleMembers(parent, name, moduleMembers);
                return moduleMembers;
            }
        }
        /// <summary>
        /// Unlike the other searches, this one does not stop at the first hit. Matches from every
        /// module are collected into one collection. A non-empty module list with no matches gives
        /// an empty collection, while a null or empty module list, or an empty name, gives null.
        /// </summary>
        private IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive, IElementFilter filter)
        {
            if (modules == null || name == null || name.Length == 0)
                return null;
            // A name containing the generic separator makes the per-module search browse the
            // module's hierarchy as well.
            bool browseInHierarchy = LiteModelUtils.HasGenericNameSeparator(name);
            int count = modules.Count;
            if (count == 0)
                return null;
            IElementCollection members = new IElementCollection();
            for (int i = 0; i < count; i++)
            {
                ITypeElement module = modules[i] as ITypeElement;
                // Each module is completed before it is searched, so members that load lazily are
                // present when FindMembers runs.
                CompleteElementIfNeeded(module);
                IElementCollection modulePublicMembers = LiteModelUtils.FindMembers(module, name, caseSensitive, browseInHierarchy);
                if (filter != null)
                    modulePublicMembers = ElementCollector.Filter(modulePublicMembers, filter);
                if (modulePublicMembers != null && modulePublicMembers.Count > 0)
                    members.AddRange(modulePublicMembers);
            }
            return members;
        }
        /// <summary>
        /// True when element has no enclosing namespace. Otherwise it is true only when the
        /// enclosing namespace's Name equals the project's DefaultNamespace, ignoring case. For
        /// example, with a default namespace of "App", a module in namespace "app" qualifies. This
        /// also requires the project to be the concrete ProjectElement type.
        /// </summary>
        private bool IsInDefaultNamespace(IElement element)
        {
            if (element == null)
                return false;
            INamespaceElement parentNS = GetParentNamespace(element);
            if (parentNS == null)
                return true;
            ProjectElement project = element.Project as ProjectElement;
            return project != null && !string.IsNullOrEmpty(project.DefaultNamespace) &&
                string.Compare(parentNS.Name, project.DefaultNamespace, true) == 0;
        }
        /// <summary>
        /// Finds the project's modules named name that are closest to start. Starting from the
        /// namespace enclosing start, it moves outward one namespace at a time. At each level it
        /// collects modules whose parent namespace's full name matches that level, and it stops at
        /// the first level with any match. When the walk runs out of namespaces, modules that count
        /// as being in the default namespace are taken instead. Invalid input gives an empty
        /// collection.
        /// </summary>
        private IElementCollection FindModulesInParentNamespaces(IElement start, string name)
        {
            IElementCollection matchingModules = new IElementCollection();
            if (start == null || string.IsNullOrEmpty(name))
                return matchingModules;
            IProjectElement project = GetProject(start);
            if (project == null)
                return matchingModules;
            IElementCollection allModules = project.GetModules(name);
            if (allModules == null || allModules.Count == 0)
                return matchingModules;
            IElement current = start;
            while (current != null)
            {
                bool inDefaultNS = false;

                IElement parentElement = GetParentNamespace(current);
                if (parentElement == null)
                    inDefaultNS = true;
                // take care not to run into an infinite loop due to weird parent-child relationship.
                if (parentElement == current)
                    return null;
                // current is advanced before matching, so the first level compared is start's
                // enclosing namespace, not start itself.
                current = parentElement;
                string currentFullName = string.Empty;
                if (!inDefaultNS)
                    currentFullName = current.FullName;

                // Check all namespaces and modules in the project for one
                // that has the same fullname as the current
                for (int i = 0; i < allModules.Count; i++)
                {
                    IElement module = allModules[i];
                    if (module == null)
                        continue;
                    // Account for modules that live in the "Default" namespace
                    if (inDefaultNS && IsInDefaultNamespace(module))
                    {
                        matchingModules.Add(module);
                        continue;
                    }
                    INamespaceElement moduleNamespace = module.ParentNamespace;
                    // The namespace comparison uses the case rules of start's language, so a
                    // Visual Basic reference can match a namespace whose name differs only in
                    // case.
                    if (moduleNamespace != null && LiteModelUtils.NamesMatch(moduleNamespace.FullName, currentFullName, ParserServices.IsCaseSensitiveLanguage(start)))
                        matchingModules.Add(module);
                }

                // This level of nesting had at least one matching module.
                // Stop looking through parent namespaces for matches, as
                // we've found the one closest to the start element already.
                if (matchingModules.Count > 0)
                    break;
            }
            return matchingModules;
        }
        /// <summary>
        /// Follows the same nearest-namespace walk as FindModulesInParentNamespaces, but over the
        /// project's module members named name. Candidates are first reduced to those visible from
        /// start. When a namespace is its own parent, this method returns the matches gathered so
        /// far instead of null.
        /// </summary>
        private IElementCollection FindModuleMembersInParentNamespaces(IElement start, string name)
        {
            IElementCollection matchingModules = new IElementCollection();
            if (start == null || string.IsNullOrEmpty(name))
                return matchingModules;
            IProjectElement project = GetProject(start);
            if (project == null)
                return matchingModules;
            IElementCollection allModules = project.GetModuleMembers(name);
            if (allModules == null || allModules.Count == 0)
                return matchingModules;
            IElementCollection filteredModules = new IElementCollection();
            foreach (IElement module in allModules)
            {
                // The visibility filter is built against the member's parent, which is the module.
                // When start is not an expression, it is passed as null, and
                // GetMemberVisibilityFilter then treats internals as not visible.
                IElementFilter filter = GetMemberVisibilityFilter(module.Parent, start as IExpression);
                if (filter.Apply(module))
                    filteredModules.Add(module);
            }
            allModules = filteredModules;
            IElement current = start;
            while (current != null)
            {
                bool inDefaultNS = false;

                IElement parentElement = GetParentNamespace(current);
                if (parentElement == null)
                    inDefaultNS = true;
                // take care not to run into an infinite loop due to weird parent-child relationship.
                if (parentElement == current)
                    return matchingModules;
                current = parentElement;
                string currentFullName = string.Empty;
                if (!inDefaultNS)
                    currentFullName = current.FullName;

                // Check all namespaces and modules in the project for one
                // that has the same fullname as the current
                for (int i = 0; i < allModules.Count; i++)
                {
                    IElement module = allModules[i];
                    if (module == null)
                        continue;
                    // Account for modules that live in the "Default" namespace
                    if (inDefaultNS && IsInDefaultNamespace(module))
                    {
                        matchingModules.Add(module);
                        continue;
                    }
                    IElementFilter filter = GetMemberVisibilityFilter(module.Parent, start as IExpression);
                    if (!filter.Apply(module))
                        continue;
                    INamespaceElement moduleNamespace = module.ParentNamespace;
                    if (moduleNamespace != null && LiteModelUtils.NamesMatch(moduleNamespace.FullName, currentFullName, ParserServices.IsCaseSensitiveLanguage(start)))
                        matchingModules.Add(module);
                }

                // This level of nesting had at least one matching module.
                // Stop looking through parent namespaces for matches, as
                // we've found the one closest to the start element already.
                if (matchingModules.Count > 0)
                    break;
            }
            return matchingModules;
        }
        /// <summary>
        /// Handles expressions accepted by IsAttributeMemberAssignment. It finds the attribute that
        /// encloses the expression, then resolves that attribute's declaration. The signature name
        /// is then looked up in that declaration and, failing that, in its base types, with
        /// argument filtering and method-group resolution both on and no arguments given. If any
        /// step fails, the result is null.
        /// </summary>
        private IElementCollection FindAttributeMemberDeclaration(IElement element)
        {
            if (element == null)
                return null;
            if (!(element is IExpression))
                return null;
            IExpression expr = (IExpression)element;
            if (!IsAttributeMemberAssignment(expr))
                return null;
            IAttributeElement attribute = element.GetParent(LanguageElementType.Attribute) as IAttributeElement;
            if (attribute == null)
                return null;
            IElement attributeDeclaration = FindAttributeDeclaration(attribute);
            if (attributeDeclaration == null)
                return null;
            string name = LiteModelUtils.GetSignaturePart(element);
            if (name == null || name.Length == 0)
                return null;
            IElementCollection names = FindMembersInTheCurrentType(attributeDeclaration, expr, null, name, true, true);
            if (names != null && names.Count != 0)
                return names;
            names = FindMembersInHierarchy(attributeDeclaration, expr, null, name, true, true);
            if (names != null && names.Count != 0)
                return names;
            return null;
        }
        private IElementCollection FindDeclaration(IElement element, IExpressionCollection arguments)
        {
            return FindDeclaration(element, arguments, true, true);
        }
        /// <summary>
        /// Tries the resolution steps in a fixed order and returns at the first success: this or
        /// base references, attribute declarations, attribute member assignments, markup extension
        /// details, type references, and then the general member search. The first two steps
        /// produce a single-element collection. When the name is empty, the method returns whatever
        /// the previous step left, which may be null.
        /// </summary>
        private IElementCollection FindDeclaration(IElement element, IExpressionCollection arguments, bool filterByArguments, bool resolveMethodGroup)
        {
            IElementCollection names = new IElementCollection();
            if (element == null)
                return names;
            IElement thisReference = FindThisOrBaseReference(element);
            if (thisReference != null)
            {
                names.Add(thisReference);
                return names;
            }
            IElement attributeDeclaration = FindAttributeDeclaration(element);
            if (attributeDeclaration != null)
            {
                names.Add(attributeDeclaration);
                return names;
            }
            names = FindAttributeMemberDeclaration(element);
            if (names != null && names.Count != 0)
                return names;
            names = FindMarkupExtensionDetailDeclaration(element);
            if (names != null && names.Count != 0) // DevDiv2 19112 - This fixes F12 navigation within MarkupExtension declarations
                return names;
            // The signature part is the name used by every remaining step, so an expression
            // without one cannot be resolved past this point.
            string name = LiteModelUtils.GetSignaturePart(element);
            if (name == null || name.Length == 0)
                return names;

            // The class case
            ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
            if (typeReference != null)
            {
                IElementCollection declarations = FindDeclarationsForTypeReference(typeReference, name);
                if (declarations != null && declarations.Count > 0)
                    return declarations;
            }

            return FindDeclarations(element, element as IExpression, arguments, filterByArguments, name, resolveMethodGroup);
        }
        /// <summary>
        /// For a source file, when the search did not start from a LanguageElement, the file's root
        /// lite elements are used if there are any. A null result gives an empty sequence, and an
        /// empty result falls back to AllChildren.
        /// </summary>
        private IEnumerable<IElement> GetChildren(IElement element, bool isLanguageElement)
        {
            if (element == null)
                return IElementCollection.Empty;
            ISourceFile sourceFile = element as ISourceFile;
            if (sourceFile != null && !isLanguageElement)
            {
                IElementCollection members = GetFileRootLiteElements(sourceFile);
                if (members == null)
                    return IElementCollection.Empty;
                if (members.Count > 0)
                    return members;
            }
            return element.AllChildren;
        }
        /// <summary>
        /// Accepts either a namespace reference or a using statement, in which case the using
        /// statement's namespace reference is used. It returns the converted declaration only when
        /// IsMatchingAlias accepts the reference.
        /// </summary>
        private IElement GetAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
        {
            INamespaceReference reference = child as INamespaceReference;
            if (reference == null)
            {
                IUsingDeclarationStatement usingStatement = child as IUsingDeclarationStatement;
                if (usingStatement != null)
                    reference = usingStatement.NamespaceReference;
            }
            if (reference == null)
                return null;
            if (IsMatchingAlias(reference, start, name, isCaseSensitive))
                return ConvertToAliasDeclaration(reference, start);
            return null;
        }
        private IElement GetExternAliasDeclaration(string name, bool isCaseSensitive, IElement child)
        {
            IExternAlias externAlias = child as IExternAlias;
            if (externAlias != null && LiteModelUtils.NamesMatch(externAlias, name, isCaseSensitive))
                return ConvertToExternAliasDeclaration(externAlias);
            return null;
        }
        /// <summary>
        /// Walks outward from start's parent, checking the children at each scope for a matching
        /// using alias and then an extern alias; the first match wins. Whenever the next step would
        /// reach the project from something other than a source file, the walk moves to start's
        /// first file instead. This makes file-level directives get scanned.
        /// </summary>
        private IElement FindAlias(IElement start, string name)
        {
            if (start == null || string.IsNullOrEmpty(name))
                return null;
            // Starts that belong to no file are rejected, since alias matching compares file
            // names.
            if (start.Files == null || start.Files.Count == 0)
                return null;
            IElement element = start.Parent;
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            bool isLanguageElement = start is LanguageElement;
            while (element != null)
            {
                IEnumerable<IElement> elementChildren = GetChildren(element, isLanguageElement);
                foreach (IElement child in elementChildren)
                {
                    IElement declaration = GetAliasDeclaration(start, name, isCaseSensitive, child);
                    if (declaration != null)
                        return declaration;
                    declaration = GetExternAliasDeclaration(name, isCaseSensitive, child);
                    if (declaration != null)
                        return declaration;
                }
                IElement parent = element.Parent;
                if (parent is IProjectElement && !(element is ISourceFile))
                    element = start.FirstFile;
                else
                    element = parent;
            }
            return null;
        }
        /// <summary>
        /// When Options.ResolveAliases is set, the result is a synthetic AliasDeclaration that
        /// holds the alias name, the target expression and the alias name range. Otherwise, the
        /// target expression is resolved directly, with a lookup by the expression's full name as
        /// fallback, and generic activation is applied when it is needed.
        /// </summary>
        private IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start)
        {
            if (reference == null || reference.NameExpression == null || reference.Expression == null || start == null)
                return null;
            if (Options.ResolveAliases)
            {
                AliasDeclaration declaration = new AliasDeclaration(reference.NameExpression.Name, reference.Expression);
                declaration.NameRange = reference.NameExpression.FirstNameRange;
                return declaration;
            }
            IElement declarationTarget = ResolveExpression(reference.Expression);
            if (declarationTarget == null)
                declarationTarget = FindElementByFullName(start, reference.Expression.Name);
            if (declarationTarget != null)
                declarationTarget = GenericElementActivator.ActivateGenericElementIfNeeded(declarationTarget, reference.Expression);
            return declarationTarget;
        }
        private IElementCollection FindAssembliesByAlias(IExternAlias alias)
        {
            if (alias == null)
                return null;
            IProjectElement project = GetProject(alias);
            if (project == null)
                return null;
            return project.FindAllAssembliesByAlias(alias.Name);
        }
        /// <summary>
        /// An extern alias yields a declaration only when the project has at least one assembly
        /// under that alias, and the declaration carries all of those assemblies.
        /// </summary>
        private IElement ConvertToExternAliasDeclaration(IExternAlias alias)
        {
            if (alias == null || string.IsNullOrEmpty(alias.Name))
                return null;
            IElementCollection assemblies = FindAssembliesByAlias(alias);
            if (assemblies == null || assemblies.Count == 0)
                return null;
            ExternAliasDeclaration declaration = new ExternAliasDeclaration(alias.Name, assemblies);
            declaration.NameRange = alias.FirstNameRange;
            return declaration;
        }
        private bool IsMatchingAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive)
        {
            // Make sure we're dealing with a real namespace alias
            if (alias == null || !alias.IsAlias || alias.NameExpression == null || string.IsNullOrEmpty(name))
                return false;

            // Make sure the potential match is in the same file as the start element
            if (alias.FirstFile == null || start.FirstFile == null || alias.FirstFile.Name != start.FirstFile.Name)
                return false;

            // Does the name match?
            if (!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
                return false;

            // Even if the name matches, make sure we point to something
            IExpression expression = alias.Expression;
            if (expression == null || expression.FirstNameRange.IsEmpty)
                return false;

            return true;
        }
        /// <summary>
        /// Searches by location within the file, using the case rules of the file's language.
        /// </summary>
        private IElement FindElementByFullName(ISourceFile fileNode, string fullName)
        {
            if (fileNode == null)
                return null;
            return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
        }
        /// <summary>
        /// Scans all known assemblies in order, skipping null entries, and returns the first match
        /// or null.
        /// </summary>
        private IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive)
        {
            AssemblyReferenceCollection collection = GetAllAssemblies();
            if (collection == null || collection.Count == 0)
                return null;
            IElement element = null;
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                AssemblyReference assembly = collection[i];
                if (assembly == null)
                    continue;
                element = assembly.FindElementByFullName(fullName, true, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return element;
        }
        /// <summary>
        /// The file's assembly list is a SortedList, so assemblies are tried in key order and the
        /// first match wins.
        /// </summary>
        private IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName)
        {
            if (file == null || fullName == null)
                return null;
            IElement element = null;
            SortedList assemblyList = file.AssemblyList;
            foreach (string assemblyPath in assemblyList.Values)
            {
                element = FindElementByFullNameInsideAssembly(project, assemblyPath, fullName);
                if (element != null)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Case sensitivity comes from project.IsCaseSensitiveLanguage rather than from the file's
        /// language.
        /// </summary>
        private IElement FindElementByFullNameInsideAssembly(IProjectElement project, string assemblyPath, string fullName)
        {
            if (assemblyPath == null || assemblyPath.Length == 0 || fullName == null || fullName.Length == 0)
                return null;
            AssemblyReference assembly = GetAssembly(assemblyPath);
            IElement element = assembly.FindElementByFullName(fullName, true, project.IsCaseSensitiveLanguage);
            if (element != null)
            {
                return element;
            }
            return null;
        }
        private IElement FindElementByFullName(IElement start, string fullName)
        {
            if (start == null || string.IsNullOrEmpty(fullName))
                return null;
            return FindElementByFullName(start, fullName, IsLanguageCaseSensitive(start));
        }
        private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive)
        {
            if (start == null)
                return null;
            return FindElementByFullName(start, fullName, isCaseSensitive, GetProject(start));
        }
        /// <summary>
        /// With a project, the lookup goes through the project. Without one, the element's first
        /// file is searched by location. If the element has no file, its assembly model is
        /// searched, then all assemblies. When a file exists, the assembly searches are not tried
        /// even if the file lookup fails.
        /// </summary>
        private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive, IProjectElement lProjectElement)
        {
            if (start == null)
                return null;
            IElement element = null;
            if (lProjectElement == null)
            {
                ISourceFile sourceFile = null;
                if (start.Files != null && start.Files.Count > 0)
                    sourceFile = start.Files[0];
                if (sourceFile != null)
                    element = FindElementByFullName(sourceFile, fullName);
                else
                {
                    IAssemblyModel assemblyModel = start.AssemblyModel;
                    if (assemblyModel != null)
                        element = assemblyModel.FindElementByFullName(fullName, isCaseSensitive);
                    if (element == null)
                        element = FindElementByFullNameInAllAssemblies(fullName, isCaseSensitive);
                }
                if (element != null)
                    return element;
            }
            else
            {
                element = FindElementByFullName(lProjectElement, fullName, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Finds the type parameter named name that is visible from start. If needed, it
        /// substitutes the corresponding type parameter from the base method, then wraps the
        /// parameter in a type so it can be used where a type element is expected. The result is
        /// null when no such parameter exists.
        /// </summary>
        private IElement FindTypeForTypeParameter(IElement start, string name)
        {
            if (start == null || name == null || name.Length == 0)
                return null;
            ITypeParameter typeParameterMemberDecl = FindTypeParameter(start, name) as ITypeParameter;
            if (typeParameterMemberDecl == null)
                return null;

            typeParameterMemberDecl = GetTypeParameterFromBaseMethodIfNeeded(typeParameterMemberDecl);
            return CreateTypeParameterType(typeParameterMemberDecl);
        }
    }
}
