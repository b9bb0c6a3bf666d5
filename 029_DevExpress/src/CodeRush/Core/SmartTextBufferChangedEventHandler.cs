/*
 * Sender-style handler for events carrying SmartTextBufferChangedEventArgs.
 */
namespace DevExpress.CodeRush.Core {
  public delegate void SmartTextBufferChangedEventHandler(object sender, SmartTextBufferChangedEventArgs ea);
}
