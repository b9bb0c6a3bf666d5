// Stand-in for the IDE's build of a solution (EnvDTE.SolutionBuild, SolutionConfiguration; the IDE can't run here):
// the active configuration is Debug, and a project builds as the IDE builds it, with MSBuild (`dotnet build`; its
// packages restored beforehand, as the IDE restores them when it opens the solution), the build events told before
// and after.
using System;
using System.Diagnostics;
using System.IO;
using EnvDTE;

namespace IdeHost
{
	public partial class DteSolution
	{
		DteSolutionBuild _Build;

		public SolutionBuild get_SolutionBuild() { return ComStandIn.Create<SolutionBuild>(_Build ?? (_Build = new DteSolutionBuild(_Dte))); }
	}

	/// <summary>The solution's build: its active configuration and the build of one project.</summary>
	public class DteSolutionBuild
	{
		readonly Dte _Dte;
		readonly DteSolutionConfiguration _Active = new DteSolutionConfiguration("Debug");
		int _LastBuildInfo;

		public DteSolutionBuild(Dte dte) { _Dte = dte; }

		public SolutionConfiguration get_ActiveConfiguration() { return ComStandIn.Create<SolutionConfiguration>(_Active); }
		/// <summary>The number of projects that failed to build in the last build.</summary>
		public int get_LastBuildInfo() { return _LastBuildInfo; }

		/// <summary>Builds the project (by its unique name, its file here) in the configuration, and waits for the build to end.</summary>
		public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish)
		{
			_Dte.EventsObject.Raise("Build", "OnBuildBegin", vsBuildScope.vsBuildScopeProject, vsBuildAction.vsBuildActionBuild);
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet",
				string.Format("build \"{0}\" -c {1} --no-restore -nologo -v q", ProjectUniqueName, SolutionConfiguration.Split('|')[0]));
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (System.Diagnostics.Process build = System.Diagnostics.Process.Start(start))
			{
				string output = build.StandardOutput.ReadToEnd() + build.StandardError.ReadToEnd();
				build.WaitForExit();
				_LastBuildInfo = build.ExitCode == 0 ? 0 : 1;
				Console.WriteLine("Build of {0}: {1}", Path.GetFileName(ProjectUniqueName), _LastBuildInfo == 0 ? "succeeded" : "failed\n" + output.Trim());
			}
			_Dte.EventsObject.Raise("Build", "OnBuildProjConfigDone", ProjectUniqueName, SolutionConfiguration, "Any CPU", SolutionConfiguration, _LastBuildInfo == 0);
			_Dte.EventsObject.Raise("Build", "OnBuildDone", vsBuildScope.vsBuildScopeProject, vsBuildAction.vsBuildActionBuild);
		}
	}

	/// <summary>A configuration of the solution ("Debug").</summary>
	public class DteSolutionConfiguration
	{
		readonly string _Name;

		public DteSolutionConfiguration(string name) { _Name = name; }

		public string get_Name() { return _Name; }
	}
}
