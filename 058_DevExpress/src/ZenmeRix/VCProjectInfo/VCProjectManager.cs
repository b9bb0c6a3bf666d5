/*
 * Supplies the version-specific pieces for VC projects: a factory for VCProjectInfo12, a test for
 * whether a DTE project is a VC project, and start and stop of a project-engine event tracker. The
 * three evaluator classes each wrap one VC engine object, a platform, a configuration or a file
 * configuration, and forward Evaluate to it, so that VCProjectInfo12 can expand macros against
 * whichever scope a setting belongs to.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace DevExpress.ZenmeRix.VCProjectInfo
{
	public class VCProjectManager12 : VCProjectManager
	{
		/// <summary>
		/// Non-null only between HookEvents and UnhookEvents.
		/// </summary>
		VCProjectEventsTracker _Events;

		public override VCProjectInfo CreateProjectInfo(Project project)
		{
			return new VCProjectInfo12(project);
		}

		public override bool IsVCProject(Project project)
		{
			return project.Object is VCProject;
		}

		public override void HookEvents(IVCProjectEngineEventsListener listener)
		{
			// While a tracker exists, further calls are ignored, even with a different listener.
			if (_Events != null)
				return;
			_Events = new VCProjectEventsTracker(DTE);
			_Events.Start(listener);
		}

		public override void UnhookEvents()
		{
			if (_Events == null)
				return;
			_Events.Stop();
			// Clearing the field lets a later HookEvents create and start a new tracker.
			_Events = null;
		}
	}

	public class VSPlatformMacrosEvaluator12 : VSMacrosEvaluator
	{
		private VCPlatform _Platform;

		public VSPlatformMacrosEvaluator12(VCPlatform platform)
		{
			_Platform = platform;
		}

		/// <summary>
		/// Forwards the text to the platform's own Evaluate, so macros resolve in platform scope.
		/// </summary>
		public override string Evaluate(string s)
		{
			return _Platform.Evaluate(s);
		}
	}

	public class VSConfigurationMacrosEvaluator12 : VSMacrosEvaluator
	{
		private VCConfiguration _Configuration;

		public VSConfigurationMacrosEvaluator12(VCConfiguration configuration)
		{
			_Configuration = configuration;
		}

		public override string Evaluate(string s)
		{
			return _Configuration.Evaluate(s);
		}
	}

	public class VSFileMacrosEvaluator12 : VSMacrosEvaluator
	{
		private VCFileConfiguration _FileConfiguration;

		public VSFileMacrosEvaluator12(VCFileConfiguration conf)
		{
			_FileConfiguration = conf;
		}

		public override string Evaluate(string s)
		{
			return _FileConfiguration.Evaluate(s);
		}
	}
}
