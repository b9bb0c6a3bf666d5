/*
 * Pairs a project with an import string; both are fixed at construction.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class ImportEventArgs : System.EventArgs
	{
		Project _Project;
		string _Import;
		internal ImportEventArgs(Project project, string import)
		{
			_Project = project;
			_Import = import;
		}
		public Project Project {get { return _Project; } }
		public string Import {get {return _Import;} }
	}
}
