/*
 * Represents a web site reference as a Reference whose name and path are supplied later through
 * SetName and SetPath. Version numbers report -1, descriptive strings are empty, the type is
 * Unknown, and the CopyLocal and SpecificVersion setters discard their values. StrongName is
 * derived from StrongNameString, and Remove throws instead of removing anything.
 */
using System;

using EnvDTE;
using DevExpress.ZenmeRix.Projects;

namespace DevExpress.CodeRush.Core
{
    public class WebSiteReference : Reference
    {
        string _Name;
        string _Path;
        string _StrongNameString;
        string _SourceProjectFullName;
        ReferenceInfo _ReferenceInfo;

        protected internal WebSiteReference(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Settable by derived types or the same assembly; stored exactly as given.
        /// </summary>
        protected internal ReferenceInfo ReferenceInfo
        {
            get { return _ReferenceInfo; }
            set { _ReferenceInfo = value; }
        }

        /// <summary>
        /// Removal is not supported, so callers always get NotImplementedException.
        /// </summary>
        public override void Remove()
        {
            throw new NotImplementedException("Can't remove web site reference.");
        }

        /// <summary>
        /// Name and Path stay null until these setters are called, since the constructor sets
        /// neither.
        /// </summary>
        public void SetName(string name)
        {
            _Name = name;
        }

        public void SetPath(string path)
        {
            _Path = path;
        }

        public override string Name
        {
            get { return _Name; }
        }

        public override int BuildNumber
        {
            get { return -1; }
        }

        /// <summary>
        /// Always false; assignments are discarded.
        /// </summary>
        public override bool CopyLocal
        {
            get { return false; }
            set { }
        }

        public override string Culture
        {
            get { return string.Empty; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Identity
        {
            get { return string.Empty; }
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
            get { return string.Empty; }
        }

        public override int RevisionNumber
        {
            get { return -1; }
        }

        /// <summary>
        /// True only when StrongNameString is non-null and non-empty.
        /// </summary>
        public override bool StrongName
        {
            get { return (StrongNameString != null) && (StrongNameString.Length > 0); }
        }

        public string StrongNameString
        {
            get { return _StrongNameString; }
            set { _StrongNameString = value; }
        }

        public override ReferenceType Type
        {
            get { return ReferenceType.Unknown; }
        }

        public override string Version
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Settable holder that nothing in this class reads.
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

        public override bool SpecificVersion
        {
            get { return false; }
            set { }
        }
    }
}
