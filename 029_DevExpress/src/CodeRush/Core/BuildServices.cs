/*
 * Gives access to the build engine, fetched from VSCore.Manager on first use of Engine and cached
 * once it is non-null. Project lookup, adding and removing file items and building all pass
 * straight through to it. When the engine or the project is null they do nothing and return null,
 * false or nothing instead of throwing.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.VSCore;

namespace DevExpress.CodeRush.Core {
	public sealed class BuildServices : Service {
		#region fields and initialization
		private IBuildEngine _Engine;
		protected internal override void InitializeService(InitializeCause cause) {
			base.InitializeService(cause);
		}
		#endregion
		public IBuildEngine Engine {
			get {
				// A null engine is not cached, so the next access asks the manager again.
				if (_Engine == null)
					_Engine = VSCore.Manager.BuildEngine;
				return _Engine;
			}
		}
		protected internal override string Name {
			get { return "Builds"; }
		}
		public IBuildProject GetProject(string projectFileName) {
			if (Engine == null)
				return null;
			return Engine.GetProject(projectFileName);
		}
		public void RemoveFile(IBuildProject project, string fileName) {
			if (project == null || Engine == null)
				return;
			Engine.RemoveFileItem(project, fileName);
		}
		public void AddFile(IBuildProject project, string fileName) {
			if (project == null || Engine == null)
				return;
			Engine.AddFileItem(project, fileName);
		}
		public bool BuildProject(IBuildProject project, Dictionary<string, string> properties, string[] buildTargets) {
			if (Engine == null || project == null)
				return false;
			return Engine.BuildProject(project, properties, buildTargets);
		}
	}
}
