/*
 * Wraps the ProjectElement passed to the constructor and exposes it read-only; with no setter,
 * handlers cannot replace it.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class ProjectParsedEventArgs : EventArgs
    {
        private ProjectElement _Project;
        public ProjectParsedEventArgs(ProjectElement project)
        {
            _Project = project;
        }
        public ProjectElement Project
        {
            get { return _Project; }
        }
    }
}
