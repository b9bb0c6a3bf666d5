/*
 * Pairs one ISourceFile with a list of other FileDependency objects, so instances can link into a
 * graph that grows only through AddDependency.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Represents contents of a single ISourceFile.
    /// </summary>
    public class FileDependency
    {
        private ISourceFile _File;
        /// <summary>
        /// Created lazily on the first non-null add, so Dependencies returns null until then.
        /// </summary>
        private List<FileDependency> _Dependencies;

        public FileDependency(ISourceFile file)
        {
            _File = file;
        }

        public void AddDependency(FileDependency dependency)
        {
            if(dependency == null)
            {
                return;
            }

            if(_Dependencies == null)
            {
                _Dependencies = new List<FileDependency>();
            }
            // Duplicates are not filtered out.
            _Dependencies.Add(dependency);
        }

        public ISourceFile File
        {
            get { return _File; }
        }

        public IEnumerable<FileDependency> Dependencies
        {
            get
            {
                return _Dependencies;
            }
        }
    }
}
