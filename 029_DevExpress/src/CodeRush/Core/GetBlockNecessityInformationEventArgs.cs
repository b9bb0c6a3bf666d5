/*
 * Declares a callback given a language element and a block-information arguments object.
 */
namespace DevExpress.CodeRush.Core {
	#region GetBlockNecessityInformationEventHandler Event Arguments
	public delegate void GetBlockNecessityInformationEventHandler(DevExpress.CodeRush.StructuralParser.LanguageElement element, BlockInformationArgs ea);
	#endregion
}
