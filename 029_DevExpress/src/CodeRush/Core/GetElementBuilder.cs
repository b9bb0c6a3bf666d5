/*
 * The handler may replace the ElementBuilder it receives by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetElementBuilderEventHandler(ref ElementBuilder builder);

}
#pragma warning restore 1591
