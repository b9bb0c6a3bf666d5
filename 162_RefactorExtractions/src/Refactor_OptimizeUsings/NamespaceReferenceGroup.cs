/*
 * Collects namespace references into one LanguageElementCollection. Merge builds a new group by
 * copying each group's references in array order, skipping null groups. AddReference ignores null
 * references and keeps duplicates.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_OptimizeUsings
{
    public class NamespaceReferenceGroup
    {
        LanguageElementCollection _References;
        public NamespaceReferenceGroup()
        {
            _References = new LanguageElementCollection();
        }

        public void AddReference(NamespaceReference reference)
        {
            if (reference == null)
                return;

            _References.Add(reference);
        }

        public void AddReferenceGroup(NamespaceReferenceGroup group)
        {
            if (group == null)
                return;

            foreach (NamespaceReference nsReference in group.References)
                AddReference(nsReference);
        }

        public static NamespaceReferenceGroup Merge(NamespaceReferenceGroup[] groups)
        {
            NamespaceReferenceGroup nsGroup = new NamespaceReferenceGroup();
            if (groups == null)
                return nsGroup;

            foreach (NamespaceReferenceGroup group in groups)
                nsGroup.AddReferenceGroup(group);

            return nsGroup;
        }

        /// <summary>
        /// Returns the group's own collection rather than a copy, so changes made through it change
        /// the group.
        /// </summary>
        public LanguageElementCollection References { get { return _References; } }
    }
}
