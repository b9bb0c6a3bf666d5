/*
 * Resolves a name written in source to the element it denotes, such as a type, namespace, alias,
 * member, indexer, master-page declaration or named parameter. Most searches try a fixed chain of
 * scopes in order, and the first scope that yields something wins. The chain runs through
 * markup-specific lookups, using/import declarations, the current and enclosing types, namespaces,
 * project-wide lookups and included files. Several guard methods (CanSearch…) decide by language
 * and position whether a member, module or static-using search applies to an expression at all.
 * _NamedArgumentsCache is shared state, created on first use, that remembers named-argument
 * parameter lookups per expression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.CodeRush.StructuralParser
{
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        /// <summary>
        /// Maps a type parameter of an overriding, explicit-interface or interface-implementing
        /// method to the type parameter at the same position on the base or implemented method. For
        /// example, if an override declares Foo&lt;T&gt; and the base declares Foo&lt;U&gt;, then T
        /// at index 0 comes back as U. In every other case the parameter is returned unchanged, and
        /// null input returns null.
        /// </summary>
        private ITypeParameter GetTypeParameterFromBaseMethodIfNeeded(ITypeParameter typeParameter)
        {
            if (typeParameter == null)
                return null;

            // Only method-level type parameters can be remapped; a parameter owned by a type is
            // returned as is.
            IMethodElement method = typeParameter.Parent as IMethodElement;
            if (method == null)
                return typeParameter;

            ITypeParameterCollection typeParameters = method.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return typeParameter;

            // Only these three kinds of method have a base declaration to map onto.
            if (!method.IsOverride &&
                !method.IsExplicitInterfaceMember &&
                !LiteModelUtils.IsInterfaceImplementedMember(method, this))
                return typeParameter;

            // An explicit Implements clause takes precedence, and only its first expression is
            // resolved; without one, the overridden or interface member is fetched through
            // GetBaseMember.
            bool implements = method.ImplementsExpressions != null && method.ImplementsExpressions.Count > 0;
            IMethodElement baseMethod = null;
            if (implements)
            {
                baseMethod = GetDeclaration(method.ImplementsExpressions[0]) as IMethodElement;
            }
            else
            {
                baseMethod = GetBaseMember(method) as IMethodElement;
            }

            if (baseMethod == null)
                return typeParameter;

            ITypeParameterCollection baseParameters = baseMethod.TypeParameters;
            // The mapping is by position, so it is only attempted when both methods declare the
            // same number of type parameters.
            if (baseParameters == null || baseParameters.Count != typeParameters.Count)
                return typeParameter;

            for (int i = 0; i < typeParameters.Count; i++)
            {
                // Compared by reference, so the parameter must be the very instance held in the
                // method's collection.
                if (typeParameters[i] == typeParameter)
                    return baseParameters[i];
            }

            return typeParameter;
        }

        private IElement CreateTypeParameterType(ITypeParameter param)
        {
            if (param == null)
                return null;

            LiteTypeElement type = null;

            ITypeParameterConstraintCollection constraints = param.Constraints;
            for (int i = 0, count = constraints.Count; i < count; i++)
            {
                ITypeParameterConstraint constraint = constraints[i];
                if (constraint != null)
                {
                    // Only the first kind-giving constraint decides; a later class or struct
                    // constraint leaves the existing element alone.
                    if (constraint is IClassTypeParameterConstraint)
                    {
                        if (type == null)
                            type = new LiteClassElement(param.Name);
                    }
                    else if (constraint is IStructTypeParameterConstraint)
                    {
                        if (type == null)
                            type = new LiteStructElement(param.Name);
                    }
                    else if (constraint is INamedTypeParameterConstraint)
                    {
                        var namedConstraint = (INamedTypeParameterConstraint)constraint;
                        ITypeReferenceExpression baseType = namedConstraint.TypeReference;
                        // The constraint is reduced to a common type reference, and only
                        // reductions that produce a LiteTypeReferenceExpression are kept; other
                        // results add no ancestor.
                        var reduced = LiteModelUtils.ReduceToCommonType(baseType);
                        var lightType = reduced as LiteTypeReferenceExpression;
                        if (lightType != null)
                        {
                            // A named constraint seen before any class or struct constraint
                            // creates a class element.
                            if (type == null)
                                type = new LiteClassElement(param.Name);
                            // The first usable named constraint becomes the primary ancestor, and
                            // each later one is added as a secondary ancestor, keeping declaration
                            // order.
                            if (type.PrimaryAncestor == null)
                                type.SetPrimaryAncestor(lightType);
                            else
                                type.AddSecondaryAncestor(lightType);
                        }
                    }
                }
            }
            // An unconstrained parameter, or one with only unusable constraints, is still modelled
            // as a class.
            if (type == null)
                type = new LiteClassElement(param.Name);

            // The element is flagged as a type parameter and given the parameter's parent and
            // source location, so scope-based lookups and navigation treat it as living where the
            // parameter is declared.
            type.IsTypeParameter = true;
            type.SetParent(param.Parent);
            if (param.FirstFile != null)
                type.AddLocation(param.FirstFile as SourceFile, param.FirstRange, param.FirstNameRange);

            return type;
        }

        /// <summary>
        /// Convenience overload that searches without the using-namespace resolution mode.
        /// </summary>
        private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInUsingDeclaration(start, expr, name, false);
        }

        /// <summary>
        /// Searches the using declarations visible at start itself. Null is returned when start is
        /// null or cannot hold root members. The resolveUsingNamespace flag is passed straight to a
        /// fresh UsingDeclarationResolver.
        /// </summary>
        private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if (start == null)
                return null;

            if (!ParserServices.SupportsRootMembers(start))
                return null;

            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.Resolve(start, expr, name);
        }

        private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInParentLevelUsingDeclaration(start, expr, name, false);
        }

        /// <summary>
        /// Walks from start's parent up to the root and asks the resolver at each level; the first
        /// non-null hit wins. Start itself is not examined here, because FindInUsingDeclaration
        /// covers that level.
        /// </summary>
        private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if (start == null)
                return null;

            if (!ParserServices.SupportsRootMembers(start))
                return null;

            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;

            for (IElement parent = start.Parent; parent != null; parent = parent.Parent)
            {
                IElement result = resolver.Resolve(parent, expr, name);
                if (result != null)
                    return result;
            }
            return null;
        }

        private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name)
        {
            return FindInFileLevelUsingDeclaration(start, expr, name, false);
        }

        /// <summary>
        /// Same guards as the other using lookups, but only the file-level using declarations of
        /// start's file are searched, through ResolveFileLevel.
        /// </summary>
        private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
        {
            if (start == null)
                return null;

            if (!ParserServices.SupportsRootMembers(start))
                return null;

            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.ResolveFileLevel(start, expr, name);
        }

        /// <summary>
        /// Returns the first hit of the ordered scope chain, or null when nothing matched.
        /// </summary>
        private IElement FindTypeOrNamespace(IElement start, string name)
        {
            IElementCollection res = FindTypesOrNamespaces(start, name, true);
            if (res != null && res.Count > 0)
                return res[0];
            return null;
        }

        /// <summary>
        /// Runs the scope chain for a type or namespace name in a fixed priority order. With
        /// breakOnFirstFound it returns as soon as one step finds something. Otherwise it keeps
        /// collecting, so the result can hold one entry per matching step, possibly the same
        /// element more than once. Null start, null name or empty name gives an empty collection,
        /// not null.
        /// </summary>
        private IElementCollection FindTypesOrNamespaces(IElement start, string name, bool breakOnFirstFound)
        {
            IElementCollection result = new IElementCollection();
            if (start == null || name == null || name == string.Empty)
                return result;

            IElement elem = null;
            // Computed once up front for the project-wide lookups near the end of the chain.
            bool caseSensitive = IsLanguageCaseSensitive(start);

            // In XAML files the xmlns alias, the control declaration and the markup extension are
            // tried in that order, and at most one of them is added. The casts to
            // IReferenceExpression yield null for other element kinds.
            if (SourceModelUtils.IsXamlFile(start.FirstFile))
            {
                elem = GetXmlnsAliasDeclaration(start as IReferenceExpression, start.FirstFile);
                if (elem == null)
                {
                    elem = FindXamlControlDeclaration(start as IReferenceExpression);
                }
                if (elem == null)
                {
                    elem = FindMarkupExtensionDeclaration(start);
                }
                if (elem != null)
                {
                    result.Add(elem);
                    if (breakOnFirstFound)
                        return result;
                }
            }

            // ASPX declarations are only considered when start's own name matches the searched
            // name.
            bool nameMatch = LiteModelUtils.NamesMatch(start, name);
            if (nameMatch)
            {
                elem = FindAspxDeclaration(start);
                if (elem != null)
                {
                    result.Add(elem);
                    if (breakOnFirstFound)
                        return result;
                }
            }

            elem = FindInUsingDeclaration(start, start as IExpression, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            // Type parameters are checked before members of the current type, so a method's T
            // shadows a nested type named T.
            elem = FindTypeForTypeParameter(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInTheCurrentType(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInTheParentTypes(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            // Using declarations of enclosing scopes come after the enclosing types, so a nested
            // or inherited type hides an alias or import of the same name.
            elem = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInTheCurrentNamespace(start, name);
            // A namespace found in the current namespace is accepted only for a source expression;
            // otherwise it is skipped and the chain continues, letting a type elsewhere win.
            if (elem != null)
            {
                if (!(elem is INamespaceElement) || LiteModelUtils.IsSourceExpression(start))
                {
                    result.Add(elem);
                    if (breakOnFirstFound)
                        return result;
                }
            }

            elem = FindInParentNamespaces(start, name);
            if (elem != null)
            {
                // Parent namespaces also accept a namespace when start sits directly inside a
                // namespace reference, for example the name in a using directive.
                if (!(elem is INamespaceElement) || LiteModelUtils.IsSourceExpression(start) || start.Parent is INamespaceReference)
                {
                    result.Add(elem);
                    if (breakOnFirstFound)
                        return result;
                }
            }

            // Using declarations are searched a second time with using-namespace resolution
            // enabled, at both parent level and file level, after the plain namespace lookups.
            elem = FindInParentLevelUsingDeclaration(start, start as IExpression, name, true);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInFileLevelUsingDeclaration(start, start as IExpression, name, true);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInDefaultNamespace(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            // Referenced namespaces can contribute several elements at once, so the break check is
            // done on the collection count.
            result.AddRange(FindInReferencedNamespaces(start, name, breakOnFirstFound));
            if (breakOnFirstFound && result.Count > 0)
                return result;

            elem = FindInReferencedToThisAssemblyNamespaces(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindElementByFullName(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            // Project elements are matched by full name with the language's case sensitivity.
            result.AddRange(FindElementsInProjectByFullName(start, name, caseSensitive));
            if (breakOnFirstFound && result.Count > 0)
                return result;

            elem = FindInsideIncludedFiles(start, name);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            elem = FindInProjectBySimpleName(start, name, caseSensitive);
            if (elem != null)
            {
                result.Add(elem);
                if (breakOnFirstFound)
                    return result;
            }

            // Global namespaces are the last resort; returning here gives the same result as
            // falling through.
            elem = FindInGlobalNamespaces(start, name);
            if (elem != null)
            {
                result.Add(elem);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Searches the project's imported namespaces, keeping only names that resolve to namespace
        /// elements in the project. The list is de-duplicated and keeps first-seen order. The
        /// search itself uses the project-level FindInReferencedNamespaces overload, with case
        /// sensitivity and namespace skipping taken from start.
        /// </summary>
        private IElement FindInReferencedToThisAssemblyNamespaces(IElement start, string name)
        {
            if (start == null || name == null || name == string.Empty)
                return null;
            // Elements with no source file cannot be tied to a project context, so they are
            // rejected before GetProject.
            if (start.Files == null || start.Files.Count == 0)
                return null;

            IProjectElement proj = GetProject(start);
            if (proj == null)
                return null;

            bool skipNamespaces = CheckSkipNamespaces(start);
            bool caseSensitive = IsLanguageCaseSensitive(start);
            StringCollection importedNamespaces = proj.ImportedNamespaces;
            StringCollection referencedNamespaces = new StringCollection();
            foreach (string namesp in importedNamespaces)
            {
                INamespaceElement nameSpaceElement = proj.FindElementByFullName(namesp) as INamespaceElement;
                if (nameSpaceElement != null)
                {
                    // A namespace imported twice is searched only once.
                    if (!referencedNamespaces.Contains(namesp))
                        referencedNamespaces.Add(namesp);
                }
            }

            var result = FindInReferencedNamespaces(proj, start, referencedNamespaces, name, caseSensitive, skipNamespaces, false);
            return result;
        }

        /// <summary>
        /// Returns the first element found by the alias-aware chain, or null. It also copes with
        /// the null that FindAliasesOrTypesOrNamespaces returns for unresolved built-in types.
        /// </summary>
        private IElement FindAliasOrTypeOrNamespace(IElement start, string name)
        {
            IElementCollection res = FindAliasesOrTypesOrNamespaces(start, name, true);
            if (res != null && res.Count > 0)
                return res[0];
            return null;
        }

        /// <summary>
        /// Adds alias resolution and built-in type keywords ahead of the ordinary type/namespace
        /// chain. A built-in type name is rewritten to its full name and looked up directly.
        /// Nothing else is tried for it, and null (not an empty collection) is returned when that
        /// full name does not resolve.
        /// </summary>
        private IElementCollection FindAliasesOrTypesOrNamespaces(IElement start, string name, bool breakOnFirstFound)
        {
            IElementCollection result = new IElementCollection();
            IElement elem = null;
            IProjectElement project = GetProject(start);
            if (project != null)
            {
                if (project.IsBuiltInType(start, name))
                {
                    name = project.GetFullTypeName(start, name);
                    elem = FindElementByFullName(start, name);
                    if (elem != null)
                    {
                        result.Add(elem);
                        return result;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // An alias stops the search regardless of breakOnFirstFound, so it hides any type or
            // namespace of the same name.
            elem = FindAlias(start, name);
            if (elem != null)
            {
                result.Add(elem);
                return result;
            }

            var colRes = FindTypesOrNamespaces(start, name, breakOnFirstFound);
            if (colRes != null)
                result.AddRange(colRes);

            return result;
        }

        /// <summary>
        /// Member lookup with no argument list; constructors are then removed by inverting a
        /// constructor filter.
        /// </summary>
        private IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name)
        {
            IElementCollection c = FindAllMembers(start, expr, null, name);
            InversionFilter filter = new InversionFilter(new ConstructorFilter());
            return ElementCollector.CollectElements(c, filter);
        }

        /// <summary>
        /// Searches the file's imports whose full name resolves to a type element, in import order,
        /// and returns the first non-empty set of members named name. Nested types are filtered out
        /// of that set. Invalid input gives null; no imports or no hit gives
        /// IElementCollection.Empty.
        /// </summary>
        private IElementCollection FindMembersInImportedTypes(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            if (start == null || name == null || name == string.Empty)
                return null;

            IProjectElement proj = GetProject(start);
            if (start.Files == null || start.Files.Count == 0)
                return null;

            ISourceFile fileE = start.Files[0];
            if (proj == null)
                return null;

            StringCollection imports = GetFileImportedNamespaces(proj, fileE);
            if (imports == null || imports.Count == 0)
                return IElementCollection.Empty;

            bool caseSensitive = IsLanguageCaseSensitive(start);
            int Count = imports.Count;
            for (int i = 0; i < Count; i++)
            {
                string namespacePath = imports[i];
                // Imports that resolve to namespaces or fail to resolve are skipped, because the
                // cast to ITypeElement yields null.
                ITypeElement ctrElement = FindElementByFullName(proj, namespacePath, caseSensitive) as ITypeElement;
                if (ctrElement != null)
                {
                    IElementCollection containerMembers = FindAllMembers(ctrElement, expr, arguments, name, filterByArguments, resolveMethodGroup);
                    if (containerMembers != null && containerMembers.Count != 0)
                    {
                        containerMembers = new InversionFilter(ElementFilters.Type).Apply(containerMembers);
                        if (containerMembers != null && containerMembers.Count != 0)
                            return containerMembers;
                    }
                }
            }

            return IElementCollection.Empty;
        }

        /// <summary>
        /// Returns the modules of the file's imported namespaces that carry the given name. The
        /// first import that yields a match wins, and imports are walked from last to first, so a
        /// later import takes precedence over an earlier one.
        /// </summary>
        private IElementCollection FindModulesInReferencedNamespaces(IElement start, string name)
        {
            if (start == null || string.IsNullOrEmpty(name))
                return null;
            if (start.Files == null || start.Files.Count == 0)
                return null;

            ISourceFile fileE = start.Files[0];
            if (fileE == null)
                return null;

            IProjectElement proj = GetProject(start);
            if (proj == null)
                return null;

            StringCollection imports = GetFileImportedNamespaces(proj, fileE);
            if (imports == null || imports.Count == 0)
                return IElementCollection.Empty;

            bool caseSensitive = IsLanguageCaseSensitive(start);
            // Matching honours the language's case sensitivity.
            ElementNameFilter nameFilter = new ElementNameFilter(name, caseSensitive);
            int Count = imports.Count;
            for (int i = Count - 1; i >= 0; i--)
            {
                string namespacePath = imports[i];
                INamespaceElement ctrElement = FindElementByFullName(proj, namespacePath, caseSensitive) as INamespaceElement;
                if (ctrElement != null)
                {
                    IElementCollection containerMembers = GetModules(ctrElement);
                    if (containerMembers != null && containerMembers.Count != 0)
                    {
                        containerMembers = nameFilter.Apply(containerMembers);
                        if (containerMembers != null && containerMembers.Count != 0)
                            return containerMembers;
                    }
                }
            }

            return IElementCollection.Empty;
        }

        /// <summary>
        /// Like the module search above, but returns members of modules found through the file's
        /// imported namespaces. Imports are again walked from last to first, and only those
        /// resolving to namespace elements are searched.
        /// </summary>
        private IElementCollection FindModuleMembersInReferencedNamespaces(IElement start, string name)
        {
            if (start == null || name == null || name == string.Empty)
                return null;

            IProjectElement proj = GetProject(start);
            if (start.Files == null || start.Files.Count == 0)
                return null;

            ISourceFile fileE = start.Files[0];
            if (proj == null)
                return null;

            StringCollection imports = GetFileImportedNamespaces(proj, fileE);
            if (imports == null || imports.Count == 0)
                return IElementCollection.Empty;

            bool caseSensitive = IsLanguageCaseSensitive(start);
            int Count = imports.Count;
            for (int i = Count - 1; i >= 0; i--)
            {
                string namespacePath = imports[i];
                IElement ctrElement = FindElementByFullName(proj, namespacePath, caseSensitive);
                if (ctrElement != null)
                {
                    IElementCollection containerMembers = null;
                    if (ctrElement is INamespaceElement)
                    {
                        containerMembers = FindModuleMembers(start, ctrElement, name, caseSensitive);
                    }

                    if (containerMembers != null && containerMembers.Count > 0)
                        return containerMembers;
                }
            }
            return IElementCollection.Empty;
        }

        /// <summary>
        /// Defaults to no argument filtering and to resolving method groups.
        /// </summary>
        private IElementCollection FindAllMembers(IElement start, IExpression expr, IExpressionCollection arguments, string name)
        {
            return FindAllMembers(start, expr, arguments, name, false, true);
        }

        /// <summary>
        /// True when expr is the name qualifier of its enclosing member or lies anywhere inside it.
        /// The CanSearch guards use this to switch off searches that do not apply to that
        /// qualifier.
        /// </summary>
        private bool IsInsideNameQualifier(IExpression expr)
        {
            if (expr == null)
                return false;

            IMemberElement member = expr.ParentMember;
            if (member == null)
                return false;

            IExpression nameQualifierE = member.NameQualifier;
            if (nameQualifierE == null)
                return false;

            return expr == nameQualifierE || expr.IsParentedBy(nameQualifierE);
        }

        /// <summary>
        /// Looks in the enclosing type, then its base hierarchy, then the outer types, and returns
        /// the first non-empty result. The outer-type result is returned as is, so it may be empty
        /// or null.
        /// </summary>
        private IElementCollection FindAllMembers(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool filterByArguments, bool resolveMethodGroup)
        {
            if (start == null || name == null || name == string.Empty)
                return null;

            IElementCollection containerMembers = new IElementCollection();

            containerMembers = FindMembersInTheCurrentType(start, expr, arguments, name, filterByArguments, resolveMethodGroup);
            if (containerMembers != null && containerMembers.Count != 0)
                return containerMembers;

            containerMembers = FindMembersInHierarchy(start, expr, arguments, name, filterByArguments, resolveMethodGroup);
            if (containerMembers != null && containerMembers.Count != 0)
                return containerMembers;

            containerMembers = FindMembersInOuterTypes(start, expr, arguments, name);

            return containerMembers;
        }

        /// <summary>
        /// Same lookup as the two-argument overload, but a found generic element is activated
        /// against expr, so its type arguments apply.
        /// </summary>
        private IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name)
        {
            IElement e = FindInsideIncludedFiles(start, name);
            if (e != null)
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, e, expr);
            return null;
        }

        /// <summary>
        /// Looks name up inside files included by start's first file. In C++ an element with no
        /// project falls back to the active project.
        /// </summary>
        private IElement FindInsideIncludedFiles(IElement start, string name)
        {
            if (start == null || name == null || name == string.Empty)
                return null;

            IProjectElement proj = GetProject(start);
            if (proj == null)
            {
                if (ParserServices.IsInCPlusPlus(start))
                    proj = SourceModelService.ActiveProject;
            }
            if (proj == null)
                return null;

            // Without a source file the include lookup is given an empty file name.
            if (start.Files == null || start.Files.Count == 0)
                return proj.FindElementInsideIncludes(string.Empty, name);

            ISourceFile fileE = start.Files[0];
            return proj.FindElementInsideIncludes(fileE.Name, name);
        }

        /// <summary>
        /// A member counts as an interface member when its own name is a qualified name in its
        /// language, as with an explicitly implemented member. FindIndexer uses this to skip such
        /// properties.
        /// </summary>
        private bool IsInterfaceMember(IMemberElement member)
        {
            if (member == null)
                return false;

            string memberName = member.Name;
            if (memberName == null || memberName.Length == 0)
                return false;

            string language = LanguageService.GetLanguageID(member);
            return LanguageService.IsQualifiedName(memberName, language);
        }

        /// <summary>
        /// Finds System.Reflection.DefaultMemberAttribute on the type by resolving each attribute's
        /// declaration and comparing its full name. It returns the attribute's first argument when
        /// that is a primitive expression. A non-string value yields null from the cast, and no
        /// matching attribute yields string.Empty.
        /// </summary>
        private string GetDefaultMemberName(ITypeElement type)
        {
            if (type == null)
                return string.Empty;

            IAttributeElementCollection attrs = type.Attributes;
            if (attrs == null)
                return string.Empty;

            foreach (IAttributeElement attribute in attrs)
            {
                if (attribute != null)
                {
                    IElement attrRef = FindFirstElementDeclaration(attribute);
                    if (attrRef != null && attrRef.FullName == ("System.Reflection.DefaultMemberAttribute"))
                    {
                        IExpressionCollection args = attribute.Arguments;
                        if (args != null && args.Count != 0)
                        {
                            IPrimitiveExpression primitiveExpr = args[0] as IPrimitiveExpression;
                            if (primitiveExpr != null)
                            {
                                String name = primitiveExpr.Value as string;
                                return name;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Finds the indexer that fits arguments among the type's own members. Private members are
        /// dropped unless start is inside the type or one of its outer types. Members are copied
        /// into a new collection first so that filtering never alters type.Members.
        /// </summary>
        private IElement FindIndexerInType(IElement start, ITypeElement type, IExpressionCollection arguments)
        {
            if (type == null || type.Members == null || arguments == null)
                return null;

            IElementCollection nonPrivateMembers = new IElementCollection();
            nonPrivateMembers.AddRange(type.Members);

            if (!IsParentOrOuterType(start, type))
                nonPrivateMembers = ElementFilters.NonPrivateMember.Apply(nonPrivateMembers);

            string defaultName = GetDefaultMemberName(type);
            return FindIndexer(nonPrivateMembers, defaultName, arguments);
        }

        /// <summary>
        /// Collects indexed properties that are not interface-qualified and picks them by the
        /// default member name, falling back to "Item". Overload resolution against arguments then
        /// runs, and the first survivor is returned. For example, [DefaultMember("Cells")] with an
        /// indexed Cells(int) property and one int argument yields Cells.
        /// </summary>
        private IElement FindIndexer(IElementCollection members, string name, IExpressionCollection arguments)
        {
            if (members == null)
                return null;

            IElementCollection indexers = new IElementCollection();
            foreach (IElement member in members)
            {
                IPropertyElement propertyE = member as IPropertyElement;
                if (propertyE != null)
                {
                    if (propertyE.IsIndexed && !IsInterfaceMember(propertyE))
                        indexers.Add(propertyE);
                }
            }

            IElementCollection resultIndexers = LiteModelUtils.FindElements((ICollection)indexers, name);
            if (resultIndexers == null || resultIndexers.Count == 0)
                resultIndexers = LiteModelUtils.FindElements((ICollection)indexers, "Item");

            // SkipOverloadResolution is turned off so that candidates are ranked against the
            // argument list, not just counted.
            MemberWithParametersFilter filter = new MemberWithParametersFilter(this, arguments, null, true);
            filter.SkipOverloadResolution = false;
            resultIndexers = filter.Apply(resultIndexers);

            if (resultIndexers == null || resultIndexers.Count == 0)
                return null;
            return resultIndexers[0];
        }

        /// <summary>
        /// Walks the enclosing or current type's resolved base types, in the order
        /// ResolveAllBaseTypes gives them, and returns the first indexer match. Start is passed as
        /// null, so the per-type private-member rule decides visibility without a caller position.
        /// </summary>
        private IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments)
        {
            if (type == null || arguments == null)
                return null;

            ITypeElement parent = GetParentOrCurrentType(type);
            ITypeElement[] soFarProcessed = ResolveAllBaseTypes(parent);
            if (soFarProcessed == null || soFarProcessed.Length == 0)
                return null;

            foreach (ITypeElement currentType in soFarProcessed)
            {
                IElement result = FindIndexerInType(null, currentType, arguments);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Resolves a type reference name to at most one declaration: a type parameter first, then
        /// an alias, type or namespace. A dynamic reference yields an empty collection.
        /// </summary>
        private IElementCollection FindDeclarationsForTypeReference(ITypeReferenceExpression typeRef, string name)
        {
            IElementCollection result = new IElementCollection();

            if (((typeRef).IsDynamic))
                return result;

            IElement elem = FindTypeParameter(typeRef, name);
            if (elem != null)
            {
                result.Add(elem);
                return result;
            }

            elem = FindAliasOrTypeOrNamespace(typeRef, name);
            if (elem != null)
            {
                result.Add(elem);
                return result;
            }

            return result;
        }

        /// <summary>
        /// For a reference whose parent is a LiteFieldElement linked to a markup node, finds the
        /// declaration named name in the master page. The master page comes from the page
        /// directive's MasterPageFile attribute. Any missing link in that chain yields null.
        /// </summary>
        private IElement FindMasterDeclaration(IExpression expr, string name)
        {
            if (expr == null || name == null || name.Length == 0)
                return null;

            if (((IElement)expr).Files == null || ((IElement)expr).Files.Count == 0)
                return null;

            SourceFile sourceFile = ((IElement)expr).Files[0] as SourceFile;
            if (sourceFile == null)
                return null;

            IFieldElement parentField = ((IElement)expr).Parent as IFieldElement;
            if (parentField == null)
                return null;

            if (!(parentField is LiteFieldElement) || ((LiteFieldElement)parentField).NodeLink == null)
                return null;

            PageDirective page = sourceFile.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            if (page == null)
                return null;

            HtmlAttribute masterPageAttr = page.Attributes["MasterPageFile"];
            if (masterPageAttr == null)
                return null;

            String fileName = masterPageAttr.Value;
            ProjectElement proj = sourceFile.Project as ProjectElement;
            if (proj == null)
                return null;

            // The attribute value is turned into a full path through the project, and the master
            // file's snapshot elements are then searched with the language's case sensitivity.
            fileName = proj.GetFullPath(fileName);
            IElementCollection masterPageCollection = proj.SourceModel.GetFileSnapshotList(fileName);
            bool caseSensitive = IsLanguageCaseSensitive(expr);
            IElement masterDeclaration = LiteModelUtils.FindElement((ICollection)masterPageCollection, name, caseSensitive);
            if (masterDeclaration == null)
                return null;

            return masterDeclaration;
        }

        /// <summary>
        /// Decides whether member lookup applies inside markup. It returns false in only two cases:
        /// an ASPX tag variable that is not run at server, or an HTML attribute whose parent tag
        /// has no runat attribute. Every other position, and any Razor file, allows the search.
        /// </summary>
        private bool CheckMemberSearchInTags(IExpression expr)
        {
            if (expr == null)
                return false;

            IElement aspxVarOrAttr = GetParentAspxVariableOrHtmlAttribute(expr);
            if (aspxVarOrAttr == null)
                return true;

            if (SourceModelUtils.IsRazorFile(((IElement)expr).FirstFile))
                return true;

            IBaseVariable aspxVar = aspxVarOrAttr as IBaseVariable;
            HtmlAttribute htmlAttr = aspxVarOrAttr as HtmlAttribute;
            if (aspxVar == null && htmlAttr == null)
                return true;

            if (aspxVar != null && !aspxVar.IsAspxTag)
                return true;

            if (aspxVar != null && aspxVar.IsRunAtServer)
                return true;

            if (htmlAttr != null)
            {
                var parentTag = htmlAttr.Parent as HtmlElement;
                if (parentTag == null)
                    return true;
                if (parentTag.Attributes["runat"] != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Member search is refused inside the enclosing type's own base-type list. For example, in
        /// class A : B, resolving B must not look among A's members. The markup rules above are
        /// applied first.
        /// </summary>
        private bool CanSearchMembers(IExpression expr)
        {
            if (expr == null)
                return false;
            if (!CheckMemberSearchInTags(expr))
                return false;

            ITypeElement parentType = expr.ParentType;
            if (parentType == null)
                return true;

            ITypeReferenceExpression primaryAncestor = parentType.PrimaryAncestor;
            if (IsBaseTypeReference(primaryAncestor, expr))
                return false;

            ITypeReferenceExpressionCollection secondaryAncestors = parentType.SecondaryAncestors;
            if (secondaryAncestors != null)
            {
                int rCount = secondaryAncestors.Count;
                for (int i = 0; i < rCount; i++)
                {
                    if (IsBaseTypeReference(secondaryAncestors[i], expr))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Static usings are searched only in C# when the configured Visual Studio version is at
        /// least VS2015, and never inside a member's name qualifier.
        /// </summary>
        private bool CanSearchMembersInStaticUsings(IExpression expr)
        {
            if (expr == null)
                return false;

            if (IsInsideNameQualifier(expr))
                return false;

            return ParserServices.IsInCSharp(expr) && ParserServices.VSSettingsService.VersionAtLeast(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2015);
        }

        /// <summary>
        /// Module members are searched in Visual Basic, and in C++ only for marked-type
        /// expressions, never inside a name qualifier.
        /// </summary>
        private bool CanSearchModuleMembers(IExpression expr)
        {
            if (expr == null)
                return false;

            if (IsInsideNameQualifier(expr))
                return false;

            if (IsInVisualBasic(expr))
                return true;

            if (ParserServices.IsInCPlusPlus(expr) && ((expr)).ElementType == LanguageElementType.MarkedType)
                return true;

            return false;
        }

        /// <summary>
        /// Module search applies only to an unqualified Visual Basic element reference. For
        /// example, bare Foo qualifies but x.Foo does not, because x.Foo has a Source.
        /// </summary>
        private bool CanSearchModules(IExpression expr)
        {
            IElementReferenceExpression reference = expr as IElementReferenceExpression;
            if (reference == null)
                return false;

            if (!IsInVisualBasic(reference))
                return false;

            if (reference is IWithSource && ((IWithSource)reference).Source != null)
                return false;

            return true;
        }

        /// <summary>
        /// True when expr is the base type reference itself or nested inside it, such as a type
        /// argument of a generic base.
        /// </summary>
        private bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr)
        {
            if (typeRef == null)
                return false;

            if (expr == typeRef || expr.IsParentedBy(typeRef))
                return true;

            return false;
        }

        /// <summary>
        /// Accepts either the initializer itself or an element directly beneath it, so both the
        /// whole named argument and its parts map to the same initializer.
        /// </summary>
        private IAttributeVariableInitializer GetAttributeVariableInitializer(IElement element)
        {
            if (element == null)
                return null;
            if (element is IAttributeVariableInitializer)
                return (IAttributeVariableInitializer)element;

            return element.Parent as IAttributeVariableInitializer;
        }

        /// <summary>
        /// True only for the named argument as a whole or its left side (the name), not for its
        /// value expression.
        /// </summary>
        private bool IsReferenceOnNamedParam(IElement element)
        {
            IAttributeVariableInitializer namedParam = GetAttributeVariableInitializer(element);
            if (namedParam == null)
                return false;

            return namedParam == element || ((IBinaryOperatorExpression)namedParam).LeftSide == element;
        }

        /// <summary>
        /// Looks up the enclosing element via GetParent with the Statement and NamespaceReference
        /// element types. Only a method call expression or method call statement yields its Source,
        /// meaning the called method's reference; anything else returns null.
        /// </summary>
        private IExpression GetParentMethodReference(IExpression expr)
        {
            if (expr == null)
                return null;

            IElement parentMethod = expr.GetParent(LanguageElementType.Statement, LanguageElementType.NamespaceReference);
            if (parentMethod == null)
                return null;

            if (parentMethod is IMethodCallExpression)
                return ((IWithSource)(IMethodCallExpression)parentMethod).Source;

            if (parentMethod is IMethodCallStatement)
                return ((IWithSource)(IMethodCallStatement)parentMethod).Source;

            return null;
        }

        /// <summary>
        /// Matches the named argument's left-side name against the method's parameters with a
        /// case-sensitive comparison, and returns the first parameter with that name.
        /// </summary>
        private IElement FindParameterInMethodByArgument(IMethodElement method, IExpression expr)
        {
            if (method == null || expr == null)
                return null;

            IAttributeVariableInitializer namedParam = GetAttributeVariableInitializer(expr);
            if (namedParam == null || ((IBinaryOperatorExpression)namedParam).LeftSide == null)
                return null;

            String name = ((IElement)((IBinaryOperatorExpression)namedParam).LeftSide).Name;
            for (int i = 0; i < (((IWithParameters)method).Parameters).Count; i++)
            {
                IParameterElement currentParam = (((IWithParameters)method).Parameters)[i];
                if (currentParam != null)
                {
                    if (string.Compare(name, ((IElement)currentParam).Name, false) == 0)
                        return currentParam;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the name in a named argument to the parameter of the called method, caching the
        /// result per expression. Null is stored before resolving the method, so a lookup that
        /// re-enters for the same expression gets null instead of recursing. Null outcomes are
        /// cached too and served on later calls.
        /// </summary>
        private IElement FindParameterForAttributeVariableInitializer(IExpression expr)
        {
            if (IsReferenceOnNamedParam(expr) == false)
                return null;

            IExpression methodRefExpr = GetParentMethodReference(expr);
            if (methodRefExpr == null)
                return null;

            if (_NamedArgumentsCache == null)
                _NamedArgumentsCache = new Hashtable();

            if (_NamedArgumentsCache.Contains(expr))
                return _NamedArgumentsCache[expr] as IElement;

            _NamedArgumentsCache.Add(expr, null);
            IMethodElement methodE = FindFirstElementDeclaration(methodRefExpr) as IMethodElement;
            IElement element = (methodE != null) ? FindParameterInMethodByArgument(methodE, expr) : null;
            _NamedArgumentsCache[expr] = element;
            return element;
        }

        /// <summary>
        /// Searches namespace scopes for members: the current namespace, then parent namespaces,
        /// then enclosing using declarations, then the default namespace. Each namespace result is
        /// activated and filtered by arguments. With needToApplyExtensiveSearch false, the first
        /// scope that found candidates ends the search even if filtering leaves nothing.
        /// </summary>
        private IElementCollection FindMembersInNamespaces(IElement start, IExpression expr, IExpressionCollection arguments, string name, bool needToApplyExtensiveSearch, bool filterByParameters)
        {
            if (start == null || expr == null || string.IsNullOrEmpty(name))
                return null;

            ISourceFile file = start.FirstFile;
            // A name that is a key in the file's alias table is left to alias resolution, so no
            // namespace search runs.
            if (file != null && file.AliasHash != null && file.AliasHash.ContainsKey(name))
                return null;

            IElementCollection result = FindMembersInTheCurrentNamespace(start, name);
            if (result != null && result.Count != 0)
            {
                result = ActivateAndFilterByArguments(result, expr, arguments, filterByParameters, false);
                if ((result != null && result.Count > 0) || !needToApplyExtensiveSearch)
                    return result;
            }

            result = FindMembersInParentNamespaces(start, name);
            if (result != null && result.Count != 0)
            {
                result = ActivateAndFilterByArguments(result, expr, arguments, filterByParameters, false);
                if ((result != null && result.Count > 0) || !needToApplyExtensiveSearch)
                    return result;
            }

            // A hit through enclosing using declarations returns that single element, activated
            // for expr, without argument filtering.
            IElement element = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
            if (element != null)
            {
                element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
                result = new IElementCollection();
                result.Add(element);
                return result;
            }

            result = FindMembersInTheDefaultNamespace(start, name);
            if (result != null && result.Count != 0)
            {
                result = ActivateAndFilterByArguments(result, expr, arguments, filterByParameters, false);
                if ((result != null && result.Count > 0) || !needToApplyExtensiveSearch)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// For an element inside a query expression, finds the element with the same name range in
        /// the query's translated form. Null comes back when there is no translation, when the
        /// translation is itself a query, when the element already lies inside the translation, or
        /// when the name range is empty.
        /// </summary>
        private IElement FindElementInQueryTranslation(IElement element)
        {
            if (element == null)
                return null;

            IQueryExpression query = element.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
            if (query == null)
                return null;

            IExpression queryTranslationE = ((IQueryExpression)query).Translation;
            if (queryTranslationE == null || (queryTranslationE is IQueryExpression) || element.IsParentedBy(queryTranslationE))
                return null;

            if (element.FirstNameRange.IsEmpty)
                return null;

            IElement targetE = FindChildByNameRange(queryTranslationE, element.FirstNameRange);
            // Finding the element itself again, under the same parent, means no separate
            // translated counterpart exists.
            if (targetE == null || ((targetE == element) && (targetE.Parent == element.Parent)))
                return null;
            return targetE;
        }
    }
}
