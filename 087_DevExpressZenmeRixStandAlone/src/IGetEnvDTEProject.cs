/*
 * Finds a Visual Studio automation Project by its name.
 */
using EnvDTE;

namespace DevExpress.ZenmeRix.StandAlone {
	public interface IGetEnvDTEProject
	{
		Project GetProjectByName(string name);
	}
}
