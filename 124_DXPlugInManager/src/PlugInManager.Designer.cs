using System.Security.Cryptography;
using System.Xml.Serialization;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;

namespace DX_PlugInManager
{
  public partial class PlugInManager : StandardPlugIn
  {
    // ZenmeRix-generated code...
    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }
    #endregion

    private void actShowPluginManager_Execute(ExecuteEventArgs ea)
    {
        CodeRush.Options.Show(typeof(OptPlugInManager));
    }
  }
}
