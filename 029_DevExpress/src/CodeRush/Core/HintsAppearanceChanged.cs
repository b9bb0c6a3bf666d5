/*
 * Declares a handler whose only input is a HintsAppearanceChangedEventArgs object.
 */
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void HintsAppearanceChangedEventHandler(HintsAppearanceChangedEventArgs ea);
}
#pragma warning restore 1591
