/*
 * Resolves the declared or inferred types of code-model elements and runs the lookups that depend
 * on them: fallbacks for qualified expressions, indexers, member prototypes and extern members,
 * implicit types of locals, lambda parameters and query identifiers, foreach element types,
 * typedef types, base types and base members. Most requests pass through
 * ResolveElementTypeInternal, which consults the resolving cache and then calls
 * DoResolveElementType, which in turn relies on ResolveElementTypeDeclaration's chain of
 * fallbacks. Implicit types and base types are memoized in the shared _ImplicitElements and
 * _BaseTypesCache tables, and access to those tables happens under lock(this). Many helpers
 * recurse over base types and carry a Hashtable of visited full names so that cyclic or repeated
 * ancestors are not walked twice.
 */
namespace DevExpress.CodeRush.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {
        /// <summary>
        /// Returns the primary lookup's result when it found anything, and otherwise builds a fresh
        /// collection from two fallbacks, so the caller never gets null. The first fallback looks
        /// the whole reference up by full signature. The second maps a Visual Basic backing-field
        /// name onto its auto-implemented property.
        /// </summary>
        private IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, IExpressionCollection arguments, out IElement sourceType, bool filterByArguments, bool resolveMethodGroup) {
            IElementCollection foundElements = FindQualifiedExpressionDeclaration(expression, arguments, out sourceType, filterByArguments, resolveMethodGroup);
            if (foundElements != null && foundElements.Count > 0) {
                return foundElements;
            }
            foundElements = new IElementCollection();
            // The full-name lookup runs only for reference expressions with clean references, and
            // a hit counts only when it is a type or a namespace. A member found this way is
            // discarded.
            if (expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression)) {
                IReferenceExpression referenceExpression = (IReferenceExpression)expression;
                string signature = referenceExpression.FullSignature;
                IElement element = FindElementByFullName(expression, signature);
                if (element != null && ElementFilters.IsTypeOrNamespace(element))
                    foundElements.Add(element);
            }
            // This runs only when the full-name fallback produced nothing, so a type or namespace
            // match takes precedence over the backing-field mapping.
            if (foundElements.Count == 0 && IsBasicFieldReferenceExpression(expression)) {

                // Strips the leading underscore, so a reference named "_Count" looks up
                // declarations named "Count" in the expression's own context.
                IElementCollection members = FindDeclarations(expression, expression, arguments, expression.Name.Substring(1));
                // Exactly one match is required. Zero matches or several (for example overloads)
                // leave the result empty, as does a single match that is not an auto-implemented
                // property.
                if (members != null && members.Count == 1) {
                    IPropertyElement basicProperty = members[0] as IPropertyElement;
                    if (basicProperty != null && basicProperty.IsAutoImplemented) {
                        foundElements.AddRange(members);
                    }
                }
            }
            return foundElements;
        }

        /// <summary>
        /// True only for a non-null expression inside Visual Basic code whose non-empty name starts
        /// with an underscore.
        /// </summary>
        private bool IsBasicFieldReferenceExpression(IExpression expression) {
            if (expression == null) {
                return false;
            }

            if (!IsInVisualBasic(expression)) {
                return false;
            }

            if (string.IsNullOrEmpty(expression.Name)) {
                return false;
            }
            return expression.Name.StartsWith(@"_");
        }

        /// <summary>
        /// Tries three sources in order and returns the first hit: indexers declared in the type
        /// itself, then indexers in its hierarchy, then an indexer derived from the type's
        /// enumerable shape. A null type or argument list short-circuits to null.
        /// </summary>
        private IElement FindIndexer(IElement start, ITypeElement type, IExpressionCollection arguments) {
            if (type == null || arguments == null)
                return null;

            IElement element = FindIndexerInType(start, type, arguments);

            if (element != null) {
                return element;
            }


            element = FindIndexerInHierarchy(type, arguments);
            if (element != null) {
                return element;
            }

            if (TryToResolveEnumerableIndexer(start, type, arguments, out element)) {
                return element;
            }
            return null;
        }
        /// <summary>
        /// Returns the first member whose resolved element type is the very same element instance
        /// as type, compared by reference. It returns null when type is null or nothing matches.
        /// members must not be null.
        /// </summary>
        private IElement FindMemberByReturnType(IElementCollection members, IElement type) {
            if (type == null)
                return null;

            for (int i = 0, j = members.Count; i < j; i++) {
                IElement resolvedType = ResolveElementTypeInternal(members[i]);
                if (resolvedType == type)
                    return members[i];
            }
            return null;
        }
        /// <summary>
        /// Follows a chain of lookups from the file's project, through the project's disk-file
        /// counterpart of this file and the project's source-model cache, to that file's
        /// FileReferencesCache entry. It returns the entry's lite elements, or null at the first
        /// missing link.
        /// </summary>
        private IElementCollection GetFileRootLiteElements(ISourceFile file) {

            if (file == null)
                return null;

            IProjectElement project = file.Project;
            if (project == null)
                return null;

            // The FileTables lookup is keyed by the project's disk file, so the incoming file is
            // swapped for that counterpart before indexing.
            file = project.FindDiskFile(file);
            if (file == null)
                return null;

            ProjectSourceModelCache smCache = project.SourceModel as ProjectSourceModelCache;
            if (smCache == null || smCache.FileTables == null)
                return null;

            FileReferencesCache fileCache = smCache.FileTables[file] as FileReferencesCache;
            if (fileCache == null)
                return null;

            return fileCache.LiteElements;
        }
        /// <summary>
        /// Walks the same cache chain as GetFileRootLiteElements, with one difference: a file that
        /// belongs to no project is searched through its own children instead of returning null.
        /// </summary>
        private IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member) {
            if (file == null || member == null)
                return null;

            IProjectElement project = file.Project;
            if (project == null)
                return FindPrototypes(file.Children, member);

            file = project.FindDiskFile(file);
            if (file == null)
                return null;

            ProjectSourceModelCache smCache = project.SourceModel as ProjectSourceModelCache;
            if (smCache == null || smCache.FileTables == null)
                return null;

            FileReferencesCache fileCache = smCache.FileTables[file] as FileReferencesCache;
            if (fileCache == null)
                return null;

            return FindPrototypes(fileCache.LiteElements, member);
        }
        /// <summary>
        /// Appends to members without clearing it first. Callers pass a freshly created collection.
        /// </summary>
        private void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {
            // first go through all extern blocks
            CollectPrototypeMembersFromExterns(members, children, signature);
            // then go through the root children to include any members that are declared outside of an extern block
            CollectRootPrototypeMembers(members, children, signature);
        }
        /// <summary>
        /// Picks out the extern blocks among the given children and adds, from each block's
        /// children, the elements whose signature matches. Nothing is added when the filter returns
        /// null or finds no blocks.
        /// </summary>
        private void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature) {
            ElementFilterBase filter = new ElementTypeFilter((LanguageElementType)LanguageElementType.ExternBlock);
            IElementCollection externs = filter.Apply(children);
            if (externs == null) {
                return;
            }
            for (int i = 0, j = externs.Count; i < j; i++) {
                IElement externBlock = externs[i];
                IElementCollection matchingElements = LiteModelUtils.FindElements(externBlock.Children, signature);
                if (matchingElements != null && matchingElements.Count > 0) {
                    members.AddRange(matchingElements);
                }
            }
        }
        private void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {

            IElementCollection rootMembers = LiteModelUtils.FindElements(children, signature);
            if (rootMembers != null && rootMembers.Count > 0) {
                members.AddRange(rootMembers);
            }
        }
        /// <summary>
        /// Collects candidates by the member's signature part, keeps only member prototypes and
        /// extern members, and lets FindMatchingMembers choose those that correspond to member. It
        /// returns null for empty input, when no candidate is found, or when matching returns null.
        /// </summary>
        private IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member) {
            if (children == null || children.Count == 0 || member == null)
                return null;

            // Filter prototypes only
            string signature = LiteModelUtils.GetSignaturePart(member);

            IElementCollection protos = new IElementCollection();
            CollectPrototypeMembers(protos, children, signature);
            if (protos.Count == 0)
                return null;

            // A candidate survives if it is a member prototype or an extern member. Ordinary
            // definitions that share the signature are dropped here.
            System.Predicate<IElement> predicate = element => {
                bool isMemberPrototype = element.ElementType == LanguageElementType.MemberPrototype;
                return isMemberPrototype || ElementFilters.IsExternMember(element);
            };

            PredicateElementFilter filter = new PredicateElementFilter(predicate);
            protos = filter.Apply(protos);

            IElementCollection matches = FindMatchingMembers(protos, member);

            if (matches == null) {
                return null;
            }

            // Converting through typeof(IMemberElement) yields a typed array, which makes the cast
            // to IMemberElement[] valid.
            return (IMemberElement[])matches.ToArray(typeof(IMemberElement));
        }
        /// <summary>
        /// Searches only the nearest enclosing namespace and returns null when the member has none.
        /// </summary>
        private IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member) {

            if (member == null)
                return null;

            INamespaceElement parentNamespace = GetParentNamespace(member);
            if (parentNamespace == null)
                return null;

            return FindPrototypes(parentNamespace.Children, member);
        }
        /// <summary>
        /// Walks outward from the nearest enclosing namespace and returns the results of the first
        /// level that yields any prototypes. A match in an inner namespace therefore hides matches
        /// further out.
        /// </summary>
        private IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member) {
            if (member == null)
                return null;

            INamespaceElement parentNamespace = GetParentNamespace(member);
            while (parentNamespace != null) {
                IMemberElement[] protos = FindPrototypes(parentNamespace.Children, member);

                if (protos != null && protos.Length > 0)
                    return protos;

                parentNamespace = GetParentNamespace(parentNamespace);
            }
            return null;
        }
        /// <summary>
        /// When the member has no project, only its first file is searched. Otherwise every project
        /// disk file returned by the name filter is searched, and all hits are merged. With a
        /// project the result is an empty array rather than null when nothing is found.
        /// </summary>
        private IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member) {
            if (member == null)
                return null;

            IProjectElement project = GetProject(member);
            if (project == null)
                return FindPrototypesInFile(member.FirstFile, member);

            // Find a file with a prototype
            IElementCollection protos = new IElementCollection();
            FilteredSourceFile[] files = project.FilterDiskFiles(member.Name);
            if (files != null && files.Length > 0) {
                foreach (FilteredSourceFile filteredFile in files) {
                    ISourceFile file = filteredFile.File;
                    IMemberElement[] array = FindPrototypesInFile(file, member);
                    if (array != null && array.Length > 0) {
                        protos.AddRange(array);
                    }
                }
            }
            return (IMemberElement[])protos.ToArray(typeof(IMemberElement));
        }

        /// <summary>
        /// Returns a clone of the lite element carrying the const, volatile or const-volatile flag
        /// of the declaring member, so the shared resolved element itself is not modified. In every
        /// other case, including non-lite input and a failed clone, the input is returned
        /// unchanged, and null stays null.
        /// </summary>
        private IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement) {
            LiteMemberElement lite = liteElement as LiteMemberElement;

            Member member = languageElement as Member;
            if (lite == null || member == null)
                return liteElement;

            LanguageElementType type = member.ElementType;

            if (type != LanguageElementType.Const &&
                type != LanguageElementType.Volatile &&
                type != LanguageElementType.ConstVolatile) {
                return liteElement;
            }

            LiteMemberElement clone = lite.Clone() as LiteMemberElement;
            if (clone == null)
                return liteElement;

            switch (type) {
                case LanguageElementType.Const:
                    clone.IsConst = true;
                    break;
                case LanguageElementType.Volatile:
                    clone.IsVolatile = true;
                    break;
                case LanguageElementType.ConstVolatile:
                    clone.IsConstVolatile = true;
                    break;
            }

            // The original's parent is attached to the clone so that it sits at the same place in
            // the tree.
            IElement parent = liteElement.Parent;
            if (parent != null)
                clone.SetParent(parent);

            return clone;
        }
        /// <summary>
        /// Tries a fixed sequence of strategies and stops at the first that succeeds: enum members,
        /// explicit type references, generic types, resolution from a resolve point, the untyped
        /// Visual Basic property case, lookup by simple name, implicit typing, the Option Strict
        /// Off case for variables and parameters, and finally typedef resolution. Each successful
        /// path except the early returns goes through AddFlagsIfNeeded.
        /// </summary>
        private IElement ResolveElementTypeDeclaration(IElement element) {
            if (element == null)
                return null;

            // The type of an enum member is the enumeration that contains it.
            if (element is IEnumElement)
                return element.Parent;

            ITypeReferenceExpression elementType = element is IDependencyMember ? GetDependencyMemberType((IDependencyMember)element) : LiteModelUtils.GetElementType(element);
            // A type reference that has an element type is returned as is, without being resolved
            // to a declaration.
            if (elementType != null && elementType.HasElementType)
                return elementType;

            IElement result = null;

            // Generic references take this path and skip both the resolve point and the by-name
            // fallback below.
            if (elementType != null && elementType.IsGeneric) {
                result = ResolveExpression(elementType);
                result = AddFlagsIfNeeded(result, element);
                return result;
            }

            // Determine a point from which the type should be searched.
            IElement resolvePoint = element;
            // The resolve point is consumed only by the by-name lookup further down. The
            // expression resolution in between does not use it.
            if (elementType != null) {
                resolvePoint = GetResolvePoint(elementType);
            }
            if (elementType != null) {
                result = ResolveExpression(elementType);
            }
            if (result != null) {
                // A COM member whose declared type resolves to System.Object is reported as the
                // dynamic type instead.
                if (LiteModelUtils.IsSystemObject(result as ITypeElement) && LiteModelUtils.IsComMember(element)) {
                    return DynamicTypeElement;
                }
                result = AddFlagsIfNeeded(result, element);
                return result;
            }
            // Determine whether the element is a VB.NET property without explicit type
            if (elementType == null && element is IPropertyElement && IsInVisualBasic(element))
                return ResolveCoreType(element, "System.Object");
            // Resolve a element type by its name
            string name = LiteModelUtils.GetSimpleElementTypeName(element);
            // Reached when there was no type reference, or when it did not resolve. The element's
            // simple type name is looked up from the resolve point.
            result = ResolveType(resolvePoint, name);
            if (result != null) {
                result = AddFlagsIfNeeded(result, element);
                return result;
            }

            result = ResolveImplicitElementType(element);
            if (result != null) {
                result = AddFlagsIfNeeded(result, element);
                return result;
            }

            // Note: in case of a missing element type,
            //       and no explicit 'Option Strict Off' declaration,
            //       we should return System.Object 
            if (SourceModelUtils.IsStrictOptionOff(element) && elementType == null) {
                // Only variables and parameters get System.Object in this branch. Any other
                // element continues to typedef resolution.
                if (element is IBaseVariable || element is IParameterElement)
                    return ResolveSystemObject(element);
            }

            // Resolve the element declaration assuming the type declaration is a TypeDef type.
            result = ResolveTypeDefType(elementType);
            // AddFlagsIfNeeded passes a null result straight through, so an element that no
            // strategy could resolve yields null.
            result = AddFlagsIfNeeded(result, element);
            return result;
        }

        /// <summary>
        /// Memoizes implicit types in _ImplicitElements using a check before the lock and a second
        /// check inside it, so concurrent callers compute a value once. Null results are stored as
        /// well, so a failed inference is not retried. The three strategies are tried in order:
        /// implicit variable, implicit lambda parameter, query identifier. When _ImplicitElements
        /// is null, nothing is cached.
        /// </summary>
        private IElement ResolveImplicitElementType(IElement element) {
            if (element == null)
                return null;


            if (_ImplicitElements != null && _ImplicitElements.ContainsKey(element))
                return _ImplicitElements[element] as IElement;

            lock (this) {
                if (_ImplicitElements != null && _ImplicitElements.ContainsKey(element))
                    return _ImplicitElements[element] as IElement;

                IElement result = ResolveImplicitVariableType(element);
                if (result == null)
                    result = ResolveImplicitLambdaParameterType(element);
                if (result == null)
                    result = ResolveQueryIdent(element);

                if (_ImplicitElements != null)
                    _ImplicitElements.Add(element, result);

                return result;
            }
        }
        /// <summary>
        /// Applies only to declarations with an iteration expression, that is, foreach variables.
        /// It resolves the type of the iterated collection and derives the element type from it. A
        /// dynamic collection yields the dynamic type.
        /// </summary>
        private IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local) {
            if (local == null)
                return null;

            if (!local.HasIterationExpression)
                return null;

            IExpression iterationExpression = local.IterationExpression;
            if (iterationExpression == null)
                return null;

            IElement collectionElementType = ResolveExpression(iterationExpression);
            if (collectionElementType == null)
                return null;

            if (collectionElementType is IDynamicTypeElement) {
                return DynamicTypeElement;
            }

            return ResolveIterationElementType(collectionElementType);
        }
        /// <summary>
        /// Compares the full name without regard to case against the single-parameter generic
        /// IList, ICollection and IEnumerable. The "`1" suffix is the arity marker of a generic
        /// type's full name.
        /// </summary>
        private bool IsArrayInterface(ITypeElement type) {
            if (type == null)
                return false;

            string name = type.FullName;


            return string.Compare(name, "system.collections.generic.IList`1", true) == 0
                || string.Compare(name, "system.collections.generic.ICollection`1", true) == 0
                || string.Compare(name, "system.collections.generic.IEnumerable`1", true) == 0;
        }
        /// <summary>
        /// Starts a search with an empty set of visited full names.
        /// </summary>
        private IElement ResolveIterationElementTypeFromInterface(ITypeElement type) {
            System.Collections.Hashtable typesHash = new System.Collections.Hashtable();
            return ResolveIterationElementTypeFromInterface(typesHash, type);
        }
        /// <summary>
        /// Searches the base types depth first for the first array-like generic interface and
        /// returns its element type. For a type implementing IEnumerable&lt;string&gt;, the search
        /// reaches that interface and returns string.
        /// </summary>
        private IElement ResolveIterationElementTypeFromInterface(System.Collections.Hashtable typesHash, ITypeElement type) {
            if (type == null)
                return null;

            string name = type.FullName;
            // A full name that was already visited returns null. This stops cycles and avoids
            // exploring a shared ancestor twice.
            if (typesHash.ContainsKey(name))
                return null;

            // The array-interface test comes before the name is marked visited, so a matching
            // interface returns immediately.
            if (IsArrayInterface(type))
                return ResolveIterationElementTypeFromArrayInterface(type);

            typesHash.Add(name, type);

            // Resolve base types
            // ----------------------------
            ITypeElement[] baseTypes = ResolveBaseTypes(type);
            if (baseTypes == null)
                return null;

            for (int i = 0, j = baseTypes.Length; i < j; i++) {
                ITypeElement baseType = baseTypes[i];

                IElement declaredType = ResolveIterationElementTypeFromInterface(typesHash, baseType);
                if (declaredType != null)
                    return declaredType;
            }
            return null;
        }
        /// <summary>
        /// Returns the resolved activated type of the first type parameter, i.e. T in
        /// IList&lt;T&gt;. It returns null when the type has no type parameters.
        /// </summary>
        private IElement ResolveIterationElementTypeFromArrayInterface(ITypeElement type) {
            if (type == null)
                return null;

            ITypeParameterCollection typeParameters = type.TypeParameters;
            if (typeParameters == null || typeParameters.Count == 0)
                return null;

            ITypeParameter module = typeParameters[0];
            ITypeReferenceExpression declaredType = module.ActivatedType;

            return ResolveType(declaredType);
        }
        /// <summary>
        /// Follows the enumerator pattern: the type's public parameterless GetEnumerator, the type
        /// that method returns, and the type of that type's Current property. A missing link yields
        /// null.
        /// </summary>
        private IElement ResolveIterationElementTypeFromEnumerator(ITypeElement type) {
            if (type == null)
                return null;

            IMethodElement getEnumeratorMethod = type.FindMember("GetEnumerator", ElementFilters.PublicParameterLessMethod, true) as IMethodElement;
            if (getEnumeratorMethod == null)
                return null;

            ITypeElement resultType = ResolveElementType(getEnumeratorMethod) as ITypeElement;
            if (resultType == null)
                return null;

            IPropertyElement currentProperty = resultType.FindMember("Current", ElementFilters.Property, true) as IPropertyElement;
            if (currentProperty == null)
                return null;

            return ResolveElementType(currentProperty);
        }
        /// <summary>
        /// For a foreach variable it tries the iteration element type first. Otherwise the type
        /// comes from the initializer of a local or a field, and other elements yield null. A
        /// foreach variable whose element type cannot be found falls back to its own initializer.
        /// </summary>
        private IElement ResolveImplicitVariableType(IElement element) {

            if (element == null)
                return null;

            IVariableDeclarationStatement local = element as IVariableDeclarationStatement;
            if (local != null) {
                IElement collectionElementType = ResolveImplicitVariableTypeInsideForEach(local);
                if (collectionElementType != null)
                    return collectionElementType;
            }

            IExpression elementInitializer = null;
            if (local == null) {
                IFieldElement field = element as IFieldElement;
                if (field != null)
                    elementInitializer = field.Expression;
            } 
            else {
                elementInitializer = local.Expression;
            }

            if (elementInitializer != null) {

                // With type inference switched off, any initialized declaration is typed as
                // System.Object regardless of its initializer.
                if (SourceModelUtils.IsInferOptionOff(element)) {
                    return ResolveType(element, "System.Object");
                }

                PrimitiveExpression expNull = elementInitializer as PrimitiveExpression;
                // A null literal carries no type of its own, so a declaration initialized with
                // null is typed as System.Object.
                if (expNull != null && expNull.IsNullLiteral && expNull.PrimitiveType == PrimitiveType.Null)
                    return ResolveType(expNull, "System.Object");

                return ResolveExpression(elementInitializer);
            }

            return null;
        }
        /// <summary>
        /// Applies only to an implicitly typed lambda parameter whose direct parent is the lambda
        /// and which has no type set. The type comes from the parameter table produced by inferring
        /// the whole lambda, looked up by the parameter's name. A missing name resolves to null.
        /// </summary>
        private IElement ResolveImplicitLambdaParameterType(IElement element) {
            if (element == null)
                return null;

            ILambdaImplicitlyTypedParam param = element as ILambdaImplicitlyTypedParam;
            if (param == null)
                return null;

            IAnonymousMethodExpression lambda = param.Parent as IAnonymousMethodExpression;
            if (lambda == null)
                return null;

            if (param.Type != null)
                return null;

            LambdaInferenceResult inferenceResult = ResolveLambdaExpression(lambda);
            if (inferenceResult == null)
                return null;

            System.Collections.Hashtable lambdaParameters = inferenceResult.LambdaParameters;
            if (lambdaParameters == null)
                return null;

            ITypeReferenceExpression declaredResult = lambdaParameters[param.Name] as ITypeReferenceExpression;
            return ResolveType(declaredResult);
        }
        /// <summary>
        /// Only identifiers directly under an in, into or join-into clause are handled. Such an
        /// identifier is typed through its counterpart in the query translation.
        /// </summary>
        private IElement ResolveQueryIdent(IElement element) {

            if (element == null)
                return null;

            IElement parent = element.Parent;
            if (parent == null)
                return null;

            if (!(parent is IInExpression)
                && !(parent is IIntoExpression)
                && !(parent is IJoinIntoExpression))
                return null;

            IElement txElement = FindElementInQueryTranslation(element);
            if (txElement == null)
                return null;

            return ResolveType(txElement);
        }
        /// <summary>
        /// Expressions are typed by evaluating them, and any other element by its declared element
        /// type.
        /// </summary>
        private IElement ResolveType(IElement element) {
            if (element == null)
                return null;

            IExpression expression = element as IExpression;
            if (expression != null)
                return ResolveExpression(expression);

            return ResolveElementType(element);
        }
        /// <summary>
        /// Returns the first element produced by SourceModelUtils.GetElementEnumerator under
        /// element whose first name range equals nameRange, or null when there is none.
        /// </summary>
        private IElement FindChildByNameRange(IElement element, SourceRange nameRange) {
            if (element == null)
                return null;

            IElementFilter filter = new PredicateElementFilter(delegate (IElement testElement) {
                if (testElement == null)
                    return false;

                SourceRange range = testElement.FirstNameRange;
                return range == nameRange;
            });

            System.Collections.Generic.IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(element, filter);
            System.Collections.Generic.IEnumerator<IElement> enumerator = elements.GetEnumerator();
            if (!enumerator.MoveNext())
                return null;

            return enumerator.Current;
        }
        /// <summary>
        /// Treats the unresolved type reference as a name that may denote a typedef. Its first
        /// declaration must be a typedef field for anything to be returned.
        /// </summary>
        private IElement ResolveTypeDefType(IElement type) {
            if (type == null)
                return null;

            IExpression typeExpression = type as IExpression;
            if (typeExpression == null)
                return null;

            IElement typeElement = FindFirstElementDeclaration(typeExpression);
            if (typeElement == null)
                return null;

            return ResolveTypeDefField(typeElement);
        }
        /// <summary>
        /// Only fields flagged as typedefs qualify. A synthesized class is preferred, and the
        /// field's own element type is the fallback.
        /// </summary>
        private IElement ResolveTypeDefField(IElement typeDef) {
            IFieldElement typeDefField = typeDef as IFieldElement;
            if (typeDefField == null)
                return null;

            if (!typeDefField.IsTypeDef)
                return null;

            IElement resultType = CreateTypeForTypeDef(typeDefField);
            if (resultType != null)
                return resultType;

            return ResolveElementType(typeDefField);
        }
        /// <summary>
        /// Builds a new lite class on every call, named after the typedef and parented where the
        /// field sits. The aliased type becomes its primary ancestor, and ResolveBaseTypesInternal
        /// later resolves that ancestor as a base type.
        /// </summary>
        private IElement CreateTypeForTypeDef(IFieldElement element) {
            if (element == null)
                return null;

            if (!IsTypeDefDeclaration(element))
                return null;

            LiteClassElement result = new LiteClassElement(element.Name);
            result.SetParent(element.Parent);

            LiteTypeReferenceExpression baseType = LiteModelUtils.CreateTypeReferenceExpression(element.Type) as LiteTypeReferenceExpression;
            if (baseType != null)
                result.SetPrimaryAncestor(baseType);

            return result;
        }
        /// <summary>
        /// Pointers, arrays and nullables are their own type, and a constructor or destructor
        /// resolves to its declaring type. For a typedef chain in which the resolved type is itself
        /// a field, either a class is synthesized for that field or resolution recurses on it.
        /// </summary>
        private IElement DoResolveElementType(IElement element) {


            if (IsComplexPointer(element) || IsArray(element) || IsNullable(element)) {
                return element;
            }

            IMethodElement method = element as IMethodElement;
            if (method != null) {
                if (method.IsConstructor || method.IsDestructor)
                    return method.ParentType;
            }

            IElement result = ResolveElementTypeDeclaration(element);
            if (result == null)
                return null;

            // An element that resolves to itself is reported as unresolved. This also keeps the
            // recursion at the end from calling itself with the same element.
            if (result == element)
                return null;

            result = ResolveFixedSizeBuffer(element, result);
            if (!(result is IFieldElement))
                return result;

            IElement type = CreateTypeForTypeDef(result as IFieldElement);
            if (type != null)
                return type;

            return DoResolveElementType(result);
        }
        /// <summary>
        /// Fields and locals marked as fixed-size buffers get a new type reference built from the
        /// resolved type by CreateTypeReferenceExpression. Everything else returns the resolved
        /// type unchanged.
        /// </summary>
        private IElement ResolveFixedSizeBuffer(IElement element, IElement type) {

            bool isFixedSizeBuffer = false;
            IFieldElement field = element as IFieldElement;
            if (field != null)
                isFixedSizeBuffer = field.IsFixedSizeBuffer;

            IVariableDeclarationStatement local = element as IVariableDeclarationStatement;
            if (local != null)
                isFixedSizeBuffer = local.IsFixedSizeBuffer;

            if (isFixedSizeBuffer) {
                return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
            }

            return type;
        }
        /// <summary>
        /// A null placeholder is recorded before resolving, so a nested request for the same
        /// element made during DoResolveElementType can be answered from the cache instead of
        /// recursing again. The finally block stores the result even when resolution throws, in
        /// which case the stored value stays null. Without a cache there is neither memoization nor
        /// that guard.
        /// </summary>
        private IElement ResolveElementTypeInternal(IElement element) {
            IResolvingCache cache = GetResolvingCache();
            if (cache == null)
                return DoResolveElementType(element);

            if (cache.ContainsElementType(element)) {
                return cache.GetElementType(element);
            }
            IElement result = null;
            cache.AddElementType(element, result);
            try {
                result = DoResolveElementType(element);
            } finally {
                cache.AddElementType(element, result);
            }
            return result;
        }
        private ITypeElement ResolveSystemXElement(IElement start) {
            return ResolveType(start, "System.Xml.Linq.XElement") as ITypeElement;
        }
        private ITypeElement ResolveSystemXDocument(IElement start) {
            return ResolveType(start, "System.Xml.Linq.XDocument") as ITypeElement;
        }
        private ITypeElement ResolveXNamespace(IElement start) {
            return ResolveType(start, "System.Xml.Linq.XNamespace") as ITypeElement;
        }
        /// <summary>
        /// Builds IEnumerable&lt;XElement&gt; by resolving the generic IEnumerable and XElement
        /// from start and activating the former with a type reference to the latter. It returns
        /// null if the element builder or either type is unavailable.
        /// </summary>
        private ITypeElement ResolveSystemIEnumerableOfXElement(IElement start) {
            ElementBuilder elementBuilder = ParserServices.GetElementBuilder(start);
            if (elementBuilder == null)
                return null;

            ITypeElement ienumerableType = ResolveSystemGenericIEnumerable(start);
            if (ienumerableType == null)
                return null;

            ITypeElement xelementType = ResolveSystemXElement(start);
            if (xelementType == null)
                return null;

            ITypeReferenceExpression xelementTypeRef = LiteModelUtils.CreateTypeReferenceExpression(xelementType);
            if (xelementTypeRef == null)
                return null;

            ITypeReferenceExpressionCollectionImpl types = new ITypeReferenceExpressionCollectionImpl();
            types.Add(xelementTypeRef);
            return GenericElementActivator.ActivateGenericElementIfNeeded(ienumerableType, types) as ITypeElement;
        }
        /// <summary>
        /// Returns the parent reference only when start is its qualifier. For a.b with start a, the
        /// result is a.b. A start that is not the Source of its parent yields null.
        /// </summary>
        private IReferenceExpression GetParentReferenceExpression(IElement start) {
            if (start == null)
                return null;

            IReferenceExpression parentRef = start.Parent as IReferenceExpression;
            if (parentRef == null || parentRef.Source != start)
                return null;

            return parentRef;
        }
        private bool IsConst(IElement element) {
            if (element == null)
                return false;

            if (element is IFieldElement)
                return ((IFieldElement)element).IsConst;

            if (element is IVariableDeclarationStatement)
                return ((IVariableDeclarationStatement)element).IsConst;

            return false;
        }
        /// <summary>
        /// True when any element is a static member, an enum member, a constant or a type
        /// declaration, the kinds of element that can be reached through a type name rather than an
        /// instance. An empty or null collection gives false.
        /// </summary>
        private bool ContainsTypeAccessedElement(IElementCollection elements) {
            if (elements == null)
                return false;

            for (int i = 0, j = elements.Count; i < j; i++) {
                if (LiteModelUtils.IsStaticMember(elements[i]))
                    return true;

                if (LiteModelUtils.IsEnumElement(elements[i]))
                    return true;

                if (IsConst(elements[i]))
                    return true;

                if (LiteModelUtils.IsTypeDeclaration(elements[i]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Maps each implicit local to its enclosing member. There is no de-duplication, so two
        /// implicit locals in one method add that method twice. The result is empty, not null, when
        /// no implicit locals are present.
        /// </summary>
        private IElementCollection GetMembersFromImplicitVariables(IElementCollection elements) {
            if (elements == null)
                return null;

            IElementCollection result = new IElementCollection();

            for (int i = 0, j = elements.Count; i < j; i++) {
                IElement element = elements[i];
                if (elements[i] is ILocalDeclaration) {
                    ILocalDeclaration local = (ILocalDeclaration)element;
                    if (local.IsImplicit) {
                        IMemberElement parentMember = element.ParentMember;
                        if (parentMember != null)
                            result.Add(parentMember);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null for a null or empty name and an empty list when nothing resolves. When the
        /// name does not resolve directly, it is resolved one dotted segment at a time, and the
        /// last segment's element is returned.
        /// </summary>
        private System.Collections.ArrayList ResolveUsingFullName(IElement start, string fullName) {
            if (fullName == null || fullName == string.Empty)
                return null;

            System.Collections.ArrayList result = new System.Collections.ArrayList();

            IElement fullElement = FindElementByFullName(start, fullName);
            if (fullElement != null) {
                result.Add(fullElement);
                return result;
            }

            string[] names = fullName.Split('.');
            string fullOwnerName = string.Empty;
            IElement namespaceOrType = null;
            for (int i = 0; i < names.Length; i++) {
                string name = CutFullName(names[i]);

                if (i == 0)
                    fullOwnerName = name;
                else
                    fullOwnerName = GetFullName(fullOwnerName, name);
                // For A.B.C, if the prefix A.B has no full-name match, B is looked up as a member
                // of whatever A resolved to, and the first hit becomes the context for C. The next
                // prefix still tries a full-name match first.
                fullElement = FindElementByFullName(start, fullOwnerName);
                if (fullElement != null) {
                    namespaceOrType = fullElement;
                }

                else {


                    // On the first segment the context passed here is null, because nothing has
                    // been resolved yet.
                    IElementCollection members = FindDeclarationsInContext(namespaceOrType, start as IExpression, null, name);
                    if (members != null && members.Count > 0) {
                        namespaceOrType = members[0];
                    }
                    else {
                        // A segment that resolves neither way ends the walk, and the result stays
                        // empty.
                        namespaceOrType = null;
                        break;
                    }
                }
            }

            if (namespaceOrType != null)
                result.Add(namespaceOrType);
            return result;
        }
        /// <summary>
        /// A member counts as new when it carries the new modifier, or when the base-member check
        /// reports true and the member is neither virtual, abstract nor override.
        /// </summary>
        private bool IsNewMember(IMemberElement target) {
            if (target == null)
                return false;

            if (target.IsNew)
                return true;

            bool result = ParserServices.CheckBaseMemberVirtualModifier(target);
            return result && !target.IsVirtual && !target.IsAbstract && !target.IsOverride;
        }
        /// <summary>
        /// Starts the base-member search with an empty set of visited type names.
        /// </summary>
        private IMemberElement GetBaseMember(ITypeElement type, IMemberElement target) {
            System.Collections.Hashtable typesHash = new System.Collections.Hashtable();
            return GetBaseMember(typesHash, type, target);
        }
        /// <summary>
        /// Searches the ancestors depth first and returns the first matching member that is
        /// abstract or passes the virtual-modifier check. A base type whose match hides its
        /// ancestors with new is skipped without descending further. A match that is neither
        /// virtual nor new still leads to a search of that base's own ancestors.
        /// </summary>
        private IMemberElement GetBaseMember(System.Collections.Hashtable types, ITypeElement type, IMemberElement target) {

            // Resolve base types
            ITypeElement[] baseTypeArray = ResolveBaseTypes(type);
            if (baseTypeArray == null || baseTypeArray.Length == 0)
                return null;

            IMemberElement member = null;
            foreach (ITypeElement baseType in baseTypeArray) {
                if (baseType != null) {
                    // Proceed only for unspecified interfaces
                    string baseTypeName = baseType.FullName;
                    if (!types.ContainsKey(baseTypeName)) {
                        types.Add(baseTypeName, baseType);

                        // Try to find a virtual member in the current base type 
                        member = FindBaseMemberDeclaration(baseType, target) as IMemberElement;
                        if (member != null) {
                            if (member.IsAbstract || CheckBaseMemberVirtualModifier(member))
                                return member;

                            // If a base member is defined as new, then stop the search
                            if (IsNewMember(member))
                                continue;
                        }

                        // Try to find a virtual member in deeper ancestors of the current base type
                        member = GetBaseMember(types, baseType, target);

                        if (member != null)
                            return member;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True only for a type that belongs to a project, comes from a language without implicit
        /// pointer support, and is none of the ref or value class and struct element kinds. Types
        /// without a project give false.
        /// </summary>
        private bool IsNativeUnmanagedType(ITypeElement type) {
            if (type == null)
                return false;

            IProjectElement project = type.Project;
            if (project == null)
                return false;

            if (ParserServices.SupportsImplicitPointers(type))
                return false;

            return !(type is IRefClassElement) && !(type is IRefStructElement) && !(type is IValueClassElement) && !(type is IValueStructElement);
        }
        /// <summary>
        /// Appends, in order, each secondary ancestor that resolves to a type element. Ancestors
        /// that do not resolve, or that resolve to something else, are dropped silently.
        /// </summary>
        private void ResolveSecondaryAncestors(System.Collections.Generic.List<ITypeElement> collector, ITypeElement type) {
            if (type == null)
                return;

            // Resolve secondary ancestors
            System.Collections.ArrayList resultAncestors = ResolveBaseTypesList(type, type.SecondaryAncestors);
            if (resultAncestors == null || resultAncestors.Count == 0)
                return;

            foreach (IElement element in resultAncestors) {
                ITypeElement declaredType = element as ITypeElement;
                if (declaredType != null) {
                    collector.Add(declaredType);
                }
            }
        }
        /// <summary>
        /// Builds the direct base list. Null and System.Object have no bases. A source enum gets
        /// only System.Enum. A source delegate gets System.Delegate when it is the multicast
        /// delegate type itself and System.MulticastDelegate otherwise. Other types get the primary
        /// ancestor, then the secondary ancestors, with an implicit root inserted in front. For
        /// example, class C : IDisposable yields [Object, IDisposable] and a bare struct yields
        /// [ValueType].
        /// </summary>
        private ITypeElement[] ResolveBaseTypesInternal(ITypeElement type) {



            if (type == null)
                return new ITypeElement[0];

            if (LiteModelUtils.IsSystemObject(type))
                return new ITypeElement[0];

            System.Collections.Generic.List<ITypeElement> collector = new System.Collections.Generic.List<ITypeElement>();

            // Resolve primary ancestor

            if (!type.InReferencedAssembly) {
                if (type is IEnumerationElement) {
                    ITypeElement system_enum = ResolveSystemEnumType(type);
                    if (system_enum != null)
                        collector.Add(system_enum);
                    return collector.ToArray();
                }
                if (type is IDelegateElement) {
                    ITypeElement declaredType = null;
                    if (LiteModelUtils.IsSystemMulticastDelegate(type))
                        declaredType = ResolveSystemDelegateType(type);
                    else
                        declaredType = ResolveSystemMultiCastDelegateType(type);

                    if (declaredType != null)
                        collector.Add(declaredType);
                    return collector.ToArray();
                }

            }

            ITypeReferenceExpression primaryAncestor = type.PrimaryAncestor;
            if (primaryAncestor != null) {
                ITypeElement typeAncestor = ResolveExpression(primaryAncestor) as ITypeElement;
                if (typeAncestor != null)
                    collector.Add(typeAncestor);
            }

            ResolveSecondaryAncestors(collector, type);

            // A root is needed only when no class base was collected. Interfaces are handled
            // separately below.
            if (!ContainsNonInterfaceTypes(collector) &&
                !(type is IInterfaceElement)) {


                // Native unmanaged types return an empty array here, which also discards any
                // interfaces already collected.
                if (IsNativeUnmanagedType(type))
                    return new ITypeElement[0];

                // By default, the root type (object) is used
                ITypeElement root = null;
                if (type is IStructElement)
                    root = ResolveSystemValueType(type);
                else
                    root = ResolveSystemObject(type);

                if (root != null)
                    collector.Insert(0, root);
            }

            // Interfaces never have a class base, so System.Object is always prepended for them
            // when it resolves.
            if (type is IInterfaceElement) {
                ITypeElement root = ResolveSystemObject(type);
                if (root != null)
                    collector.Insert(0, root);
            }

            return collector.ToArray();
        }
        /// <summary>
        /// A null return means either that the type is not cached or that caching is disabled,
        /// which tells the caller to compute the list. A null type gives an empty array instead,
        /// and a Hashtable indexer returns null for a missing key.
        /// </summary>
        private ITypeElement[] GetBaseTypesFromCache(ITypeElement type) {

            lock (this) {
                if (type == null)
                    return new ITypeElement[0];

                if (_BaseTypesCache == null)
                    return null;

                object result = _BaseTypesCache[type];

                return result as ITypeElement[];
            }
        }
        /// <summary>
        /// The first stored list wins, so a later call for the same type leaves the existing entry
        /// untouched. Nothing is stored when caching is disabled.
        /// </summary>
        private void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes) {

            lock (this) {
                if (type == null)
                    return;

                if (_BaseTypesCache == null)
                    return;

                if (_BaseTypesCache.ContainsKey(type))
                    return;
                _BaseTypesCache.Add(type, baseTypes);
            }
        }
        /// <summary>
        /// Appends the transitive base types in depth-first pre-order. The shared hash
        /// de-duplicates by full name, so a diamond ancestor appears once and cycles terminate.
        /// </summary>
        private void ResolveAllBaseTypes(System.Collections.ArrayList result, System.Collections.Hashtable hash, ITypeElement type) {
            if (hash == null || result == null || type == null)
                return;

            ITypeElement[] types = ResolveBaseTypes(type);
            for (int i = 0, j = types.Length; i < j; i++) {
                ITypeElement bType = types[i];
                if (bType != null) {
                    string key = bType.FullName;
                    if (!hash.ContainsKey(key)) {
                        hash.Add(key, bType);
                        result.Add(bType);
                        ResolveAllBaseTypes(result, hash, bType);
                    }
                }
            }
        }
        /// <summary>
        /// Same as the full overload with overload resolution left enabled.
        /// </summary>
        private IElementCollection FilterMembers(IElement start, IElementCollection members, IExpressionCollection arguments, bool filterByArguments) {
            return FilterMembers(start, members, arguments, filterByArguments, false);
        }
        /// <summary>
        /// Filters members with a MemberWithParametersFilter that matches the given arguments.
        /// filterByArguments sets whether an argument may remain unresolved, and
        /// skipOverloadResolution is passed to the filter unchanged. When Visual Basic code with
        /// argument filtering yields no match, the members are retried against indexer argument
        /// types.
        /// </summary>
        private IElementCollection FilterMembers(IElement start, IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution) {
            IElementCollectionFilter filter = ElementFilters.Method;
            MemberWithParametersFilter f = new MemberWithParametersFilter(this, arguments, start as IExpression, true);
            f.SkipOverloadResolution = skipOverloadResolution;
            f.ArgumentCanBeUnresolved = filterByArguments;
            filter = f;
            IElementCollection result = filter.Apply(members);
            if (result == null || result.Count == 0) {
                // Try to filter the collection by arguments of type int if it is visual basic
                if (IsInVisualBasic(start) & filterByArguments) {
                    return FilterMembersWithIndexersType(start, members, arguments);
                }
            }
            return result;
        }
    }
}
