/*
 * Resolves a name through C# using declarations and namespace references to the element that the
 * name refers to. Resolve walks upward from a start element, tries each using declaration it
 * meets, and stops at the first method, property, type or namespace scope. ResolveFileLevel
 * instead scans the file's cached reference elements that end before the start element, taking the
 * nearest one first. Both searches call ResolveUsing, which separates alias usings from namespace
 * usings and looks the name up among the children of the resolved element. Expression resolution
 * goes to a shared ISourceTreeResolver, which is fetched on first use.
 */
using System;



namespace DevExpress.CodeRush.StructuralParser {
    public class UsingDeclarationResolver {
        /// <summary>
        /// Filled lazily by the Resolver property; it stays null until the first resolution.
        /// </summary>
        private ISourceTreeResolver _Resolver;

        /// <summary>
        /// When false, a namespace using only resolves a name equal to its own last segment; when
        /// true, it also looks the name up inside the imported namespace.
        /// </summary>
        private bool _ResolveUsingNamespace;

        public UsingDeclarationResolver() {
            ResolveUsingNamespace = false;
        }

        #region Static Helper Methods
        /// <summary>
        /// The name matches the alias only when it equals the alias name, ignoring case unless
        /// caseSensitive is set; a match resolves the alias target expression itself.
        /// </summary>
        private IElement ResolveAliasUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive) {
            if (reference == null)
                return null;
            if (string.Compare(reference.Name, name, !caseSensitive) != 0)
                return null;
            return Resolver.ResolveExpression(reference.Expression);
        }

        /// <summary>
        /// Asks the element's assembly model to complete it if needed, so that elements loaded from
        /// assemblies have their members filled in before they are returned.
        /// </summary>
        private void CompleteElement(IElement element) {
            if (element == null)
                return;
            IAssemblyModel model = element.AssemblyModel;
            if (model != null)
                model.CompleteElementIfNeeded(element);
        }

