/*
 * A parameterless factory callback that returns a MessageHintBase each time it is invoked.
 */
namespace DevExpress.CodeRush.Core {
  public delegate MessageHintBase ProduceHintHandler();
}
