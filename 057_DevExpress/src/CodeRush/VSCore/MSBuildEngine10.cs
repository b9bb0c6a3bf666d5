/*
 * Loads, edits and builds MSBuild project files through one ProjectCollection owned by the engine.
 * GetProject unloads any earlier evaluation of the same file and clears the collection's global
 * properties before loading, then returns the project inside MsBuildProjectWrapper. The other
 * methods accept only that wrapper and return quietly when given anything else. BuildProject sets
 * the given global properties on the collection, where they stay until the next GetProject, and
 * builds the requested targets with the default build manager.
 */
using Microsoft.Build.Evaluation ;
using Microsoft.Build.Execution ;
using Microsoft.Build.Framework ;
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.VSCore
{
    class MsBuildEngine10 : IBuildEngine
    {
        /// <summary>
        /// Shared by every project this engine loads, so its global properties apply to all of
        /// them.
        /// </summary>
        ProjectCollection _Projects;
        public MsBuildEngine10()
        {
            _Projects = new ProjectCollection();
        }

        public void AddFileItem(IBuildProject project, string fileName)
        {
            MsBuildProjectWrapper msBuildProjectWrapper = project as MsBuildProjectWrapper;
            if(msBuildProjectWrapper == null || msBuildProjectWrapper.Project == null)
                return;

            // Adds a Compile item in memory; nothing here saves the project file.
            msBuildProjectWrapper.Project.AddItem("Compile", fileName);
        }

        public bool BuildProject(IBuildProject project, Dictionary<string, string> properties, string[] buildTargets)
        {
            MsBuildProjectWrapper msBuildProjectWrapper = project as MsBuildProjectWrapper;
            if(msBuildProjectWrapper == null || msBuildProjectWrapper.Project == null)
                return false;

            Project buildProject = msBuildProjectWrapper.Project;

            foreach(var pair in properties)
                _Projects.SetGlobalProperty(pair.Key, pair.Value);

            BuildManager buildManager = BuildManager.DefaultBuildManager;
            // The build runs on a ProjectInstance taken from the evaluated project, and the
            // parameters use the same collection, so its global properties reach the build.
            var requestData = new BuildRequestData(buildManager.GetProjectInstanceForBuild(buildProject), buildTargets);
            var buildParameters = new BuildParameters(_Projects);
            var loggers = new List<ILogger>();
            loggers.Add(new BuildLogger());
            buildParameters.Loggers = loggers;
            // True only for BuildResultCode.Success.
            return buildManager.Build(buildParameters, requestData).OverallResult == BuildResultCode.Success;
        }

        private void ClearGlobalProperties()
        {
            if(_Projects.GlobalProperties.Count == 0)
                return;
            // The keys are copied into a list first so that removing properties does not change
            // the collection being enumerated.
            var properties = new List<string>(_Projects.GlobalProperties.Keys);
            foreach(string key in properties)
                _Projects.RemoveGlobalProperty(key);
        }

        public IBuildProject GetProject(string projectFileName)
        {
            // A missing file gives null instead of an exception.
            if(!File.Exists(projectFileName))
                return null;

            // Unload before completely unload

            var loadedProjects = _Projects.GetLoadedProjects(projectFileName);
            // Without unloading, LoadProject could return the evaluation already loaded instead of
            // reading the file again.
            foreach(Project buildProject in loadedProjects)
                _Projects.UnloadProject(buildProject);
            ClearGlobalProperties();

            return new MsBuildProjectWrapper(_Projects.LoadProject(projectFileName));
        }

        private ProjectItem FindItem(Project buildProject, string fileName)
        {
            if(buildProject == null || String.IsNullOrEmpty(fileName))
                return null;
            var mainGroup = buildProject.GetItems("Compile");
            if(mainGroup == null || mainGroup.Count == 0)
                return null;
            var dir = System.IO.Path.GetDirectoryName(buildProject.FullPath);
            foreach(ProjectItem item in mainGroup)
            {
                if( item == null)
                    continue ;
                // Matches by exact string comparison of the project directory joined with the
                // item's EvaluatedInclude, so fileName must be a full path in the same form:
                // include Sub\A.cs in a project under Proj matches only Proj\Sub\A.cs, with the
                // same casing.
                if(System.IO.Path.Combine(dir, item.EvaluatedInclude) == fileName)
                    return item;
            }
            return null;
        }

        public void RemoveFileItem(IBuildProject project, string fileName)
        {
            MsBuildProjectWrapper msBuildProjectWrapper = project as MsBuildProjectWrapper;
            if(msBuildProjectWrapper == null || msBuildProjectWrapper.Project == null)
                return;
            Project buildProject = msBuildProjectWrapper.Project;
            ProjectItem item = FindItem(buildProject, fileName);
            if(item != null)
                buildProject.RemoveItem(item);
        }

        /// <summary>
        /// Minimal logger attached to each build; it stores Parameters and Verbosity as given and
        /// subscribes to error events.
        /// </summary>
        class BuildLogger : ILogger
        {
            private string _Parameters;
            private LoggerVerbosity _Verbosity;

            public void Initialize(IEventSource eventSource)
            {
                eventSource.ErrorRaised += new BuildErrorEventHandler(ehErrorRaised);
            }

            void ehErrorRaised(object sender, BuildErrorEventArgs e)
            {
            }

            public string Parameters
            {
                get { return _Parameters; }
                set { _Parameters = value; }
            }

            public void Shutdown()
            {
            }

            public LoggerVerbosity Verbosity
            {
                get { return _Verbosity; }
                set { _Verbosity = value; }
            }
        }

        class MsBuildProjectWrapper : IBuildProject
        {
            public MsBuildProjectWrapper(Project project)
            {
                Project = project;
            }

            internal Project Project { get; set; }
        }
    }
}
