using System.Collections.Generic;
using DevExpress.CodeAnalysis.Workspaces;
using Microsoft.CodeAnalysis;
using Xunit;

namespace DevExpress.CodeAnalysis.Tests {
	public class WorkspaceServicesTests {
		[Fact]
		public void PassesChangesOfTheStartedWorkspaceOnUntilStopped() {
			var services = new WorkspaceServices();
			var changes = new List<WorkspaceChangeKind>();
			services.WorkspaceChanged += (s, e) => changes.Add(e.Kind);
			var workspace = new AdhocWorkspace();
			services.Start(workspace);
			Assert.Same(workspace, services.GetActiveWorkspace());
			workspace.AddProject("First", LanguageNames.CSharp);
			services.Stop();
			workspace.AddProject("Second", LanguageNames.CSharp);
			Assert.Null(services.GetActiveWorkspace());
			Assert.Equal(WorkspaceChangeKind.ProjectAdded, Assert.Single(changes));
		}
	}
}
