namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Holds script data that can be dropped from memory and read back from the source cache
	/// (the elements of JavaScript files); the script data manager drops a file's data when it
	/// has gone unused.
	/// </summary>
	public interface ILoadableScriptDataManager
	{
		bool RemoveLoadableScriptData(ProjectElement project, string filePath);
	}

	public partial class ScriptScopeModel : ILoadableScriptDataManager
	{
		bool ILoadableScriptDataManager.RemoveLoadableScriptData(ProjectElement project, string filePath)
		{
			return RemoveLoadableScriptData(project, filePath);
		}
	}

}
