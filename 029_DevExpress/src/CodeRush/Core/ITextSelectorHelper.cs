/*
 * Supplies the action names for a text selector's next, previous, accept, accept-all and suspend
 * steps.
 */
namespace DevExpress.CodeRush.Core {
  public interface ITextSelectorHelper {
    string GetShowNextActionName();
    string GetShowPreviousActionName();
    string GetAcceptActionName();
    string GetAcceptAllActionName();
    string GetSuspendActionName();
  }
}
