/*
 * Declares a callback that receives the create-language-element arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CreateLanguageElementEventHandler Event Arguments
	public delegate void CreateLanguageElementEventHandler(CreateLanguageElementEventArgs ea);
	#endregion
}
