/*
 * Three immutable event-argument types carry Visual Studio build notifications: one for a whole
 * build with its scope and action, and a pair for the start and end of each project build. The
 * per-project pair share the same four strings, and only the done args add a success flag. Every
 * value is set once in the constructor and exposed through private-setter properties, so handlers
 * can read them but not change them.
 */
using System;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio {
    public class BuildProjectBeginEventArgs : EventArgs {
        public string Project { get; private set; }
        public string ProjectConfiguration { get; private set; }
        public string Platform { get; private set; }
        public string SolutionConfiguration { get; private set; }

        public BuildProjectBeginEventArgs(
            string project,
            string projectConfiguration,
            string platform,
            string solutionConfiguration
        ) {
            this.Project = project;
            this.ProjectConfiguration = projectConfiguration;
            this.Platform = platform;
            this.SolutionConfiguration = solutionConfiguration;
        }
    }

    public class BuildEventArgs : EventArgs {
        public vsBuildScope Scope { get; private set; }
        public vsBuildAction Action { get; private set; }
        public BuildEventArgs(
            vsBuildScope scope,
            vsBuildAction action
        ) {
            this.Scope = scope;
            this.Action = action;
        }
    }

    public class BuildProjectDoneEventArgs : EventArgs {
        public string Project { get; private set; }
        public string ProjectConfiguration { get; private set; }
        public string Platform { get; private set; }
        public string SolutionConfiguration { get; private set; }
        /// <summary>
        /// Only the done args carry this flag; the begin args have no outcome to report.
        /// </summary>
        public bool Succeeded { get; private set; }

        public BuildProjectDoneEventArgs(
            string project,
            string projectConfiguration,
            string platform,
            string solutionConfiguration,
            bool succeeded
        ) {
            this.Project = project;
            this.ProjectConfiguration = projectConfiguration;
            this.Platform = platform;
            this.SolutionConfiguration = solutionConfiguration;
            this.Succeeded = succeeded;
        }
    }
}
