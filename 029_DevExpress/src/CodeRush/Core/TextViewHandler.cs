/*
 * Handler for events carrying TextViewEventArgs.
 */
using DevExpress.CodeRush.Core;
namespace DevExpress.CodeRush.Core {
  public delegate void TextViewHandler(TextViewEventArgs ea);
}
