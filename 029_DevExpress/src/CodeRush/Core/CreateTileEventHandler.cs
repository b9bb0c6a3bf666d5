/*
 * Declares a callback that receives the create-tile arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region CreateTileEventHandler Event Arguments
	public delegate void CreateTileEventHandler(CreateTileEventArgs ea);
	#endregion
}
