/*
 * Maps a generic parameter's integer index to its type info.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal {
	interface IGenericResolver {
		ITypeInfo GetGenericParameter(int index);
	}
}
