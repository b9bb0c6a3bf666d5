/*
 * Reports a cache update for one file in one project. Both values are passed to handlers unchanged
 * through read-only properties, and neither is checked for null.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core {
	//-------------------------------------------------------------------------------------
	public class CacheElementUpdateEventArgs {
		//-------------------------------------------------------------------------------------
		private string _FileName;
		private DevExpress.CodeRush.StructuralParser.ProjectElement _Project;

		//-------------------------------------------------------------------------------------
		public CacheElementUpdateEventArgs(ProjectElement project, string fileName) {
			_Project = project;
			_FileName = fileName;
		}
		//-------------------------------------------------------------------------------------
		public string FileName { get { return _FileName; } }
		//-------------------------------------------------------------------------------------
		public ProjectElement Project { get { return _Project; } }
	}
}
