/*
 * Generic callback receiving one element of type T, returning nothing.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public delegate void MetaDataElementFunc<T>(T element);
}
