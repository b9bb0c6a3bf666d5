/*
 * Declares a callback that receives the file-changed arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region FileChangedEventHandler Event Arguments
	public delegate void FileChangedEventHandler(FileChangedEventArgs ea);
	#endregion
}
