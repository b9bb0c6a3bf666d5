// Stand-in for the IDE (it can't run here): opening a solution as the IDE does, then the projects
// the core sees in it.
using System;
using System.IO;
using DevExpress.CodeRush.Core;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>
		/// Opens the solution with its projects and tells the core it is open; then lists the
		/// projects the core holds for it.
		/// </summary>
		public void OpenSolution(string path)
		{
			_Dte.SolutionObject.Open(path);
			_Dte.EventsObject.Raise("Solution", "Opened");
			_Thread.RunPosted();
			_Out.WriteLine("Opened solution {0}:", path);
			foreach (Project project in CodeRush.Solution.AllProjects)
				_Out.WriteLine("  Project {0} ({1} files)", project.Name, project.ProjectObject.ProjectItems.Count);
		}
	}
}
