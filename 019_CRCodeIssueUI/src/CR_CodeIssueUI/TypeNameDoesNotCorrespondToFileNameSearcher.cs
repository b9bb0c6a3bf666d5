using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Flags the only top-level type of a file when its name differs from the file's name (the part
    /// before the first dot, so Form1.Designer.cs goes with Form1).
    /// </summary>
    public class TypeNameDoesNotCorrespondToFileNameSearcher : BaseTypesCodeIssueSearcher
    {
        protected override bool TypeIsAppropriate(ITypeElement type)
        {
            return type.ParentType == null && !type.IsNestedType && type.FirstFile != null;
        }
        protected override bool TypeHasIssue(ITypeElement type)
        {
            return CountTopLevelTypes(type) == 1 && !NameMatchesFile(type);
        }

        internal static bool NameMatchesFile(ITypeElement type)
        {
            string fileName = Path.GetFileName(type.FirstFile.Name);
            int dot = fileName.IndexOf('.');
            if (dot >= 0)
                fileName = fileName.Substring(0, dot);
            return type.Name == fileName;
        }
        /// <summary>
        /// The types declared in the file outside any other type (those of its namespaces included).
        /// </summary>
        internal static int CountTopLevelTypes(ITypeElement type)
        {
            IElement file = type;
            while (file.Parent != null)
                file = file.Parent;
            int count = 0;
            foreach (IElement element in SourceModelUtils.GetElementEnumerator(file, new ElementTypeFilter(typeof(ITypeElement))))
                if (!element.IsNestedType && ((ITypeElement)element).ParentType == null)
                    count++;
            return count;
        }

        protected override string IssueMessage
        {
            get { return "Type name does not correspond to file name"; }
        }
    }
}
