/*
 * Loads the feature advisor as a CodeRush plug-in. On initialization it touches
 * FeatureAdvisor.Instance and FeatureAdvisorHistory.Instance, so both shared objects are created
 * and hook into their events as the plug-in loads. The remaining members are the
 * designer-generated component setup and disposal.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace FeatureAdvisor {
  using System.ComponentModel;
  public class FeatureAdvisorPlugin : StandardPlugIn {
    #region Members
    private FeatureAdvisor _FeatureAdvisor;
    private FeatureAdvisorHistory _FeatureAdvisorHistory;
    #endregion

    #region InitializePlugIn
    public override void InitializePlugIn() {
      base.InitializePlugIn();
      _FeatureAdvisor = FeatureAdvisor.Instance;
      _FeatureAdvisorHistory = FeatureAdvisorHistory.Instance;
    }
    #endregion
    #region FinalizePlugIn
    /// <summary>
    /// Only the plug-in's own references are dropped. The history object stays in its static field
    /// with its event subscriptions in place.
    /// </summary>
    public override void FinalizePlugIn() {
      _FeatureAdvisor = null;
      _FeatureAdvisorHistory = null;
      base.FinalizePlugIn();
    }
    #endregion

    #region Designer generated code - ONLY MODIFY WITH DESIGNER
    private IContainer components = null;

    #region FeatureAdvisor
    public FeatureAdvisorPlugin() {
      // Required for Win Form Designer support
      InitializeComponent();
    }
    #endregion
    #region Dispose
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion
    #region InitializeComponent
    private void InitializeComponent() {
      ((ISupportInitialize)(this)).BeginInit();
      // FeatureAdvisor
      ((ISupportInitialize)(this)).EndInit();

    }
    #endregion
    #endregion
  }
}
