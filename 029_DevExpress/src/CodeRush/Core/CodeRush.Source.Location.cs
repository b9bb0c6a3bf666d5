/*
 * Captures an immutable snapshot of the editor position: solution, project, file, namespace,
 * class, member, caret and anchor. Value equality over all fields lets IsCurrent tell whether the
 * editor has moved since the snapshot. Clone copies the fields directly, without querying the IDE
 * again.
 */
namespace DevExpress.CodeRush.Core
{
    using System.ComponentModel;
    using DevExpress.CodeRush.StructuralParser;

    public class SourceLocation : System.ICloneable
    {
        public readonly int CaretLine;
        public readonly int CaretColumn;
        public readonly int AnchorLine;
        public readonly int AnchorColumn;
        public readonly string SolutionName = string.Empty;
        public readonly string ProjectName = string.Empty;
        public readonly string FileName = string.Empty;
        public readonly string NamespaceName = string.Empty;
        public readonly string ClassName = string.Empty;
        public readonly string MethodName = string.Empty;
        public readonly string LocationDescription = string.Empty;
        /// <summary>
        /// Copies every field from an existing snapshot and never touches the IDE, which is what
        /// Clone relies on.
        /// </summary>
        private SourceLocation(SourceLocation location)
        {
            SolutionName = location.SolutionName;
            ProjectName = location.ProjectName;
            CaretLine = location.CaretLine;
            CaretColumn = location.CaretColumn;
            AnchorLine = location.AnchorLine;
            AnchorColumn = location.AnchorColumn;
            FileName = location.FileName;
            NamespaceName = location.NamespaceName;
            ClassName = location.ClassName;
            MethodName = location.MethodName;
            LocationDescription = location.LocationDescription;
        }

        public SourceLocation()
        {
            // With the IDE inactive, every string stays empty and every position stays 0.
            if (!CodeRush.IDE.IsActive)
                return;
            EnvDTE.Solution solution = CodeRush.Solution.Active;
            if (solution != null)
                SolutionName = solution.FullName;
            Project project = CodeRush.Project.Active;
            if (project != null)
                ProjectName = project.FullName;
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            // Without an active text document, only the solution and project names are filled in,
            // and the file, positions and scope names keep their defaults.
            if (textDocument == null)
                return;

            FileName = textDocument.Name;
            textDocument.GetSelection(out SourcePoint start, out SourcePoint end);
            // The caret comes from the selection start and the anchor from its end. A plain caret
            // with no selection gives the same values for both.
            CaretLine = start.Line;
            CaretColumn = start.Offset;
            AnchorLine = end.Line;
            AnchorColumn = end.Offset;
            NamespaceName = CodeRush.Source.ActiveNamespaceName;
            ClassName = CodeRush.Source.ActiveClassName;
            MethodName = CodeRush.Source.ActiveMethodOrPropertyAccessorName;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The type must match exactly, so an instance of a derived class never equals a
            // SourceLocation.
            if (obj.GetType() != typeof(SourceLocation))
                return false;

            return Equals((SourceLocation)obj);
        }

        /// <summary>
        /// All seven strings and all four positions must match. The string comparisons are ordinal
        /// and case-sensitive, so paths differing only in case are unequal.
        /// </summary>
        public bool Equals(SourceLocation location)
        {
            if (location == null)
                return false;
            if (!SolutionName.Equals(location.SolutionName))
                return false;
            if (!ProjectName.Equals(location.ProjectName))
                return false;
            if (!FileName.Equals(location.FileName))
                return false;
            if (!NamespaceName.Equals(location.NamespaceName))
                return false;
            if (!ClassName.Equals(location.ClassName))
                return false;
            if (!MethodName.Equals(location.MethodName))
                return false;
            if (!LocationDescription.Equals(location.LocationDescription))
                return false;
            if (!CaretLine.Equals(location.CaretLine))
                return false;
            if (!CaretColumn.Equals(location.CaretColumn))
                return false;
            if (!AnchorLine.Equals(location.AnchorLine))
                return false;
            if (!AnchorColumn.Equals(location.AnchorColumn))
                return false;

            return true;
        }

        /// <summary>
        /// Combines the positions and the file name, so two equal locations hash alike; this matters
        /// when they are used as dictionary or set keys.
        /// </summary>
        public override int GetHashCode()
        {
            // Equal locations share FileName and all four positions, so they hash alike. Caret
            // (2,3) with anchor (4,5) gives ((2*31+3)*31+4)*31+5 = 62594, which is then XORed with
            // the file name's hash. unchecked lets large line numbers wrap instead of throwing.
            return unchecked(((CaretLine * 31 + CaretColumn) * 31 + AnchorLine) * 31 + AnchorColumn) ^ (FileName == null ? 0 : FileName.GetHashCode());
        }

        public bool IsCurrent
        {
            // Takes a fresh snapshot on every read and compares it with this one, so any change,
            // even a caret moving one column, makes it false.
            get { return Equals(new SourceLocation()); }
        }
        #region ICloneable Members
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Because the fields are readonly, the copy is fully independent, and Clone never reflects
        /// later editor state.
        /// </summary>
        public SourceLocation Clone()
        {
            return new SourceLocation(this);
        }
        #endregion

        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("Use SourceLocation.CaretColumn")]
        public int CursorColumn
        {
            // Forwards to CaretColumn for older callers.
            get { return CaretColumn; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("Use SourceLocation.CaretLine")]
        public int CursorLine
        {
            // Forwards to CaretLine for older callers.
            get { return CaretLine; }
        }
    }
}
