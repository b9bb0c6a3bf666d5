/*
 * Checks Visual Studio command UI contexts for four project kinds through the shell's selection
 * monitor. Each check turns a context GUID into a cookie with GetCmdUIContextCookie.
 * OnCmdUIContextChanged compares the cookie it is given with each kind in turn and raises the
 * matching EventNexus event. The Is...Active methods report whether a context is active right now.
 * Each call looks the cookie up again, so nothing is stored between calls.
 */
using DevExpress.ZenmeRix.Interop;
using HResult = DevExpress.CodeRush.Win32.HResult;
using DevExpress.ZenmeRix.Win32;

using System;

namespace DevExpress.CodeRush.Core
{
  public class VsProjectUIContextCheck
  {
    private static readonly Guid VBProjectContext = new Guid("{164B10B9-B200-11D0-8C61-00A0C91E29D5}");
    private static readonly Guid VCProjectContext = new Guid("{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}");
    private static readonly Guid WebProjectContext = new Guid("{E24C65DC-7377-472b-9ABA-BC803B73C61A}");
    private static readonly Guid CPSProjectContext = new Guid("{8BB2217D-0F2D-49D1-97BC-3654ED321F3B}");

    /// <summary>
    /// True only when the cookie lookup returns a success HRESULT and the cookie equals
    /// dwCmdUICookie; a failed lookup gives false even when the cookie would match.
    /// </summary>
    public static bool CheckVsUIContext(Guid contextGuid, uint dwCmdUICookie)
    {
      uint result;
      return HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref contextGuid, out result)) && (result == dwCmdUICookie);
    }
    /// <summary>
    /// Short-circuits, so IsCmdUIContextActive runs only after the cookie lookup succeeds; only
    /// active == 1 counts, and other nonzero values are treated as inactive.
    /// </summary>
    public static bool IsVsUIContextActive(Guid contextGuid)
    {
      uint result;
      int active;
      return HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.GetCmdUIContextCookie(ref contextGuid, out result)) &&
             HResult.Succeeded(VisualStudioServices.VsShellMonitorSelection.IsCmdUIContextActive(result, out active)) &&
             (active == 1);
    }
    /// <summary>
    /// Checks run in a fixed order and the first match wins, so at most one event is raised per
    /// call; a cookie that matches none raises nothing, after up to four cookie lookups.
    /// </summary>
    public static void OnCmdUIContextChanged(uint dwCmdUICookie)
    {
      if (CheckVsUIContext(VBProjectContext, dwCmdUICookie))
        EventNexus.OnVBProjectContextActivated();
      else if (CheckVsUIContext(VCProjectContext, dwCmdUICookie))
        EventNexus.OnVCProjectContextActivated();
      else if (CheckVsUIContext(WebProjectContext, dwCmdUICookie))
        EventNexus.OnWebProjectContextActivated();
      else if (CheckVsUIContext(CPSProjectContext, dwCmdUICookie))
        EventNexus.OnCPSProjectContextActivated();
    }
    
    public static bool IsVBProjectContextActive()
    {
      return IsVsUIContextActive(VBProjectContext);
    }
    public static bool IsVCProjectContextActive()
    {
      return IsVsUIContextActive(VCProjectContext);
    }
    public static bool IsWebProjectContextActive()
    {
      return IsVsUIContextActive(WebProjectContext);
    }
    public static bool IsCPSProjectContextActive()
    {
      return IsVsUIContextActive(CPSProjectContext);
    }
  }
}
