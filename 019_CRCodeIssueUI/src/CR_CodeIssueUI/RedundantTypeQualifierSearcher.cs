/*
 * Reports namespace qualifiers on type references that could be dropped. CheckCodeIssues walks the
 * expressions and method call statements of a source file and keeps only the outermost element of
 * each qualified chain. For each one, ElementHasIssue uses GetSource to find the link that
 * resolves to a namespace, then compares that namespace with the file's usings, the enclosing
 * namespace and the project's imported namespaces, and skips cases that WillIntroduceAmbiguity or
 * an alias rule out. A matching enclosing namespace is reported in both modes; otherwise, when the
 * constructor flag is set, only qualifiers already matched by a using or import are reported, as
 * dead code, and when it is clear, only unmatched ones are reported, as hints. GetQualifierRange
 * then sets the highlighted text.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using CR_CodeIssueUI;

namespace CR_CodeIssueUI
{
    public class RedundantTypeQualifierSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Upper bound on steps when following Source links in GetStartExpression and GetSource, so
        /// a walk ends after 100 links at most.
        /// </summary>
        const int MAX_TRIES = 100;
        /// <summary>
        /// Selects the mode for the whole instance: true reports qualifiers already covered by a
        /// using or project import, false reports those that are not; it also picks IssueType and
        /// IssueMessage.
        /// </summary>
        bool _CheckForExistingUsings;

        private CodeIssueType IssueType
        {
            get
            {
                if (!_CheckForExistingUsings)
                    return CodeIssueType.Hint;
                return CodeIssueType.DeadCode;
            }
        }

        private string IssueMessage
        {
            get
            {
                if (!_CheckForExistingUsings)
                    return "Can remove type qualifier";
                return "Redundant type qualifier";
            }
        }

        public RedundantTypeQualifierSearcher(bool checkForExistingUsings)
        {
            _CheckForExistingUsings = checkForExistingUsings;
        }

        /// <summary>
        /// Only ISourceFile scopes are searched; any other scope yields no issues.
        /// </summary>
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            ISourceFile sourceFile = ea.Scope as ISourceFile;
            if (sourceFile == null)
                return;

            // Method call statements are candidates alongside expressions.
            ElementTypeFilter filter = new ElementTypeFilter(typeof(IExpression), typeof(IMethodCallStatement));
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(sourceFile, filter))
            {
                if (!ElementIsAppropriate(element))
                    continue;

                TextRange source;
                // ResolveScope is called once per candidate element, and its result supplies both
                // the reference-to-declaration map and the resolver used further down.
                ScopeResolveResult resolveResult = ea.ResolveScope();
                if (ElementHasIssue(sourceFile, resolveResult, element, out source))
                    if (!ea.IsSuppressed(element))
                        ea.AddIssue(IssueType, (SourceRange)source, IssueMessage);
            }
        }


        /// <summary>
        /// Accepts only an element that has a Source (a qualifier) and whose parent has none, so in
        /// a chain only the outermost link is checked and the inner links are skipped.
        /// </summary>
        private bool ElementIsAppropriate(IElement element)
        {
            IWithSource elementWithSource = element as IWithSource;
            if (elementWithSource == null || elementWithSource.Source == null)
                return false;
            IWithSource parentWithSource = element.Parent as IWithSource;
            if (parentWithSource != null && parentWithSource.Source != null)
                return false;
            // Qualifiers inside attributes, using directives and InitializeComponent are skipped.
            if (element.GetParent(LanguageElementType.Attribute) != null || element.GetParent(LanguageElementType.NamespaceReference) != null)
                return false;

            IMethodElement method = element.GetParent(LanguageElementType.Method) as IMethodElement;
            if (method != null && method.IsInitializeComponent())
                return false;

            return true;
        }

        /// <summary>
        /// Returns true with issueRange set to the qualifier text when the qualifier should be
        /// reported; on every false path issueRange stays TextRange.Empty. The ambiguity test runs
        /// before any positive outcome, so a qualifier needed to disambiguate is never reported in
        /// either mode.
        /// </summary>
        private bool ElementHasIssue(ISourceFile scope, ScopeResolveResult resolveResult, IElement element, out TextRange issueRange)
        {
            issueRange = TextRange.Empty;

            IReferenceExpression source = GetSource(resolveResult, element);

            if (source == null)
                return false;

            bool existsInUsings = false;
            // When the reference resolves to a namespace, that namespace's full name is used;
            // otherwise the reference's own FullSignature text is used in the string comparisons
            // below.
            INamespaceElement sourceNamespace = ParserServices.SourceTreeResolver.ResolveExpression(source) as INamespaceElement;
            string sourceFullSignature = sourceNamespace != null ? sourceNamespace.FullName : source.FullSignature;
            // Compares against the file's using values by exact string equality; in hint mode a
            // match ends the check with no issue.
            foreach (string usingNamespace in scope.UsingList.Values)
            {
                if (usingNamespace == sourceFullSignature)
                {
                    if (!_CheckForExistingUsings)
                        return false;
                    existsInUsings = true;
                    break;
                }
            }

            if (WillIntroduceAmbiguity(scope, resolveResult, source, sourceFullSignature, existsInUsings))
                return false;

            // A qualifier that names the element's own enclosing namespace is reported in both
            // modes.
            if (element.ParentNamespace != null && element.ParentNamespace.FullName == sourceFullSignature)
            {
                issueRange = GetQualifierRange(source);
                return true;
            }

            if (existsInUsings && _CheckForExistingUsings)
            {
                issueRange = GetQualifierRange(source);
                return true;
            }
            // Project-level imported namespaces are treated like usings: a match is reported only
            // in dead-code mode and ends the check with no issue in hint mode.
            IProjectElement project = source.Project;
            if (project != null)
            {
                foreach (string namespaceName in project.ImportedNamespaces)
                {
                    if (namespaceName == sourceFullSignature)
                    {
                        if (_CheckForExistingUsings)
                        {
                            issueRange = GetQualifierRange(source);
                            return true;
                        }
                        return false;
                    }
                }
            }
            // A qualifier whose first declaration is an alias is never reported.
            if (SourceIsAlias(resolveResult.Resolver, source))
                return false;

            // In dead-code mode nothing above matched a using, an import or the enclosing
            // namespace, so there is nothing to report.
            if (_CheckForExistingUsings)
                return false;

            issueRange = GetQualifierRange(source);
            return true;
        }
        /// <summary>
        /// Turns on alias resolution on the resolver to test whether the reference's first
        /// declaration is an alias. The finally block restores the caller's ResolveAliases value on
        /// every path, including the early return and exceptions.
        /// </summary>
        private bool SourceIsAlias(ISourceTreeResolver resolver, IReferenceExpression source)
        {
            if (resolver == null)
                return false;
            bool includeAliases = resolver.Options.ResolveAliases;
            resolver.Options.ResolveAliases = true;
            try
            {
                if (resolver.FindFirstDeclaration(source) as IAliasDeclaration != null)
                    return true;
            }
            finally
            {
                resolver.Options.ResolveAliases = includeAliases;
            }
            return false;
        }

        /// <summary>
        /// Returns true when dropping the qualifier would let the bare name bind elsewhere. typeRef
        /// is the reference that source qualifies, for example T in N.T, and its name is what
        /// remains once the qualifier is removed.
        /// </summary>
        private bool WillIntroduceAmbiguity(ISourceFile scope, ScopeResolveResult resolveResult, IReferenceExpression source, String sourceFullSignature, bool existsInUsings)
        {
            if (resolveResult == null || source == null)
                return false;

            ReferenceDeclarationMapping map = resolveResult.GetReferenceDeclarationMapping();
            if (map == null)
                return false;
            IReferenceExpression typeRef = source.Parent as IReferenceExpression;
            if (typeRef == null)
                return false;

            string name = typeRef.Name;

            // If the name is not parsed as a type reference, a non-constructor member of the
            // enclosing type, or a local declaration with the same name inside a method, property
            // or event, would capture the bare name, so either one counts as ambiguity.
            if (!(typeRef is ITypeReferenceExpression))
            {
                ITypeElement parentType = typeRef.ParentType;
                if (parentType != null)
                {
                    if (parentType.FindMember(name, new InversionFilter(new ConstructorFilter()), true) != null)
                        return true;

                }
                if (typeRef.ParentMethodOrPropertyOrEvent is IMemberElement && LiteModelUtils.FindLocalDeclaration(typeRef, name) != null)
                    return true;


            }


            // Determine if removing the qualifier (which is the 'source' reference expression), will cause ambiguity.
            // The most simple way of doing this is to see if there is another type with a different fullname
            // that could be referenced by just the type name.
            IElementCollection types = ParserServices.SourceTreeResolver.ResolveTypes(source, typeRef.Name, false);
            if (types == null)
                return false;

            // Duplicates are collapsed first, so the same type returned twice counts only once;
            // two or more distinct types with that name make the bare name ambiguous.
            types = GetDifferentTypes(types);
            if (types.Count > 1)
                return true;

            // When one candidate is left, it must sit in the qualifier's namespace; a candidate
            // that is not a type, or that has no namespace, ends the check with no ambiguity.
            foreach (IElement element in types)
            {
                ITypeElement type = element as ITypeElement;
                if (type == null)
                    return false;

                INamespaceElement typeNamespace = type.ParentNamespace; ;
                if (typeNamespace == null)
                    return false;

                if (typeNamespace.FullName != sourceFullSignature)
                    return true;					// Would create ambiguity (because the namespace is not in 'using' list)
            }

            if (existsInUsings)
                return false;						// The source was already in the using list, so removing it can't cause ambiguity


            IProjectElement project = source.Project;
            if (project == null)
                return false;

            // Serves as a set of type names already checked, so each name is looked up once; the
            // stored values are always null.
            Dictionary<string, string> seen = new Dictionary<string, string>();

            // Adding the qualifier's namespace could redirect other type references in the scope.
            // For each one that has a declaration and a null BaseType, it builds
            // sourceFullSignature + "." + name. For example, with namespace N and a reference Foo
            // bound to M.Foo, a project element N.Foo that differs from M.Foo returns true.
            foreach (ResolvedReference resolvedReference in resolveResult.References)
            {
                ITypeReferenceExpression typeReference = resolvedReference.Reference as ITypeReferenceExpression;
                if (typeReference != null && resolvedReference.Declaration != null && typeReference.BaseType == null)
                {
                    string nameInSource = typeReference.Name;
                    if (!seen.ContainsKey(nameInSource))
                    {
                        seen.Add(nameInSource, null);
                        string typeFullNameInOriginalNamespace = sourceFullSignature + "." + nameInSource;

                        IElement realtype = project.FindElementByFullName(typeFullNameInOriginalNamespace);
                        if (realtype != null)
                        {
                            if (!TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, realtype, resolvedReference.Declaration))
                                return true;    // Would reference the wrong type
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Copies the collection and keeps only the first occurrence of each element, as judged by
        /// the collection's Contains; order is preserved.
        /// </summary>
        private IElementCollection GetDifferentTypes(IElementCollection types)
        {
            IElementCollection result = new IElementCollection();

            foreach (IElement type in types)
            {
                if (!result.Contains(type))
                    result.Add(type);
            }

            return result;
        }

        /// <summary>
        /// Returns the namespace a reference denotes, or null. A reference that fails
        /// HasCleanReferences is rejected. A declaration from the scope's mapping is preferred; if
        /// one is found but is not a namespace, the result is null and the resolver is not tried.
        /// </summary>
        private INamespaceElement GetNamespace(ScopeResolveResult resolveResult, IReferenceExpression expr)
        {
            if (expr == null)
                return null;
            
            if (!QualifiedExpressionHelper.HasCleanReferences(expr))
                return null;
            
            IElement type = null;
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping referenceDeclarationMapping = resolveResult.GetReferenceDeclarationMapping();
                if (referenceDeclarationMapping != null)
                    type = referenceDeclarationMapping[expr];
            }

            if (type != null)
                return type as INamespaceElement;

            return expr.Resolve(ParserServices.SourceTreeResolver) as INamespaceElement;
        }

        /// <summary>
        /// Runs from the start of the leftmost name to the end of the namespace reference's name;
        /// for N1.N2.T with source N1.N2 it covers "N1.N2" and leaves T.
        /// </summary>
        private TextRange GetQualifierRange(IReferenceExpression source)
        {
            IExpression leftmost = GetStartExpression(source);
            if (source == null || leftmost == null)
                return TextRange.Empty;

            return new TextRange(leftmost.FirstNameRange.Start, source.FirstNameRange.End);
        }

        /// <summary>
        /// Follows Source links down to the leftmost link, for at most MAX_TRIES steps. start holds
        /// the last node visited cast to IExpression, so it is null when that node is not an
        /// expression.
        /// </summary>
        private IExpression GetStartExpression(IReferenceExpression source)
        {
            IWithSource current = source;
            if (current == null)
                return null;

            // Cycle up that tree
            int numTries = 0;
            IExpression start = null;
            while (numTries++ < MAX_TRIES)          // Could be a bug somewhere, prevent infinite loop
            {
                start = current as IExpression;

                current = current.Source as IWithSource;
                if (current == null)
                    break;
            }
            return start;
        }

        /// <summary>
        /// Walks from the element through its qualifiers and returns the first link, the element
        /// itself included, that GetNamespace resolves to a namespace; for N1.N2.T that is N1.N2.
        /// It returns null if no link qualifies before the chain or MAX_TRIES runs out.
        /// </summary>
        private IReferenceExpression GetSource(ScopeResolveResult resolveResult, IElement reference)
        {
            if (reference == null)
                return null;
            IReferenceExpression result = null;

            IWithSource current = reference as IWithSource;

            // Cycle up that tree
            int numTries = 0;
            while (numTries++ < MAX_TRIES)          // Could be a bug somewhere, prevent infinite loop
            {
                INamespaceElement namespaceElement = GetNamespace(resolveResult, current as IReferenceExpression);
                if (namespaceElement != null)
                {
                    result = current as IReferenceExpression;
                    break;
                }

                current = current.Source as IWithSource;
                if (current == null)
                    break;
            }
            return result;
        }
    }
}