        /// <summary>
        /// For a namespace using such as using System.Text with the name "Text", the qualifier
        /// System is resolved and Text is found among its children, giving the namespace itself.
        /// For the name "StringBuilder", the search only continues when ResolveUsingNamespace is
        /// set: then System.Text is resolved and StringBuilder is found in it.
        /// </summary>
        private IElement ResolveUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive) {
            if (reference == null)
                return null;
            if (reference.IsAlias)
                return ResolveAliasUsingDeclaration(reference, expression, name, caseSensitive);
            IExpression namespaceRef = reference.Expression;
            if (namespaceRef == null)
                return null;
            IWithSource nameWithSource = namespaceRef as IWithSource;
            if ((nameWithSource != null) && (string.Compare(namespaceRef.Name, name, !caseSensitive) == 0))
                namespaceRef = nameWithSource.Source;
            else if (!ResolveUsingNamespace)
                return null;
            IElement source = Resolver.ResolveExpression(namespaceRef);
            if (source == null)
                return null;
            IElement result = FindElementInContext(source, name, caseSensitive);
            CompleteElement(result);
            if (result != null)
                return result;
            return null;
        }

        /// <summary>
        /// Looks the name up among the direct children of the context element, matching by full
        /// name.
        /// </summary>
        private IElement FindElementInContext(IElement context, string name, bool caseSensitive) {
            if (context == null)
                return null;
            IElementCollection contextMembers = context.Children;
            IElement element = contextMembers.FindElementByFullName(name, caseSensitive);
            return element;
        }
        #endregion

        #region Resolve
        private IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive) {
            // The element kinds in this filter mark where the upward search stops.
            IElementFilter[] filters = new IElementFilter[] { ElementFilters.Method, ElementFilters.Property, ElementFilters.Type, ElementFilters.Namespace };
            ComplexOrFilter filter = new ComplexOrFilter(filters);
            return FindInUsingDeclaration(start, expression, name, caseSensitive, filter);
        }
        /// <summary>
        /// An element that matches stopFilter ends the search before ResolveUsing is tried on it,
        /// and the first non-null result wins. A null stopFilter lets the walk run until the
        /// enumerator is exhausted.
        /// </summary>
        private IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive, IElementFilter stopFilter) {
            UsingDeclarationFilter filter = new UsingDeclarationFilter();
            UpwardTreeEnumerator currentScopeEnumerator = new UpwardTreeEnumerator(start, filter);
            IElement element;
            while (currentScopeEnumerator.MoveNext()) {
                element = currentScopeEnumerator.Current;
                if (stopFilter != null)
                    if (stopFilter.Apply(element))
                        break;
                IElement member = ResolveUsing(element, expression, name, caseSensitive);
                if (member != null)
                    return member;
            }
            return null;
        }

		/// <summary>
		/// Reads the file's LiteElements from the project's FileReferencesCache, using the on-disk
		/// copy of the start element's file. If any link in that chain is missing, the method
		/// returns null.
		/// </summary>
		private IElement FindInFileLevelUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive) {
			IProjectElement project = start.Project;
			if (project == null)
				return null;
			ISourceFile file = start.FirstFile;
			if (file == null)
				return null;
            file = project.FindDiskFile(file);
            if (file == null)
                return null;			
			ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
			if (cache == null || cache.FileTables == null)
				return null;
			FileReferencesCache referencesCache = cache.FileTables[file] as FileReferencesCache;
			if (referencesCache == null)
				return null;
			SourceRange startRange = (SourceRange) start.FirstRange;
			IElementCollection elements = referencesCache.LiteElements;
			// The loop runs from the last element to the first and only accepts elements that end
			// before the start element begins, so the declaration nearest above the start wins.
			for (int i = elements.Count - 1; i >= 0; i--) {
				IElement element = elements[i];
				if (((SourceRange)element.FirstRange).End <= startRange.Start) {
					IElement member = ResolveUsing(element, expression, name, caseSensitive);
					if (member != null)
						return member;
				}
			}
			return null;
		}
        #endregion
        public IElement ResolveUsing(IElement start, IElement expression, string name) {
            return ResolveUsing(start, expression, name, true);
        }
        /// <summary>
        /// The start element may be a using declaration statement or a bare namespace reference;
        /// any other element gives null.
        /// </summary>
        public IElement ResolveUsing(IElement start, IElement expression, string name, bool caseSensitive) {
            INamespaceReference reference = null;
            IUsingDeclarationStatement declaration = start as IUsingDeclarationStatement;
            reference = declaration != null ? declaration.NamespaceReference : start as INamespaceReference;
            if (reference == null)
                return null;
            // If the expression lies within the using's own name, or sits inside the using, it
            // belongs to that declaration, so it is not resolved through it.
            if (expression != null) {
                SourceRange startName = (SourceRange)start.FirstNameRange;
                SourceRange expressionName = (SourceRange)expression.FirstNameRange;
                if (startName.Contains(expressionName))
                {

                    return null;
                }

                if (expression.IsParentedBy(start))
                    return null;
            }
            IElement element = ResolveUsingDeclaration(reference, expression, name, caseSensitive);
            if (element != null)
                return element;
            return null;
        }
        public IElement Resolve(IElement start, IElement expression, string name) {
            return FindInUsingDeclaration(start, expression, name, true);
        }
        
        public IElement ResolveFileLevel(IElement start, IElement expression, string name) {
            return FindInFileLevelUsingDeclaration(start, expression, name, true);
        }
        /// <summary>
        /// Taken from ParserServices on first access and then kept for later calls.
        /// </summary>
        public ISourceTreeResolver Resolver {
            get {
                if (_Resolver == null)
                    _Resolver = ParserServices.SourceTreeResolver;
                return _Resolver;
            }
        }
        public bool ResolveUsingNamespace {
            get { return _ResolveUsingNamespace; }
            set { _ResolveUsingNamespace = value; }
        }
    }
}
