/*
 * Sender-style handler for events carrying SlideStepDoneEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate void SlideStepDoneEventHandler(object sender, SlideStepDoneEventArgs ea);
}
