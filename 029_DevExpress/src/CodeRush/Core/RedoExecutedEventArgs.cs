using EnvDTE;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Adds no members. The description comes from UndoEventArgs.
	/// </summary>
	public class RedoExecutedEventArgs : UndoEventArgs
	{
		// for internal use only
		internal RedoExecutedEventArgs()
			: base()
		{ }

		// for internal use only
		internal RedoExecutedEventArgs(string description)
			: base(description)
		{ }
	}
}
