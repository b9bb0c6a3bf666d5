/*
 * Collects the source files of one project whose build action is Compile. It tags each file with
 * an issue type chosen by its line count and sorts the list with FileComparer. Files are addressed
 * by a global index that starts at StartingIndex, so several painters can cover consecutive index
 * ranges. GetFile turns either an index or an x coordinate into a SourceFile. ProjectComparer
 * orders painters by project name.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    class ProjectComparer : IComparer<ProjectPainter>
    {
        public int Compare(ProjectPainter x, ProjectPainter y)
        {
            // Culture-sensitive comparison of project names, where a null name sorts before any
            // non-null one.
            return string.Compare(x.Name, y.Name);
        }
    }

    public class ProjectPainter
    {
        public const int INT_ProjectTop = 6;
        public const int INT_ProjectHeight = 4;
        public const int INT_ProjectBottom = 10;
        public const int INT_SectionWidth = 6;

        private int _StartingIndex;
        private int _NumFiles;
        private readonly List<File> _Files = new List<File>();

        private readonly ProjectElement _ProjectElement;

        public ProjectPainter(int startingIndex, ProjectElement projectElement)
        {
            _ProjectElement = projectElement;
            _NumFiles = 0;
            _StartingIndex = startingIndex;

            // Fill in info for all files in the project
            foreach (LanguageElement elem in projectElement.AllFiles)
            {
                var sourceFile = elem as SourceFile;
                // Skips elements that are not SourceFile, and source files whose build action is
                // not Compile.
                if (sourceFile == null || sourceFile.LoadBuildAction != SourceFileBuildAction.Compile)
                    continue;
                CodeIssueType issueType = GetIssueSummary(sourceFile);
                _Files.Add(new File(sourceFile, issueType));
                _NumFiles++;
            }

            // Sorting happens once, after all files are added, so an index always refers to the
            // sorted position.
            _Files.Sort(new FileComparer());
        }

        private CodeIssueType GetIssueSummary(SourceFile fileNode)
        {
            // Line count thresholds are strict. For example, 1500 lines gives Warning, exactly
            // 2000 also gives Warning, and 500 or fewer gives Unknown.
            if (fileNode == null)
                return CodeIssueType.Unknown;
            if (fileNode.LinesCount > 2000)
                return CodeIssueType.Error;
            if (fileNode.LinesCount > 1000)
                return CodeIssueType.Warning;
            if (fileNode.LinesCount > 500)
                return CodeIssueType.Hint;
            return CodeIssueType.Unknown;
        }

        /// <summary>
        /// Returns a reference to the SourceFile stored at index 'fileIndex' in the range of files this 
        /// ProjectPainter has.
        /// </summary>
        public virtual SourceFile GetFile(int fileIndex)
        {
            // Converts the global index to a local one. For example, with StartingIndex 40 and 10
            // files, index 45 maps to the sixth file, while 39 or 50 return null.
            int index = fileIndex - _StartingIndex;
            if (index < 0 || index >= NumFiles)
                return null;
            else
                return _Files[index].SourceFile;
        }

        /// <summary>
        /// Returns the reference to the SourceFile being rendered at a specific draw point 
        /// within this ProjectPainter's rectangle.
        /// </summary>
        public virtual SourceFile GetFile(int x, int y, double fileWidth)
        {
            // The floor of x over fileWidth is used directly as a global index. For example, x 25
            // with width 10 gives 2, so x must be measured from where index 0 would start.
            int fileNumber = (int)Math.Floor(x / fileWidth);
            return GetFile(fileNumber);
        }

        public ProjectElement ProjectElement { get { return _ProjectElement; } }

        public int StartingIndex { get { return _StartingIndex; } }

        /// <summary>
        /// With no files this equals StartingIndex - 1.
        /// </summary>
        public int EndingIndex { get { return _StartingIndex + _Files.Count-1; } }

        public List<File> Files { get { return _Files; } }

        public string Name { get { return _ProjectElement.Name; } }

        /// <summary>
        /// Reads the list's Count. _NumFiles is counted in the constructor, but this property does
        /// not use it.
        /// </summary>
        public int NumFiles { get { return _Files.Count; } }
    }
}
#pragma warning restore 1591
