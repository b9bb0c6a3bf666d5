/*
 * Declares a tool window class's title and options, which ToolWindow requires exactly once.
 * Defaults are no menu button, no submenu, restore on startup and host 0.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows {
  [AttributeUsage(AttributeTargets.Class)]
  public class ToolWindowAttribute : Attribute {
    public ToolWindowAttribute(string title) {
      Title = title;
      AddMenuButton = false;
      SubMenu = "";
      RestoreOnStartUp = true;
      HostId = 0;
    }
    public string Title { get;set; }
    public bool AddMenuButton { get;set; }
    public string SubMenu { get; set; }
    public bool RestoreOnStartUp { get;set; }
    public uint HostId { get; set; }
  }
}
