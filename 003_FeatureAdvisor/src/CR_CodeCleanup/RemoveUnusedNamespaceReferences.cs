/*
 * Removes namespace references that the "Redundant namespace reference" issue provider reports for
 * a source file. Execute gets the issues for the file, takes the element at the start of each
 * issue's logical range, climbs its parents to the enclosing NamespaceReference and marks that
 * reference removed. Supports accepts only source file elements.
 */
using System;
using DevExpress.CodeRush.Core;
using StructuralParser = DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    class RemoveUnusedNamespaceReferences : CodeCleanupRuleBase
    {
        #region Overrides
        public override StructuralParser.LanguageElement Execute(StructuralParser.LanguageElement element)
        {
            // Any element that is not a source file is returned untouched.
            if (!(element is StructuralParser.ISourceFile)) return element;

            var provider = GetIssueProvider("Redundant namespace reference");
            // A missing provider or a null issue list leaves the file unchanged.
            if (provider == null)
                return element;
            var issues = provider.GetCodeIssues(element);
            if (issues == null)
                return element;
            foreach (var issue in issues)
            {
                StructuralParser.SourceRange range = issue.Range.LogicalRange;
                StructuralParser.LanguageElement namespaceReference = element.GetChildAt(range.Start);
                // The element at the issue start can sit below the directive, so parents are
                // climbed; an issue that has no enclosing namespace reference is skipped.
                while (namespaceReference != null && !(namespaceReference is StructuralParser.NamespaceReference))
                    namespaceReference = namespaceReference.Parent;
                if (namespaceReference == null)
                    continue;

                namespaceReference.IsRemoved = true;
            }
            return element;
        }

        public override bool Supports(StructuralParser.LanguageElement element)
        {
            return element != null && element.ElementType == StructuralParser.LanguageElementType.SourceFile;
        }

        public override string Name
        {
            get
            {
                return "Remove unused namespace references";
            }
        }

        public override DevExpress.CodeRush.StructuralParser.SourceTreeEnumerationMode EnumerationMode
        {
            get
            {
                return StructuralParser.SourceTreeEnumerationMode.None;
            }
        }
        #endregion
    }
}
