/*
 * Each class is one unit of work for a workspace change. It captures what it needs from a
 * document, project or solution when it is built, and later, in ExecuteAsync, tells the test
 * runner service to discover or drop tests. Document tasks keep the document's id, assembly name
 * and file path, and project tasks keep the project id. Every task casts the service to
 * IStandaloneTestRunnerService, so a service without that interface throws InvalidCastException,
 * which the base Execute logs.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Platform.Text;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.TestRunner.UI;
using Microsoft.CodeAnalysis;
using System;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VSTestRunner {
    internal class DocumentAddedTask : DocumentTaskBase {
        public DocumentAddedTask(Document doc)
            : base(doc) {
        }

        protected override async Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            var updater = new DocumentChangesAnalyzer();
            var currentDoc = workspace.CurrentSolution.GetDocument(Id);
            // The document is new, so there is no earlier version to compare against and null
            // fills the old-document argument.
            await updater.ProcessChangesAsync(null, currentDoc).ConfigureAwait(false);

            workspace.CurrentSolution.GetProject(Id.ProjectId);
            await ((IStandaloneTestRunnerService)service).DiscoverDocument(AssemblyName, FilePath, updater).ConfigureAwait(false);
        }
    }

    internal class DocumentChangedTask : DocumentTaskBase {
        private Document oldDocument;
        public DocumentChangedTask(Document oldDocument)
            : base(oldDocument) {
            // Only the old version is stored. The new version is fetched by id when the task runs,
            // so edits made in between are all seen in that one comparison.
            this.oldDocument = oldDocument;
        }

        protected override async Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            var updater = new DocumentChangesAnalyzer();
            var newDocument = workspace.CurrentSolution.GetDocument(Id);
            await updater.ProcessChangesAsync(oldDocument, newDocument).ConfigureAwait(false);
            await ((IStandaloneTestRunnerService)service).DiscoverDocument(AssemblyName, FilePath, updater).ConfigureAwait(false);
        }
    }

    internal class DocumentRemovedTask : DocumentTaskBase {
        public DocumentRemovedTask(Document doc)
            : base(doc) {

        }

        /// <summary>
        /// Works from the assembly name and path captured at construction, because the removed
        /// document can no longer be found in the current solution.
        /// </summary>
        protected override Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            ((IStandaloneTestRunnerService)service).RemoveDocument(AssemblyName, FilePath);
            return Task.CompletedTask;
        }
    }

    internal abstract class DocumentTaskBase : WorkspaceChangedTask {
        public DocumentTaskBase(Document doc) {
            Id = doc.Id;
            // Values come from the document as it was when the task was built. A document without
            // a project passes a null assembly name into Intern.
            AssemblyName = StringStorage.Intern(doc.Project?.AssemblyName);
            FilePath = StringStorage.Intern(doc.FilePath);
        }

        protected string FilePath { get; }
        protected string AssemblyName { get; }
        public DocumentId Id { get; }
    }

    internal class ProjectRemovedTask : ProjectTaskBase {
        private string assemblyName;
        /// <summary>
        /// The assembly name is passed in because, once removed, the project can no longer be
        /// looked up by its id to read it.
        /// </summary>
        public ProjectRemovedTask(ProjectId id, string assemblyName)
            : base(id) {
            this.assemblyName = assemblyName;
        }

        protected override Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            ((IStandaloneTestRunnerService)service).RemoveProject(assemblyName);
            return Task.CompletedTask;
        }
    }

    internal abstract class ProjectTaskBase : WorkspaceChangedTask {
        protected ProjectId Id;
        public ProjectTaskBase(ProjectId id) {
            Id = id;
        }
    }

    internal class ProjectUpdatedTask : ProjectTaskBase {
        public ProjectUpdatedTask(ProjectId id)
            : base(id) {
        }

        protected override Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            // The project is looked up at run time, and if it has gone by then, nothing is
            // discovered.
            var project = workspace?.CurrentSolution?.GetProject(Id);
            if(project == null) {
                return Task.CompletedTask;
            }

            return ((IStandaloneTestRunnerService)service).DiscoverProject(project.AssemblyName);
        }
    }

    internal class SolutionRemovedTask : WorkspaceChangedTask {
        /// <summary>
        /// Abort is called before ClearTests, and no discovery follows.
        /// </summary>
        protected override Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            ((IStandaloneTestRunnerService)service).Abort();

            service.ClearTests();
            return Task.CompletedTask;
        }
    }

    internal class SolutionUpdatedTask : WorkspaceChangedTask {
        /// <summary>
        /// Aborts, clears and then rediscovers every test. Discovery is skipped only when the
        /// workspace has no current solution.
        /// </summary>
        protected override Task ExecuteAsync(ITestRunnerService service, Workspace workspace) {
            ((IStandaloneTestRunnerService)service).Abort();

            service.ClearTests();
            if(workspace.CurrentSolution == null) {
                return Task.CompletedTask;
            }
            return ((IStandaloneTestRunnerService)service).DiscoverAllTests();
        }
    }
}
