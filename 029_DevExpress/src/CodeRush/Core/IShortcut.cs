/*
 * One key binding: its modifier flags, key code and key state, plus its display name and Visual
 * Studio binding name.
 */
namespace DevExpress.CodeRush.Core {
  public interface IShortcut {
    bool Alt { get; }
    bool Shift { get; }
    bool Ctrl { get; }
    bool Extended { get; }
    int KeyState { get; }
    int KeyCode { get; }
    string DisplayName { get; }
    string VisualStudioBindingName { get; }
    bool RightSide { get; }
  }
}
