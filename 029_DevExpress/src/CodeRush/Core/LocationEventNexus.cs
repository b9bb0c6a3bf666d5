/*
 * A sender-and-args callback that carries GetLocationEventArgs for internal location changes.
 */
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.CodeRush.Core{
  public delegate void LocationInternalChangedEventHandler(object sender, GetLocationEventArgs ea);
}
