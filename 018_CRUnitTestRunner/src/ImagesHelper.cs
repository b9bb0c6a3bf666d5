using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner {
  /// <summary>
  /// Maps a test status to an image index. GetIndex points into the large shared image list, while
  /// GetIndexPlatform points into a six-image list ordered Failed, Ignored, NotRun, Error, Success,
  /// Inconclusive. The core's Error is its Failed and it has no inconclusive status, so those two images go unused.
  /// </summary>
  public static class ImagesHelper {
    public static int GetIndex(TestStatus status) {
      switch (status) {
        case TestStatus.Failed:
          return 468;
        case TestStatus.Ignored:
          return 459;
        case TestStatus.Pending:
          return 462;
        case TestStatus.Passed:
          return 460;
        default:
          return 0;
      }
    }
    public static int GetIndexPlatform(TestStatus status) {
      switch (status) {
        case TestStatus.Failed:
          return 0;
        case TestStatus.Ignored:
          return 1;
        case TestStatus.Pending:
          return 2;
        case TestStatus.Passed:
          return 4;
        // An unknown status falls back to 0, the same index as Failed.
        default:
          return 0;
      }
    }
    /// <summary>
    /// The image list must hold at least 471 images, because GetIndex returns values up to 470.
    /// </summary>
    public static Image Get(ImageList.ImageCollection images, TestStatus status) {
      return images[GetIndex(status)];
    }
  }
}
