/*
 * Returns the EnvDTE project item of the document that CodeRush.Documents reports as active, or
 * null when no document is active; the service reports its name as "ProjectItems".
 */
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    public sealed class ProjectItemServices : Service
    {
        internal ProjectItemServices()
        { }

        protected internal override string Name { get { return "ProjectItems"; } }

        public ProjectItem Active
        {
            get
            {
                Document activeDocument = CodeRush.Documents.Active;
                if (activeDocument == null)
                    return null;
                return activeDocument.ProjectItem;
            }
        }
    }
}
