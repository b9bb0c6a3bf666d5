/*
 * Describes a project reference built from a CPS ReferenceInfo rather than from assembly metadata.
 * Only the name, path, strong-name string, source project and raw ReferenceInfo carry real data,
 * and CPSEventsListener fills them after construction. The other overrides return fixed
 * placeholders: -1 for every version number, empty strings for text members, false for flags and
 * ReferenceType.Unknown for Type.
 */
using DevExpress.ZenmeRix.Projects;
using System;

namespace DevExpress.CodeRush.Core
{
    public class CPSReference : Reference
    {
        /// <summary>
        /// Protected internal, so instances come from code in this assembly, such as
        /// CPSEventsListener, or from subclasses.
        /// </summary>
        protected internal CPSReference(Project project)
            : base(project)
        {

        }

        string _Name;
        string _Path;
        string _StrongNameString;
        string _SourceProjectFullName;

        ReferenceInfo _ReferenceInfo;
        /// <summary>
        /// Keeps the original ReferenceInfo so code in this assembly can reach details that the
        /// Reference members do not expose.
        /// </summary>
        protected internal DevExpress.ZenmeRix.Projects.ReferenceInfo ReferenceInfo
        {
            get { return _ReferenceInfo; }
            set { _ReferenceInfo = value; }
        }
        public override void Remove()
        {
            throw new NotImplementedException("Can't remove web site reference.");
        }
        public override string Name
        {
            get { return _Name; }
        }
        /// <summary>
        /// Name and Path are read-only overrides, so these setters are the only way to fill them.
        /// </summary>
        public void SetName(string name)
        {
            _Name = name;
        }
        public void SetPath(string path)
        {
            _Path = path;
        }
        public override int BuildNumber
        {
            get { return -1; }
        }
        /// <summary>
        /// Assignments to CopyLocal are discarded, and reads always return false.
        /// </summary>
        public override bool CopyLocal
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override string Culture
        {
            get
            {
                return string.Empty;
            }
        }
        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }
        public override string Identity
        {
            get
            {
                return string.Empty;
            }
        }
        public override int MajorVersion
        {
            get { return -1; }
        }
        public override int MinorVersion
        {
            get { return -1; }
        }

        public override string Path
        {
            get { return _Path; }
        }
        public override string PublicKeyToken
        {
            get
            {
                return string.Empty;
            }
        }
        public override int RevisionNumber
        {
            get { return -1; }
        }
        /// <summary>
        /// Derived rather than stored: true only when StrongNameString is non-null and non-empty.
        /// For example, "" gives false.
        /// </summary>
        public override bool StrongName
        {
            get { return StrongNameString != null && StrongNameString.Length > 0; }
        }
        public string StrongNameString
        {
            get { return _StrongNameString; }
            set { _StrongNameString = value; }
        }

        public override ReferenceType Type
        {
            get
            {
                return ReferenceType.Unknown;
            }
        }
        public override string Version
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Holds the referenced project's full name, or null when the reference does not point at a
        /// project.
        /// </summary>
        public string SourceProjectFullName
        {
            get { return _SourceProjectFullName; }
            set { _SourceProjectFullName = value; }
        }

        public override bool SupportsSpecificVersion
        {
            get { return false; }
        }
        /// <summary>
        /// As with CopyLocal, the setter discards the value.
        /// </summary>
        public override bool SpecificVersion
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
