/*
 * Starts the Windows Forms application. Main enables visual styles and sets the default look and
 * feel to the Windows XP style. It also gives the bar and docking controller a WindowsXP paint
 * style, then runs frmMain until it closes. A separate check reads the evaluation status of a
 * library beside the executable, and a matching message box reports expiry.
 */
using System;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.Timers;
using System.IO;
using DevExpress.CodeRush.Common;

namespace DuplicateCodeApp {
  static class Program {
    private const string STR_DuplicateCodeUIDll = "CR_DuplicateCodeUI.dll";
    private const string STR_ExpirationStatus = "Expiration Status";
    private const string STR_ExpirationMessage = "Duplicate code analysis tool has expired!";

    private static bool CheckExpiration() {
      string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, STR_DuplicateCodeUIDll);
      // The result is true only for the Evaluation status; the library path is resolved against
      // the application base directory, not the current directory.
      return ProductManager.GetEvaluationStatus(fileName) == EvaluationStatus.Evaluation;
    }

    private static void ShowExpirationMessage() {
      MessageBox.Show(STR_ExpirationMessage, STR_ExpirationStatus,
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Windows Forms requires a single-threaded COM apartment for the UI thread, for example for
    /// clipboard and drag-and-drop.
    /// </summary>
    [STAThread]
    static void Main() {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      new DefaultLookAndFeel().LookAndFeel.SetWindowsXPStyle();
      DefaultBarAndDockingController controller = new DefaultBarAndDockingController();
      controller.Controller.LookAndFeel.UseDefaultLookAndFeel = false;
      controller.Controller.PaintStyleName = "WindowsXP";
      Application.Run(new frmMain());
    }
  }
}
