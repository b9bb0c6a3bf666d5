/*
 * Marks methods, properties and events as candidates for "Unused member" issues. References are
 * looked for in the outermost type around each declaration, and whether a declaration may be
 * checked at all is decided by UnusedElementSearchHelper.
 */
using DevExpress.CodeRush.StructuralParser;
using System;

namespace DevExpress.CodeRush.Core {
    public class UnusedPrivateMethodIssueSearcher : UnusedElementIssueSearcher {
        /// <summary>
        /// Climbs ParentType to the top-level type, so the scope for a method in Outer.Inner is
        /// Outer; a declaration with no parent type gives null.
        /// </summary>
        protected override IElement GetSearchScope(IElement scope, IElement declaration) {
            ITypeElement parentClassifier = declaration.ParentType;
            while ((parentClassifier != null) && (parentClassifier.ParentType != null))
                parentClassifier = parentClassifier.ParentType;

            return parentClassifier;
        }

        protected override Type[] GetDeclarationTypes() {
            return new Type[] {
                typeof(IMethodElement),
                typeof(IPropertyElement),
                typeof(IEventElement),
            };
        }

        protected override bool CanCheckUnusedDeclaration(IElement declaration) {
            return UnusedElementSearchHelper.CanCheckUnusedDeclaration(declaration);
        }

        protected override string IssueName {
            get {
                return "Unused member";
            }
        }
    }
}
