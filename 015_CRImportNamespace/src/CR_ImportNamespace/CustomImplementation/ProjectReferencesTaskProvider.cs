/*
 * Scans the assemblies referenced by projects in the open solution, keeping them in the
 * "ProjectReferences" and "ProjectReferencesQualifiedNames" cache tables. Adding or changing a
 * reference, adding a project and finishing a solution parse each re-run the scan through Execute.
 * ProjectReferencesPathProvider supplies the assembly paths to scan. Its work runs at High
 * priority, ahead of the Low-priority index building.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DevExpress.CodeRush.Core;
using EnvDTE;
using Project = EnvDTE.Project;

using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;

namespace CR_ImportNamespace.CustomImplementation
{
    public class ProjectReferencesTaskProvider : AssemblyScanningTaskProvider
    {
        #region Constants
        private const string STR_DisplayName = "Active Project References";
        #endregion

        public ProjectReferencesTaskProvider(IBackgroundTaskService owner, ICachingService cache, IImportNamespaceOptionsProvider optProvider)
            : base(owner, cache, optProvider, "ProjectReferencesTaskProvider") 
        {
            // These subscriptions hold this instance from the static EventNexus events, so Dispose
            // must remove the same four handlers to stop rescans and release the provider.
            EventNexus.ReferenceAdded += EventNexus_ReferenceAdded;
            EventNexus.ReferenceChanged += EventNexus_ReferenceChanged;
            EventNexus.ProjectAdded += EventNexus_ProjectAdded;
            EventNexus.SolutionParsed += EventNexus_SolutionParsed;
        }

        public override void Dispose()
        {
            EventNexus.ReferenceAdded -= EventNexus_ReferenceAdded;
            EventNexus.ReferenceChanged -= EventNexus_ReferenceChanged;
            EventNexus.ProjectAdded -= EventNexus_ProjectAdded;
            EventNexus.SolutionParsed -= EventNexus_SolutionParsed;
            base.Dispose();
        }

        #region Events
        /// <summary>
        /// Every handler ignores its event arguments and triggers a full Execute of the provider.
        /// </summary>
        private void EventNexus_ReferenceAdded(ReferenceEventArgs ea)
        {
            Execute();
        }
       
        private void EventNexus_ReferenceChanged(ReferenceEventArgs ea)
        {
            Execute();
        }
        private void EventNexus_ProjectAdded(Project project)
        {
            Execute();
        }
        private void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            Execute();
        }
        #endregion

        override protected IEnumerable<ICachedRecord> GetUnprocessedAssemblies()
        {
            foreach (ICachedRecord record in base.GetUnprocessedAssemblies())
            {
                AssemblyRecord assemblyRecord = record as AssemblyRecord;
                if (assemblyRecord != null && File.Exists(assemblyRecord.Path))
                    continue;

                yield return record;
            }
        }

        /// <summary>
        /// These two table names identify this provider's data in the cache. Other providers, such
        /// as the index builder, match tables by name, so renaming one changes which provider
        /// claims it.
        /// </summary>
        public override string AssembliesTableName
        {
            get { return "ProjectReferences"; }
        }

        public override string QualifiedNamesTableName
        {
            get { return "ProjectReferencesQualifiedNames"; }
        }

        public override IAssemblyPathProvider GetPathProvider()
        {
            return new ProjectReferencesPathProvider();
        }

        /// <summary>
        /// High priority puts project-reference scanning ahead of Low-priority work such as the
        /// full index rebuild.
        /// </summary>
        public override BackgroundQueuePriority GetPriority()
        {
            return BackgroundQueuePriority.High;
        }


        public override string DisplayName
        {
            get { return STR_DisplayName; }
        }
    }
}
