// Stand-in for the IDE's solution (the IDE can't run here), continued: the open solution's properties
// (Solution.Properties), its Name as the IDE gives it (the solution file's name without its extension), which
// the code issues' suppression scopes name the solution by (019's ScopeLocationHelper).
using System.IO;
using EnvDTE;

namespace IdeHost
{
	public partial class DteSolution
	{
		public Properties get_Properties()
		{
			DteProperties properties = new DteProperties();
			properties.Set("Name", Path.GetFileNameWithoutExtension(_FullName));
			return ComStandIn.Create<Properties>(properties);
		}
	}
}
