// Stand-in for the IDE's solution properties (EnvDTE.Solution.Properties; the IDE can't run here): the solution's Name,
// its file's name without the extension, which 019's suppression scopes name the solution by.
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
