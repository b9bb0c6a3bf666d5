/*
 * Adapts a ConsolidationOptions to IConsolidateCodeProviderOptions by passing the MRU class map,
 * project map and project/class name split through to it. When built with null options, both map
 * getters return null, and the split leaves both outputs as empty strings instead of calling
 * through.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using System.Collections.Generic;

namespace Refactor_Consolidation
{
	internal class DefaultConsolidateCodeProviderOptions : IConsolidateCodeProviderOptions
	{
		private ConsolidationOptions _Options;
		public DefaultConsolidateCodeProviderOptions(ConsolidationOptions options)
		{
			_Options = options;
		}
		public Dictionary<string, bool> GetMRUClasses()
		{
			if (_Options == null)
				return null;
			return _Options.Classes;
		}
		public Dictionary<string, bool> GetProjects()
		{
			if (_Options == null)
				return null;
			return _Options.Projects;
		}
		public void GetProjectPathAndClassName(string projectAndClassName, out string projectPath, out string classFullName)
		{
			projectPath = string.Empty;
			classFullName = string.Empty;
			if (_Options == null)
				return;
			_Options.GetProjectPathAndClassName(projectAndClassName, out projectPath, out classFullName);
		}
		public DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions EngineOptions
		{
			get { return _Options.EngineOptions; }
		}
	}
}
