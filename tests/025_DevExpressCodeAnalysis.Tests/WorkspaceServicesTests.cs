using System.Collections.Generic;
using System.Threading;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;
using Xunit;

namespace DevExpress.CodeAnalysis.Tests {
	public class WorkspaceServicesTests {
		[Fact]
		public void PassesChangesOfTheStartedWorkspaceOnUntilStopped() {
			var services = new WorkspaceServices();
			var changes = new List<WorkspaceChangeKind>();
			var changed = new ManualResetEventSlim();
			services.WorkspaceChanged += (s, e) => { changes.Add(e.Kind); changed.Set(); };
			var workspace = new AdhocWorkspace();
			services.Start(workspace);
			Assert.Same(workspace, services.GetActiveWorkspace());
			workspace.AddProject("First", LanguageNames.CSharp);
			// the workspace raises its events on a task queue
			Assert.True(changed.Wait(10000));
			services.Stop();
			workspace.AddProject("Second", LanguageNames.CSharp);
			Assert.Null(services.GetActiveWorkspace());
			Thread.Sleep(500);
			Assert.Equal(WorkspaceChangeKind.ProjectAdded, Assert.Single(changes));
		}
	}
}
