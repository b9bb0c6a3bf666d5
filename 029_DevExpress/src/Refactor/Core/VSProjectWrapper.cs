using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core
{
    /// <summary>
    /// Lets a refactoring work on the references of a solution's project through the core's
    /// VSProject, whose constructor is only open to the core.
    /// </summary>
    public class VSProjectWrapper : VSProject
    {
        public VSProjectWrapper(EnvDTE.Project project)
            : base(project)
        {
        }
        /// <summary>The IDE's project object behind this wrapper.</summary>
        public EnvDTE.Project Project
        {
            get { return ProjectObject; }
        }
    }
}
