/*
 * Removes redundant "this" qualifiers across a whole source file, using the issues reported by the
 * "Redundant this qualifier" code issue provider. The file element is changed in place and
 * returned; with no provider or no issue list it comes back untouched.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules
{
    /// <summary>
    /// Removes redundant "this" qualifiers.
    /// </summary>
    class RemoveRedundantThisQualifier : CodeCleanupRuleBase
    {
        public override LanguageElement Execute(LanguageElement element)
        {
            ISourceFile sourceFile = element as ISourceFile;
            if (sourceFile == null)
                return element;
            CodeIssueProvider provider = GetIssueProvider("Redundant this qualifier");
            if (provider == null)
                return element;
            var issues = provider.GetCodeIssues(element);
            if (issues == null)
                return element;
            foreach (var issue in issues)
            {
                var range = issue.Range.LogicalRange;
                // Only a this qualifier found at the start of an issue's logical range is removed;
                // any other element found there is left alone.
                LanguageElement language = element.GetChildAt(range.Start);
                if (language != null && language.ElementType == LanguageElementType.ThisQualifier)
                    language.RemoveFromParent();
            }
            return element;
        }
        public override bool Supports(LanguageElement element)
        {
            return element is ISourceFile;
        }
        public override SourceTreeEnumerationMode EnumerationMode
        {
            get { return SourceTreeEnumerationMode.AllElements; }
        }
        public override string Name
        {
            get { return "Remove redundant \"this\" qualifier"; }
        }
    }
}
