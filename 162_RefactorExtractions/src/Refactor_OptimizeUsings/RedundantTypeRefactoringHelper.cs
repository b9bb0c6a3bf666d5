/*
 * Finds the source ranges of namespace qualifiers, and optionally type qualifiers, that can be
 * dropped from references in a code tree. RedundantTypeQualifierHelper.GetRedundantQualifiers
 * first walks the levels of a qualified expression to pick the leading part that resolves to a
 * namespace. It then wraps that part in a RedundantTypeQualifierFilter, gives the filter to a
 * ScopeReferencesResolver and links the resolver back into the filter before resolving. The filter
 * accepts only references that match the chosen part in level and full signature and lie inside
 * the requested ranges. The helper turns the accepted references into text ranges and keeps the
 * namespace and source names as strings for later reading. RemoveRedundantTypeOptions loads and
 * saves one enum setting through a storage object.
 */
namespace Refactor_OptimizeUsings
{
    #region Using Directives

    using System;
    using System.Collections;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.StructuralParser;

    #endregion

    /// <summary>
    /// Decides, for each element the resolver visits, whether it is another occurrence of the
    /// chosen qualifier. Resolver must be set before Apply meets a reference whose parent is a
    /// reference expression, because GetDeclaration is called on it there.
    /// </summary>
    public class RedundantTypeQualifierFilter : ElementFilterBase
    {
        private ScopeReferencesResolver _Resolver;
        /// <summary>
        /// The source expression chosen by GetSource; candidates must equal it in Level and
        /// FullSignature.
        /// </summary>
        private ReferenceExpressionBase _Expr;
        /// <summary>
        /// Limits accepted references to this range; an empty range means no limit.
        /// </summary>
        private SourceRange _Range;
        /// <summary>
        /// Checked only when _ResolveTypes is set, because then the resolver walks the whole file
        /// instead of just the scope.
        /// </summary>
        private SourceRange _ScopeRange;
        private bool _ResolveTypes;
        /// <summary>
        /// When false, a reference passes only if it is the Qualifier of its parent, so a bare
        /// trailing name is never accepted.
        /// </summary>
        private bool _AllowTypes;

        public RedundantTypeQualifierFilter(ReferenceExpressionBase expr, SourceRange range, SourceRange scopeRange, bool resolveTypes, bool allowTypes)
        {
            _Expr = expr;
            _Range = range;
            _AllowTypes = allowTypes;
            _ScopeRange = scopeRange;
            _ResolveTypes = resolveTypes;
        }

        private bool IsInsideRange(ReferenceExpressionBase reference, SourceRange range)
        {
            // An empty range accepts everything, even a null reference.
            if (range.IsEmpty)
                return true;
            return reference != null && range.Contains(reference.Range);
        }

        /// <summary>
        /// Lists the element kinds treated as plain names; a qualified alias counts only when
        /// IsGlobal is set.
        /// </summary>
        private static bool IsSimpleReference(IElement element)
        {
            return element.ElementType == LanguageElementType.ElementReference ||
                element.ElementType == LanguageElementType.AliasReferenceExpression ||
                element.ElementType == LanguageElementType.TypeType ||
                element.ElementType == LanguageElementType.TypeReferenceExpression ||
                element.ElementType == LanguageElementType.QualifiedLateBoundReference ||
                element.ElementType == LanguageElementType.PredefinedTypesExpression ||
                element.ElementType == LanguageElementType.QualifiedAliasExpression && (element as QualifiedAliasExpression).IsGlobal;
        }

        /// <summary>
        /// Recursively follows the Source chain, requiring every element on it to pass
        /// IsSimpleReference until an element with a null Source ends the walk. Null input or an
        /// element without IWithSource gives false, so one complex link anywhere rejects the whole
        /// chain.
        /// </summary>
        public static bool HasCleanReferences(IElement element)
        {
            if (element == null || !(element is IWithSource))
                return false;
            IWithSource withSource = (IWithSource)element;
            if (withSource.Source == null)
                return IsSimpleReference(element);

            return IsSimpleReference(element) && HasCleanReferences(withSource.Source);
        }

