/*
 * A generic sender-and-args callback for a change to a named data dictionary of TDataType values.
 */
namespace DevExpress.CodeRush.Core {
  public delegate void NamedDataDictionaryChangedEventHandler<TDataType>(object sender, NamedDataDictionaryChangedEventArgs<TDataType> args);
}
