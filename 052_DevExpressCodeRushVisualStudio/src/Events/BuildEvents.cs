/*
 * Subscribes to the environment's build events when a services object with a DTE is supplied, and
 * forwards each one to the shared IVSEvents sink as a new event-args object. Both whole-build
 * begin/done and per-project-configuration begin/done are relayed, and the project-done case also
 * carries the success flag.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Events
{
	class BuildEvents
	{
		private readonly IVSEvents vsEvents;
		private readonly IVsServices vsServices;
		/// <summary>
		/// Stays null when no DTE was available; as a field it keeps the event source reachable for
		/// as long as this instance is.
		/// </summary>
		private EnvDTE.BuildEvents buildEvents;

		public BuildEvents(IVSEvents vsEvents, IVsServices vsServices)
		{
			this.vsEvents = vsEvents;
			this.vsServices = vsServices;

			if (vsServices != null && vsServices.DTE != null)
				buildEvents = vsServices.DTE.Events.BuildEvents;
			// Without an event source nothing is hooked, so the instance is inert and never raises
			// anything.
			if (buildEvents == null)
				return;
			buildEvents.OnBuildBegin += BuildEvents_OnBuildBegin;
			buildEvents.OnBuildDone += BuildEvents_OnBuildDone;
			buildEvents.OnBuildProjConfigBegin += BuildEvents_OnBuildProjConfigBegin;
			buildEvents.OnBuildProjConfigDone += BuildEvents_OnBuildProjConfigDone;
		}

		void BuildEvents_OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
		{
			vsEvents.RaiseBuildBegin(new BuildEventArgs(Scope, Action));
		}

		void BuildEvents_OnBuildDone(vsBuildScope Scope, vsBuildAction Action)
		{
			vsEvents.RaiseBuildDone(new BuildEventArgs(Scope, Action));
		}

		private void BuildEvents_OnBuildProjConfigBegin(string Project, string ProjectConfig, string Platform, string SolutionConfig)
		{
			vsEvents.RaiseBuildProjectBegin(new BuildProjectBeginEventArgs(Project, ProjectConfig, Platform, SolutionConfig));
		}

		private void BuildEvents_OnBuildProjConfigDone(string Project, string ProjectConfig, string Platform, string SolutionConfig, bool Success)
		{
			vsEvents.RaiseBuildProjectDone(new BuildProjectDoneEventArgs(Project, ProjectConfig, Platform, SolutionConfig, Success));
		}

	}
}