        /// <summary>
        /// Builds a detached reference for the name, converts it and parents it to start, so that
        /// resolving it looks the name up from start's position. Returns null for a null start or
        /// an empty name.
        /// </summary>
        private IExpression GetNameExpression(IElement start, string startName)
        {
            if (start == null || string.IsNullOrEmpty(startName))
            {
                return null;
            }
            ElementReferenceExpression exprOwn = new ElementReferenceExpression(startName);
            IExpression exprOwnConverted = new LiteConverter().ConvertElement(exprOwn) as IExpression;
            (exprOwnConverted as IElementModifier).SetParent(start);
            return exprOwnConverted;
        }

        /// <summary>
        /// True when the parent's own name, looked up from inside the parent, finds any type other
        /// than the declaration the filter's Resolver gives for the parent. A null parent or an
        /// empty lookup gives false.
        /// </summary>
        private bool HasNameConflict(IElement parent)
        {
            if (parent == null)
            {
                return false;
            }
            SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions { CanCreateLateBindingVariableDeclaration = false });
            IExpression exprOwnConverted = GetNameExpression(parent, parent.Name);
            IElementCollection ownResolved = resolver.FindDeclarationForExpression(exprOwnConverted, false, false);
            if (ownResolved != null && ownResolved.Count > 0)
            {
                // Relies on the Resolver property having been set.
                IElement ownCenterPartDeclaration = Resolver.GetDeclaration(parent);
                {
                    foreach (IElement element in ownResolved)
                    {
                        ITypeElement type = element as ITypeElement;
                        if (type != null && ownCenterPartDeclaration != type)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override bool Apply(IElement element)
        {
            if (element == null || !(element is ReferenceExpressionBase))
            {
                return false;
            }

            ReferenceExpressionBase reference = element as ReferenceExpressionBase;
            if (reference == null)
                return false;

            // we do not work with non-empty references
            if (!HasCleanReferences(reference))
                return false;

            // With an empty _Range every position passes.
            if (!IsInsideRange(reference, _Range))
                return false;

            if (!_AllowTypes)
            {
                IHasQualifier parentQualifier = reference.Parent as IHasQualifier;
                if (parentQualifier == null || parentQualifier.Qualifier != reference)
                    return false;
            }

            // Level and full signature together match only the same qualifier text at the same
            // nesting depth as the source expression.
            if (reference.Level != _Expr.Level)
                return false;

            if (reference.FullSignature != _Expr.FullSignature)
                return false;

            // References inside a method for which IsInitializeComponent is true are always left
            // alone.
            Method parentMethod = reference.GetParentMethod();
            if (parentMethod != null && parentMethod.IsInitializeComponent())
            {
                return false;
            }

            ReferenceExpressionBase parentExpression = reference.Parent as ReferenceExpressionBase;
            if (parentExpression != null)
            {
                ILanguageService service = ParserServices.LanguageService;
                string name = parentExpression.Name;
                // Only the keyword names "Enum" and "Delegate" reject the reference here; other
                // keywords go on to the namespace check.
                if (service != null && service.IsKeyword(name))
                {
                    if (name == "Enum" || name == "Delegate")
                        return false;
                }
                // When the qualified parent is itself a namespace, the reference is only the front
                // of a longer namespace path, so it is rejected.
                if (Resolver.GetDeclaration(parentExpression) is INamespaceElement)
                    return false;
            }

            if (_ResolveTypes && !IsInsideRange(reference, _ScopeRange))
                return false;

            // References within a using statement keep their qualifiers.
            if (reference.GetParent(LanguageElementType.UsingStatement) != null)
                return false;

            return true;
        }

        public ScopeReferencesResolver Resolver
        {
            get { return _Resolver; }
            set { _Resolver = value; }
        }
    }

    /// <summary>
    /// Computes redundant qualifier ranges; NamespaceReference and SourceReference hold the names
    /// from the latest GetRedundantQualifiers call that got past its early return.
    /// </summary>
    public class RedundantTypeQualifierHelper
    {
        /// <summary>
        /// Created lazily on first access to Resolver and shared by every instance.
        /// </summary>
        private static SourceTreeResolver _Resolver;
        private string _NamespaceReferenceFullName;
        private string _SourceReferenceFullName;

        /// <summary>
        /// Turns resolved references into text ranges. It skips null entries, references that are
        /// not an Expression or have no declaration or parent, references that would be ambiguous
        /// unless an alias matches the declaration's full name, and, when types are not allowed,
        /// references resolving to a different declaration. Null References gives null.
        /// </summary>
        private SourceRange[] FilterResolveResult(ScopeResolveResult resolveResult, IElement declaration, bool onlyOne, bool allowTypes, bool checkAmbiguity)
        {
            if (resolveResult.References == null)
                return null;

            ArrayList result = new ArrayList();
            for (int i = 0, count = resolveResult.References.Count; i < count; i++)
            {
                ResolvedReference rr = resolveResult.References[i];
                if (rr == null)
                    continue;

                Expression reference = rr.Reference as Expression;
                if (reference == null)
                    continue;

                IElement resolvedDeclaration = rr.Declaration;
                if (resolvedDeclaration == null)
                    continue;

                LanguageElement qualifier = reference.Parent;
                if (qualifier == null || (checkAmbiguity && WillIntroduceAmbiguity(qualifier) && FindAliasNamespaceReference(resolvedDeclaration.FullName) == null))
                    continue;

                if (!allowTypes && resolvedDeclaration != declaration)
                    continue;

                // Without types the range runs from the reference start to the start of the
                // parent's name. For example, with "System" at column 0 in "System.Console",
                // Console starts at 7, so 0..7 covers "System." and the dot.
                SourceRange range = allowTypes ? reference.Range : new SourceRange(reference.Range.Start, qualifier.NameRange.Start);
                result.Add(range);
            }
            return (SourceRange[])result.ToArray(typeof(SourceRange));
        }

        /// <summary>
        /// Gives null unless expr is a ReferenceExpressionBase with a clean Source chain that the
        /// shared Resolver resolves to a namespace.
        /// </summary>
        private INamespaceElement GetNamespace(Expression expr)
        {
            if (expr == null || !(expr is ReferenceExpressionBase))
                return null;

            if (!RedundantTypeQualifierFilter.HasCleanReferences(expr))
                return null;

            return expr.Resolve(Resolver) as INamespaceElement;
        }

        /// <summary>
        /// Reports whether dropping qualifiers could change what a name means. That is true when
        /// the element is not a type reference and the enclosing type has a non-constructor member
        /// with the same name, when the element cannot be resolved but types of that name exist, or
        /// when any such type has a different full name from the element's declaration.
        /// </summary>
        private bool WillIntroduceAmbiguity(LanguageElement element)
        {
            if (element == null)
            {
                return false;
            }
            string exprText = SourceModelUtils.GetSignaturePart(element);
            if (!(element is ITypeReferenceExpression))
            {
                ITypeElement parentTypeDeclaration = element.GetParentTypeDeclaration() as ITypeElement;
                if (parentTypeDeclaration != null && parentTypeDeclaration.FindMember(exprText, new InversionFilter(new ConstructorFilter()), true) != null)
                {
                    return true;
                }
            }

            IElementCollection allDeclarations = ParserServices.SourceTreeResolver.ResolveTypes(element, exprText, false);
            if (allDeclarations == null || allDeclarations.Count == 0)
                return false;

            IExpression expression = element as IExpression;
            IElement declaration;
            if (expression != null)
                declaration = ParserServices.SourceTreeResolver.ResolveExpression(expression);
            else
                declaration = ParserServices.SourceTreeResolver.ResolveElementType(element);

            // An unresolved element with named candidates is counted as ambiguous.
            if (declaration == null)
                return true;
            foreach (IElement anotherDeclaration in allDeclarations)
            {
                if (anotherDeclaration == null)
                    continue;

                if (anotherDeclaration.FullName != declaration.FullName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks levels from 1 to the end expression's level and keeps the last level that resolves
        /// to a namespace as both source and declaration. The first level that is not a namespace
        /// ends the walk and becomes the source only when allowTypes is set. For example, if levels
        /// 1–2 are namespaces and 3 is a type, source is level 2 without types and level 3 with
        /// types, while declaration stays the level-2 namespace in both cases.
        /// </summary>
        private ReferenceExpressionBase GetSource(Expression reference, bool allowTypes, bool checkAmbiguity, out IElement declaration)
        {
            declaration = null;
            if (reference == null)
                return null;
            // locate by eref
            ReferenceExpressionBase source = null;
            Expression endReference = QualifiedExpressionHelper.GetEndExpression(reference) as Expression;
            if (endReference != null)
                reference = endReference;
            int minLevel = 1;
            int maxLevel = endReference == null ? reference.Level : endReference.Level;
            string namespaceName = string.Empty;
            for (int level = minLevel; level <= maxLevel; level++)
            {
                Expression candidateExpression = QualifiedExpressionHelper.GetByLevel(reference, level) as Expression;

                QualifiedAliasExpression qualifiedAliasExpression = candidateExpression as QualifiedAliasExpression;
                // Global alias levels are skipped and change neither source nor declaration.
                if (qualifiedAliasExpression != null && qualifiedAliasExpression.IsGlobal)
                    continue;

                INamespaceElement namespaceElement = GetNamespace(candidateExpression);
                if (namespaceElement != null)
                {
                    namespaceName = namespaceElement.FullName;
                    source = candidateExpression as ReferenceExpressionBase;
                    declaration = namespaceElement;
                }
                else
                {
                    // namespaceName here is the last namespace found, or empty if none was found.
                    if (checkAmbiguity && WillIntroduceAmbiguity(candidateExpression) && FindAliasNamespaceReference(namespaceName) == null)
                        return null;
                    if (!allowTypes)
                        break;

                    source = candidateExpression as ReferenceExpressionBase;
                    break;
                }
            }
            return source;
        }

        /// <summary>
        /// Replaces each "." with the language's type access operator and then, when the result
        /// starts with "GLOBAL." in any casing, turns that first dot into "::". For example,
        /// "global.System" with operator "." becomes "global::System". Null or empty input gives an
        /// empty string, and an empty operator leaves the name unchanged.
        /// </summary>
        private string CorrectTypeOperator(string fullName)
        {
            if (fullName == null || fullName.Length == 0)
                return String.Empty;
            string typeAccessOperator = ParserServices.LanguageService.TypeAccessOperator;
            if (String.IsNullOrEmpty(typeAccessOperator))
                return fullName;
            string replaced = fullName.Replace(".", typeAccessOperator);
            if (replaced.ToUpper().StartsWith("GLOBAL."))
                replaced = replaced.Substring(0, "GLOBAL".Length) + "::" + replaced.Substring("GLOBAL".Length + 1);

            return replaced;
        }

        /// <summary>
        /// Convenience overloads: checkAmbiguity defaults to false and declaration is discarded.
        /// </summary>
        public SourceRange[] GetRedundantQualifiers(LanguageElement scope, SourceRange textViewRange, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes)
        {
            return GetRedundantQualifiers(scope, textViewRange, reference, onlyOne, resolveTypes, allowTypes, false);
        }

        public SourceRange[] GetRedundantQualifiers(LanguageElement scope, SourceRange textViewRange, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes, bool checkAmbiguity)
        {
            IElement declaration;
            return GetRedundantQualifiers(scope, textViewRange, reference, onlyOne, resolveTypes, allowTypes, checkAmbiguity, out declaration);
        }

        public SourceRange[] GetRedundantQualifiers(LanguageElement scope, SourceRange textViewRange, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes, out IElement declaration)
        {
            return GetRedundantQualifiers(scope, textViewRange, reference, onlyOne, resolveTypes, allowTypes, false, out declaration);
        }

        /// <summary>
        /// Returns an empty array when no source or namespace declaration is found, before the name
        /// properties are updated.
        /// </summary>
        public SourceRange[] GetRedundantQualifiers(LanguageElement scope, SourceRange textViewRange, Expression reference, bool onlyOne, bool resolveTypes, bool allowTypes, bool checkAmbiguity, out IElement declaration)
        {
            declaration = null;
            ReferenceExpressionBase source = GetSource(reference, allowTypes, checkAmbiguity, out declaration);
            if (source == null || declaration == null)
                return new SourceRange[0];

            // onlyOne limits the filter to textViewRange; otherwise the empty range lifts the
            // limit.
            SourceRange rangeToModify = onlyOne ? textViewRange : SourceRange.Empty;
            SourceRange scopeRange = scope == null ? SourceRange.Empty : scope.Range;

            RedundantTypeQualifierFilter filter = new RedundantTypeQualifierFilter(source, rangeToModify, scopeRange, resolveTypes, allowTypes);
            ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);
            // The filter and the resolver reference each other, so this link must be made before
            // Resolve.
            filter.Resolver = resolver;

            LanguageElement element = scope;
            // resolveTypes widens the walk to the whole file and leaves the scope check to the
            // filter.
            if (resolveTypes)
            {
                element = reference.FileNode;
            }

            ScopeResolveResult resolveResult = resolver.Resolve(element);
            _NamespaceReferenceFullName = CorrectTypeOperator(declaration.FullName);
            _SourceReferenceFullName = CorrectTypeOperator(GetFullName(source));
            return FilterResolveResult(resolveResult, declaration, onlyOne, allowTypes, checkAmbiguity);
        }

        /// <summary>
        /// Puts in front of the source text the part of the resolved element's root namespace name
        /// that comes before the first occurrence of the qualifier text. For example, "IO.File"
        /// with qualifier "IO" and root "System.IO" gives index 7, prefix "System." and the result
        /// "System.IO.File". An unresolved, unqualified or unmatched source returns its plain text.
        /// </summary>
        private static string GetFullName(ReferenceExpressionBase source)
        {
            string result = source.ToString();
            IElement sourceElement = source.Resolve(ParserServices.SourceTreeResolver);
            if (sourceElement == null)
                return result;

            if (source.Qualifier == null)
                return result;
            string qualifier = source.Qualifier.ToString();
            string root = sourceElement.RootNamespaceFullName;
            int index = root.IndexOf(qualifier);
            if (index < 0)
                return result;
            string prefix = root.Substring(0, index);
            return prefix + result;
        }

        public static SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new SourceTreeResolver();
                return _Resolver;
            }
        }
        public string NamespaceReference { get { return _NamespaceReferenceFullName; } }
        public string SourceReference { get { return _SourceReferenceFullName; } }

        /// <summary>
        /// Searches the namespace references in scope from the active file and returns the first
        /// alias whose Name equals namespaceName, or null.
        /// </summary>
        public static NamespaceReference FindAliasNamespaceReference(string namespaceName)
        {
            LanguageElement startElement = CodeRush.Source.ActiveFileNode;
            NodeList referenceNodesInScope = CodeRush.Refactoring.FindAllNamespaceReferences(startElement, true);
            foreach (NamespaceReference reference in referenceNodesInScope)
            {
                if (reference.IsAlias && reference.Name == namespaceName)
                {
                    return reference;
                }
            }
            return null;
        }

    }


    /// <summary>
    /// Holds one persisted setting, stored under section "General" with key "RemoveTypeMethod".
    /// </summary>
    public class RemoveRedundantTypeOptions
    {
        /// <summary>
        /// Never assigned, so the default is the enum's zero value, OnlyCurrent.
        /// </summary>
        static RemoveTypeMethod ENUM_RemoveTypeMethodDefault;
        private RemoveTypeMethod _RemoveTypeMethod;

        public RemoveRedundantTypeOptions()
        {
            ResetToDefaults();
        }
        private void ResetToDefaults()
        {
            RemoveTypeMethod = ENUM_RemoveTypeMethodDefault;
        }

        /// <summary>
        /// Starts from defaults, so null storage returns a default instance.
        /// </summary>
        public static RemoveRedundantTypeOptions LoadFrom(DecoupledStorage storage)
        {
            RemoveRedundantTypeOptions result = new RemoveRedundantTypeOptions();
            result.Load(storage);
            return result;
        }

        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // Passes the default as the fallback value for the read.
            RemoveTypeMethod = (RemoveTypeMethod)
                storage.ReadEnum("General", "RemoveTypeMethod", typeof(RemoveTypeMethod), ENUM_RemoveTypeMethodDefault);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteEnum("General", "RemoveTypeMethod", RemoveTypeMethod);
        }

        /// <summary>
        /// Returns a new instance on each access, so changes a caller makes are never shared.
        /// </summary>
        public static RemoveRedundantTypeOptions Default
        {
            get
            {
                return new RemoveRedundantTypeOptions();
            }
        }

        public RemoveTypeMethod RemoveTypeMethod
        {
            get
            {
                return _RemoveTypeMethod;
            }
            set
            {
                _RemoveTypeMethod = value;
            }
        }
    }
}
