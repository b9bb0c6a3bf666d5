/*
 * Event data carrying the removed project element, set once in the constructor and read-only
 * afterwards.
 */
using System;
namespace DevExpress.CodeRush.StructuralParser
{

    public class ProjectElementRemovedEventArgs : EventArgs
    {
        private ProjectElement _Project;
        public ProjectElementRemovedEventArgs( ProjectElement project )
        { 
            _Project = project;
        }

        public ProjectElement Project
        {
            get { return _Project; }
        }
    }
}
