// Stand-in for the IDE's SDK-style project system (CPS) and its Roslyn workspace
// (Microsoft.VisualStudio.LanguageServices), which no registry serves: the types 059's CPS project
// manager names. The workspace is Roslyn's own (Microsoft.CodeAnalysis.Workspaces 4.8.0).
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host;

namespace Microsoft.VisualStudio.ProjectSystem.VS.Implementation.Package.Automation
{
	/// <summary>The automation object (Project.Object) of an SDK-style project.</summary>
	public interface OAVSProject
	{
	}
}

namespace Microsoft.VisualStudio.LanguageServices
{
	/// <summary>The IDE's workspace: the open solution as Roslyn sees it.</summary>
	public abstract class VisualStudioWorkspace : Workspace
	{
		protected VisualStudioWorkspace(HostServices host) : base(host, WorkspaceKind.Host) { }
	}
}
