/*
 * Holds one object, set by the constructor and replaceable through Data.
 */
namespace DevExpress.CodeRush.VisualStudio.ToolWindows {
  public class ToolWindowArgs {
    private object _Data;

    public ToolWindowArgs(object data) { _Data = data; }

    public object Data {
      get { return _Data; }
      set { _Data = value; }
    }
  }
}
