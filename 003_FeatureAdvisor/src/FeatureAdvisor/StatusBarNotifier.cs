/*
 * Shows advice notifications as an icon sector in the CodeRush status bar. The sector is found by
 * a fixed name rather than kept in a field, so showing, hiding and the Visible check all read the
 * status bar's own state. Notify adds the sector only when it is absent, and HideNotification
 * removes it when present.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.StatusBar;
using FeatureAdvisor.UI.StatusBarNotification;

namespace FeatureAdvisor
{
  public class StatusBarNotifier
  {
    /// <summary>
    /// This name is the only link between the sector that is added and later lookups or removal.
    /// </summary>
    const string STR_SectorName = "CRFeatureAdvisorSector";
    #region Instance Singleton
    static StatusBarNotifier _Instance;
    public static StatusBarNotifier Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = new StatusBarNotifier();
        return _Instance;
      }
    }
    #endregion

    /// <summary>
    /// Returns early when status bar services are unavailable or the sector already exists, so
    /// repeated Notify calls add no duplicate sectors.
    /// </summary>
    void DisplayIndicator()
    {
      StatusBarServices statusBarServices = CodeRush.StatusBar;
      if (statusBarServices == null)
        return;
      IStatusBarSector sector = statusBarServices.FindSector(STR_SectorName);
      if (sector != null)
        return;
      sector = statusBarServices.AddSectorWithIcon(STR_SectorName, new AdvisorIconUserControl(), new AdviceItemContainer(), true);
      // The sector is shown only if the status bar returned one.
      if (sector != null)
        sector.Show();
    }

    void HideIndicator()
    {
      StatusBarServices statusBarServices = CodeRush.StatusBar;
      if (statusBarServices == null)
        return;
      IStatusBarSector sector = statusBarServices.FindSector(STR_SectorName);
      if (sector != null)
        statusBarServices.RemoveSector(sector);
    }

    public bool Visible 
    {
      get { return CodeRush.StatusBar.FindSector(STR_SectorName) != null; }
    }

    public void Notify(FeatureAdvice advice)
    {
      DisplayIndicator();
    }

    public void HideNotification()
    {
      HideIndicator();
    }
  }
}
