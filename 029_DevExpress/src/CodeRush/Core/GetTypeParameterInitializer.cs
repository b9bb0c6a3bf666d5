/*
 * The handler may set, by reference, the initializer Expression of a named type parameter.
 */
#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetTypeParameterInitializerEventHandler(string name, ref StructuralParser.Expression initializer);
}
#pragma warning restore 1591
