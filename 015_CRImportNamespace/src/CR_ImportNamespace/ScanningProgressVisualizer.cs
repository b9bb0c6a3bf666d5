using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.StatusBar;

namespace CR_ImportNamespace {
  /// <summary>
  /// Shows the import-namespace scanning progress in a status bar sector: how many tasks are left
  /// and what is being scanned. The sector is hidden once the queue is empty.
  /// </summary>
  static class ScanningProgressVisualizer {
    const string STR_SectorName = "ImportNamespaceScanning";

    static IStatusBarSector GetSector() {
      return CodeRush.StatusBar == null ? null : CodeRush.StatusBar.FindSectorOrCreate(STR_SectorName);
    }
    static void Show(int taskCount, string taskName) {
      IStatusBarSector sector = GetSector();
      if (sector == null)
        return;
      string text = string.IsNullOrEmpty(taskName)
        ? string.Format("Import Namespace: {0} task(s) left", taskCount)
        : string.Format("Import Namespace: {0} ({1} task(s) left)", taskName, taskCount);
      sector.SetContent(text);
      if (!sector.IsVisible)
        sector.Show();
    }
    public static void ProcessingStarted(int taskCount, string taskName) {
      Show(taskCount, taskName);
    }
    public static void ItemProcessed(int taskCount, string taskName) {
      Show(taskCount, taskName);
    }
    public static void ProcessingFinished() {
      IStatusBarSector sector = CodeRush.StatusBar == null ? null : CodeRush.StatusBar.FindSector(STR_SectorName);
      if (sector != null && sector.IsVisible)
        sector.Hide();
    }
  }
}
