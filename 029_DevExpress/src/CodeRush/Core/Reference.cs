/*
 * Abstract base for one reference held by a Project. The constructor fixes the owning project,
 * which must not be null, and subclasses supply every descriptive property.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core
{
    public abstract class Reference
    {
        protected internal Reference(Project project)
            : base()
        {
            if (project == null)
                throw new ArgumentNullException("project");
            _Project = project;
        }

        /// <summary>
        /// Set once in the constructor and never null afterwards.
        /// </summary>
        private Project _Project;

        /// <summary>
        /// The default removes nothing; it logs an error with a stack trace naming the project
        /// type, so only overriding subclasses remove references.
        /// </summary>
        public virtual void Remove()
        {
            DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendErrorWithStackTrace("Cannot not remove a reference from a project of type, {0}.", _Project.Type);
        }

        public Project Project
        {
            get { return _Project; }
        }

        public abstract string Name { get; }
        public abstract int BuildNumber { get; }
        public abstract bool CopyLocal { get; set; }
        public abstract string Culture { get; }
        public abstract string Description { get; }
        public abstract string Identity { get; }
        public abstract int MajorVersion { get; }
        public abstract int MinorVersion { get; }
        public abstract string Path { get; }
        public abstract string PublicKeyToken { get; }
        public abstract int RevisionNumber { get; }
        public abstract bool StrongName { get; }
        public abstract ReferenceType Type { get; }
        public abstract string Version { get; }
        public abstract bool SupportsSpecificVersion { get; }
        public abstract bool SpecificVersion { get; set; }
    }
}
