/*
 * Maps a horizontal strip of equal-width file cells, grouped into projects, back to the file or
 * project element under a pixel position, and ranks files by their worst cached code issue. All
 * state is static and shared. Callers must set FileWidth and ProjectPainters before GetElement can
 * return anything. The static constructor loads four embedded bitmaps once, logs a failure and
 * leaves unloaded images null. GetWorstFile reads each file's issue level through
 * GetCodeIssueType, which also stores that level on the File, and the ranged overload first
 * narrows the sequence with EnumFiles.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing;
using System.ComponentModel;

namespace CR_CodeIssueUI
{
    public class SolutionPainter
    {

        /// <summary>
        /// Initializes the <see cref="SolutionPainter"/> class.
        /// </summary>
        static SolutionPainter()
        {
            LoadImages();
        }

        #region LoadImages

        /// <summary>
        /// Runs once from the static constructor. Each bitmap is read as an embedded resource named
        /// relative to CodeSmellEnginePlugIn's namespace; if one load throws, the images after it
        /// in the try block stay null.
        /// </summary>
        private static void LoadImages()
        {
            try
            {
                _FileImage2px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.2px.png");
                _FileImage3px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.3px.png");
                _FileImage4px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.4px.png");
                _FileImage5px = new Bitmap(typeof(CodeSmellEnginePlugIn), "Images.FilePainter.5px.png");
            }
            catch (Exception ex)
            {
                Log.SendException("Could not load FilePainter images from CodeSmellEnginePlugIn.", ex);
            }
        }
        
        #endregion

        #region Fields
        /// <summary>
        /// Pixel width of one file cell. It stays 0 until a nonzero value is set, and GetElement
        /// returns null while it is 0.
        /// </summary>
        private static double _FileWidth;
        /// <summary>
        /// Each painter covers an inclusive range of file indexes, StartingIndex to EndingIndex,
        /// and the ranges are searched in list order.
        /// </summary>
        private static List<ProjectPainter> _ProjectPainters;
        private static int _TotalFiles;
        [EditorBrowsable(EditorBrowsableState.Never)]
        private static Bitmap _FileImage2px;
        private static Bitmap _FileImage3px;
        private static Bitmap _FileImage4px;
        private static Bitmap _FileImage5px;
        private static string _FileNameUnderMouse, _ProjectNameUnderMouse;
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the first painter whose inclusive index range contains fileIndex, so overlapping
        /// ranges resolve to the earlier painter. Returns null when the list is unset or no range
        /// matches.
        /// </summary>
        private static ProjectPainter GetProjectPainter(int fileIndex)
        {
            if (_ProjectPainters == null)
                return null;

            foreach (ProjectPainter projectPainter in _ProjectPainters)
            {
                if (fileIndex >= projectPainter.StartingIndex && fileIndex <= projectPainter.EndingIndex)
                    return projectPainter;
            }

            return null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lazily yields the items at zero-based positions start through start + count - 1 and
        /// stops reading the source after the last one. For example, start 2 and count 3 yields
        /// positions 2, 3 and 4, while a count of 0 or less yields nothing.
        /// </summary>
        public static IEnumerable<File> EnumFiles(IEnumerable<File> files, int start, int count)
        {
            if (files == null)
                yield break;

            int counter = -1;
            int endIndex = start + count - 1;
            foreach (File file in files)
            {
                counter++;
                if (counter < start)
                    continue;
                if (counter > endIndex)
                    break;
                yield return file;
            }
        }

        /// <summary>
        /// Updates the IssuesUI for the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>CodeIssueType of most severe issue in the file.</returns>
        public static CodeIssueType GetCodeIssueType(File file)
        {
            // A null file and a file with no cached issues both report None, and in those cases
            // the file's IssueType is left unchanged.
            if (file == null)
                return CodeIssueType.None;

            SourceFile sourceFile = file.SourceFile;
            var cachedCodeIssues = CodeRush.Issues.HasCachedCodeIssues(sourceFile);
            if (!cachedCodeIssues)
                return CodeIssueType.None;

            // Stores the worst level on the File as well as returning it.
            file.IssueType = CodeRush.Issues.GetWorst(sourceFile);
            return file.IssueType;
        }

        public static File GetWorstFile(IEnumerable<File> files)
        {
            if (files == null)
                return null;

            // Scores start at 0, so a file becomes the worst only by scoring strictly higher than
            // the current worst. Ties keep the earlier file, and null is returned when no file
            // scores above 0.
            File worstFile = null;
            int worstSoFar = 0;

            foreach (File file in files)
            {
                var issueType = GetCodeIssueType(file);

                // An Error ends the scan at once and returns that file without querying the rest.
                if (issueType == CodeIssueType.Error)
                    return file;

                int test = (int)issueType;
                // Hint is scored as 1 whatever its enum value; every other type is compared by its
                // underlying integer value.
                if (issueType == CodeIssueType.Hint)
                    test = 1;

                if (test > worstSoFar)
                {
                    worstFile = file;
                    worstSoFar = test;
                }

            }

            return worstFile;
        }

        /// <summary>
        /// Ranks only count files starting at position start; for example, start 10 and count 5
        /// covers positions 10 to 14.
        /// </summary>
        public static File GetWorstFile(IEnumerable<File> files, int start, int count)
        {
            return GetWorstFile(EnumFiles(files, start, count));
        }

        public static LanguageElement GetElement(int X, int Y)
        {
            if (_FileWidth == 0)
                return null;

            // The cell index is the number of whole cells left of X. With a width of 4.5, X = 10
            // gives 10 / 4.5 = 2.22, which floors to cell 2.
            double filesAcross = Math.Floor(X / _FileWidth);
            ProjectPainter projectPainter = GetProjectPainter((int)filesAcross);
            if (projectPainter == null)
                return null;

            // Any Y above 6 selects the project element. A Y of 6 or less lets the painter pick a
            // file from X, Y and the cell width.
            if (Y > 6)
                return projectPainter.ProjectElement;

            return projectPainter.GetFile(X, Y, _FileWidth);
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// The setters in this region return early on an unchanged value; strings compare by value
        /// and the painter list by reference.
        /// </summary>
        public static int TotalFiles
        {
            get { return _TotalFiles; }
            set
            {
                if (_TotalFiles == value)
                    return;
                _TotalFiles = value;
            }
        }

        public static string FileNameUnderMouse
        {
            get { return _FileNameUnderMouse; }
            set
            {
                if (_FileNameUnderMouse == value)
                    return;
                _FileNameUnderMouse = value;
            }
        }

        public static double FileWidth
        {
            get { return _FileWidth; }
            set
            {
                // A zero width is ignored, so once a width is set, the divisor used in GetElement
                // never returns to 0.
                if (_FileWidth == value || value == 0)
                    return;

                _FileWidth = value;
            }
        }

        public static string ProjectNameUnderMouse
        {
            get { return _ProjectNameUnderMouse; }
            set
            {
                if (_ProjectNameUnderMouse == value)
                    return;
                _ProjectNameUnderMouse = value;
            }
        }

        public static List<ProjectPainter> ProjectPainters
        {
            get { return _ProjectPainters; }
            set
            {
                if (_ProjectPainters == value)
                    return;

                _ProjectPainters = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Bitmap FileImage2px
        {
            get { return SolutionPainter._FileImage2px; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Bitmap FileImage3px
        {
            get { return SolutionPainter._FileImage3px; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Bitmap FileImage4px
        {
            get { return SolutionPainter._FileImage4px; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Bitmap FileImage5px
        {
            get { return SolutionPainter._FileImage5px; }
        }
        #endregion
    }
}
