/*
 * Works out which namespace references in a file are not matched by any declaration, using the
 * file's XAML namespace mappings. The constructor marks every given reference as unused. Each
 * Apply call collects the parent locations of a declaration and drops every reference whose mapped
 * namespaces contain one of them. When no references remain, Apply throws
 * ScopeResolveAbortException as a stop signal rather than an error. UnusedNamespaceDefinitions
 * then holds whatever was never matched.
 */
using System;
using DevExpress.CodeRush.Common.Collections;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Linq;

namespace Refactor_OptimizeUsings
{
    class XAMLDeclarationFilter : IElementFilter
    {
        /// <summary>
        /// Carries no data; its type alone signals that nothing is left to resolve.
        /// </summary>
        public class ScopeResolveAbortException : Exception
        {
            public ScopeResolveAbortException() : base() { }
        }

        IEnumerable<INamespaceReference> namespaceDefinitions;
        IProjectElement curProject;

        IDictionary<string, IList<NamespaceInfo>> xamlNameSpaces;
        List<INamespaceReference> unusedNamespaceDefinitions;
        bool isCaseSensitive;

        /// <summary>
        /// Exposes the live list rather than a copy, so its contents shrink while Apply runs.
        /// </summary>
        public IEnumerable<IElement> UnusedNamespaceDefinitions => unusedNamespaceDefinitions;

        public XAMLDeclarationFilter(IEnumerable<INamespaceReference> namespaceDefinitions, ISourceFile file)
        {
            this.namespaceDefinitions = namespaceDefinitions;
            curProject = file.Project;

            xamlNameSpaces = NamespaceReferencesHelper.GetXamlReferencedNamespaces(file);
            unusedNamespaceDefinitions = new List<INamespaceReference>(namespaceDefinitions);
            // Without a language service, names are compared case-insensitively.
            isCaseSensitive = ParserServices.LanguageService != null ? ParserServices.LanguageService.IsCaseSensitive : false;
        }
        #region IElementFilter Members

        public bool Apply(IElement declaration)
        {
            // A null declaration leaves the state unchanged and is accepted.
            if (declaration == null) return true;
            // The list may already be empty before any work, for example when no references were
            // given.
            if (!unusedNamespaceDefinitions.Any()) throw new ScopeResolveAbortException();

            System.Collections.Specialized.StringCollection parentTypes = new System.Collections.Specialized.StringCollection();
            NamespaceReferencesHelper.CollectParentLocations(parentTypes, curProject, declaration, declaration.Project);
            if ((parentTypes != null) && (parentTypes.Count > 0)) {
                // Matches are collected first and removed afterwards, because removing from a List
                // inside its own foreach throws InvalidOperationException.
                List<INamespaceReference> marked = new List<INamespaceReference>();
                foreach (INamespaceReference nsRef in unusedNamespaceDefinitions) {
                    // An alias reference is matched by its Expression name, and any other
                    // reference by its own Name.
                    string typename = nsRef.IsAlias && nsRef.Expression != null ? nsRef.Expression.Name : nsRef.Name;

                    IEnumerable<string> namespaces = NamespaceReferencesHelper.GetMeppedNamespaces(xamlNameSpaces, typename);
                    if (NamespaceReferencesHelper.Contains(parentTypes, namespaces, isCaseSensitive)) {
                        marked.Add(nsRef);
                    }
                }
                foreach (INamespaceReference nsRef in marked) {
                    unusedNamespaceDefinitions.Remove(nsRef);
                }
                if (!unusedNamespaceDefinitions.Any())
                    throw new ScopeResolveAbortException();
            }
            return true;
        }

        /// <summary>
        /// Children are never skipped, so nested declarations also reach Apply.
        /// </summary>
        public bool SkipChildren(IElement element)
        {
            return false;
        }

        #endregion
    }
}
